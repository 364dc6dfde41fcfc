/*
 * Round-trips objects through Newtonsoft.Json with its default settings, so members keep their
 * declared names.
 */
using Newtonsoft.Json;

namespace Intuit.Analytics.Client.Internal.Helper
{
    internal static class CommonHelper
    {
        public static T JsonToObject<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
        public static string ObjectToJson<T>(T obj) { return JsonConvert.SerializeObject(obj); }
    }
}
