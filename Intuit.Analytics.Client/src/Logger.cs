/*
 * Forwards log messages to a single ILog assigned through the write-only AppLogger property, and
 * drops every call until one is set. A shared lock guards the assignment and each forwarded call,
 * so the ILog receives one message at a time.
 */
namespace Intuit.Analytics.Client.Internal.Helper
{
    using System;

    internal static class Logger
    {
        private static ILog _logger;
        public static ILog AppLogger
        {
            set
            {
                lock(padlock)
                {
                    _logger = value;
                }
            }
        }

        private static readonly Object padlock = new Object();

        public static void Info(String message)
        {
            // The null check lets the library run without logging configured.
            if(_logger != null)
            {
                lock(padlock)
                {
                    _logger.Info(message);
                }
            }
        }

        public static void Debug(String message)
        {
            if(_logger != null)
            {
                lock(padlock)
                {
                    _logger.Debug(message);
                }
            }
        }

        public static void Error(Exception exception)
        {
            // Passes a null message, so the ILog receives only the exception.
            Error(null, exception);
        }

        public static void Error(String message)
        {
            if(_logger != null)
            {
                lock(padlock)
                {
                    _logger.Error(message);
                }
            }
        }

        public static void Error(String message, Exception exception)
        {
            if(_logger != null)
            {
                lock(padlock)
                {
                    _logger.Error(message, exception);
                }
            }
        }
    }
}
