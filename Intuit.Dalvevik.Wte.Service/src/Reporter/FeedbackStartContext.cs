namespace Intuit.Dalvevik.Wte.Service.Reporter
{
    /// <summary>
    /// Where feedback was started from.
    /// </summary>
    public enum FeedbackStartContext
    {
        Menu,
        Error
    }
}
