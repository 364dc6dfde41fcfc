namespace Intuit.Dalvevik.Wte.Service.Outline {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:entrypoints")]
    [System.Xml.Serialization.XmlRootAttribute("Diagnostic", Namespace = "intuit:tax:entrypoints", IsNullable = false)]
    public class DiagnosticEntryPoint : EntryPoint
    {
        private TopicLocation associatedInterviewEntryPointField;

        private DiagnosticChoices diagnosticIndexField;

        private bool diagnosticIndexFieldSpecified;

        private DiagnosticChoices runField;

        private bool runFieldSpecified;

        /// <remarks/>
        public TopicLocation AssociatedInterviewEntryPoint {
            get {
                return this.associatedInterviewEntryPointField;
            }
            set {
                this.associatedInterviewEntryPointField = value;
            }
        }

        /// <remarks/>
        public DiagnosticChoices DiagnosticIndex {
            get {
                return this.diagnosticIndexField;
            }
            set {
                this.diagnosticIndexField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DiagnosticIndexSpecified {
            get {
                return this.diagnosticIndexFieldSpecified;
            }
            set {
                this.diagnosticIndexFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DiagnosticChoices run {
            get {
                return this.runField;
            }
            set {
                this.runField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool runSpecified {
            get {
                return this.runFieldSpecified;
            }
            set {
                this.runFieldSpecified = value;
            }
        }

        /// <summary>
        /// Clean up entry, currently translate diagnostic response index
        /// </summary>
        public override void Clean() {
            base.Clean();
            if (AssociatedInterviewEntryPoint != null) {
                AssociatedInterviewEntryPoint.Clean();
            }

            DiagnosticIndex = OutlineReaderHelper.Translate(DiagnosticIndex);
        }
    }
}
