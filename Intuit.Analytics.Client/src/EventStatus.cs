namespace Intuit.Analytics.Client.Internal.Helper
{
    /// <summary>
    /// Status values of cached events.
    /// </summary>
    internal class EventStatus
    {
        /// <summary>
        /// Events with this status are the only ones selected for upload and age expiry.
        /// </summary>
        public static readonly string QUEUED = "QUEUED";
    }
}
