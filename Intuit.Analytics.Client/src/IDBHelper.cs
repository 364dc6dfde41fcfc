/*
 * Storage contract of the event cache: events go in, leave as a JSON payload with their ids for
 * DeleteEvents, and applications and sessions resolve to int row ids.
 */
using Intuit.Analytics.Client.Internal.BusinessObjects;
using Intuit.Analytics.Client.Internal.Database;

namespace Intuit.Analytics.Client.Internal.Helper
{
    internal interface IDBHelper
    {
        int InsertEvent(EventTable eventTable);
        void DeleteEvents(int[] eventIds);
        PayloadAndEvent GetOutboundJSONData();
        int InsertOrRetrieveApplication(Application application);
        int InsertOrRetrieveSession(string value);
    }
}
