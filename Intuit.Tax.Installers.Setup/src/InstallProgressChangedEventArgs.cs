/*
 * Progress event data for the installer UI: a step description, a direction, a time estimate and a
 * cancel flag added to the framework's percentage. MsiProgressChangedEventArgs is the type
 * MsiHelper raises, and every value is fixed at construction.
 */
using System;
using System.ComponentModel;

namespace Intuit.Tax.Installers.Setup
{
    public class InstallProgressChangedEventArgs : ProgressChangedEventArgs
    {
        public enum ProgressDirection { Forward, Backward }

        /// <summary>
        /// The base class's UserState is always null here; only the percentage is passed on.
        /// </summary>
        public InstallProgressChangedEventArgs(string description, ProgressDirection direction, int percentage,
                                               TimeSpan estimatedTimeRemaining, bool allowCancelation)
            : base(percentage, null)
        {
            Description = description;
            Direction = direction;
            EstimatedTimeRemaining = estimatedTimeRemaining;
            AllowCancelation = allowCancelation;
        }

        public string Description { get; private set; }
        public ProgressDirection Direction { get; private set; }
        public TimeSpan EstimatedTimeRemaining { get; private set; }
        public bool AllowCancelation { get; private set; }
    }

    public class MsiProgressChangedEventArgs : InstallProgressChangedEventArgs
    {
        public MsiProgressChangedEventArgs(string description, ProgressDirection direction, int percentage,
                                           TimeSpan estimatedTimeRemaining, bool allowCancelation)
            : base(description, direction, percentage, estimatedTimeRemaining, allowCancelation) { }

        /// <summary>
        /// Writes the message to the trace listeners before wrapping it, so each progress text
        /// built this way also lands in the log.
        /// </summary>
        public static MsiProgressChangedEventArgs GetStaticProgressChangedEventArgs(string message, ProgressDirection direction,
                                           int percentage, TimeSpan estimatedRemaining, bool allowCancel)
        {
            System.Diagnostics.Trace.WriteLine(message);
            return new MsiProgressChangedEventArgs(message, direction, percentage, estimatedRemaining, allowCancel);
        }
    }
}
