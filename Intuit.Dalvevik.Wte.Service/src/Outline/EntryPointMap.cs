namespace Intuit.Dalvevik.Wte.Service.Outline {
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "intuit:tax:entrypoints")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "intuit:tax:entrypoints", IsNullable = false)]
    public class EntryPointMap {

        private CallFunction namedFunctionField;

        private List<EntryPoint> itemsField = new List<EntryPoint>();

        private string nameField;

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
        [System.Xml.Serialization.XmlElementAttribute("Action", typeof(ActionEntryPoint))]
        [System.Xml.Serialization.XmlElementAttribute("Diagnostic", typeof(DiagnosticEntryPoint))]
        [System.Xml.Serialization.XmlElementAttribute("Dialog", typeof(DialogEntryPoint))]
        [System.Xml.Serialization.XmlElementAttribute("EntryPoint", typeof(EntryPoint))]
        [System.Xml.Serialization.XmlElementAttribute("Interview", typeof(InterviewEntryPoint))]
        public EntryPoint[] Items {
            get {
                if (this.itemsField != null) {
                    return this.itemsField.ToArray();
                } else {
                    return null;
                }
            }
            set {
                this.itemsField = ((value == null) ? null : new List<EntryPoint>(value));
            }
        }
        
        /// <summary>
        /// Get the list, mostly used for serialization of the Items array
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public List<EntryPoint> ItemsList {
            get {
                return this.itemsField;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        /// <summary>
        /// Clean up all entry points
        /// </summary>
        public void Clean() {
            if (NamedFunction != null) {
                NamedFunction.Clean();
            }

            if (Items != null && Items.Length > 0) {
                foreach (EntryPoint entry in Items) {
                    entry.Clean();
                }
            }
        }

        /// <summary>
        /// Find the specified entry point within this group
        /// </summary>
        /// <param name="entryPointId">Id of entry point to locate</param>
        /// <returns>Entry point object if found</returns>
        public EntryPoint Find(string entryPointId) {
            foreach (EntryPoint entry in this.ItemsList) {
                if (entry.ID.Equals(entryPointId)) {
                    return entry;
                }
            }

            return null;
        }

        /// <summary>
        /// Load extra data for this map
        /// </summary>
        public void LoadTableData() {
        }
    }
}
