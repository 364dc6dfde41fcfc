namespace Intuit.Dalvevik.Wte.Service.Outline {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:entrypoints")]
    [System.Xml.Serialization.XmlRootAttribute("Dialog", Namespace = "intuit:tax:entrypoints", IsNullable = false)]
    public class DialogEntryPoint : EntryPoint {
        private TopicLocation topicReferenceField;

        private DialogSizes dialogSizeField;

        private string helpScreenIDField;

        private string fAQScreenIDField;

        private CallFunction namedFunctionField;

        private string dHTMLPageField;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public DialogEntryPoint() {
            this.dialogSizeField = DialogSizes.None;
        }

        /// <remarks/>
        public TopicLocation TopicReference {
            get {
                return this.topicReferenceField;
            }
            set {
                this.topicReferenceField = value;
            }
        }

        /// <remarks/>
        public DialogSizes DialogSize {
            get {
                return this.dialogSizeField;
            }
            set {
                this.dialogSizeField = value;
            }
        }

        /// <remarks/>
        public string HelpScreenID {
            get {
                return this.helpScreenIDField;
            }
            set {
                this.helpScreenIDField = value;
            }
        }

        /// <remarks/>
        public string FAQScreenID {
            get {
                return this.fAQScreenIDField;
            }
            set {
                this.fAQScreenIDField = value;
            }
        }

        /// <remarks/>
        public CallFunction NamedFunction {
            get {
                return this.namedFunctionField;
            }
            set {
                this.namedFunctionField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DHTMLPage {
            get {
                return this.dHTMLPageField;
            }
            set {
                this.dHTMLPageField = value;
            }
        }

        /// <summary>
        /// Clean up entry, currently translate older dialog sizes (kEPDS)
        /// </summary>
        public override void Clean() {
            base.Clean();
            if (TopicReference != null) {
                TopicReference.Clean();
            }

            switch (DialogSize) {
                case DialogSizes.kEPDS_ExtrySmall:
                    DialogSize = DialogSizes.ExtraSmall;
                    break;
                case DialogSizes.kEPDS_Small:
                    DialogSize = DialogSizes.Small;
                    break;
                case DialogSizes.kEPDS_Medium:
                    DialogSize = DialogSizes.Medium;
                    break;
                case DialogSizes.kEPDS_Large:
                    DialogSize = DialogSizes.Large;
                    break;
                case DialogSizes.kEPDS_None:
                    DialogSize = DialogSizes.None;
                    break;
            }
        }
    }
}
