/*
 * Declares the contracts between the installer parts: variable lookup by name and kind, the
 * callbacks that receive MsiHelper's progress and files-in-use events, and the operations the UI
 * calls on the controller that runs the process. Also defines the install or uninstall mode and
 * the installer's own exception type.
 */
using System;
using System.Collections.Generic;

namespace Intuit.Tax.Installers.Setup
{
    public interface IInstallerDataDictionary
    {
        bool isInstallVariableDefined(string key);
        /// <summary>
        /// Implementations may return null for an unknown key or a variable that is not a T, as
        /// InstallRuntimeDataSource does.
        /// </summary>
        InstallVariable getInstallVariableForKey<T>(string key) where T : InstallVariable;
        void setInstallVariableForKey(string key, InstallVariable var);
        List<T> getVariablesOfType<T>() where T : InstallVariable;
    }

    public interface IInstallController
    {
        void installProgressChanged(object sender, MsiProgressChangedEventArgs arg);
        /// <summary>
        /// These signatures match MsiHelper's ProgressChanged and FilesInUseDetected events, so the
        /// methods can be subscribed to them directly.
        /// </summary>
        void installFilesInUseDetected(object sender, FilesInUseDetectedEventArgs arg);
    }

    /// <summary>
    /// What the UI calls on the controller that owns the install process.
    /// </summary>
    public interface IInstallProcessOwner : IInstallerDataDictionary
    {
        void startInstallProcess();
        void startUninstallProcess();
        void cancelInstallProcess();
        void installProcessFinished(Object obj, EventArgs args);
        bool isOkToQuitApplication();
        int itemsToInstall();
        int itemsInstalled();
        ApplicationMode getMode();
        string getAlternateScreenFromOwner(string origScreen);
        void ExitApplication();
        void rebootCleanup(string cleanupCmd);
    }

    public enum ApplicationMode
    {
        Install,
        Uninstall
    }

    public class InstallerException : Exception
    {
        public InstallerException(string message) : base(message) { }
    }
}
