/*
 * Plain data classes shaped like the upload JSON: a DataCaptureRequest carries the data version,
 * the application and Data entries, each pairing one session with its events. Their public
 * snake_case fields serialize under exactly those names.
 */
using System;
using System.Collections.Generic;

namespace Intuit.Analytics.Client.Internal.BusinessObjects
{
    internal class Application
    {
        public string name;
        public string version;
    }

    internal class SessionInternal
    {
        public string session_id;
        public DateTime start_time;
    }

    internal class Event
    {
        public string name;
        public DateTime time;
        public IDictionary<string, object> attributes;
    }

    internal class Data
    {
        public SessionInternal session;
        public Event[] events;
    }

    internal class DataCaptureRequest
    {
        public string data_version;
        public Application application;
        public Data[] data;
    }

    internal class PayloadAndEvent
    {
        public string payload;
        /// <summary>
        /// Same type that IDBHelper.DeleteEvents takes, so the ids can be passed on unchanged.
        /// </summary>
        public int[] eventIds;
    }
}
