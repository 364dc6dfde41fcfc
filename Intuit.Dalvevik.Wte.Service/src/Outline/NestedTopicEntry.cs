namespace Intuit.Dalvevik.Wte.Service.Outline {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:topiclist")]
    [System.Xml.Serialization.XmlRootAttribute("NestedTopic", Namespace = "intuit:tax:topiclist", IsNullable = false)]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CityTopic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StateTopic))]
    public abstract class NestedTopicEntry {
        private string nestedTopicListIDField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NestedTopicListID {
            get {
                return this.nestedTopicListIDField;
            }
            set {
                this.nestedTopicListIDField = value;
            }
        }

        /// <summary>
        /// Clean up this object
        /// </summary>
        public void Clean() {
            NestedTopicListID = OutlineReaderHelper.CleanTopicListName(NestedTopicListID);
        }

        /// <summary>
        /// Get/Set property of the topic list associated with this category
        /// </summary>
        /// <remarks>Non-serializable</remarks>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public TopicListType TopicList {
            get;
            set;
        }
    }
}
