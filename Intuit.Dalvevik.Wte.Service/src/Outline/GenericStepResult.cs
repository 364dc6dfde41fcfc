namespace Intuit.Dalvevik.Wte.Service.Outline {
    /// <summary>
    /// Generic object that contains results when dialog is involved
     /// </summary>
    public class GenericStepResult {
        /// <summary>
        /// Constructor which sets default properties
        /// </summary>
        public GenericStepResult() {
            this.Handled = false;
            // Starts as an empty location rather than null, so readers can call IsEmpty without a
            // null check.
            this.GenericLocation = new EZStepLocation();
            // Defaults to continuing; only a dialog that cancels needs to set this to false.
            this.Resume = true;
        }

        /// <summary>
        /// Is this true, that the dialog, if any, has processed the event, and it can be ignored
        /// </summary>
        public bool Handled {
            get;
            set;
        }

        /// <summary>
        /// Where to continue
        /// </summary>
        public EZStepLocation GenericLocation {
            get;
            set;
        }

        /// <summary>
        /// If dialog is involved, did the user tell us to continue or cancel out
        /// </summary>
        public bool Resume {
            get;
            set;
        }
    }
}
