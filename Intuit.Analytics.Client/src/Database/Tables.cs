/*
 * Row classes for the sqlite-net cache: applications and sessions are stored as JSON text under
 * integer keys that SQLite assigns on insert, and each EventTable row refers to them by AppId and
 * SessionId. MetaDataTable holds name/value pairs and declares no primary key.
 */
using System;
using SQLite;

namespace Intuit.Analytics.Client.Internal.Database
{
    internal class MetaDataTable
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    internal class AppTable
    {
        [PrimaryKey, AutoIncrement]
        public int AppId { get; set; }
        public string JSONData { get; set; }

        // Rows read separately are one application when their AppId matches (GetAppEventData keys on them).
        public override bool Equals(object obj) => obj is AppTable other && other.AppId == AppId;
        /// <summary>
        /// Hashes on the same AppId that Equals compares, as dictionary and set keys require.
        /// </summary>
        public override int GetHashCode() => AppId;
    }

    internal class SessionTable
    {
        [PrimaryKey, AutoIncrement]
        public int SessionId { get; set; }
        public string JSONData { get; set; }
    }

    internal class EventTable
    {
        [PrimaryKey, AutoIncrement]
        public int EventId { get; set; }
        /// <summary>
        /// Holds an AppTable.AppId; no foreign key is declared, so the inserting code keeps the
        /// link.
        /// </summary>
        public int AppId { get; set; }
        public int SessionId { get; set; }
        public string JSONData { get; set; }
        public DateTime CreatedTime { get; set; }
        public string Status { get; set; }
    }
}
