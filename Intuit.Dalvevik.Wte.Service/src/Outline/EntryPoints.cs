using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
namespace Intuit.Dalvevik.Wte.Service.Outline
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ResultCodeMap))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EntryPointResultMap))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:entrypoints")]
    [System.Xml.Serialization.XmlRootAttribute("Result", Namespace = "intuit:tax:entrypoints", IsNullable = false)]
    public abstract class ResultMap {
        private CallFunction namedFunctionField;
        private string resultCodeField;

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
        public string ResultCode {
            get {
                return this.resultCodeField;
            }
            set {
                this.resultCodeField = value;
            }
        }
        
        public virtual void Clean()
        {
            if (NamedFunction != null)
            {
                NamedFunction.Clean();
            }
        }
    }
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="intuit:tax:entrypoints")]
    public class CallFunction {
        private List<string> parameterField = new List<string>();
        private string nameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public string[] Parameter {
            get {
                if (this.parameterField != null)
                {
                    return this.parameterField.ToArray();
                }
                return null;
            }
            set {
                this.parameterField = (value == null ? null : new List<string>(value));
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public List<string> ParameterList {
            get {
                return this.parameterField;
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
        
        public void Clean()
        {
            if (ParameterList != null && ParameterList.Count > 0)
            {
                ParameterList[0] = OutlineReaderHelper.CleanMapId(ParameterList[0]);
            }
        }
    }
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="intuit:tax:entrypoints")]
    public class ResultMapList {
        private List<ResultMap> itemsField = new List<ResultMap>();
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MapEntryPoint", typeof(EntryPointResultMap))]
        [System.Xml.Serialization.XmlElementAttribute("MapResultCode", typeof(ResultCodeMap))]
        [System.Xml.Serialization.XmlElementAttribute("Result", typeof(ResultMap))]
        public ResultMap[] Items {
            get {
                if (this.itemsField != null)
                {
                    return this.itemsField.ToArray();
                }
                return null;
            }
            set {
                this.itemsField = (value == null ? null : new List<ResultMap>(value));
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public List<ResultMap> ItemsList {
            get {
                return this.itemsField;
            }
        }
        
        public ResultMap Find(string resultCode)
        {
            if (Items != null && Items.Length > 0)
            {
                foreach (ResultMap map in Items)
                {
                    if (map.ResultCode == resultCode)
                    {
                        return map;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Set the ID all maplocation references on cleaning
        /// </summary>
        public void Clean()
        {
            if (Items != null && Items.Length > 0)
            {
                foreach (ResultMap map in Items)
                {
                    map.Clean();
                }
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="intuit:tax:entrypoints")]
    [System.Xml.Serialization.XmlRootAttribute("MapEntryPoint", Namespace="intuit:tax:entrypoints", IsNullable=false)]
    public class EntryPointResultMap : ResultMap {
        private TopicLocation targetEntryPointField;

        /// <remarks/>
        public TopicLocation TargetEntryPoint {
            get {
                return this.targetEntryPointField;
            }
            set {
                this.targetEntryPointField = value;
            }
        }

        /// <summary>
        /// Set the ID all maplocation references on cleaning
        /// </summary>
        public override void Clean()
        {
            base.Clean();
            if (TargetEntryPoint != null)
            {
                TargetEntryPoint.Clean();
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="intuit:tax:entrypoints")]
    public class TopicLocation {

        private string entryPointMapIDField;

        private string valueField;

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
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }

        /// <summary>
        /// Set the ID all maplocation references on cleaning
        /// </summary>
        public void Clean()
        {
            if (EntryPointMapID != null)
            {
                EntryPointMapID = OutlineReaderHelper.CleanMapId(EntryPointMapID);
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="intuit:tax:entrypoints")]
    [System.Xml.Serialization.XmlRootAttribute("MapResultCode", Namespace="intuit:tax:entrypoints", IsNullable=false)]
    public class ResultCodeMap : ResultMap {
        
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DiagnosticEntryPoint))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DialogEntryPoint))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InterviewEntryPoint))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ActionEntryPoint))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="intuit:tax:entrypoints")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="intuit:tax:entrypoints", IsNullable=false)]
    public abstract class EntryPoint {

        private PersistenceType persistenceField;

        private ResultMapList resultMapsField;

        private string idField;

        /// <remarks/>
        public PersistenceType Persistence {
            get {
                return this.persistenceField;
            }
            set {
                this.persistenceField = value;
            }
        }

        /// <remarks/>
        public ResultMapList ResultMaps {
            get {
                return this.resultMapsField;
            }
            set {
                this.resultMapsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <summary>
        /// An internal ID describing the current source state of the entry point currently in-memory during the compile process.
        /// Only used by the compiler, not user accessible.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string MapId { get; set; }

        /// <summary>
        /// Gets a value indicating that the entrypoint should be persisted to a file.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FilePersistence
        {
            get { return Persistence == PersistenceType.kEPPS_FileMemory || Persistence == PersistenceType.kEPPS_File; }
        }

        /// <summary>
        /// Gets a value indicating that the entrypoint should be persisted to memory.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MemoryPersistence
        {
            get { return Persistence == PersistenceType.kEPPS_FileMemory || Persistence == PersistenceType.kEPPS_Memory; }
        }

        /// <summary>
        /// Instance method to clean any pertinent EntryPoint data.
        /// </summary>
        public virtual void Clean()
        {
            // Translate EntryPointPersistence types to PersistenceType
            Persistence = OutlineReaderHelper.Translate(Persistence);
            if (ResultMaps != null)
            {
                ResultMaps.Clean();
            }
        }
    }
}
