namespace Intuit.Dalvevik.Wte.Service.Outline {
    using System.Xml.Serialization;

    /// <summary>
    /// Kind of formset.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:easystep:status")]
    public enum FormsetTypes {

        /// <remarks/>
        Federal,

        /// <remarks/>
        State,
    }

    /// <summary>
    /// Print choice of a state formset.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:easystep:status")]
    public enum StatePrintChoices {

        /// <remarks/>
        Unknown,
    }

    /// <summary>
    /// Print choice of the federal formset.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:easystep:status")]
    public enum FederalPrintChoices {

        /// <remarks/>
        Unknown,
    }
}
