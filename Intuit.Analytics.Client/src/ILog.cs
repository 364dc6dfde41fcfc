using System;

namespace Intuit.Analytics.Client
{
    /// <summary>The host's logger; assign it to Logger.AppLogger.</summary>
    public interface ILog
    {
        void Info(string message);
        void Debug(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }
}
