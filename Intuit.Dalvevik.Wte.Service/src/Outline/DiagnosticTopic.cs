namespace Intuit.Dalvevik.Wte.Service.Outline {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:topiclist")]
    [System.Xml.Serialization.XmlRootAttribute("Diagnostic", Namespace = "intuit:tax:topiclist", IsNullable = false)]
    public class DiagnosticTopic : TopicListEntry
    {

    }
}
