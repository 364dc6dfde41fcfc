namespace Intuit.Dalvevik.Wte.Service.Outline {
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:easystep:status")]
    [System.Xml.Serialization.XmlRootAttribute("EasyStepStatus", Namespace = "intuit:tax:easystep:status", IsNullable = false)]
    public class EZStepStatus {
        private CurrentFormsets currentFormsetField;

        private FederalFormsetStatus federalStatusField;

        private List<StateFormsetStatus> stateStatusField = new List<StateFormsetStatus>();

        /// <summary>
        /// Init constructor
        /// </summary>
        public EZStepStatus() {
        }

        /// <summary>
        /// Constructor that optionally allocates child objects
        /// </summary>
        public EZStepStatus(bool initialize) {
            if (initialize) {
                CurrentFormset = new CurrentFormsets();
                CurrentFormset.CurrentTypeSpecified = false;
            }
        }

        /// <summary>
        /// Save the id of the current formset
        /// </summary>
        /// <param name="formsetId">Formset to save</param>
        /// <param name="isFederal">If true, federal, else state</param>
        public void SetCurrentFormsetId(string formsetId, bool isFederal) {
            if (CurrentFormset == null) {
                CurrentFormset = new CurrentFormsets();
            }

            CurrentFormset.SetStatus(formsetId, isFederal);
        }

        /// <summary>
        /// Return the current formset Id as either state or federal, whatever was set last
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string LastFormsetId {
            get {
                if (CurrentFormset == null) {
                    return null;
                } else {
                    return CurrentFormset.LastFormsetId;
                }
            }
        }

        /// <remarks/>
        public CurrentFormsets CurrentFormset {
            get {
                return this.currentFormsetField;
            }
            set {
                this.currentFormsetField = value;
            }
        }

        /// <remarks/>
        public FederalFormsetStatus FederalStatus {
            get {
                return this.federalStatusField;
            }
            set {
                this.federalStatusField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("StateStatus")]
        public StateFormsetStatus[] StateStatus {
            get {
                if (this.stateStatusField != null) {
                    return this.stateStatusField.ToArray();
                } else {
                    return null;
                }
            }
            set {
                this.stateStatusField = ((value == null) ? null : new List<StateFormsetStatus>(value));
            }
        }
        
        /// <summary>
        /// Get the list of state statuses
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public List<StateFormsetStatus> StateStatusList {
            get {
                return this.stateStatusField;
            }
        }

        /// <summary>
        /// Determine if the product was running EZStep for the specified formset
        /// </summary>
        /// <param name="formsetId">Specific formset</param>
        /// <returns>True if running easystep, otherwise false, requires status file</returns>
        public bool WasRunningEasyStep(string formsetId) {
            bool wasRunning = true;
            if (FederalStatus != null && FederalStatus.FormsetId.Equals(formsetId)) {
                wasRunning = FederalStatus.RunningEasyStep;
            } else {
                StateFormsetStatus state = FindState(formsetId);
                if (state != null) {
                    wasRunning = state.RunningEasyStep;
                }
            }

            return wasRunning;
        }

        /// <summary>
        /// Record that product is running easystep for the specified formset
        /// </summary>
        /// <param name="running">True if product is running easystep</param>
        /// <param name="formsetId">Specific formset</param>
        public void SetRunningEasyStep(bool running, string formsetId) {
            if (FederalStatus != null) {
                if (FederalStatus.FormsetId.Equals(formsetId)) {
                    FederalStatus.RunningEasyStep = running;
                    return;
                }
            }

            if (StateStatus != null && StateStatus.Length > 0) {
                foreach (StateFormsetStatus status in StateStatus) {
                    if (status.FormsetId.Equals(formsetId)) {
                        status.RunningEasyStep = running;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Are there States
        /// </summary>
        public bool HasStates {
            get {
                return StateStatus != null && StateStatus.Length > 0;
            }
        }

        /// <summary>
        /// Find the specified state status
        /// </summary>
        /// <param name="formsetId">FormsetId for specified state</param>
        /// <returns>Status if found, else null</returns>
        public StateFormsetStatus FindState(string formsetId) {
            if (this.HasStates) {
                foreach (StateFormsetStatus status in StateStatus) {
                    if (status.FormsetId.Equals(formsetId)) {
                        return status;
                    }
                }
            }

            return null;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:easystep:status")]
    public class CurrentFormsets {
        private string federalField;

        private string stateField;

        private FormsetTypes currentTypeField;

        private bool currentTypeFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Federal {
            get {
                return this.federalField;
            }
            set {
                this.federalField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string State {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public FormsetTypes CurrentType {
            get {
                return this.currentTypeField;
            }
            set {
                this.currentTypeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CurrentTypeSpecified {
            get {
                return this.currentTypeFieldSpecified;
            }
            set {
                this.currentTypeFieldSpecified = value;
            }
        }

        /// <summary>
        /// Set the current status, this is the last formset for either federal or state
        /// </summary>
        /// <param name="formsetId">Formset id</param>
        /// <param name="isFederal">True if federal formset</param>
        public void SetStatus(string formsetId, bool isFederal) {
            this.CurrentTypeSpecified = true;
            this.CurrentType = isFederal ? FormsetTypes.Federal : FormsetTypes.State;

            switch (this.CurrentType) {
                case FormsetTypes.Federal:
                    this.Federal = formsetId;
                    break;
                case FormsetTypes.State:
                    this.State = formsetId;
                    break;
            }
        }

        /// <summary>
        /// Return the most recent formset id, federal or state
        /// </summary>
        public string LastFormsetId {
            get {
                switch (CurrentType) {
                    case FormsetTypes.Federal:
                        return Federal;
                    case FormsetTypes.State:
                        return State;
                }

                return null;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:easystep:status")]
    public class EasyLocation {
        private string mapIdField;
        private string entryIdField;

        /// <summary>
        /// Default constructor
        /// </summary>
        public EasyLocation() {
        }

        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        /// <param name="mapId"></param>
        /// <param name="entryId"></param>
        public EasyLocation(string mapId, string entryId) {
            MapId = mapId;
            EntryId = entryId;
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MapId {
            get {
                return this.mapIdField;
            }
            set {
                this.mapIdField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EntryId {
            get {
                return this.entryIdField;
            }
            set {
                this.entryIdField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:easystep:status")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StateFormsetStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FederalFormsetStatus))]
    public class FormsetStatus {
        private EasyLocation currentLocationField;

        private string formsetIdField;

        private bool filedField;

        private bool runningEasyStepField;

        /// <summary>
        /// Constructor
        /// </summary>
        public FormsetStatus() {
            this.filedField = false;
            this.runningEasyStepField = true;
        }

        /// <remarks/>
        public EasyLocation CurrentLocation {
            get {
                return this.currentLocationField;
            }
            set {
                this.currentLocationField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FormsetId {
            get {
                return this.formsetIdField;
            }
            set {
                this.formsetIdField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Filed {
            get {
                return this.filedField;
            }
            set {
                this.filedField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool RunningEasyStep {
            get {
                return this.runningEasyStepField;
            }
            set {
                this.runningEasyStepField = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mapId">Map Id</param>
        /// <param name="entryId">Entry Id</param>
        /// <param name="formsetId">Formset Id</param>
        public FormsetStatus(string mapId, string entryId, string formsetId) {
            this.CurrentLocation = new EasyLocation(mapId, entryId);
            this.FormsetId = formsetId;
            this.RunningEasyStep = true;
        }

        /// <summary>
        /// Store a new location based off the mapid and entryid
        /// </summary>
        /// <param name="mapId">New map id</param>
        /// <param name="entryId">New entry id</param>
        public void UpdateLocation(string mapId, string entryId) {
            if (CurrentLocation == null) {
                CurrentLocation = new EasyLocation(mapId, entryId);
            } else {
                CurrentLocation.MapId = mapId;
                CurrentLocation.EntryId = entryId;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:easystep:status")]
    public class StateFormsetStatus : FormsetStatus {
        private StatePrintChoices printChoiceField;

        /// <summary>
        /// Default constructor
        /// </summary>
        public StateFormsetStatus() {
            this.printChoiceField = StatePrintChoices.Unknown;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mapId">Map Id</param>
        /// <param name="entryId">Entry Id</param>
        /// <param name="formsetId">Formset Id</param>
        public StateFormsetStatus(string mapId, string entryId, string formsetId)
            : base(mapId, entryId, formsetId) {
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(StatePrintChoices.Unknown)]
        public StatePrintChoices PrintChoice {
            get {
                return this.printChoiceField;
            }
            set {
                this.printChoiceField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:easystep:status")]
    public class FederalFormsetStatus : FormsetStatus {
        private FederalPrintChoices printChoiceField;

        /// <summary>
        /// Default constructor
        /// </summary>
        public FederalFormsetStatus() {
            this.printChoiceField = FederalPrintChoices.Unknown;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mapId">Map Id</param>
        /// <param name="entryId">Entry Id</param>
        /// <param name="formsetId">Formset Id</param>
        public FederalFormsetStatus(string mapId, string entryId, string formsetId)
            : base(mapId, entryId, formsetId) {
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(FederalPrintChoices.Unknown)]
        public FederalPrintChoices PrintChoice {
            get {
                return this.printChoiceField;
            }
            set {
                this.printChoiceField = value;
            }
        }
    }
}
