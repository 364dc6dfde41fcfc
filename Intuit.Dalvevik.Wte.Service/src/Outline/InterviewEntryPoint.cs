namespace Intuit.Dalvevik.Wte.Service.Outline {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:entrypoints")]
    [System.Xml.Serialization.XmlRootAttribute("Interview", Namespace = "intuit:tax:entrypoints", IsNullable = false)]
    public class InterviewEntryPoint : EntryPoint
    {
        private InterviewTypes interviewTypeField;

        private InterviewScope interviewTopicScopeField;

        private ImportResultType importResultField;

        private UpgradeResultType upgradeResultField;

        private InterviewScope scopeField;

        private bool scopeFieldSpecified;

        private InterviewTypes typeField;

        private bool typeFieldSpecified;

        private ImportResultType importField;

        private bool importFieldSpecified;

        private UpgradeResultType upgradeField;

        private bool upgradeFieldSpecified;

        /// <remarks/>
        public InterviewTypes InterviewType {
            get {
                return this.interviewTypeField;
            }
            set {
                this.interviewTypeField = value;
            }
        }

        /// <remarks/>
        public InterviewScope InterviewTopicScope {
            get {
                return this.interviewTopicScopeField;
            }
            set {
                this.interviewTopicScopeField = value;
            }
        }

        /// <remarks/>
        public ImportResultType ImportResult {
            get {
                return this.importResultField;
            }
            set {
                this.importResultField = value;
            }
        }

        /// <remarks/>
        public UpgradeResultType UpgradeResult {
            get {
                return this.upgradeResultField;
            }
            set {
                this.upgradeResultField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public InterviewScope scope {
            get {
                return this.scopeField;
            }
            set {
                this.scopeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool scopeSpecified {
            get {
                return this.scopeFieldSpecified;
            }
            set {
                this.scopeFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public InterviewTypes type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool typeSpecified {
            get {
                return this.typeFieldSpecified;
            }
            set {
                this.typeFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ImportResultType import {
            get {
                return this.importField;
            }
            set {
                this.importField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool importSpecified {
            get {
                return this.importFieldSpecified;
            }
            set {
                this.importFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public UpgradeResultType upgrade {
            get {
                return this.upgradeField;
            }
            set {
                this.upgradeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool upgradeSpecified {
            get {
                return this.upgradeFieldSpecified;
            }
            set {
                this.upgradeFieldSpecified = value;
            }
        }

        /// <summary>
        /// Clean up entry, currently translate old scope values to just always or transitory
        /// </summary>
        public override void Clean() {
            base.Clean();
            if (InterviewTopicScope == InterviewScope.kEPTS_Always || InterviewTopicScope == InterviewScope.Always) {
                InterviewTopicScope = InterviewScope.Always;
            } else {
                InterviewTopicScope = InterviewScope.Transitory;
            }
        }
    }
}
