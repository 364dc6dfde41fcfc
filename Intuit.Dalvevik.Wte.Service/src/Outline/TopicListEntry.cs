namespace Intuit.Dalvevik.Wte.Service.Outline {
    using System;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:topiclist")]
    [System.Xml.Serialization.XmlRootAttribute("TopicEntry", Namespace = "intuit:tax:topiclist", IsNullable = false)]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InterviewTopic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EZStepTopic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DiagnosticTopic))]
    public abstract class TopicListEntry {
        private const string ReplaceAppName = "#APPSHORTNAME#";

        private string categoryField;

        private string descriptionField;

        private string namedFunctionField;

        private string entryPointMapIDField;

        private string entryPointIDField;

        private int levelField;

        /// <remarks/>
        public string Category {
            get {
                return this.categoryField;
            }
            set {
                this.categoryField = value;
            }
        }

        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }

        /// <remarks/>
        public string NamedFunction {
            get {
                return this.namedFunctionField;
            }
            set {
                this.namedFunctionField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EntryPointMapID {
            get {
                return this.entryPointMapIDField;
            }
            set {
                this.entryPointMapIDField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EntryPointID {
            get {
                return this.entryPointIDField;
            }
            set {
                this.entryPointIDField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Level {
            get {
                return this.levelField;
            }
            set {
                this.levelField = value;
            }
        }

        /// <summary>
        /// Clean this object
        /// </summary>
        public void Clean() {
            EntryPointMapID = OutlineReaderHelper.CleanMapId(EntryPointMapID);
        }

        /// <summary>
        /// Checks for keyword where the product name is to be and replaces it with the product name
        /// </summary>
        /// <param name="appName">Name of application</param>
        public void ReplaceApplicationName(string appName) {
            if (!String.IsNullOrEmpty(Description) && Description.Contains(ReplaceAppName)) {
                Description = Description.Replace(ReplaceAppName, appName);
            }
        }
    }
}
