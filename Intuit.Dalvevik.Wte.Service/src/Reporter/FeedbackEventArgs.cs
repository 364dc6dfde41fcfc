using System;
using Intuit.Dalvevik.Wte.Service.Reporter;

namespace Intuit.Dalvevik.Wte.Service.Reporter
{
    /// <summary>
    /// Provides arguments for various feedback events.
    /// </summary>
    public class FeedbackEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the FeedbackEventArgs class.
        /// </summary>
        /// <param name="context">The context to consider when getting or setting information.</param>
        public FeedbackEventArgs(FeedbackStartContext context)
        {
            // The start context is fixed at construction because it has no setter. The constructor
            // does not check it for null.
            myStartContext = context;
        }

        /// <summary>
        /// Gets the context of the Feedback start event.
        /// </summary>
        public FeedbackStartContext StartContext
        {
            get
            {
                return myStartContext;
            }
        }

        /// <summary>
        /// Gets or sets the help context.
        /// </summary>
        public HelpContext HelpContext
        {
            // HelpContext stays null unless a handler or the raiser assigns it after construction.
            get { return myHelpContext; }
            set { myHelpContext = value; }
        }

        /// <summary>
        /// Contains the start context of the Feedback.
        /// </summary>
        private FeedbackStartContext myStartContext;

        /// <summary>
        /// Contains the help context of the Help.
        /// </summary>
        private HelpContext myHelpContext;
    }
}
