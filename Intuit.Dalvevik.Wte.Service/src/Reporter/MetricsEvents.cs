using System;
using System.Collections.Generic;

namespace Intuit.Dalvevik.Wte.Service.Reporter
{
    #region MetricsEventConst
    /// <summary>
    /// Contains constants for event names and arguments.
    /// </summary>
    public class MetricsEventConst
    {
        /// <summary>
        /// Contains the name of the event raised to indicate whether to send diagnostic\privacy data.
        /// </summary>
        public const string SendMetricsInfoToggleSwitch = "Intuit.Dalvevik.Wte.Service.Reporter.SendMetricsInfo";
    }
    #endregion

    #region MetricsEventArgs
    /// <summary>
    /// Metrics package event arguments.
    /// </summary>
    public class MetricsEventArgs : EventArgs
    {
        /// <summary>
        /// Instantiates the MetricsEvent class.
        /// </summary>
        /// <param name="context">Contains information about the event.</param>
        public MetricsEventArgs(MetricsEventContext context)
        {
            // The context is stored as given. A null context is accepted and has to be checked by
            // consumers.
            Context = context;
        }

        /// <summary>
        /// Gets or sets the event context.
        /// </summary>
        public MetricsEventContext Context { get; set; }
    }
    #endregion

    #region MetricsEventContext
    /// <summary>
    /// Contains information about an event to be raised.
    /// </summary>
    public class MetricsEventContext
    {
        #region Constants

		/// <summary>
		/// Contains the name of the metrics event.
		/// </summary>
		public const string MetricsEvent = "Intuit.Dalvevik.Map.MetricsEvent";

		#endregion
		#region Public Data Members

		/// <summary>
		/// A dictionary containing metrics event context.
		/// </summary>
		public IDictionary<string, string> EventDetails;

        #endregion

        /// <summary>
        /// Instantiates the MetricsEventContext class.
        /// </summary>
        /// <param name="eventName">The name of the event being sent to metrics.</param>
        public MetricsEventContext(string eventName)
        {
            // EventDetails always starts as an empty dictionary, so callers can add keys without a
            // null check. The field is public, though, and can later be replaced with null.
            EventDetails = new Dictionary<string, string>();
            EventName = eventName;
            // By default the event follows the user's metrics preferences. Setting ForceSend to
            // true asks for those preferences to be overridden.
            ForceSend = false;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the event name.
        /// </summary>
        public string EventName { get; set; }

        /// <summary>
        /// Gets or sets if sending this event should override the preferences.
        /// </summary>
        public bool ForceSend { get; set;}

        #endregion
    }
    #endregion
}
