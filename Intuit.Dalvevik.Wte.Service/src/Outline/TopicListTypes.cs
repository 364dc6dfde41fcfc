namespace Intuit.Dalvevik.Wte.Service.Outline {
    using System.Xml.Serialization;

    /// <summary>
    /// Nested topic entry of a city.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:topiclist")]
    [System.Xml.Serialization.XmlRootAttribute("CityTopic", Namespace = "intuit:tax:topiclist", IsNullable = false)]
    public class CityTopic : NestedTopicEntry {
    }

    /// <summary>
    /// Nested topic entry of a state.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:topiclist")]
    [System.Xml.Serialization.XmlRootAttribute("StateTopic", Namespace = "intuit:tax:topiclist", IsNullable = false)]
    public class StateTopic : NestedTopicEntry {
    }

    /// <summary>
    /// The topic list a category points to.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:topiclist")]
    public class TopicListType {
    }
}
