namespace Intuit.Dalvevik.Wte.Service.Outline {
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:ezhistory")]
    [System.Xml.Serialization.XmlRootAttribute("History", Namespace = "intuit:tax:ezhistory", IsNullable = false)]
    public class HistoryList {
        private List<HistoryItem> historyItemsField = new List<HistoryItem>();

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("HistoryItems")]
        public HistoryItem[] HistoryItems {
            get {
                if (this.historyItemsField != null) {
                    return this.historyItemsField.ToArray();
                } else {
                    return null;
                }
            }
            set {
                this.historyItemsField = ((value == null) ? null : new List<HistoryItem>(value));
            }
        }
        
        /// <summary>
        /// Get the list, mostly used for serialization
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public List<HistoryItem> HistoryItemsList {
            get {
                return this.historyItemsField;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "intuit:tax:ezhistory")]
    public class HistoryItem {
        private string mapIdField;
        private string entryIdField;
        private string formsetIdField;
        private int dialogCountField;

        private PersistenceType myPersistence = PersistenceType.kEPPS_File;

        /// <summary>
        /// Default constructor
        /// </summary>
        public HistoryItem() {
            this.dialogCountField = 0;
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
        [System.ComponentModel.DefaultValueAttribute(0)]
        public int dialogCount {
            get {
                return this.dialogCountField;
            }
            set {
                this.dialogCountField = value;
            }
        }

        /// <summary>
        /// Internal reference to persistence type
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public PersistenceType Persistence {
            get {
                return this.myPersistence;
            }
            set {
                this.myPersistence = value;
            }
        }

        /// <summary>
        /// Constructor for desired location and persistence type
        /// </summary>
        /// <param name="location">Dialog/interview location</param>
        /// <param name="persistence">File/Memory</param>
        /// <param name="formsetId">Associated formset</param>
        public HistoryItem(EZStepLocation location, PersistenceType persistence, string formsetId) {
            this.MapId = location.MapId;
            this.EntryId = location.EntryId;
            this.Persistence = persistence;
            this.FormsetId = formsetId;
            this.dialogCount = 0;
        }

        /// <summary>
        /// Constructor for desired location and persistence type with extra parameter about how many dialogs are within this folder
        /// </summary>
        /// <param name="location">Dialog/interview location</param>
        /// <param name="persistence">File/Memory</param>
        /// <param name="formsetId">Associated formset</param>
        /// <param name="numDialogs">Number of dialogs in this group</param>
        public HistoryItem(EZStepLocation location, PersistenceType persistence, string formsetId, int numDialogs)
            : this(location, persistence, formsetId) {
            this.dialogCount = numDialogs;
        }

        /// <summary>
        /// Does this entry contain a "nameless" memory persistence
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool HasMemoryPersistence {
            get {
                return (Persistence == PersistenceType.FileMemory ||
                    Persistence == PersistenceType.kEPPS_FileMemory ||
                    Persistence == PersistenceType.Memory ||
                    Persistence == PersistenceType.kEPPS_Memory);
            }
        }

        /// <summary>
        /// Does this entry contain a "nameless" file persistence
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool HasFilePersistence {
            get {
                return (this.Persistence == PersistenceType.File ||
                        this.Persistence == PersistenceType.FileMemory ||
                        this.Persistence == PersistenceType.kEPPS_File ||
                        this.Persistence == PersistenceType.kEPPS_FileMemory);
            }
        }

        /// <summary>
        /// Override of object.Equals
        /// </summary>
        /// <param name="obj">Object to compare to</param>
        /// <returns>True if the objects match otherwise false</returns>
        public override bool Equals(object obj) {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            if (this.GetType() != obj.GetType()) {
                return false;
            }

            return CompareMembers(obj as HistoryItem);
        }

        /// <summary>
        /// Attempt to compare this to memory item
        /// </summary>
        /// <param name="location">Memory object to compare against</param>
        /// <returns>True if locations match</returns>
        private bool CompareMembers(HistoryItem location) {
            if (!DataHelper.StringsEqual(this.MapId, location.MapId)) {
                return false;
            }

            return DataHelper.StringsEqual(this.EntryId, location.EntryId);
        }

        /// <summary>
        /// Override object.GetHashCode
        /// </summary>
        /// <returns>Hash for this object</returns>
        public override int GetHashCode() {
            return DataHelper.GetHashFromString(this.MapId + this.EntryId);
        }
    }

    /// <summary>
    /// Helper class
    /// </summary>
    public class DataHelper {
        private static readonly int myMultiplier = 89;

        /// <summary>
        /// Compute the hash from the string
        /// </summary>
        /// <param name="useForHash">String to use for calculating hash</param>
        /// <returns>New hash</returns>
        public static int GetHashFromString(string useForHash) {
            int hash = 0;

            int length = useForHash.Length;
            if (length > 0) {
                char first = useForHash[0];
                char last = useForHash[length - 1];
                int firstPlusLength = first + length;

                hash = myMultiplier * firstPlusLength + last + length;
            }

            return hash;
        }

        /// <summary>
        /// Compare the two strings
        /// </summary>
        /// <param name="original">Original to compare to</param>
        /// <param name="compare">Compare string</param>
        /// <returns>True if original or both null or if strings match</returns>
        public static bool StringsEqual(string original, string compare) {
            if (string.IsNullOrEmpty(original)) {
                return string.IsNullOrEmpty(compare);
            }

            return original.Equals(compare);
        }
    }
}
