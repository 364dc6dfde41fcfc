/*
 * Points the analytics database at a file, registers the application and queues three events
 * across two new sessions through Record. Each event is stored as JSON with status QUEUED. It then
 * fetches the outbound batch, prints its event ids, the indented payload and the user agent, and
 * deletes those ids. The client library's log output reaches the console through ConsoleLog, which
 * is set first so that logging from the database calls is visible.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Intuit.Analytics.Client;
using Intuit.Analytics.Client.Internal.BusinessObjects;
using Intuit.Analytics.Client.Internal.Database;
using Intuit.Analytics.Client.Internal.Helper;
using Newtonsoft.Json.Linq;

namespace Examples
{
    /// <summary>Caches a system-profile event and two others of one application in two sessions, prints the
    /// outbound payload and the user agent, then deletes the sent events: the next payload is empty.</summary>
    static class AnalyticsExample
    {
        class ConsoleLog : ILog
        {
            public void Info(string message) { Console.WriteLine("[info] " + message); }
            public void Debug(string message) { Console.WriteLine("[debug] " + message); }
            public void Error(string message) { Console.WriteLine("[error] " + message); }
            public void Error(string message, Exception exception) { Console.WriteLine("[error] " + message + " " + exception); }
        }

        public static void Run(string[] args)
        {
            Logger.AppLogger = new ConsoleLog();
            // The optional first argument names the database file; without it, a file in the temp
            // folder is used. GetFullPath turns a relative name into an absolute path against the
            // current directory.
            DBHelper.SetAnalyticsDBFileName(Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "analytics-example.sqlite")));
            DBHelper db = DBHelper.Instance();
            // The returned id is stored on every event so each one is tied to this application.
            int appId = db.InsertOrRetrieveApplication(new Application { name = "the product", version = "1.0" });
            // Both sessions get new GUIDs, so each run adds two sessions. The first session
            // carries two events and the second carries one.
            var first = new SessionInternal { session_id = Guid.NewGuid().ToString(), start_time = DateTime.UtcNow };
            var second = new SessionInternal { session_id = Guid.NewGuid().ToString(), start_time = DateTime.UtcNow };
            // The system profile is collected with an empty dictionary of extra attributes, and
            // its result becomes the event's attributes.
            Record(db, appId, first, "SystemProfile", SystemProfileEvent.CollectSystemProfileAttributes(new Dictionary<string, object>()));
            Record(db, appId, first, "ReturnOpened", new Dictionary<string, object> { { "FormCount", 3 } });
            Record(db, appId, second, "ReturnFiled", new Dictionary<string, object> { { "Filing", "electronic" } });

            PayloadAndEvent outbound = db.GetOutboundJSONData();
            Console.WriteLine("Outbound payload (event ids " + string.Join(", ", outbound.eventIds) + "):");
            // JToken.Parse re-reads the payload so it prints indented; this requires the payload
            // to be valid JSON.
            Console.WriteLine(JToken.Parse(outbound.payload));
            Console.WriteLine("User agent: " + HttpUserAgent.Instance.Text);

            db.DeleteEvents(outbound.eventIds);
            // A null result from GetOutboundJSONData prints as "empty".
            Console.WriteLine("Next payload after deleting the sent events: " + (db.GetOutboundJSONData() == null ? "empty" : "not empty"));
        }

        static void Record(DBHelper db, int appId, SessionInternal session, string name, IDictionary<string, object> attributes)
        {
            // On every call the session is serialized to JSON and handed to
            // InsertOrRetrieveSession for its id. The event's name, time and attributes are
            // serialized into JSONData.
            db.InsertEvent(new EventTable
            {
                AppId = appId,
                SessionId = db.InsertOrRetrieveSession(CommonHelper.ObjectToJson(session)),
                JSONData = CommonHelper.ObjectToJson(new Event { name = name, time = DateTime.UtcNow, attributes = attributes }),
                CreatedTime = DateTime.UtcNow,
                Status = EventStatus.QUEUED
            });
        }
    }
}
