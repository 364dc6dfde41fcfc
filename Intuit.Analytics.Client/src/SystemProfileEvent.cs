using System;
using System.Collections.Generic;
using System.Globalization;

namespace Intuit.Analytics.Client.Internal.Helper
{
    /// <summary>
    /// This static class creates an event which contains profile information about the computer environment
    /// in which an application is running.  That information is "environment" rather than "user" or "application" related, 
    /// and therefore can be used across applications for the same user on the same computer.
    /// </summary>
    static class SystemProfileEvent
    {
        /// <summary>
        /// This method collects the environment information and adds it to the supplied attributes and returns the supplied
        /// dictionary object as a result.
        /// </summary>
        /// <param name="attributes">Allocated dictionary which should have profile attributes added to it.</param>
        /// <returns>Dictionary with profile attributes added.</returns>
        internal static IDictionary<string, object> CollectSystemProfileAttributes(IDictionary<string, object> attributes)
        {
            // The same dictionary is filled in place and returned; callers may ignore the return
            // value.
            return CreateEventWithSystemProfileInformation(attributes);
        }

        /// <summary>
        /// This method takes an existing properties dictionary and adds information about the
        /// system profile environment.
        /// </summary>
        /// <param name="eventProperties">Allocated dictionary which should have profile attributes added to it.</param>
        /// <returns>Dictionary with profile attributes added.</returns>
        private static IDictionary<string, object> CreateEventWithSystemProfileInformation(IDictionary<string, object> eventProperties)
        {
            try
            {
                var computerInfo = new ComputerInfo();
                eventProperties["OSEdition"] = computerInfo.OSEdition;
                // Optional values are added only when present, so consumers must tolerate missing
                // keys.
                if (computerInfo.OSServicePackVersion != null)
                {
                    eventProperties["OSServicePackVersion"] = computerInfo.OSServicePackVersion.ToString();
                }
                eventProperties["OSVersion"] = computerInfo.OSVersion;
                eventProperties["OSBuildNumber"] = computerInfo.OSBuildNumber;
                eventProperties["OSArchitecture"] = computerInfo.OSArchitecture;

                eventProperties["ProcessorType"] = computerInfo.ProcessorType;
                // Invariant culture keeps a period as decimal separator regardless of the user's
                // locale.
                if (computerInfo.ProcessorSpeedInGHz != null) { eventProperties["ProcessorSpeedInGHz"] = string.Format(CultureInfo.InvariantCulture, "{0}", computerInfo.ProcessorSpeedInGHz.Value); }
                eventProperties["ProcessorCount"] = computerInfo.ProcessorCount.ToString(CultureInfo.InvariantCulture);

                if (computerInfo.PhysicalRamInMB != null) { eventProperties["PhysicalRamInMB"] = string.Format(CultureInfo.InvariantCulture, "{0}", computerInfo.PhysicalRamInMB.Value); }
                if (computerInfo.FreeDiskSpaceInGB != null) { eventProperties["FreeDiskSpaceInGB"] = string.Format(CultureInfo.InvariantCulture, "{0}", computerInfo.FreeDiskSpaceInGB.Value); }

                eventProperties["Locale"] = computerInfo.Locale;
                if (computerInfo.ScreenDotsPerInch != null) { eventProperties["ScreenDotsPerInch"] = string.Format(CultureInfo.InvariantCulture, "{0}", computerInfo.ScreenDotsPerInch.Value); }

                eventProperties["ComputerVendor"] = computerInfo.ComputerVendor;
                eventProperties["ComputerModelName"] = computerInfo.ComputerModelName;

                if (computerInfo.WindowsInstallerVersion != null) { eventProperties["WindowsInstallerVersion"] = computerInfo.WindowsInstallerVersion.ToString(); }
                if (computerInfo.DotNet4Version != null) { eventProperties["DotNet4Version"] = computerInfo.DotNet4Version; }

                WindowsExperienceIndex windowsExpIndex = computerInfo.WindowsExperienceIndex;
                // The individual scores are read through Value only when InfoAvailable is set,
                // which assumes all of them are present in that case.
                if (windowsExpIndex.InfoAvailable)
                {
                    eventProperties["WindowsExperienceCpuScore"] = string.Format(CultureInfo.InvariantCulture, "{0}", windowsExpIndex.CpuScore.Value);
                    eventProperties["WindowsExperienceMemoryScore"] = string.Format(CultureInfo.InvariantCulture, "{0}", windowsExpIndex.MemoryScore.Value);
                    eventProperties["WindowsExperienceDiskScore"] = string.Format(CultureInfo.InvariantCulture, "{0}", windowsExpIndex.DiskScore.Value);
                    eventProperties["WindowsExperienceGraphicsScore"] = string.Format(CultureInfo.InvariantCulture, "{0}", windowsExpIndex.GraphicsScore.Value);
                    eventProperties["WindowsExperienceDirect3DScore"] = string.Format(CultureInfo.InvariantCulture, "{0}", windowsExpIndex.D3DScore.Value);
                    eventProperties["WindowsExperienceBaseScore"] = string.Format(CultureInfo.InvariantCulture, "{0}", windowsExpIndex.BaseScore.Value);
                }

                if (computerInfo.MediaCenterIdentity != null) { eventProperties["MediaCenterIdentity"] = computerInfo.MediaCenterIdentity; }
            }
            catch (Exception e)
            {
                // Any failure stops collection at that point; keys added before it stay in the
                // dictionary and it is still returned.
                Logger.Error("Unexpected exception", e);
            }
            return eventProperties;
        }
    }
}
