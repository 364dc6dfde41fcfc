/*
 * Tests the analytics client's SQLite event cache (DBHelper), its system profile, its user agent
 * and how Logger forwards to the host's log. Each test instance gets its own temporary database
 * file and a list that collects every log line. Open resets the DBHelper singleton so that each
 * test reads and writes only its own file. The constructor installs the list logger, and Dispose
 * removes it and deletes the file. Tests that change the process-wide Config save its values first
 * and restore them in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Intuit.Analytics.Client;
using Intuit.Analytics.Client.Internal.BusinessObjects;
using Intuit.Analytics.Client.Internal.Database;
using Intuit.Analytics.Client.Internal.Helper;
using SQLite;
using Xunit;

namespace Tests.Analytics
{
    // One class: DBHelper, Config and Logger are process-wide singletons, so these tests run one at a time.
    public class AnalyticsTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets a fresh GUID-named
        /// file, which Dispose deletes.
        /// </summary>
        readonly string file = Path.Combine(Path.GetTempPath(), "analytics-" + Guid.NewGuid() + ".sqlite");
        readonly List<string> log = new List<string>();

        /// <summary>
        /// Records each level's message into the shared list; the overload with an exception
        /// appends that exception's message after a space, so tests can match on both parts.
        /// </summary>
        class ListLog : ILog
        {
            readonly List<string> lines;
            public ListLog(List<string> lines) { this.lines = lines; }
            public void Info(string message) { lines.Add(message); }
            public void Debug(string message) { lines.Add(message); }
            public void Error(string message) { lines.Add(message); }
            public void Error(string message, Exception exception) { lines.Add(message + " " + exception.Message); }
        }

        public AnalyticsTests() { Logger.AppLogger = new ListLog(log); }

        public void Dispose()
        {
            Logger.AppLogger = null;
            // File.Delete does nothing when the file was never created, as happens in tests that
            // fail before opening it.
            File.Delete(file);
        }

        // The singleton fixes its file on first Instance(); a test starts it afresh on its own file.
        DBHelper Open()
        {
            // Clears the private static "instance" field so the next Instance() builds a new
            // helper. The order matters: reset, then set the file name, then call Instance.
            // Without the reset, a helper left by an earlier test would keep using that test's
            // file.
            typeof(DBHelper).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            DBHelper.SetAnalyticsDBFileName(file);
            return DBHelper.Instance();
        }

        /// <summary>
        /// Inserts a QUEUED event whose CreatedTime lies ageSeconds in the past (7200 gives two
        /// hours ago) and returns the id that InsertEvent assigns.
        /// </summary>
        static int Add(DBHelper db, int appId, int sessionId, string name, double ageSeconds = 0)
        {
            return db.InsertEvent(new EventTable
            {
                AppId = appId,
                SessionId = sessionId,
                JSONData = CommonHelper.ObjectToJson(new Event { name = name }),
                CreatedTime = DateTime.UtcNow.AddSeconds(-ageSeconds),
                Status = EventStatus.QUEUED
            });
        }

        /// <summary>
        /// Serializes a session that carries only session_id; as the last test shows, the same id
        /// string yields the same row id.
        /// </summary>
        static int Session(DBHelper db, string id)
        {
            return db.InsertOrRetrieveSession(CommonHelper.ObjectToJson(new SessionInternal { session_id = id }));
        }

        /// <summary>
        /// Flattens the outbound payload (requests, then data groups, then events) into sorted
        /// event names; a null outbound, meaning nothing is queued, gives an empty array.
        /// </summary>
        static string[] Names(DBHelper db)
        {
            var outbound = db.GetOutboundJSONData();
            return outbound == null ? new string[0] : CommonHelper.JsonToObject<DataCaptureRequest[]>(outbound.payload)
                .SelectMany(r => r.data).SelectMany(d => d.events).Select(e => e.name).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void EventCacheGroupsQueuedEventsByApplicationAndSessionUntilSent()
        {
            var db = Open();
            int app1 = db.InsertOrRetrieveApplication(new Application { name = "one", version = "1" });
            int app2 = db.InsertOrRetrieveApplication(new Application { name = "two", version = "2" });
            int s1 = Session(db, "s1"), s2 = Session(db, "s2");
            // The event marked with error 500 on the next line is left out of the payload. So app
            // "one" gets two session groups (s1 with a and b, s2 with c), while app "two" gets
            // only s1 with d.
            int a = Add(db, app1, s1, "a"), b = Add(db, app1, s1, "b"), c = Add(db, app1, s2, "c"), d = Add(db, app2, s1, "d");
            db.MarkErrorEvents(new[] { Add(db, app2, s2, "failed") }, 500);

            var outbound = db.GetOutboundJSONData();
            var requests = CommonHelper.JsonToObject<DataCaptureRequest[]>(outbound.payload).OrderBy(r => r.application.name).ToArray();
            Assert.Equal(new[] { "one", "two" }, requests.Select(r => r.application.name));
            Assert.All(requests, r => Assert.Equal("1.0", r.data_version));
            Assert.Equal(new[] { "s1:a,b", "s2:c" }, requests[0].data.Select(x => x.session.session_id + ":" + string.Join(",", x.events.Select(e => e.name).OrderBy(n => n))).OrderBy(x => x));
            Assert.Equal("s1", requests[1].data.Single().session.session_id);
            Assert.Equal(new[] { a, b, c, d }, outbound.eventIds.OrderBy(i => i));

            // After three events are deleted and d is marked as an error, no queued event remains,
            // so there is nothing to send and the result is null.
            db.DeleteEvents(new[] { a, b, c });
            db.MarkErrorEvents(new[] { d }, 503);
            Assert.Null(db.GetOutboundJSONData());
        }

        [Fact]
        public void SystemProfileHoldsThisMachinesValuesAndLeavesOutWhatItHasNot()
        {
            // The profile is built from this machine; the test checks only that the OS edition is
            // known, RAM is positive, the processor count matches, and the four listed keys are
            // absent.
            var profile = SystemProfileEvent.CollectSystemProfileAttributes(new Dictionary<string, object>());
            Assert.DoesNotContain("Unknown", (string)profile["OSEdition"]);
            Assert.True(double.Parse((string)profile["PhysicalRamInMB"], CultureInfo.InvariantCulture) > 0);
            Assert.Equal(Environment.ProcessorCount.ToString(CultureInfo.InvariantCulture), profile["ProcessorCount"]);
            foreach (var absent in new[] { "WindowsInstallerVersion", "DotNet4Version", "MediaCenterIdentity", "WindowsExperienceBaseScore" })
                Assert.False(profile.ContainsKey(absent), absent);
        }

        [Fact]
        public void UserAgentNamesProductProcessRuntimeAndOs()
        {
            // Whitespace is stripped because the agent carries the OS as a single token, and the
            // result is regex-escaped before it goes into the pattern. Expected order:
            // client/version, process/optional version, .Net/version, OS/version, then a
            // parenthesized part.
            var os = string.Concat(EnvironmentInfo.Instance.WindowsDisplayName.Where(ch => !char.IsWhiteSpace(ch)));
            Assert.Matches(@"^Intuit\.Analytics\.Client/[\d.]+ \S+/\S* \.Net/[\d.]+ " + System.Text.RegularExpressions.Regex.Escape(os) + @"/[\d.]+ \(.*\)$", HttpUserAgent.Instance.Text);
        }

        [Fact]
        public void LoggerForwardsTheDatabaseContentsToTheHostsLog()
        {
            var db = Open();
            db.InsertOrRetrieveApplication(new Application { name = "one" });
            // With one application row and an empty event table, the dump yields the schema
            // property, the app row and the empty-table line.
            db.PrintDBContents();
            Assert.Contains("prop: SchemaVersion = 1.0", log);
            Assert.Contains(log, l => l.StartsWith("App table contents are: 1:") && l.Contains("\"one\""));
            Assert.Contains("No data in the event table!", log);
        }

        /// <summary>
        /// Events are aged 7200, 120 and 60 seconds. An expiry of 3600 drops "old". A store limit
        /// of 2 drops the oldest, "old". An upload limit of 2 sends only "mid" and "new" but keeps
        /// "old", so 3 rows remain. An expiry of 0 purges nothing in the rows shown.
        /// </summary>
        [Theory]
        [InlineData(3600, 1000, 100, "mid,new", 2)] // queued events older than the expiry go
        [InlineData(0, 2, 100, "mid,new", 2)]       // past the count limit the oldest go
        [InlineData(0, 1000, 2, "mid,new", 3)]      // one upload takes the newest queued events
        public void PurgeAndUploadLimitShapeThePayload(int expireAfterSeconds, int maxEventsStored, int uploadLimit, string expected, int kept)
        {
            var config = Config.Instance();
            // Config is a process-wide singleton; restoring it in finally keeps a failed assertion
            // from changing the limits seen by other tests.
            var saved = new[] { config.ExpireAfterSeconds, config.MaxEventsStored, config.UploadLimit };
            try
            {
                var db = Open();
                int app = db.InsertOrRetrieveApplication(new Application { name = "one" }), session = Session(db, "s");
                Add(db, app, session, "old", 7200);
                Add(db, app, session, "mid", 120);
                Add(db, app, session, "new", 60);
                config.ExpireAfterSeconds = expireAfterSeconds;
                config.MaxEventsStored = maxEventsStored;
                config.UploadLimit = uploadLimit;
                Assert.Equal(expected, string.Join(",", Names(db)));
                // The second read uses no expiry and a limit large enough to show every stored
                // row, so a purged row would show up as a lower count.
                config.ExpireAfterSeconds = 0;
                config.UploadLimit = 100;
                Assert.Equal(kept, Names(db).Length); // purged rows are gone for good
            }
            finally
            {
                config.ExpireAfterSeconds = saved[0];
                config.MaxEventsStored = saved[1];
                config.UploadLimit = saved[2];
            }
        }

        [Theory]
        [InlineData("1.0", null)]
        [InlineData("0.9", "Different stored schema: 0.9")]
        public void ExistingFileKeepsItsEventsAndReportsAnotherSchema(string stored, string expectedLog)
        {
            var db = Open();
            Add(db, db.InsertOrRetrieveApplication(new Application { name = "one" }), Session(db, "s"), "kept");
            // The schema version is rewritten behind the helper's back so that the next Open reads
            // it from the existing file.
            using (var conn = new SQLiteConnection(file))
                conn.Execute("UPDATE MetaDataTable SET Value = ? WHERE Name = ?", stored, "SchemaVersion");
            // Cleared so that only messages from the reopen count. With stored "1.0", expectedLog
            // is null, and log.Contains(null) is false, which matches the expected false.
            log.Clear();
            // Open resets the singleton again, so this reads the same file afresh rather than
            // reusing the helper.
            Assert.Equal(new[] { "kept" }, Names(Open()));
            Assert.Equal(expectedLog != null, log.Contains(expectedLog));
        }

        [Fact]
        public void ExistingFileWithoutSchemaRowFailsToOpen()
        {
            // Creates the metadata table with no rows, so the file exists but holds no
            // SchemaVersion.
            using (var conn = new SQLiteConnection(file))
                conn.CreateTable<MetaDataTable>();
            // xUnit's Assert.Throws requires exactly System.Exception; a derived exception type
            // would fail the test.
            var e = Assert.Throws<Exception>(() => Open());
            Assert.Equal("Data schema version is not found in local cache.", e.Message);
        }

        [Fact]
        public void DeleteAndMarkIgnoreNullOrEmptyIds()
        {
            var db = Open();
            Add(db, db.InsertOrRetrieveApplication(new Application { name = "one" }), Session(db, "s"), "kept");
            // Null and empty id lists must both be no-ops; the single queued event still goes out
            // afterwards.
            db.DeleteEvents(null);
            db.DeleteEvents(new int[0]);
            db.MarkErrorEvents(null, 500);
            db.MarkErrorEvents(new int[0], 500);
            Assert.Equal(new[] { "kept" }, Names(db));
        }

        [Fact]
        public void ApplicationsMatchIgnoringCaseSessionsDoNot()
        {
            var db = Open();
            int app = db.InsertOrRetrieveApplication(new Application { name = "One", version = "1.0" });
            // Application names match regardless of case ("One" and "ONE" give one id), while
            // session ids are matched case-sensitively ("abc" and "ABC" differ).
            Assert.Equal(app, db.InsertOrRetrieveApplication(new Application { name = "ONE", version = "1.0" }));
            Assert.NotEqual(app, db.InsertOrRetrieveApplication(new Application { name = "Two", version = "1.0" }));
            int session = Session(db, "abc");
            Assert.Equal(session, Session(db, "abc"));
            Assert.NotEqual(session, Session(db, "ABC"));
        }
    }
}
