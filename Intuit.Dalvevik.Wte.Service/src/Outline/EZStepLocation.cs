namespace Intuit.Dalvevik.Wte.Service.Outline {
    /// <summary>
    /// Location data with map Id and entry Id object
     /// </summary>

    public class EasyStepCompleteLocation {
        /// <summary>
        /// Constructor
        /// <param name="formsetId">Current formset Id/FSI</param>
        /// <param name="isFederal">True if current formset is federal, else false</param>
        /// <param name="location">Location target within formset</param>
        /// <returns>Nothing</returns>
        /// </summary>
        public EasyStepCompleteLocation(string formsetId, bool isFederal, EZStepLocation location) {
            // Values are stored as given with no check, so a null location or formset id passes
            // through unchanged.
            this.FormsetId = formsetId;
            // Callers set this to match the formset id; nothing here checks that the two agree.
            this.IsFederal = isFederal;
            this.Location = location;
        }

        /// <summary>
        /// Formset id of the target location
        /// </summary>
        public string FormsetId {
            get;
            set;
        }

        /// <summary>
        /// If true, the formset is a federal formsetId
        /// </summary>
        public bool IsFederal {
            get;
            set;
        }

        /// <summary>
        /// MapId/EntryId
        /// </summary>
        public EZStepLocation Location {
            get;
            set;
        }
    }

    /// <summary>
    /// Location data with map Id and entry Id object
    /// </summary>
    public class EZStepLocation  {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mapId">Map Id</param>
        /// <param name="entryId">Entry Id</param>
        /// <returns>Nothing</returns>
        public EZStepLocation(string mapId, string entryId) {
            this.MapId = mapId;
            this.EntryId = entryId;
        }

        /// <summary>
        /// Map Id property
        /// </summary>
        public string MapId {
            get;
            set;
        }

        /// <summary>
        /// Entry Id property
        /// </summary>
        public string EntryId {
            get;
            set;
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public EZStepLocation() {
            // Empty strings rather than null, so IsEmpty can read Length without a null check; a
            // location built with null ids would throw there.
            this.MapId = "";
            this.EntryId = "";
        }

        /// <summary>
        /// Is MapId and EntryId empty
        /// </summary>
        public bool IsEmpty() {
            // True only when both ids are empty; a location with just one id set counts as not
            // empty.
            return this.MapId.Length == 0 && this.EntryId.Length == 0;
        }
    }
}
