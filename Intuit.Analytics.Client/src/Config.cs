namespace Intuit.Analytics.Client.Internal.Helper
{
    /// <summary>Upload and retention settings of the event cache; the caller may change them.</summary>
    internal class Config
    {
        private static readonly Config instance = new Config();
        public static Config Instance() { return instance; }

        public string DataVersion { get; set; } = "1.0";
        public int UploadLimit { get; set; } = 100;
        public int ExpireAfterSeconds { get; set; } = 7 * 24 * 3600;
        public int MaxEventsStored { get; set; } = 1000;
    }
}
