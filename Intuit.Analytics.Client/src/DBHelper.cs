/*
 * Keeps a local SQLite cache of analytics data, where applications, sessions and events are stored
 * as JSON text rows and events point to the other tables by integer id. Instance() builds the
 * single object and, on first use, creates the file with its four tables and a schema-version row.
 * Callers register an app row and a session row to get the ids an event row needs.
 * GetOutboundJSONData then purges old or surplus events and groups the queued ones by app and
 * session into one JSON payload. The event ids it returns are later passed to DeleteEvents or
 * MarkErrorEvents. Every method opens its own connection on the same path, and the public writers
 * take the same lock on the instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using Intuit.Analytics.Client.Internal.BusinessObjects;
using Intuit.Analytics.Client.Internal.Database;
using SQLite;

namespace Intuit.Analytics.Client.Internal.Helper
{
    /// <summary>
    /// Process-wide singleton behind IDBHelper; the constructor is private, so Instance() is the
    /// only way to obtain it.
    /// </summary>
    internal class DBHelper : IDBHelper
    {
        #region Defines

        //Schema version - this needs to be incremented when there's any dynamic code update in DB with respect to data modification
        private static readonly string SCHEMA_VERSION = "SchemaVersion";
        /// <summary>
        /// Written to the metadata table when the file is created and compared on later startups; a
        /// mismatch is only logged, and no tables are changed.
        /// </summary>
        private static readonly string SCHEMA_VERSION_VALUE = "1.0";

        #endregion

        #region Member variables

        /// <summary>
        /// Assigned once, inside the padlock, so concurrent first calls to Instance() build a
        /// single object.
        /// </summary>
        private static DBHelper instance = null;
        private static readonly object padlock = new object();

        /// <summary>
        /// Fixed when the object is built from the static folder and the file name in effect at
        /// that moment; being readonly, it never follows later changes to dbFileName.
        /// </summary>
        private readonly string AnalyticsDBPath = Path.Combine(SystemDBPath, dbFileName);
        /// <summary>
        /// Resolves to a two-level folder under the per-user roaming application data directory,
        /// shared by every instance in the process.
        /// </summary>
        private static readonly string SystemDBPath =  Path.Combine( Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Intuit"+Path.DirectorySeparatorChar+"Analytics");
        /// <summary>
        /// Left writable so SetAnalyticsDBFileName can replace it; the new name only matters if it
        /// is set before the first Instance() call.
        /// </summary>
        private static string dbFileName = "analytics.sqlite";

        #endregion

        #region Constructor

        private DBHelper()
        {

            // Recomputes the same path as the field initializer, so the file name at construction
            // is the one used for this object's whole lifetime.
            AnalyticsDBPath = Path.Combine(SystemDBPath,dbFileName);
            
            
        }

        #endregion

        #region Singleton .NET 4-compatible Instance method

        /// <summary>
        /// The Instance of class DBHelper.
        /// </summary>
        public static DBHelper Instance()
        {
            // Construction and CreateDatabase both run inside the lock, so no caller can receive
            // the instance before its file and tables exist.
            lock (padlock)
            {
                if (instance == null)
                {
                    instance = new DBHelper();

                    // The instance is assigned before this call, so if CreateDatabase throws,
                    // later calls return the same object without running it again.
                    instance.CreateDatabase();
                }

                return instance;
            }
        }

        #endregion

        #region IDBHelper Methods

        /// <summary>
        /// This method will open the database in case database exist else create one.
        /// </summary>
        private void CreateDatabase()
        {
            Logger.Info(String.Format("Data schema version: {0}", SCHEMA_VERSION_VALUE));

            lock(this)
            {
                // Only the presence of the file decides the branch: an existing file is assumed to
                // already hold its tables, and only its schema row is read.
                if (!File.Exists(AnalyticsDBPath))
                {
                    if (!Directory.Exists(SystemDBPath))
                    {
                        Directory.CreateDirectory(SystemDBPath);
                    }

                    // Opening a connection on a missing path creates the file, which is why the
                    // directory must exist first.
                    using (var db = new SQLiteConnection(AnalyticsDBPath))
                    {

                        // The tables are created before the insert below, which needs
                        // MetaDataTable to exist.
                        db.CreateTable<MetaDataTable>();
                        db.CreateTable<AppTable>();
                        db.CreateTable<SessionTable>();
                        db.CreateTable<EventTable>();

                        MetaDataTable metaDataTable = new MetaDataTable
                        {
                            Name = SCHEMA_VERSION,
                            Value = SCHEMA_VERSION_VALUE
                        };

                        db.Insert(metaDataTable);
                    }
                }
                else
                {
                    // Throws when there is no SchemaVersion row, and that exception propagates out
                    // of Instance().
                    string schemaVersion = GetSchemaVersion();
                    // A different stored version is only logged; the existing data is kept and
                    // used as it is.
                    if (!schemaVersion.Equals(SCHEMA_VERSION_VALUE))
                    {
                        Logger.Info(String.Format("Different stored schema: {0}", schemaVersion));
                    }
                }
            }
        }

        /// <summary>
        /// This method returns the schema version from Metadata table
        /// </summary>
        /// <returns>Schema version</returns>
        private string GetSchemaVersion()
        {
            using(var db = new SQLiteConnection(AnalyticsDBPath))
            {
                // Takes the first row named SchemaVersion; any further rows with that name are
                // ignored.
                MetaDataTable m = db.Table<MetaDataTable>().Where(x => x.Name.Equals(SCHEMA_VERSION)).FirstOrDefault();
                if(m != null)
                {
                    return m.Value;
                }
                else
                {
                    throw new Exception("Data schema version is not found in local cache.");
                }
            }
        }

        /// <summary>
        /// Insert data into Events table
        /// </summary>
        /// <param name="eventTable"></param>
        public int InsertEvent(EventTable eventTable)
        {
            // The insert runs in a transaction under the instance lock; the id is read from
            // eventTable after Insert, so it reflects the key the insert gave the object, and
            // stays 0 if none was set.
            lock(this)
            {
                using (var db = new SQLiteConnection(AnalyticsDBPath))
                {
                    int eventId = 0;
                    db.RunInTransaction(() =>
                    {
                        db.Insert(eventTable);
                        eventId = eventTable.EventId;
                    });

                    return eventId;
                }
            }
        }

        /// <summary>
        /// Delete Events from the cache. This method will be called after the events have been successfully sent to the server.
        /// </summary>
        public void DeleteEvents(int[] eventIds)
        {

            // Null or empty input returns before any connection is opened, so a null eventIds from
            // a payload can be passed straight through.
            if(eventIds == null || eventIds.Length == 0)
            {
                return;
            }

            lock(this)
            {
                using (var db = new SQLiteConnection(AnalyticsDBPath))
                {
                    // Matching rows are loaded and then deleted one at a time on the same
                    // connection; ids with no row are simply skipped.
                    var result =
                        (from v in db.Table<EventTable>() 
                         where eventIds.Contains(v.EventId) 
                         select v);
                    foreach (var item in result)
                    {
                        db.Delete(item);
                    }
                }
            }
        }

        /// <summary>
        /// This method retrieves the queued events from the cache (EventTable), grouped by application and session,
        /// and returns them as a JSON payload together with the identifiers of the included events.
        /// </summary>
        public PayloadAndEvent GetOutboundJSONData()
        {
            // The whole build, purge included, holds the instance lock, so inserts, deletes and
            // status updates from other threads wait until the payload is complete.
            lock(this)
            {
                Logger.Info("Before purging events!");
                // Purging first means expired and over-limit events never reach the payload.
                PurgeEvents();
                IDictionary<AppTable, List<EventTable>> result = GetAppEventData();
                // A null return, rather than an empty payload, tells the caller there is nothing
                // to send.
                if(result == null || result.Count == 0)
                {
                    return null;
                }

                // An array of all the payloads to be printed
                DataCaptureRequest[] payload = new DataCaptureRequest[result.Count];

                //eventIds is an optional parameter to identify the events
                int[] eventIds = null;
                // Accumulates ids across all apps; eventIds is reset from this list after each app
                // that has events, so it ends up holding every sent id, or stays null if no app
                // had events.
                List<int> sentEventIds = new List<int>();
                PayloadAndEvent payloadAndEvent = new PayloadAndEvent();
                
                // for each distinct app
                int payloadIndex = 0;
                foreach(AppTable at in result.Keys)
                {
                    DataCaptureRequest dataCapture = new DataCaptureRequest();
                    dataCapture.data_version = Config.Instance().DataVersion;

                    payload[payloadIndex] = dataCapture;
                    // The app row's stored JSON is turned back into an Application object for the
                    // request.
                    Application a = CommonHelper.JsonToObject<Application>(at.JSONData);
                    dataCapture.application = a;
                    List<EventTable> events = null;
                    
                    result.TryGetValue(at, out events);
                    if(events != null && events.Count > 0)
                    {
                        // we need a dictionary for session-event pairs
                        IDictionary<string, List<EventTable>> sessionEvents = new Dictionary<string,List<EventTable>>();
                        foreach(EventTable e in events)
                        {
                            // Events are grouped by the session's stored JSON text rather than by
                            // SessionId; because InsertOrRetrieveSession reuses rows with
                            // identical text, each distinct session normally maps to one group.
                            string s = GetSessionData(e.SessionId);
                            List<EventTable> eList = null;
                            if(sessionEvents.ContainsKey(s))
                            {
                                sessionEvents.TryGetValue(s, out eList);
                                if(eList != null)
                                {
                                    eList.Add(e);
                                }
                            }
                            else
                            {
                                eList = new List<EventTable>();
                                eList.Add(e);
                                sessionEvents.Add(s, eList);
                            }
                        }
                       
                        // One Data entry per distinct session; sizing from the grouping leaves no
                        // empty slots in the array.
                        Data[] dataArray = new Data[sessionEvents.Count];
                        int dataArrayIndex = 0;
                        foreach (string s in sessionEvents.Keys)
                        {
                            dataArray[dataArrayIndex] = new Data();
                            dataArray[dataArrayIndex].session = CommonHelper.JsonToObject<SessionInternal>(s);
                            List<EventTable> eList = null;
                            sessionEvents.TryGetValue(s, out eList);
                            if(eList != null)
                            {
                                List<Event> eventArray = new List<Event>();
                                foreach(EventTable e in eList)
                                {
                                    eventArray.Add(CommonHelper.JsonToObject<Event>(e.JSONData));
                                    // An id is recorded only when its event is added to the
                                    // payload, so the returned ids match exactly the events that
                                    // were serialised.
                                    sentEventIds.Add(e.EventId);
                                }
                                dataArray[dataArrayIndex].events = eventArray.ToArray();
                            }
                            dataArrayIndex++;
                        }
                        dataCapture.data = dataArray;
                        eventIds = sentEventIds.ToArray();
                    }
                    payloadIndex++;
                }
                
                string payLoadString = String.Empty;
                if (payload != null && payload.Length > 0)
                {
                    // All per-app requests are serialised together as one JSON array.
                    payLoadString = CommonHelper.ObjectToJson<DataCaptureRequest[]>(payload);
                }

                payloadAndEvent.payload = payLoadString;
                payloadAndEvent.eventIds = eventIds;

                return payloadAndEvent;
            }
            
        }

        /// <summary>
        /// Insert application details into db
        /// </summary>
        /// <param name="application"></param>
        public int InsertOrRetrieveApplication(Application application)
        {
            // Scans every AppTable row and compares its JSON with the serialised application,
            // ignoring case. The first match's AppId is returned; otherwise a new row is inserted
            // in the same transaction and its key is returned. For example, registering the same
            // application twice yields the same id and leaves one row.
            lock(this)
            {
                using (var db = new SQLiteConnection(AnalyticsDBPath))
                {
                    int appId = -1;
                    db.RunInTransaction(() =>
                    {
                        TableQuery<AppTable> tq = db.Table<AppTable>();
                        bool exists = false;
                        foreach (var item in tq)
                        {
                            if (item.JSONData.Equals(CommonHelper.ObjectToJson<Application>(application), StringComparison.OrdinalIgnoreCase))
                            {
                                appId = item.AppId;
                                exists = true;
                                break;
                            }
                        }
                        if (!exists)
                        {
                            var obj = new AppTable()
                            {
                                JSONData = CommonHelper.ObjectToJson<Application>(application)
                            };
                            db.Insert(obj);
                            appId = obj.AppId;
                        }
                    });

                    return appId;
                }
            }
        }

        /// <summary>
        /// This method will return the session data against the sessionId from the DB.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        private String GetSessionData(int sessionId)
        {
            // Returns the session's stored JSON text, or null when no row has this id; it runs
            // inside the caller's lock and takes none itself.
            using (var db = new SQLiteConnection(AnalyticsDBPath))
            {
                SessionTable session = db.Table<SessionTable>().Where(x => x.SessionId == sessionId).FirstOrDefault();
                if (session != null)
                {
                    return session.JSONData;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Retrieve or Insert records into Session table and returns the Unique Session Identifier.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int InsertOrRetrieveSession(String value)
        {
            // Unlike the application lookup, this comparison is exact and case-sensitive. The scan
            // runs outside the transaction, and only the insert of a new row is transactional; -1
            // is returned if no key is assigned.
            lock(this)
            {
                using (var db = new SQLiteConnection(AnalyticsDBPath))
                {
                    TableQuery<SessionTable> session = db.Table<SessionTable>();
                    foreach (var item in session)
                    {
                        if (item.JSONData.Equals(value))
                        {
                            return item.SessionId;
                        }
                    }

                    int sessionId = -1;
                    db.RunInTransaction(() =>
                    {
                        var obj = new SessionTable()
                        {
                            JSONData = value
                        };
                        db.Insert(obj);
                        sessionId = obj.SessionId;
                    });
                    return sessionId;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This method will print all the table inside the database.
        /// </summary>
        public void PrintDBContents()
        {
            // Logs the contents of each table through Logger, and any exception is logged and
            // swallowed. The early return on an empty session table only skips that table, since
            // it is printed last.
            using (var db = new SQLiteConnection(AnalyticsDBPath))
            {
                try
                {
                    Logger.Info("MetaData table content: ");
                    TableQuery<MetaDataTable> metaData = db.Table<MetaDataTable>();

                    Logger.Info("Metadata props count: " + metaData.Count());
                    foreach (var item in metaData)
                    {
                        Logger.Info(String.Format("prop: {0} = {1}", item.Name, item.Value));
                    }

                    Logger.Info("App table content: ");
                    TableQuery<AppTable> application = db.Table<AppTable>();
                    Logger.Info("App table count: " + application.Count());
                    foreach (var item in application)
                    {
                        Logger.Info("App table contents are: " + item.AppId + ":" + item.JSONData);
                    }

                    Logger.Info("Event table content: ");
                    TableQuery<EventTable> eventData = db.Table<EventTable>();
                    if(eventData.Count() == 0)
                    {
                        Logger.Info("No data in the event table!");
                    }
                    foreach (var item in eventData)
                    {
                        Logger.Info("Event table contents are: " + item.EventId + ":" + item.AppId + ":" + item.JSONData + ":" + item.CreatedTime);
                    }

                    Logger.Info("Session table content: ");
                    TableQuery<SessionTable> session = db.Table<SessionTable>();
                    if(session.Count() == 0)
                    {
                        Logger.Info("No data in the session table!");
                        return;
                    }
                    foreach (var item in session)
                    {
                        Logger.Info("Session table contents are: " + item.SessionId + ":" + item.JSONData);
                    }
                }
                catch(Exception e)
                {
                    Logger.Info("Error printing records " + e.ToString());
                }
            }
        }

        /// <summary>
        /// This method will return the list of AppTable associated with the EventClass.
        /// </summary>
        /// <returns></returns>
        private IDictionary<AppTable, List<EventTable>> GetAppEventData()
        {
            // Selects at most UploadLimit queued events, newest first by CreatedTime. Events whose
            // status was replaced, for example by MarkErrorEvents, are never selected again.
            using (var db = new SQLiteConnection(AnalyticsDBPath))
            {
                TableQuery<EventTable> s = db.Table<EventTable>().Where(b => b.Status.Equals(EventStatus.QUEUED)).OrderByDescending(a => a.CreatedTime).Take(Config.Instance().UploadLimit);
                if (s == null || s.Count() == 0)
                {
                    Logger.Info("Retrieving events - No event from the cache is found");
                    return null;
                }

                IDictionary<AppTable, List<EventTable>> _appEvents = new Dictionary<AppTable, List<EventTable>>();
                foreach (var item in s)
                {
                    // Each event's AppId selects its AppTable row, which becomes the key that
                    // groups that app's events in the returned dictionary.
                    var appRow = db.Table<AppTable>().Where(a => a.AppId == item.AppId).SingleOrDefault();

                    List<EventTable> list = null;
                    if (_appEvents.ContainsKey(appRow))
                    {
                        _appEvents.TryGetValue(appRow, out list);
                        if (list != null)
                        {
                            list.Add(item);
                        }
                    }
                    else
                    {
                        list = new List<EventTable>();
                        list.Add(item);
                        _appEvents.Add(appRow, list);
                    }
                }
                return _appEvents;
            }
        }

        /// <summary>
        /// This function will purge the events from the cache as per the policy.
        /// </summary>
        private void PurgeEvents()
        {
            // Runs two passes. First, when ExpireAfterSeconds is positive, queued events created
            // before now minus that many seconds (a UTC cutoff) are deleted. Then, if the total
            // row count exceeds MaxEventsStored, the oldest surplus rows go; for example, 120 rows
            // with a limit of 100 deletes the 20 with the earliest CreatedTime.
            using (var db = new SQLiteConnection(AnalyticsDBPath))
            {
                int expireTimeInSeconds = Config.Instance().ExpireAfterSeconds;
                // Zero or a negative value turns off age-based expiry entirely.
                if (expireTimeInSeconds > 0)
                {
                    DateTime expiryCutoff = DateTime.UtcNow.AddSeconds(-expireTimeInSeconds);
                    var result = db.Table<EventTable>().Where(a => a.CreatedTime < expiryCutoff && a.Status.Equals(EventStatus.QUEUED));
                    foreach (var item in result)
                    {
                        db.Delete(item);
                    }
                }

                //get Events Count
                int eventsCount = db.Table<EventTable>().Count();

                // Counted after the expiry pass, so rows already expired no longer count toward
                // the limit.
                int numOfRecordsToBeDeleted = eventsCount - Config.Instance().MaxEventsStored;
                if (numOfRecordsToBeDeleted > 0)
                {
                    // The count limit covers events of every status and removes the oldest rows
                    // first, so the newest events are kept.
                    var result = db.Table<EventTable>().OrderBy(a => a.CreatedTime).Take(numOfRecordsToBeDeleted);
                    foreach (var item in result)
                    {
                        db.Delete(item);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the errored out events
        /// </summary>
        /// <param name="eventIds"></param>
        public void MarkErrorEvents(int[] eventIds, int httpStatus)
        {
            // Null or empty input returns without touching the database.
            if (eventIds == null || eventIds.Length == 0)
            {
                return;
            }

            lock (this)
            {
                using (var db = new SQLiteConnection(AnalyticsDBPath))
                {
                    var result =
                        (from v in db.Table<EventTable>()
                         where eventIds.Contains(v.EventId)
                         select v);
                    foreach (var item in result)
                    {
                        // The status becomes the HTTP code as text, e.g. 500 becomes "500", which
                        // takes the event out of the QUEUED set. It is then neither resent nor
                        // expired by age, and only the count limit in PurgeEvents can remove it.
                        item.Status = httpStatus.ToString();
                        db.Update(item);
                    }
                }
            }
        }
        #endregion

        #region Test platform helper methods
        /// <summary>
        /// Test platform utility method
        /// </summary>
        /// <param name="fileName"></param>
        internal static void SetAnalyticsDBFileName(String fileName)
        {
            // Affects only an instance built afterwards, because the path is fixed at construction
            // and the singleton is created once.
            dbFileName = fileName;
        }
        #endregion
    }
}
