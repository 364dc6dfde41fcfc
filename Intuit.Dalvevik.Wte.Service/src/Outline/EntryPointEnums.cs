namespace Intuit.Dalvevik.Wte.Service.Outline {
    using System.Xml.Serialization;

    /// <summary>
    /// How an entry point is persisted; the kEPPS_ names are the ones read after cleaning.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:entrypoints")]
    public enum PersistenceType {

        /// <remarks/>
        None,

        /// <remarks/>
        File,

        /// <remarks/>
        Memory,

        /// <remarks/>
        FileMemory,

        /// <remarks/>
        kEPPS_File,

        /// <remarks/>
        kEPPS_Memory,

        /// <remarks/>
        kEPPS_FileMemory,
    }

    /// <summary>
    /// Dialog sizes; the kEPDS_ names are legacy and translated on cleaning.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:entrypoints")]
    public enum DialogSizes {

        /// <remarks/>
        None,

        /// <remarks/>
        ExtraSmall,

        /// <remarks/>
        Small,

        /// <remarks/>
        Medium,

        /// <remarks/>
        Large,

        /// <remarks/>
        kEPDS_None,

        /// <remarks/>
        kEPDS_ExtrySmall,

        /// <remarks/>
        kEPDS_Small,

        /// <remarks/>
        kEPDS_Medium,

        /// <remarks/>
        kEPDS_Large,
    }

    /// <summary>
    /// Diagnostic choices; the kEPDC_ names are legacy and translated on cleaning.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:entrypoints")]
    public enum DiagnosticChoices {

        /// <remarks/>
        Never,

        /// <remarks/>
        Always,

        /// <remarks/>
        kEPDC_Never,

        /// <remarks/>
        kEPDC_Always,
    }

    /// <summary>
    /// Interview topic scope; the kEPTS_ names are legacy and translated on cleaning.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:entrypoints")]
    public enum InterviewScope {

        /// <remarks/>
        Transitory,

        /// <remarks/>
        Always,

        /// <remarks/>
        kEPTS_Transitory,

        /// <remarks/>
        kEPTS_Always,
    }

    /// <summary>
    /// Kind of interview.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:entrypoints")]
    public enum InterviewTypes {

        /// <remarks/>
        Standard,
    }

    /// <summary>
    /// Result of an import interview.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:entrypoints")]
    public enum ImportResultType {

        /// <remarks/>
        None,
    }

    /// <summary>
    /// Result of an upgrade interview.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:entrypoints")]
    public enum UpgradeResultType {

        /// <remarks/>
        None,
    }
}
