namespace Intuit.Dalvevik.Wte.Service.Outline {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:entrypoints")]
    [System.Xml.Serialization.XmlRootAttribute("Action", Namespace = "intuit:tax:entrypoints", IsNullable = false)]
    public class ActionEntryPoint : EntryPoint
    {
        private CallFunction namedFunctionField;

        /// <remarks/>
        public CallFunction NamedFunction {
            get {
                return this.namedFunctionField;
            }
            set {
                this.namedFunctionField = value;
            }
        }
    }
}
