namespace Intuit.Dalvevik.Wte.Service.Outline
{
    /// <summary>
    /// An EasyStep outline node.
    /// </summary>
    public class OutlineItem
    {
    }

    /// <summary>
    /// Expanded or collapsed state of an outline item.
    /// </summary>
    public enum ExpansionState
    {
        Collapsed,
        Expanded
    }

    /// <summary>
    /// Source of a web transaction: e-file or print.
    /// </summary>
    public enum WebDataSource
    {
        ElectronicFiling,
        Print
    }

    /// <summary>
    /// Type of a web transaction's data: text (for SOAP) or XML.
    /// </summary>
    public enum WebDataType
    {
        Text,
        Xml
    }

    /// <summary>
    /// Category of a print message.
    /// </summary>
    public enum PrintLogType
    {
        Information,
        Error
    }
}
