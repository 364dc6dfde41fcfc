/*
 * Drives a Windows Installer setup program through install, uninstall, recache and add-feature
 * runs, either with a UI or from the command line. The constructor loads config.xml into a runtime
 * variable store and builds a queue of packages sorted by InstallOrder. It then runs OS,
 * installer-version, duplicate-instance and signature checks, and finally either hands control to
 * a UI controller or starts the work itself. Packages are processed one at a time: each is pushed
 * onto a stack when it starts, and when the MsiHelper progress event reaches 100 the handler
 * dequeues the next package to install or pops the next one to remove. Shared state includes the
 * queue, the stack, the current package, the progress total, the mode, and a saved
 * restore-checkpoint policy value that must be put back before exit.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Collections;
using System.Configuration;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using Intuit.Dalvevik.Esd.Core.Specific.Installation;
using Intuit.Dalvevik.Wte.Common;
using Intuit.Spc.Map.Reporter;
using Intuit.Tax.Installers.Setup.Delivery;
using Intuit.Tax.Installers.Setup.Properties;
using Microsoft.Win32;
using System.Security.Principal;
using System.Security.AccessControl;
using Intuit.Tax.Installers.Setup.Common;

namespace Intuit.Tax.Installers.Setup
{
    /// <summary>
    /// The three interfaces let the UI and delivery code drive installs and read or write install
    /// variables. The dictionary members forward to the store built in the constructor, so they
    /// fail if the constructor stopped before creating it, for example when config.xml is missing.
    /// </summary>
    internal class ApplicationController : IInstallController, IInstallProcessOwner, IInstallerDataDictionary
    {
        /// <summary>
        /// Started by installMsiPackage when the previous package's name contains "formset".
        /// installProcessFinished joins it before building the prefill list and verifying installed
        /// files, so the folder permission changes finish before those steps.
        /// </summary>
        private Thread changePermissionThread;
        /// <summary>
        /// Name of a system-wide mutex that every process of this program opens. Only the process
        /// that manages to take it counts as the first instance in IsFirstInstance.
        /// </summary>
        private static string m_uniqueMutexName = "{42A9896B-475F-42e1-9AC3-55AD5C4AFBF5}";
        /// <summary>
        /// Null until IsFirstInstance runs, and set back to null after a successful release. This
        /// lets the release code in the constructor and in ExitApplication skip it when nothing was
        /// taken.
        /// </summary>
        private static System.Threading.Mutex m_instanceMutex = null;
        public static string LITE_LOG_FILENAME = "lite.log";
        /// <summary>
        /// Windows Installer property appended to the command line of every uninstall and of every
        /// install whose InstallOrder is 2 or more.
        /// </summary>
        private static string MSIFASTINSTALL_OPTION = "MSIFASTINSTALL=7";

        /// <summary>
        /// True unless ApplicationUtils reports command-line mode. Nearly every branch uses it to
        /// choose between the UI controller and the console, tray-icon and process-kill handling.
        /// </summary>
        private bool m_showUI;
        private object m_syncLock = new object();
        /// <summary>
        /// Running progress offset. It grows by 100 each time a package finishes and the next one
        /// starts, and returns to 0 when the queue or stack runs out. For example, while the third
        /// of three packages reports 40, the forwarded value is 200 + 40 = 240.
        /// </summary>
        private int m_msiProgressAccum;
        /// <summary>
        /// Created only in UI mode, so it stays null in command-line mode.
        /// </summary>
        private InstallerUIController m_uiController;
        /// <summary>
        /// Store loaded from config.xml. Every variable lookup, update and type query in this class
        /// goes through it.
        /// </summary>
        private InstallRuntimeDataSource m_installData;
        /// <summary>
        /// Packages still to install, in ascending InstallOrder. The constructor fills it with
        /// packages whose InstallOrder is above 0; updateInstallQueue may rebuild it with all
        /// packages.
        /// </summary>
        private Queue<MsiPackageVariable> m_msiPackagesToInstallQueue;
        /// <summary>
        /// Packages already started, newest on top. installMsiPackage pushes each one before
        /// installing it, and uninstallPreflightCheck pushes every configured package in ascending
        /// order, so pops always come out in reverse install order.
        /// </summary>
        private Stack<MsiPackageVariable> m_msiInstalledPackagesStack;
        /// <summary>
        /// Package currently being installed or removed. It is set to null when the last package of
        /// a run completes, which isOkToQuitApplication reads as permission to quit.
        /// </summary>
        private MsiPackageVariable m_currentMsiPackage;
        /// <summary>
        /// The constructor sets the mode, and the UI branch may switch an install to Uninstall.
        /// installForReal and startUninstallProcess then force their own value.
        /// </summary>
        private ApplicationMode m_mode;
        /// <summary>
        /// Created after all start-up checks pass. Its ProgressChanged event is what advances the
        /// package chain.
        /// </summary>
        private MsiHelper m_msiInstallDriver;
        /// <summary>
        /// Written through the out parameter of each MsiHelper install call and by
        /// cancelInstallProcess. It is read when a package reaches 100 to decide between installing
        /// the next package and rolling back through startUninstallProcess.
        /// </summary>
        private bool m_userCanceled;
        /// <summary>
        /// Used only in command-line mode, where its tooltip text serves as the progress and status
        /// display.
        /// </summary>
        private NotifyIcon m_taskBarIcon;
        /// <summary>
        /// Async handle of the caching call started by installPreflightCheck.
        /// installProcessFinished waits on it and ends it before registering the cache as an
        /// install source.
        /// </summary>
        private IAsyncResult m_msiCachingIA;
        private delegate void CacheMSIMethodDelegate(List<MsiPackageVariable> packages);
        /// <summary>
        /// Kept so that EndInvoke is called on the same delegate instance that ran BeginInvoke.
        /// </summary>
        private CacheMSIMethodDelegate m_cacheMSIDelegate;
        /// <summary>
        /// ADDFEATURE values that isStateProduct treats as state-package or super-patch runs. Such
        /// runs skip the already-installed exit in the constructor.
        /// </summary>
        private static string m_stateInstaller = "1";
        private static string m_superPatch = "2";

        // display window handle
        IntPtr m_winHandle;
        
        private Dictionary<string, MsiPatchPackageVariable> m_downloadedProductMspPatches;

        /// <summary>
        /// Limits limitRestoreCheckPoint to one attempt per process. revertRestoreCheckPoint does
        /// nothing while this is false.
        /// </summary>
        private bool bLimitRestoredAlreadyCalled = false;
        /// <summary>
        /// LimitSystemRestoreCheckpointing value read before it is forced to 1. It stays null when
        /// the read fails or the key is absent, and in that case the revert deletes the value
        /// instead of writing it back.
        /// </summary>
        private string sRegistryRestoreValue = null;
        /// <summary>
        /// Lower-cased product name of the last package handed to the installer. The next
        /// installMsiPackage call reads it to choose which folder-permission step to run.
        /// </summary>
        string prevMsiInstall = "";

        /// <summary>
        /// Runs the whole start-up sequence. Each early stop calls ExitApplication or a UI error
        /// method and returns. Any exception is logged, shown in UI mode, followed by a
        /// restore-policy revert, and then rethrown.
        /// </summary>
        public ApplicationController()
        {
            try
            {
                m_showUI = !ApplicationUtils.isCommandLineMode();
                string configPath = ApplicationUtils.getConfigFilePath("config.xml");
                // Without config.xml nothing can be loaded, so an error with a help link from app
                // settings is shown and the program exits before the variable store is created.
                if (String.IsNullOrEmpty(configPath) || !File.Exists(configPath))
                {
                    Intuit.Tax.Installers.Setup.UI.Subclasses.ErrorMessageWithLink errorMessage = new Intuit.Tax.Installers.Setup.UI.Subclasses.ErrorMessageWithLink("Some files are missing from the TurboTax setup. Please reinstall using new setup.", ConfigurationManager.AppSettings["FAQ_CurruptInstaller"], "Follow the link to know more.");
                    errorMessage.ShowDialog();
                    ExitApplication();
                    return;
                }

                m_installData = new InstallRuntimeDataSource(configPath);

                RuntimeVariable productClass = getInstallVariableForKey<RuntimeVariable>("PRODUCTCLASS") as RuntimeVariable;
                if (m_installData.getInstallVariableForKey<InstallVariable>("SKUName").Value.ToString().Contains("Tax Dev"))
                {
                    // Only for Turbotax development SKU
                    ApplicationUtils.setCustomerType(ApplicationUtils.CUSTOMER_TYPE.RookieTaxCustomer);
                }

                // Cache Product Class type to be used elsewhere during runtime if needed.
                ApplicationUtils.ProductClass = productClass.Value.ToString();

                // Progress starts at zero for the first package. installProgressChanged and
                // uninstallPreflightCheck reset it again later.
                m_msiProgressAccum = 0;

                // Bookend the Lite Log Entries
                System.Diagnostics.Trace.WriteLine(String.Format("{0}{1}", Environment.NewLine, Environment.NewLine));
                System.Diagnostics.Trace.WriteLine(String.Format("Starting Application at {0}", DateTime.UtcNow.ToLocalTime()));
                System.Diagnostics.Trace.WriteLine(String.Format("{0}{1}", Environment.NewLine, Environment.NewLine));

                // The MSILOGLEVEL check chooses verbose or errors-only tracing here.
                // installMsiPackage and uninstallMsiPackage repeat the same check for each
                // package's installer log.
                if (ApplicationUtils.enableVerboseLogging(getInstallVariableForKey<MsiInstallVariable>("MSILOGLEVEL") as MsiInstallVariable))
                {
                    System.Diagnostics.Trace.WriteLine("Extensive Logging: Note Install/Uninstall Time will be slow");
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("Log only errors and warnings, set  MSILOGLEVEL in config.xml to 2 or greater for more detailed logging");
                }

                m_installData.printAllVariablesToConsole();


                m_msiPackagesToInstallQueue = new Queue<MsiPackageVariable>();
                m_msiInstalledPackagesStack = new Stack<MsiPackageVariable>();

                m_downloadedProductMspPatches = new Dictionary<string, MsiPatchPackageVariable>();

                // The full package list is kept in ApplicationUtils.msiPackages and sorted in
                // place by the next call. Packages with InstallOrder 0 remain in that list but are
                // never queued in this loop.
                ApplicationUtils.msiPackages = getVariablesOfType<MsiPackageVariable>();
                // An empty list throws into the catch block below, which logs the error, shows it
                // in UI mode and rethrows.
                if (ApplicationUtils.msiPackages.Count == 0)
                {
                    throw new InstallerException("No MSI packages to install, check configuration file and MSI directory");
                }
                // sort by install order field
                ApplicationUtils.msiPackages.Sort(delegate(MsiPackageVariable x, MsiPackageVariable y) {
                    return Comparer<int>.Default.Compare(x.InstallOrder, y.InstallOrder);

                }
                );

                // Walking the sorted list keeps the queue in ascending InstallOrder. List.Sort is
                // not stable, so packages with equal InstallOrder can come out in either relative
                // order.
                foreach (InstallVariable var in ApplicationUtils.msiPackages)
                {
                    MsiPackageVariable msiPackageVar = var as MsiPackageVariable;
                    if (msiPackageVar != null)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format("Install Order {0}, name = {1}", msiPackageVar.InstallOrder, msiPackageVar.Name));
                        if (msiPackageVar.InstallOrder > 0)
                        {
                            // Get publishing package relevant MSI product name: "ProdName/AnotherName.msi" would becom "ProdName/AnotherName"
                            int iProd = msiPackageVar.MsiPackagePath.LastIndexOf('\\') + 1;
                            // Example: the path "D:\pkgs\Engine.msi" puts iProd at the "E" and
                            // extPos at ".msi", so PublishingPackage becomes "Engine". A path with
                            // no backslash starts at index 0 because LastIndexOf returns -1. A
                            // path without ".msi" gives a negative length, so Substring throws and
                            // the run ends in the catch block.
                            int extPos = msiPackageVar.MsiPackagePath.IndexOf(".msi", StringComparison.OrdinalIgnoreCase);
                            msiPackageVar.PublishingPackage = msiPackageVar.MsiPackagePath.Substring(
                                iProd, extPos - iProd);

                            m_msiPackagesToInstallQueue.Enqueue(msiPackageVar);
                        }
                    }
                }
                // The count covers only queued packages, so InstallOrder-0 packages are left out.
                // For uninstall runs, updateMSIPackageCount and updateInstallQueue overwrite it.
                RuntimeVariable msiPackageCount = new RuntimeVariable("MSIPACKAGECOUNT", m_msiPackagesToInstallQueue.Count);
                setInstallVariableForKey("MSIPACKAGECOUNT", msiPackageCount);

                // Both modes stop here. UI mode goes through ShowRuntimeErrorMessageBoxAndExit;
                // command-line mode writes to the console and calls ExitApplication, which kills
                // the process. The constructor returns in either case.
                if (!OSInfo.IsSupportedOs())
                {
                    if (m_showUI)
                    {
                        InstallerUIController.ShowRuntimeErrorMessageBoxAndExit(this,
                            String.Format("TurboTax {0} requires {1} or higher system.", TaxYearConst.Cy4Digit, OSInfo.Minimum_Supported_OS_Name),
                            "Not Supported System");
                    }
                    else
                    {
                        Console.WriteLine(String.Format("TurboTax {0} requires {1} or higher system.", TaxYearConst.Cy4Digit, OSInfo.Minimum_Supported_OS_Name));
                        ExitApplication();
                    }
                    return;
                }

                // Same two-way stop as the OS check, used when ApplicationUtils does not find the
                // required Windows Installer version.
                if (!ApplicationUtils.IsMSI31orLaterInstalled())
                {
                    if (m_showUI)
                    {
                        InstallerUIController.ShowRuntimeErrorMessageBoxAndExit(this,
                            String.Format("TurboTax {0} requires Windows Installer 3.1 to run.\nPlease install Windows Installer 3.1. ",
                            TaxYearConst.Cy4Digit), "Prerequisites not installed");
                    }
                    else
                    {
                        Console.WriteLine(String.Format("TurboTax {0} requires Windows Installer 3.1 to run.  Please install Windows Installer 3.1. ",
                            TaxYearConst.Cy4Digit));
                        ExitApplication();
                    }
                    return;
                }
                // Recache mode only copies the queued packages into the cache folder,
                // synchronously, and returns. It creates no installer driver or UI and checks no
                // signature. A missing package file throws into the catch block.
                if (ApplicationUtils.isReCacheMode())
                {
                    List<MsiPackageVariable> packages = new List<MsiPackageVariable>();
                    foreach (MsiPackageVariable variable in m_msiPackagesToInstallQueue)
                    {
                        if (!File.Exists(variable.MsiPackagePath))
                        {
                            throw new InstallerException(String.Format("MSI package {0} does not exist",
                                                                        variable.MsiPackagePath));
                        }
                        packages.Add(variable);
                    }
                    cacheMSIPackage(packages);
                    return;
                }

                // sniffmode
                if (ApplicationUtils.isInstallMode())
                {
                    // The multiple-instance path is taken only when four conditions all hold: not
                    // run from Add/Remove Programs, not flush mode, a package hidden from
                    // Add/Remove is already installed, and ADDFEATURE is neither "1" nor "2". For
                    // example, rerunning a plain install over an installed product lands here,
                    // while a state-package run does not.
                    if (!ApplicationUtils.executedFromAddRemove() && !ApplicationUtils.isFlushMode() && detectIfProductInstalled() && !isStateProduct())
                    {

                        if (m_showUI)
                        {
                            // If the user picks uninstall, any instance mutex held is released so
                            // the new process can take it. This executable is then started again
                            // in uninstall mode on the same config file, and the current process
                            // exits either way.
                            bool launchUninstall = InstallerUIController.ShowMultipleInstanceDetectionDialog(this);
                            if (launchUninstall)
                            {
                                // Release Mutex before new instance is launched.
                                string currentConfigPath = ApplicationUtils.getConfigFilePath("config.xml");
                                // With a config path of D:\Setup\config.xml the argument string
                                // is: /u /c "D:\Setup\config.xml". The quotes keep a path
                                // containing spaces as one argument.
                                String argument = "/u /c \"" + currentConfigPath + "\"";
                                try
                                {
                                    if (m_instanceMutex != null)
                                    {
                                        m_instanceMutex.ReleaseMutex();
                                        m_instanceMutex.Close();
                                        m_instanceMutex = null;
                                    }

                                }
                                catch (ApplicationException ex)
                                {
                                    // ReleaseMutex throws ApplicationException when the calling
                                    // thread does not own the mutex. That case is only logged, and
                                    // the relaunch still goes ahead.
                                    ApplicationUtils.WriteLiteLog(String.Format("Current Thread Does not own the mutex: {0}", ex));
                                }
                                ApplicationUtils.launchExecutable(ApplicationUtils.GetCurrentExecutablePath(), argument, false, false, false);
                            }

                        } else
                        {
                            System.Diagnostics.Trace.WriteLine(
                                        String.Format("A TurboTax {0} product is currently installed.",
                                                        TaxYearConst.Cy4Digit
                                                        )
                                                     );                        
                        }
                        ExitApplication();
                        return;
                    }
                    m_mode = ApplicationMode.Install;
                }
                else
                {
                    // Default Mode is Uninstall
                    m_mode = ApplicationMode.Uninstall;
                    // In uninstall runs, product codes listed in the registry but missing from
                    // config.xml are first added as package variables. The queue is then rebuilt
                    // if the store now holds more packages than the queue.
                    updateMSIPackageCount();
                    updateInstallQueue();
                }


                // Testing config file signature
                if (m_mode == ApplicationMode.Install)
                {
                    // The signature is checked only for installs. An exception during the check
                    // leaves the result false, so it is treated as an invalid signature.
                    DigitalSigningServiceProvider xmlVerify = DigitalSigningServiceProvider.Instance;
                    bool bIsConfigFileValid = false;
                    try
                    {
                        bIsConfigFileValid = xmlVerify.IsXmlFileSignatureValid(ApplicationUtils.getConfigFilePath("config.xml"));
                    }
                    catch (Exception ex)
                    {
                        ApplicationUtils.WriteLiteLog(String.Format("Error parsing installation configuration file: {0}", ex));
                    }

                    // Outcomes: a validated inventory, a passing checksum and a valid signature
                    // continue. A validated inventory with a bad signature, or a good signature
                    // with failed validation, shows the invalid-package message. Both failing
                    // shows the invalid-setup message. Every failing case exits here.
                    if (InstallRuntimeDataSource.InstallInventoryValidated &&
                        InstallRuntimeDataSource.MSIChecksumValidationSucceeded)
                    {
                        if (!bIsConfigFileValid)
                        {
                            InstallerUIController.ShowInvalidMSIErrorMessage(this);
                            ExitApplication();
                            return;
                        }

                    }
                    else
                    {
                        if (bIsConfigFileValid)
                        {
                            InstallerUIController.ShowInvalidMSIErrorMessage(this);
                        }
                        else
                        {
                            InstallerUIController.ShowInvalidSetupErrorMessage(this);
                        }

                        ExitApplication();
                        return;

                    }
                }

                // Progress and files-in-use events from the driver come to this class, which
                // relays them. installProcessFinished unsubscribes them unless ADDFEATURE is "3".
                m_msiInstallDriver = new MsiHelper();
                m_msiInstallDriver.ProgressChanged += new EventHandler<MsiProgressChangedEventArgs>(this.installProgressChanged);
                m_msiInstallDriver.FilesInUseDetected += new EventHandler<FilesInUseDetectedEventArgs>(this.installFilesInUseDetected);


                m_userCanceled = false;
                // The mutex is taken here, after all the checks, so the constructor's earlier
                // exits never hold it.
                bool firstInstance = IsFirstInstance();
                // should run ui?
                if (m_showUI)
                {
                    RuntimeVariable variable = this.getInstallVariableForKey<RuntimeVariable>("ADDFEATURE") as RuntimeVariable;
                    // With no ADDFEATURE, or ADDFEATURE "0", an install over an already installed
                    // product is switched to Uninstall before the UI controller is created, so the
                    // controller starts in Uninstall mode. Flush mode keeps Install.
                    if (variable == null || variable.Value.ToString() == "0")
                    {
                        if (!ApplicationUtils.isFlushMode() && detectIfProductInstalled() && m_mode == ApplicationMode.Install)
                        {
                            m_mode = ApplicationMode.Uninstall;
                        }
                    }
                    m_uiController = new InstallerUIController(this);
                    // This window handle becomes the parent window passed to every MsiHelper
                    // install and uninstall call.
                    m_winHandle = m_uiController.ParentWindow.Handle;
                    
                    // A second instance brings the first instance's window forward and closes its
                    // own UI right away, without starting any installer work.
                    if (!firstInstance)
                    {
                        // if not the first instances running, bring the existing window
                        // forward, and exit the new launch.
                        bringOriginalWindowForeground();                        
                        m_uiController.exitUI(true);
                    }
                    else
                    {
                        m_uiController.runUI();

                        // The "x" switch copies this executable into the wrapper folder under
                        // INSTALLDIR, overwriting any existing copy. A failure is only logged.
                        if (ApplicationUtils.isSwitchDefined("x"))
                        {
                            // Copy the preinstall wrapper into the TTEngine installation folder to use it as the default installation wrapper
                            try
                            {
                                string newTTInstaller = String.Format("{0}\\{1}"
                                                                        , getInstallVariableForKey<MsiInstallVariable>("INSTALLDIR").Value as string
                                                                        , getInstallVariableForKey<MsiInstallVariable>("TTWRAPPER").Value as string);
                                ApplicationUtils.WriteLiteLog("File copy: " + Application.ExecutablePath + " to " + newTTInstaller);
                                System.IO.File.Copy(Application.ExecutablePath, newTTInstaller + "\\TurboTax 2017 Installer.exe", true);
                            }
                            catch (Exception e)
                            {
                                ApplicationUtils.WriteLiteLog("Unable to copy preinstall wrapper to install folder:" + e);
                            }
                        }
                        if (m_uiController.RestartBootstrapper())
                        {
                            Process bootStrapper = new Process();
                            // Everything after the last backslash of the executable path is
                            // dropped and "\..\setup.exe" is appended. For example,
                            // "D:\Setup\Bin\app.exe" gives "D:\Setup\Bin\..\setup.exe", which is
                            // started hidden with /n and is not waited for.
                            string sPath = ApplicationUtils.GetCurrentExecutablePath();
                            int iSlash = sPath.LastIndexOf('\\');
                            sPath = sPath.Substring(0, iSlash);
                            sPath += "\\..\\setup.exe";
                            ApplicationUtils.WriteLiteLog("Restart bootstrapper path: " + sPath);
                            bootStrapper.StartInfo.UseShellExecute = false;
                            bootStrapper.StartInfo.FileName = sPath;
                            bootStrapper.StartInfo.CreateNoWindow = true;
                            bootStrapper.StartInfo.Arguments = "/n";
                            bootStrapper.Start();
                        }
                    }
                }
                else
                {
                    // Command-line mode has no UI. The console window handle becomes the
                    // installer's parent window, a tray icon shows progress, and the install or
                    // uninstall starts right away on this thread.
                    if (firstInstance)
                    {
                        m_winHandle = ConsoleInterop.GetConsoleWindow();
                        m_taskBarIcon = new NotifyIcon();
                        m_taskBarIcon.Icon = Resources.ApplicationIcon; 
                        m_taskBarIcon.Visible = true;
                        if (m_mode == ApplicationMode.Install)
                        {
                            startInstallProcess(); 
                        }
                        else
                        {
                            startUninstallProcess();
                        }
                    }
                    else
                    {
                        System.Diagnostics.Trace.WriteLine(
                            "Another instance of " + Application.ProductName + " is running."
                            );
                        ExitApplication();
                    }
                }
            }
            catch (Exception ex)
            {
                // Builds the message from the exception and any inner exception, logs it, shows it
                // in UI mode, puts the restore policy back, and rethrows, so the caller receives
                // the original exception.
                ApplicationUtils.WriteLiteLog(String.Format("ApplicationController: Installer exception occurred {0}", ex));
                String errorMessage = String.Format("ApplicationController: Installer exception occurred: {0}{1}Stack trace: {2}{3}",
                                                            ex.Message, Environment.NewLine,
                                                            ex.StackTrace, Environment.NewLine);
                if (ex.InnerException != null)
                {
                    errorMessage = String.Format("{0} Inner exeption {1} Stack Trace {2}", errorMessage, ex.InnerException.Message, ex.InnerException.StackTrace);
                }
                if (ApplicationUtils.enableVerboseLogging(null))
                {
                    System.Diagnostics.Trace.WriteLine(String.Format("ApplicationController: Installer exception occurred {0}", ex));
                }
                if (m_showUI)
                {
                    InstallerUIController.ShowRuntimeErrorMessageBoxAndExit(this, errorMessage, "ApplicationController Exception");
                }
                revertRestoreCheckPoint();
                throw;
            }
            // The restore-checkpoint policy is reverted on both the normal and the exception path
            // of the constructor; command-line mode reverts it in ExitApplication, before the kill.
            revertRestoreCheckPoint();
        }

        /// <summary>
        /// Sets the Windows Installer policy LimitSystemRestoreCheckpointing to 1 under HKLM, first
        /// saving the old value for revertRestoreCheckPoint. It runs once per process. There are
        /// three paths: key present and value read; key present but the read fails, so the old
        /// value stays null and the policy is created; or key absent, so the value is created
        /// directly and any failure there goes to the caller.
        /// </summary>
        private void limitRestoreCheckPoint()
        {
            if (this.bLimitRestoredAlreadyCalled == false)
            {
                // The flag is set before any registry work, so a failed attempt is not repeated,
                // and the revert still runs later to restore or delete the value.
                this.bLimitRestoredAlreadyCalled = true;
                if (Intuit.Tax.Installers.Setup.RegistryVariable.RegistryExists("Policies\\Microsoft\\Windows\\Installer"))
                {
                    try
                    {

                        // If this read throws, sRegistryRestoreValue stays null. The catch then
                        // creates the value, and the later revert deletes it rather than writing
                        // an old value back.
                        this.sRegistryRestoreValue = RegistryVariable.GetValue(
                            @"SOFTWARE\Policies\Microsoft\Windows\Installer", 
                            "LimitSystemRestoreCheckpointing");
                        Intuit.Tax.Installers.Setup.RegistryVariable protectRestoreCheckpointRootKey = new Intuit.Tax.Installers.Setup.RegistryVariable("HKLM", @"Policies\Microsoft\Windows\Installer", "LimitSystemRestoreCheckpointing", Microsoft.Win32.RegistryValueKind.DWord, 1);
                        protectRestoreCheckpointRootKey.SaveToRegistry();
                    }
                    catch (Exception e1)
                    {
                        ApplicationUtils.WriteLiteLog("limitRestoreCheckPoint(): Unable to GetValue(LimitSystemRestoreCheckpointing): " + e1);
                        ApplicationUtils.WriteLiteLog("Registry LimitSystemRestoreCheckpointing does not exist...creating...");
                        try
                        {
                            Intuit.Tax.Installers.Setup.RegistryVariable protectRestoreCheckpointRootKey = new Intuit.Tax.Installers.Setup.RegistryVariable("HKLM", @"Policies\Microsoft\Windows\Installer", "LimitSystemRestoreCheckpointing", Microsoft.Win32.RegistryValueKind.DWord, 1);
                            protectRestoreCheckpointRootKey.SaveToRegistry();
                            ApplicationUtils.WriteLiteLog("Registry LimitSystemRestoreCheckpointing does not exist...created");
                        }
                        catch (Exception)
                        {
                            ApplicationUtils.WriteLiteLog("limitRestoreCheckPoint(): Unable to create LimitSystemRestoreCheckpointing registry: " + e1);
                            System.Diagnostics.Trace.WriteLine("Unable to save LimitSystemRestoreCheckpointing value");
                        }
                    }
                }
                else
                {
                    ApplicationUtils.WriteLiteLog("limitRestoreCheckPoint():Creating non-existent registry key HKLM\\SOFTWARE\\Policies\\Microsoft\\Windows\\Installer");
                    Intuit.Tax.Installers.Setup.RegistryVariable protectRestoreCheckpointRootKey = new Intuit.Tax.Installers.Setup.RegistryVariable("HKLM", @"Policies\Microsoft\Windows\Installer", "LimitSystemRestoreCheckpointing", Microsoft.Win32.RegistryValueKind.DWord, 1);
                    protectRestoreCheckpointRootKey.SaveToRegistry();
                }
            }
        }

        private void revertRestoreCheckPoint()
        {
            // Only a run that limited the policy, and so saved its old value, puts it back.
            if (!this.bLimitRestoredAlreadyCalled)
            {
                return;
            }
            try
            {
                Intuit.Tax.Installers.Setup.RegistryVariable protectRestoreCheckpointRootKey = new Intuit.Tax.Installers.Setup.RegistryVariable("HKLM", @"Policies\Microsoft\Windows\Installer", "LimitSystemRestoreCheckpointing", Microsoft.Win32.RegistryValueKind.DWord, Convert.ToDouble(this.sRegistryRestoreValue));
                if (this.sRegistryRestoreValue != null)
                {
                    protectRestoreCheckpointRootKey.SaveToRegistry();
                }
                else
                {
                    protectRestoreCheckpointRootKey.RemoveRegistryValue();
                }
            }
            catch (Exception e)
            {
                ApplicationUtils.WriteLiteLog(string.Format("Unable to save restore checkpoint registry({0}", e));
                System.Diagnostics.Trace.WriteLine(String.Format("Unable to save restore checkpoint registry({0})", e));
            }
        }

        /// <summary>
        /// Finds processes with the same name as this assembly. When there are at least two, it
        /// restores and focuses the main window of the first listed process that is not this one:
        /// index 0, or index 1 when index 0 is the current process.
        /// </summary>
        private void bringOriginalWindowForeground()
        {
            Process currentProcess = Process.GetCurrentProcess();
            System.Diagnostics.Process[] runningProcesses = System.Diagnostics.Process.GetProcessesByName(Assembly.GetExecutingAssembly().GetName().Name);
            if (runningProcesses.Length > 1)
            {
                // Running processes store processes by PID in ascending order.
                // If current process PID is first in the list, bring the other one forward,
                // else bring forward the first entry in the array.
                int processIndex = 0;
                if (runningProcesses[0].Id == currentProcess.Id)
                {
                    processIndex = 1;
                }
                IntPtr winHandle = runningProcesses[processIndex].MainWindowHandle;
                // A minimized window is restored before it is made the foreground window.
                if (User32NativeMethods.IsIconic(winHandle))
                {
                    User32NativeMethods.ShowWindowAsync(winHandle, User32NativeMethods.ShowWindowFlags.SW_RESTORE);
                }
                User32NativeMethods.SetForegroundWindow(winHandle);
            }
            
        }



        /// <summary>
        /// Opens or creates the named mutex without owning it, then tries to take it with a zero
        /// timeout, so the call never blocks. It returns true only when no other process holds the
        /// mutex.
        /// </summary>
        public bool IsFirstInstance()
        {

            m_instanceMutex = new Mutex(false, m_uniqueMutexName);
            bool waitSuccessful = false;
            waitSuccessful = m_instanceMutex.WaitOne(TimeSpan.Zero, false);
            return waitSuccessful;
        }


        /// <summary>
        /// Releases the instance mutex, flushes and closes tracing, then ends the program:
        /// Application.Exit in UI mode, or killing its own process in command-line mode. If
        /// ReleaseMutex throws because another thread owns the mutex, Close is skipped and the
        /// static handle stays set.
        /// </summary>
        public void ExitApplication()
        {
            // Release Mutex before new instance is launched.
            try
            {
                if (m_instanceMutex != null)
                {
                    m_instanceMutex.ReleaseMutex();
                    m_instanceMutex.Close();
                    m_instanceMutex = null;
                }

            }
            catch (ApplicationException ax)
            {
                ApplicationUtils.WriteLiteLog(ax.ToString());
                System.Diagnostics.Trace.WriteLine(String.Format("Current Thread Does not own the mutex: {0}", ax.Message));
            }

            if (!m_showUI)
            {
                // The process is killed below, so the constructor never reaches its revert.
                revertRestoreCheckPoint();
            }
            Trace.Flush();
            Trace.Close();
            if (m_showUI)
            {
                Application.Exit();
            }
            else
            {
                try
                {
                    Process.GetCurrentProcess().Kill();
                }
                catch (Exception e)
                {
                    ApplicationUtils.WriteLiteLog(String.Format("ExitApplication():GetCurrentProcess().Kill(): {0}", e));
                }

            }

        }

        /// <summary>
        /// Only forwards to installForReal.
        /// </summary>
        public void startInstallProcess()
        {
            installForReal();
        }
        /// <summary>
        /// Prepares and starts an install. For add-feature runs it locates the installed product
        /// and points INSTALLDIR at it. It then runs the preflight check, which also starts
        /// background caching, repairs uninstall registry permissions, and installs the first
        /// queued package. installProgressChanged starts the rest of the queue.
        /// </summary>
        public void installForReal()
        {
            System.Diagnostics.Trace.WriteLine(String.Format("Start Install Process at: {0}", DateTime.UtcNow.ToLocalTime()));
            string installedProductCode;


            RuntimeVariable featureDetected = this.getInstallVariableForKey<RuntimeVariable>("ADDFEATURE") as RuntimeVariable;
            // The install operation could be performed as reInstall or placement of brand new product on the system.
            if (m_mode != ApplicationMode.Install)
            {
                m_mode = ApplicationMode.Install;
            }

            // check to see what work is needed for re-install, for example, install folder

            installedProductCode = null;
            try
            {
                // DETECTGUID is tried first, and DETECTGUIDDEBUG only when the first is undefined
                // or not installed. For example, with only the debug product installed,
                // installedProductCode ends up as the DETECTGUIDDEBUG value. With neither
                // installed, the run stops with an InstallerException.
                if (featureDetected != null && featureDetected.Value.ToString() != "0")
                {


                    RuntimeVariable productCodeVar = null;
                    RuntimeVariable productCodeVarDebug = null;
                    if (isInstallVariableDefined("DETECTGUID"))
                    {
                        productCodeVar = this.getInstallVariableForKey<RuntimeVariable>("DETECTGUID") as RuntimeVariable;
                    }

                    if (isInstallVariableDefined("DETECTGUIDDEBUG"))
                    {
                        productCodeVarDebug = this.getInstallVariableForKey<RuntimeVariable>("DETECTGUIDDEBUG") as RuntimeVariable;
                    }

                    if (productCodeVar != null)
                    {
                        installedProductCode = productCodeVar.Value.ToString();
                        if (!detectIfFeatureInstalled(installedProductCode))
                        {
                            installedProductCode = null;
                        }
                    }

                    if (productCodeVarDebug != null && installedProductCode == null)
                    {
                        installedProductCode = productCodeVarDebug.Value.ToString();
                        if (!detectIfFeatureInstalled(installedProductCode))
                        {
                            installedProductCode = null;
                        }
                    }

                    if (installedProductCode == null)
                    {
                        throw new InstallerException(String.Format("No Product with GUID {0} is detected on your system", productCodeVar != null ? productCodeVar.Value : null));
                    }

                    // INSTALLDIR is replaced so that the new packages go into the folder where the
                    // detected product already lives.
                    string currentInstallLocation = MsiHelper.GetProductInstallLocation(installedProductCode);
                    MsiInstallVariable variable = new MsiInstallVariable("INSTALLDIR", currentInstallLocation);
                        
                    setInstallVariableForKey("INSTALLDIR", variable);
                }

                // All MsiInstallVariable values are normalized before the preflight check and
                // before setCmdLineArgs later turns them into installer properties.
                m_installData.normalizeVariableValuesOfType<MsiInstallVariable>();
                installPreflightCheck();

                
            }
            catch (Exception ex)
            {
                // In UI mode the error screen is shown first. In both modes the exception is
                // rethrown, so nothing below runs and no package is installed.
                ApplicationUtils.WriteLiteLog(String.Format("Installer exception occurred {0}", ex));
                if (m_showUI)
                {
                    m_uiController.displayRuntimeErrorMessageAndExit(ex.Message, "Installer exception");
                }
                throw;
            }

            // This flag is never changed after this line, so the branch below depends only on
            // m_showUI.
            bool bLimitInstallerRestore = true;
            try
            {
                // The permission repair runs on the uninstall root and then on the product's own
                // uninstall key, chosen by ProductClass "PER" or any other class. A failure is
                // logged and the install continues.
                RegistryFix.RegistryFixTool.FixRegistry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall");
                if (String.Equals(ApplicationUtils.ProductClass, "PER"))
                {
                    RegistryFix.RegistryFixTool.FixRegistry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\TurboTax 2017");
                }
                else
                {
                    RegistryFix.RegistryFixTool.FixRegistry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\TurboTax Business 2017");
                }
            }
            catch (Exception e)
            {
                string sMessageComplete = "RegistryFix: Something went wrong in trying to fix registry permissions for error 18953690245. ";
                ApplicationUtils.WriteLiteLog(sMessageComplete + Environment.NewLine + e);
            }

            // Setup screens according to install/uninstall mode
            // Check to see if there are multiple MSI to install/uninstall
            if (m_msiPackagesToInstallQueue.Count > 0)
            {
                // launch thread if ui
                if (m_showUI & bLimitInstallerRestore)
                {
                    // In UI mode the first package installs on a thread-pool thread, which keeps
                    // the UI thread free. Later packages start from installProgressChanged on
                    // whatever thread raises the progress event.
                    ThreadPool.QueueUserWorkItem(delegate(object e)
                    {
                        installMsiPackage(m_msiPackagesToInstallQueue.Dequeue()); // Install Prerequisites
                    }
                    );
                }
                else
                {
                    // Make sure that the windows installer service is running here (for fastrack mode)
                    int iReturn = ApplicationUtils.launchExecutable(Path.Combine(ApplicationUtils.getSystemFolderPath(), "msiexec.exe"),
                        "/unregserver", true, false, false);
                    // In command-line mode the Windows Installer service is first unregistered and
                    // then re-registered through msiexec, and each step must exit with 0. Only
                    // then is the first package installed on this thread.
                    if( iReturn !=0 )
                        throw new InstallerException("MSI Service failed to initialize, please reboot your system");
                    iReturn = ApplicationUtils.launchExecutable(Path.Combine(ApplicationUtils.getSystemFolderPath(), "msiexec.exe"),
                        "/regserver", true, false, false);
                    if( iReturn !=0 )
                        throw new InstallerException("MSI Service failed to initialize, please reboot your system");

                    installMsiPackage(m_msiPackagesToInstallQueue.Dequeue());
                }
            }
        }


        /// <summary>
        /// Starts a removal. It limits restore checkpoints, refills the removal stack from every
        /// configured package, runs the pre-uninstall cleanup, and removes the top package;
        /// installProgressChanged pops the rest. installProgressChanged also calls this method to
        /// roll back a cancelled install once the current package completes.
        /// </summary>
        public void startUninstallProcess()
        {
            
            System.Diagnostics.Trace.WriteLine(String.Format("Application Controller: Start Uninstall Process at: {0}", DateTime.UtcNow.ToLocalTime()));
            limitRestoreCheckPoint();
            
            try
            {
                m_mode = ApplicationMode.Uninstall;
                uninstallPreflightCheck();

            } catch (InstallerException ex)
            {
                // Only InstallerException is caught here. The run still reaches the stack check
                // below, which sees the stack as it stood when the exception was thrown.
                ApplicationUtils.WriteLiteLog(String.Format("Installer exception occurred {0}", ex));
                if (m_showUI)
                {
                    m_uiController.displayRuntimeErrorMessageAndExit(ex.Message, "Installer exception");
                }
            }

            // With nothing to remove, UI mode enables the close button and shows the completion
            // screen, and command-line mode exits.
            if (m_msiInstalledPackagesStack.Count > 0)
            {
                Trace.WriteLine("Found an MSI on the remove stack");
                preUninstallCleanup();
                uninstallMsiPackage(m_msiInstalledPackagesStack.Pop());
            }
            else
            {
                if (m_showUI)
                {
                    m_uiController.ParentWindow.toggleFormCloseButton(true);
                    m_uiController.displayInstallerScreen(null, "UninstallCompleteScreen", false);
                }
                else
                {
                    ExitApplication();
                }
            }
        }
        /// <summary>
        /// Creates two shared folders under the common application-data folder if they are missing.
        /// Both get inheritable rules that let everyone modify and synchronize and give LocalSystem
        /// full control. A folder that already exists is left unchanged, including its permissions.
        /// </summary>
        private static void CreateMetrixFolder()
        {
            Trace.WriteLine("Check if need to create Metrix Folder");
            DirectorySecurity ds = new DirectorySecurity();
            ds.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.Modify | FileSystemRights.Synchronize,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));
            ds.AddAccessRule(GetFileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null)));
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Intuit\\Common\\Metrix\\";
            if (!Directory.Exists(path))
            {
                Trace.WriteLine(string.Format("Folder does not exist in {0}", path));
                Directory.CreateDirectory(path, ds);
                Trace.WriteLine(string.Format("Creating folder {0}", path));

            }
            else
            {
                Trace.WriteLine(string.Format("Folder exist in {0}", path));
                Trace.WriteLine("No need to create it");
            }
            path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Intuit\\Common\\QuickBaseClient\\";
            if (!Directory.Exists(path))
            {
                Trace.WriteLine(string.Format("Folder does not exist in {0}", path));
                Directory.CreateDirectory(path, ds);
                Trace.WriteLine(string.Format("Creating folder {0}", path));

            }
            else
            {
                Trace.WriteLine(string.Format("Folder exist in {0}", path));
                Trace.WriteLine("No need to create it");
            }
        }

        /// <summary>
        /// Builds a full-control allow rule for the given identity, inherited by subfolders and
        /// files.
        /// </summary>
        static FileSystemAccessRule GetFileSystemAccessRule(IdentityReference identityReference)
        {
            return new FileSystemAccessRule(
                identityReference,
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow);
        }

        /// <summary>
        /// Final step after the last package; command-line mode calls it directly from
        /// installProgressChanged. For installs it waits for caching and registers the cache as a
        /// source. A fresh install then writes registry, INI and config data and verifies installed
        /// file signatures; an add-feature run instead records the new packages in the installed
        /// config.xml. For uninstalls it runs post-uninstall cleanup. It then unsubscribes from the
        /// driver and, in command-line mode, exits.
        /// </summary>
        public void installProcessFinished(Object obj, EventArgs args)
        {
            RuntimeVariable featureDetected = this.getInstallVariableForKey<RuntimeVariable>("ADDFEATURE") as RuntimeVariable;
            if (m_mode == ApplicationMode.Install)
            {
                // wait cache to finish if this is a fresh install where packages are to be copied locally.
                try
                {      
                    // The wait applies only to runs where installPreflightCheck started caching.
                    // EndInvoke rethrows any exception from cacheMSIPackage, and the catch below
                    // logs it without stopping the rest of the finish.
                    if (m_msiCachingIA != null)
                    {
                        m_msiCachingIA.AsyncWaitHandle.WaitOne();
                        System.Diagnostics.Trace.WriteLine("ApplicationController Install Process Finished: MSI Caching, waiting for caching to complete");
                        m_cacheMSIDelegate.EndInvoke(m_msiCachingIA);
                        uint result = 0;
                        MsiInstallVariable cacheSource = this.getInstallVariableForKey<MsiInstallVariable>("TTSRCMSICACHE") as MsiInstallVariable;
                        if (cacheSource == null)
                        {
                            throw new InstallerException("Install Variable TTSRCMSICACHE is not defined");
                        }

                        string sourceCacheLocation = cacheSource.Value as string;
                        foreach (MsiPackageVariable variable in m_msiInstalledPackagesStack)
                        {
                            // Each installed product gets the cache folder as an extra installer
                            // source. The return code is logged but not checked.
                            result = MsiInterop.MsiSourceListAddSource(variable.MsiProductCode, null, 0, sourceCacheLocation);
                            System.Diagnostics.Trace.WriteLine(String.Format("ApplicationController Install Process Finished: MSI MsiSourceListAddSource return value {0}", result));
                        }
                    } 

                }
                catch (Exception ex)
                {
                    ApplicationUtils.WriteLiteLog(String.Format("ApplicationController Install Process Finished: MSI Caching exception occurred {0}", ex));
                }
                
                RuntimeVariable productClass = this.getInstallVariableForKey<RuntimeVariable>("PRODUCTCLASS") as RuntimeVariable;
                
                System.Diagnostics.Trace.WriteLine(String.Format("Install Process Finished at {0}", DateTime.UtcNow.ToLocalTime()));
                // Fresh-install path, taken when ADDFEATURE is missing or "0". The config.xml
                // saved below goes into the same wrapper folder that installMsiPackage copied a
                // config.xml into when the second package started.
                if (featureDetected == null || featureDetected.Value.ToString() == "0")
                {
                    Trace.WriteLine("Need to create prd, perwin and registry settings");
                    string TTEngineDir = string.Format("{0}\\{1}",
                                      getInstallVariableForKey<MsiInstallVariable>("INSTALLDIR").Value as string,
                                      getInstallVariableForKey<MsiInstallVariable>("TTEXEPARDIR").Value as string);

                    string TTInstaller = string.Format("{0}\\{1}",
                                      getInstallVariableForKey<MsiInstallVariable>("INSTALLDIR").Value as string,
                                      getInstallVariableForKey<MsiInstallVariable>("TTWRAPPER").Value as string);

                    ApplicationUtils.changeRegistryPermission(@"SOFTWARE\Intuit");
                    // Write file and registry entries for integration with Turbotax
                    m_installData.writeRegistryEntries();

                    // Installation date.
                    RegistryVariable instDate = new RegistryVariable("HKLM", String.Format(@"Intuit\{0}", TaxYearConst.CyTynn), "InstallDate", Microsoft.Win32.RegistryValueKind.String, DateTime.Now.ToShortDateString());
                    // InstallDate and InstallerVersion are stored under the tax-year key.
                    // preUninstallCleanup clears that entry only when the other product class has
                    // no key of its own.
                    instDate.SaveToRegistry();
                    // Installer version
                    RegistryVariable installerVer = new RegistryVariable("HKLM", String.Format(@"Intuit\{0}", TaxYearConst.CyTynn), "InstallerVersion", Microsoft.Win32.RegistryValueKind.String, Assembly.GetExecutingAssembly().GetName().Version.ToString());
                    installerVer.SaveToRegistry();

                    m_installData.saveIniEntries();

                    m_installData.saveConfigurationXmlFile(Path.Combine(TTInstaller, "config.xml"));

                    try
                    {
                        eDelivery delivery = new eDelivery(this);
                        delivery.RegisterTurboTaxComponents();
                    }
                    catch (FileNotFoundException ex)
                    {
                        ApplicationUtils.WriteLiteLog("Registering of ESD: " + ex);
                    }
                    catch (FileLoadException ex)
                    {
                        ApplicationUtils.WriteLiteLog("Registering of ESD: " + ex);
                    }

                    // Waits for the folder-permission thread, if one was started, before the
                    // remaining fresh-install steps run.
                    if (changePermissionThread != null)
                    {
                        changePermissionThread.Join();
                    }
                    DeliveryGlue.buildPrefillListFromLastYearsProduct(productClass.ToString());

                    CreateMetrixFolder();

                    DigitalSigningServiceProvider signVerify = DigitalSigningServiceProvider.Instance;
                    try
                    {
                        // The signature check runs on the engine folder INSTALLDIR\TTEXEPARDIR. A
                        // false result is turned into an InstallerException, so a failed check and
                        // a thrown one share the handler below.
                        if (signVerify.verifyInstalledFiles(TTEngineDir))
                        {
                            Trace.WriteLine(String.Format("Successfully signed file {0}", TTEngineDir));
                        }
                        else
                        {
                            Trace.WriteLine(String.Format("Failed to sign file {0}", TTEngineDir));
                            throw new InstallerException("Failed To TurboTax Verify Digital Signature");
                        }
                    }
                    catch (InstallerException ex)
                    {
                        if (ApplicationUtils.enableVerboseLogging(null))
                        {
                            System.Diagnostics.Trace.WriteLine(String.Format("ApplicationController Install Process Finished: exception occurred {0}", ex.Message));
                            System.Diagnostics.Trace.Write(ex);
                        }
                        else
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append(String.Format("ApplicationController Install Process Finished: exception occurred {0}", ex.Message));
                            sb.Append(ex);
                            ApplicationUtils.WriteLiteLog(sb.ToString());
                        }

                        // Rollback: UI mode sets MSIERRORROLLBACK to "3" and shows the rollback
                        // screen for error 32767. Command-line mode silently removes every
                        // configured package in InstallOrder and exits. The return skips the event
                        // unsubscription below.
                        if (m_showUI)
                        {
                            setInstallVariableForKey("MSIERRORROLLBACK", new RuntimeVariable("MSIERRORROLLBACK", "3"));
                            m_uiController.displayRollbackScreen(InstallationErrorsController.ControllerInstance.GetErrorObjectForCode(32767), false);
                        }
                        else
                        {
                            List<MsiPackageVariable> variables = getVariablesOfType<MsiPackageVariable>();
                            if (variables.Count > 0)
                            {
                                variables.Sort(delegate(MsiPackageVariable x, MsiPackageVariable y) {
                                    return Comparer<int>.Default.Compare(x.InstallOrder, y.InstallOrder);
                                });
                                foreach (MsiPackageVariable variable in variables)
                                {
                                    ApplicationUtils.SilentlyUninstallMSIPackage(variable.MsiProductCode, variable.MsiPackagePath);
                                }
                            }
                            this.ExitApplication();
                        }
                        return;
                    }
                }
                else
                {
                    // When doing a upgrade or clean install, update the config.XML to include newly installed feature in the Wrapper cache
                    if (featureDetected.Value.ToString() != "2")
                    {
                        // For add-feature runs other than "2", each package on the stack is added
                        // to the installed config.xml and cleaned from the prefill list under its
                        // name without ".msi". For example, "StateAB.msi" gives "StateAB".
                        Trace.WriteLine("Need to update config.xml with the newly installed feature info");
                        string TTInstaller = string.Format("{0}\\{1}",
                                          getInstallVariableForKey<MsiInstallVariable>("INSTALLDIR").Value as string,
                                          getInstallVariableForKey<MsiInstallVariable>("TTWRAPPER").Value as string);
                        foreach (MsiPackageVariable variable in m_msiInstalledPackagesStack)
                        {

                            // Modify the configuration xml file for reinstall and upgrades.
                            String sProdName = variable.Name;
                            sProdName = sProdName.Replace(".msi", "");
                            DeliveryGlue.cleanPrefillList(productClass.ToString(), sProdName);
                            m_installData.addMsiPackageInfoToConfigurationXmlFile(Path.Combine(TTInstaller, "config.xml"), variable);
                        }
                        
                    }
                }

            }
            else
            {
                // Any exception from the cleanup propagates to the caller of this method.
                postUninstallCleanup();
                
                System.Diagnostics.Trace.WriteLine(String.Format("Rollback Process Finished at {0}", DateTime.UtcNow.ToLocalTime()));
            }


            // reset the progress bar but not unsubscribe progress changed
            // if a rollback screen is showing
            if (featureDetected != null && featureDetected.Value.ToString() == "3")
            {
                m_msiProgressAccum = 0;
            }
            else
            {
                // Removing with a newly built delegate works because delegates for the same method
                // and target compare equal.
                m_msiInstallDriver.ProgressChanged -= new EventHandler<MsiProgressChangedEventArgs>(this.installProgressChanged);
                m_msiInstallDriver.FilesInUseDetected -= new EventHandler<FilesInUseDetectedEventArgs>(this.installFilesInUseDetected);
            }

            // The tooltip is set just before ExitApplication kills the process.
            if (!m_showUI)
            {
                m_taskBarIcon.Text = "Finished Installing TurboTax";
                ExitApplication();
            }
        }

        /// <summary>
        /// Only sets the flag. The running package continues, and the rollback starts when it
        /// reports 100.
        /// </summary>
        public void cancelInstallProcess()
        {
            System.Diagnostics.Trace.WriteLine("Cancelling Install Process");
            m_userCanceled = true;
        }

        /// <summary>
        /// This member and the three below it pass straight through to the runtime data store.
        /// </summary>
        public bool isInstallVariableDefined(string key)
        {
            return m_installData.isInstallVariableDefined(key);
        }

        public InstallVariable getInstallVariableForKey<T>(string key) where T:InstallVariable
        {
            return m_installData.getInstallVariableForKey<T>(key);
        }

        public void setInstallVariableForKey(string key, InstallVariable var)
        {
            m_installData.setInstallVariableForKey(key, var);
        }

        public List<T> getVariablesOfType<T>() where T : InstallVariable
        {
            return m_installData.getVariablesOfType<T>();
        }

        /// <summary>
        /// Relays each progress report with a combined label and percentage. When a report reaches
        /// exactly 100, it starts the next package: from the queue in Install mode unless
        /// cancelled, or from the stack in Uninstall mode. After the last package it clears the
        /// current package and, in command-line mode, calls installProcessFinished. Because the
        /// next package starts inside this handler, the chain runs on whatever thread raises the
        /// event.
        /// </summary>
        public void installProgressChanged(object sender, MsiProgressChangedEventArgs arg)
        {
            Trace.WriteLine("Application Controller Progress Value " + arg.ProgressPercentage);
            bool bInstallNext = false;

            // Only exactly 100 counts as completion, so a report that stops at 99 never moves on
            // to the next package.
            if (arg.ProgressPercentage == 100)
            {
                bInstallNext = true;
            }

            String estrLogMessage = null;

            // Create context specific message to convey the progress information in a single coherent convention, and use 
            // it to backup UI-control progress message based on MSI progress message 
            MsiProgressChangedEventArgs msiProgressArgs = null;
            if (m_mode == ApplicationMode.Install)
            {
                // The item number is the package's InstallOrder, not its position. The total is
                // queue plus stack. For example, InstallOrder 2 with one package queued and two on
                // the stack gives "Item 2 of 3 <name>: <description>".
                estrLogMessage = String.Format("Item {0} of {1} {2}: {3}", 
                                                    m_currentMsiPackage.InstallOrder, 
                                                    (itemsToInstall() + itemsInstalled()),
                                                    m_currentMsiPackage.Name, arg.Description);
                // The percentage sent on is the package percentage plus 100 for each earlier
                // package. The total item count here is queue + stack, with the current
                // package already pushed onto the stack.
                msiProgressArgs = MsiProgressChangedEventArgs.GetStaticProgressChangedEventArgs(
                               estrLogMessage, arg.Direction, (arg.ProgressPercentage + m_msiProgressAccum),
                               arg.EstimatedTimeRemaining, arg.AllowCancelation);

                // Tray example: the second of three packages at 50 with an offset of 100 forwards
                // 150, and 150 / (1 + 2) = 50 percent. The third package at 40 gives 240 / 3 = 80
                // percent, using integer division.
                if( m_showUI )
                    m_uiController.installProgressChanged(sender, msiProgressArgs);
                else
                    m_taskBarIcon.Text = String.Format("Installing TurboTax: {0}%", 
                        msiProgressArgs.ProgressPercentage/(itemsToInstall() + itemsInstalled()));
            }
            else if (m_mode == ApplicationMode.Uninstall)
            {
                // Uninstall reports always go out with the Backward direction. The percentage is
                // the same offset-plus-package sum used for installs.
                estrLogMessage = String.Format("Removing {0} : {1}", m_currentMsiPackage.Name, arg.Description);
                int ProgressAmount = m_msiProgressAccum + arg.ProgressPercentage;

                msiProgressArgs = MsiProgressChangedEventArgs.GetStaticProgressChangedEventArgs(
                                 estrLogMessage, InstallProgressChangedEventArgs.ProgressDirection.Backward, ProgressAmount,
                                 arg.EstimatedTimeRemaining, arg.AllowCancelation);

                if (m_showUI)
                    m_uiController.installProgressChanged(sender, msiProgressArgs);
                else
                    m_taskBarIcon.Text = "Uninstalling TurboTax: " + ProgressAmount/itemsToInstall() + "%";
            }


            if (bInstallNext)
            {
                Trace.WriteLine("Installing another msi at " + DateTime.UtcNow.ToLocalTime());
                // After an installation task completes, reset the accumlated progress and move to the next Msi package.
                if (m_mode == ApplicationMode.Install )
                {
                    // A cancel takes effect only here, between packages. startUninstallProcess
                    // then removes what was installed, and the offset and current package are
                    // cleared after it returns.
                    if( !m_userCanceled )
                    {
                        if (m_msiPackagesToInstallQueue.Count > 0)
                        {
                            // The offset grows by 100 before the next package starts, so that
                            // package's 0 to 100 continues after the earlier ones.
                            m_msiProgressAccum += 100;
                            this.installMsiPackage(m_msiPackagesToInstallQueue.Dequeue());
                        }
                        else
                        {
                            m_msiProgressAccum = 0;
                            m_currentMsiPackage = null;
                            if (!m_showUI)
                            {
                                this.installProcessFinished(sender, arg);
                            }
                        }
                    }
                    else
                    {
                        startUninstallProcess();
                        m_msiProgressAccum = 0;
                        m_currentMsiPackage = null;

                    }

                }
                else if (m_mode == ApplicationMode.Uninstall)
                {
                    // Uninstall advances by popping, so packages are removed in reverse install
                    // order until the stack is empty.
                    if (m_msiInstalledPackagesStack.Count > 0)
                    {
                        m_msiProgressAccum += 100;
                        this.uninstallMsiPackage(m_msiInstalledPackagesStack.Pop());
                    }
                    else
                    {
                        m_msiProgressAccum = 0;
                        m_currentMsiPackage = null;
                        if (!m_showUI)
                        {
                            this.installProcessFinished(sender, arg);
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// In UI mode the report is handed to the UI controller. In command-line mode only the tray
        /// text changes, and this method takes no further action.
        /// </summary>
        public void installFilesInUseDetected(object sender, FilesInUseDetectedEventArgs arg)
        {
            Trace.WriteLine("Can't continue, file is in use by other processes");
            if (m_showUI)
                m_uiController.installFilesInUseDetected(sender, arg);
            else
                m_taskBarIcon.Text = "Can't continue, file is in use by other processes";
        }

        /// <summary>
        /// Remove Registry entry from TurboTax 2017 that makes TurboTax think a given state is still required
        /// </summary>
        private void RemoveStateNeedEntitlement(String stateMsiName)
        {
            string[] tokens = stateMsiName.Split('.');  //Get only the part before the .msi (TTMainEngine.msi, for example)
            // The value deleted under the current user's key is named after the package name up to
            // its first dot, so "StateAB.msi" gives "StateAB".
            RegistryVariable stateEntitlementRegistryVar = new RegistryVariable("HKCU", @"Software\Intuit\TY17\NEEDEPERSTATES", tokens[0], RegistryValueKind.String, 1);
            stateEntitlementRegistryVar.RemoveRegistryValue();
        }

        /// <summary>
        /// Skipped for runs started from Add/Remove Programs or with /u. Otherwise every queued
        /// package file must exist, packages already installed are removed first in flush or
        /// restore runs (ADDFEATURE "1"), and the collected list is cached in the background.
        /// installProcessFinished waits for that caching.
        /// </summary>
        private void installPreflightCheck()
        {

            // should not run preflight check if it's being run from add/remove programs
            if (ApplicationUtils.executedFromAddRemove() || ApplicationUtils.isSwitchDefined("u"))
            {
                return;
            }

            // "Flush-install" msi packages that are already installed. Flush installation would
            // force all files of given product to be re-placed on the system even if up-to-date
            // files are already installed.
            RuntimeVariable featureDetected = this.getInstallVariableForKey<RuntimeVariable>("ADDFEATURE") as RuntimeVariable;
            List<MsiPackageVariable> packages = new List<MsiPackageVariable>();
            
            foreach (MsiPackageVariable variable in m_msiPackagesToInstallQueue)
            {
                // A missing file stops the install with an InstallerException before caching
                // starts, although packages earlier in the queue may already have been flushed.
                if (!File.Exists(variable.MsiPackagePath))
                {
                    throw new InstallerException(String.Format("MSI package {0} does not exist",
                                                                variable.MsiPackagePath));
                } 
                packages.Add(variable);
                
                RuntimeVariable restoreCdDetected = this.getInstallVariableForKey<RuntimeVariable>("ADDFEATURE") as RuntimeVariable;

                bool restoreCD = false;
                // restoreCD is true only for ADDFEATURE "1". In the test below, | binds tighter
                // than &&, so it reads as (flush mode or restoreCD) and product installed. For
                // example, flush mode with the product not installed skips the flush.
                if ((restoreCdDetected != null) && (restoreCdDetected.Value.ToString() == "1")) restoreCD = true;
                // should run flush install if msi package is already installed.
                if (ApplicationUtils.isFlushMode() | restoreCD && MsiHelper.IsProductInstalled(variable.MsiProductCode))
                {
                    // A restore run also deletes the package's per-user entitlement value before
                    // flushing.
                    if (restoreCD)
                    {
                        RemoveStateNeedEntitlement(variable.Name);
                    }

                    MsiInterop.MsiInstallUILevel oldInstallLevel = MsiInterop.MsiInstallUILevel.None;


                    // The installer UI is set to None so the flush runs silently, and the previous
                    // level returned by MsiSetInternalUI is restored afterwards.
                    // MsiConfigureProduct with INSTALLSTATE_ABSENT removes the product, and a
                    // non-success code is only logged.
                    oldInstallLevel = MsiInterop.MsiSetInternalUI(MsiInterop.MsiInstallUILevel.None, ref m_winHandle);

                    Trace.WriteLine(String.Format("Flush installing {0}",variable.Name));
                    uint result = MsiInterop.MsiConfigureProduct(variable.MsiProductCode, MsiInterop.MsiInstallLevel.INSTALLLEVEL_DEFAULT, MsiInterop.MsiInstallState.INSTALLSTATE_ABSENT);
                    if (result != MsiInterop.ERROR_SUCCESS)
                    {
                        Trace.WriteLine(String.Format("Exception: Unable to flush {0}",variable.Name));
                    }

                    oldInstallLevel = MsiInterop.MsiSetInternalUI(oldInstallLevel, ref m_winHandle);

                }

            }

            // cache the collected packages asynchronously
            m_cacheMSIDelegate = new CacheMSIMethodDelegate(this.cacheMSIPackage);
            // BeginInvoke runs cacheMSIPackage on a thread-pool thread while the packages install.
            // The handle is kept for installProcessFinished.
            m_msiCachingIA = m_cacheMSIDelegate.BeginInvoke(packages, null, null);

        }

        /// <summary>
        /// Pushes every configured package, including InstallOrder 0, onto the removal stack in
        /// ascending InstallOrder, so pops come out highest first: orders 0, 1, 2 are removed as 2,
        /// 1, 0. It sets MSIPACKAGECOUNT to the stack size and zeroes the offset. An empty
        /// configuration throws InstallerException.
        /// </summary>
        private void uninstallPreflightCheck()
        {
            List<MsiPackageVariable> variables = this.getVariablesOfType<MsiPackageVariable>();
            if (variables.Count == 0)
            {
                throw new InstallerException("No MSI packages to install, check configuration file and MSI directory");
            }

            // sort by install order field
            variables.Sort(delegate(MsiPackageVariable x, MsiPackageVariable y) {
                return Comparer<int>.Default.Compare(x.InstallOrder, y.InstallOrder);
            }
            );
            foreach (InstallVariable var in variables)
            {
                MsiPackageVariable msiPackageVar = var as MsiPackageVariable;
                if (msiPackageVar != null)
                {
                    Trace.WriteLine(String.Format("Install Order {0}", msiPackageVar.InstallOrder));
                    m_msiInstalledPackagesStack.Push(msiPackageVar);
                }
            }

            RuntimeVariable msiPackageCount = new RuntimeVariable("MSIPACKAGECOUNT", m_msiInstalledPackagesStack.Count);
            setInstallVariableForKey("MSIPACKAGECOUNT", msiPackageCount);
            m_msiProgressAccum = 0;
        }

        /// <summary>
        /// An empty package string passes every MsiInstallVariable as NAME="value", for example
        /// INSTALLDIR="D:\App". The string "none" passes nothing. Any other string is added as a
        /// single argument in place of the variables.
        /// </summary>
        private void setCmdLineArgs(ref List<String> cmdLineArgs, String featCmdLineArgs)
        {

            List<MsiInstallVariable> installVariables = this.getVariablesOfType<MsiInstallVariable>();
            if (featCmdLineArgs != "")
            {
                if (featCmdLineArgs != "none")
                    cmdLineArgs.Add(featCmdLineArgs);

            }
            else
            {
                foreach (InstallVariable var in installVariables)
                {
                    MsiInstallVariable msiInstallVar = var as MsiInstallVariable;
                    if (msiInstallVar != null)
                    {
                        cmdLineArgs.Add(msiInstallVar.Name + "=\"" + msiInstallVar.Value.ToString() + "\"");
                    }
                }
            }
        }
        /// <summary>
        /// Runs on changePermissionThread. It changes permissions on the parent folder of APPDATA
        /// and on the Forms folder under INSTALLDIR; for example, APPDATA "C:\Data\App" gives
        /// "C:\Data". Any failure, including an APPDATA value with no backslash, is only logged.
        /// </summary>
        private void setEngFolderPermissions()
        {
            try
            {
                string TTAppDir = (this.getInstallVariableForKey<MsiInstallVariable>("APPDATA").Value as string);
                int last = TTAppDir.LastIndexOf('\\');
                string ParentDir = TTAppDir.Remove(last);
                ApplicationUtils.changeDirPermission(ParentDir);
                string TTEngineDir = (this.getInstallVariableForKey<MsiInstallVariable>("INSTALLDIR").Value as string);
                string TTFormSetDir = Path.Combine(TTEngineDir, "Forms");
                ApplicationUtils.changeDirPermission(TTFormSetDir);
            }
            catch (Exception e)
            {
                ApplicationUtils.WriteLiteLog("setEngFolderPermissions(): Exception - " + e);
            }
            Thread toAbort = Thread.CurrentThread;
            toAbort.Abort();
        }
        /// <summary>
        /// Runs fixesd.bat from a Prerequisites folder one level above the executable's parent
        /// directory: "D:\Setup\Bin" gives "D:\Setup\Prerequisites\fixesd.bat". The batch file is
        /// started hidden and not waited for. A missing file or any failure is only logged.
        /// </summary>
        private void setEsdFolderPermissions()
        {
            // for engine msi, we need ESD folder to have ping permission for sndt to work, 
            // because sndt client needs to ping ESD to get counter, etc. for snt messages
            try
            {
                string exeFilePath = ApplicationUtils.getExecutableParentDirectory();
                int last = exeFilePath.LastIndexOf('\\');
                string ParentDir = exeFilePath.Substring(0, last) + "\\Prerequisites\\fixesd.bat";
                if (File.Exists(ParentDir))
                {
                    ProcessStartInfo ProcessInfo = new ProcessStartInfo(ParentDir);
                    ProcessInfo.RedirectStandardOutput = true;
                    ProcessInfo.RedirectStandardError = true;
                    ProcessInfo.UseShellExecute = false;
                    ProcessInfo.CreateNoWindow = true;
                    System.Diagnostics.Process.Start(ProcessInfo);
                }
                else
                {
                    ApplicationUtils.WriteLiteLog("setEsdFolderPermissions(): batch file - " + ParentDir + " is missing, skipping this step");
                }
            }
            catch (Exception e)
            {
                ApplicationUtils.WriteLiteLog("setEsdFolderPermissions(): Exception - " + e);
            }
        }
        /// <summary>
        /// Starts one package. It first runs the folder-permission step chosen by the previous
        /// package's name, then pushes this package, makes it current, builds its properties and
        /// log settings, and calls the driver to install it or, for an add-feature package already
        /// present, reinstall it. The next package is started from installProgressChanged, not from
        /// here. Any exception leads to the rollback UI or, in command-line mode, silent removal of
        /// everything and exit.
        /// </summary>
        private void installMsiPackage(MsiPackageVariable package)
        {
            // The permission step for a "formset" or "engine" package runs when the package after
            // it starts. A name containing both words matches only the "formset" branch, and the
            // last package's name triggers neither step here.
            if (prevMsiInstall.Contains("formset"))
            {
                changePermissionThread = new Thread(setEngFolderPermissions);

                changePermissionThread.Start();
            }
            else if (prevMsiInstall.Contains("engine"))
            {
                // for engine msi we need to ping ESD folder as well
                setEsdFolderPermissions();
            }
            Thread currentThread = System.Threading.Thread.CurrentThread;
            // The calling thread's priority is raised to Highest and is not lowered again in this
            // method.
            currentThread.Priority = System.Threading.ThreadPriority.Highest;
            try
            {
                
                // Pushing before the install makes itemsInstalled count the running package, which
                // the progress label and tray percentage depend on.
                m_msiInstalledPackagesStack.Push(package);
                m_currentMsiPackage = package;
                RuntimeVariable featureDetected = this.getInstallVariableForKey<RuntimeVariable>("ADDFEATURE") as RuntimeVariable;
                List<String> cmdLineArgs = new List<String>();

                // combine commandline arguments from config var and individual package arguments
                List<MsiInstallVariable> installVariables = this.getVariablesOfType<MsiInstallVariable>();

                // Inlucde msi log location to command line arg list.
                String logFilePath = ApplicationUtils.getLogFilePath(m_currentMsiPackage.Name + "_log.txt");
                // Each package gets its own installer log, named "<package name>_log.txt".
                if( ApplicationUtils.enableVerboseLogging(this.getInstallVariableForKey<MsiInstallVariable>("MSILOGLEVEL") as MsiInstallVariable))
                {
                        MsiHelper.EnableMsiLogging(logFilePath, true);
                }
                else
                {
                        MsiHelper.EnableMsiLogging(logFilePath, false);
                }

                setCmdLineArgs(ref cmdLineArgs, package.CommandLineArgs);

                // Extra command arguments to reduce install time for fresh delivery scenario
                if (package.InstallOrder >= 2)
                {
                    // Turn off restore checkpoints to reduce install time.
                    limitRestoreCheckPoint();
                    // Packages with InstallOrder 2 or above limit the restore-checkpoint policy
                    // (only the first time in a run) and add MSIFASTINSTALL=7. Orders 0 and 1
                    // install with neither.
                    cmdLineArgs.Add(MSIFASTINSTALL_OPTION);
                }
                
                String message = String.Format("Installing {0} package located in {1}: time {2}", m_currentMsiPackage.Name, m_currentMsiPackage.MsiPackagePath, DateTime.UtcNow.ToLocalTime());
                Trace.WriteLine(message);

                MsiProductInfo productInfo = new MsiProductInfo(m_currentMsiPackage.MsiPackagePath, m_currentMsiPackage.Name, m_currentMsiPackage.MsiProductCode, cmdLineArgs, m_currentMsiPackage.ShowInAddRemove);
                // A stack count of 2 means the second package of this run is starting. When
                // ADDFEATURE is not defined at all, the setup's config.xml is then copied into
                // INSTALLDIR\TTWRAPPER and its read-only flag is cleared. The test is for null, so
                // an ADDFEATURE of "0" skips the copy.
                if ( m_msiInstalledPackagesStack.Count == 2 && featureDetected == null)
                {
                    //copy the new installer configuration to the correct directory and break its read-only attribute
                    string TTInstaller = string.Format("{0}\\{1}",
                                        getInstallVariableForKey<MsiInstallVariable>("INSTALLDIR").Value as string,
                                        getInstallVariableForKey<MsiInstallVariable>("TTWRAPPER").Value as string);

                    string preTTInstaller = ApplicationUtils.getConfigFilePath("config.xml");

                    ApplicationUtils.changeDirPermission(TTInstaller);
                    if (Directory.Exists(TTInstaller) && File.Exists(preTTInstaller))
                    {
                        string TTInst = Path.Combine(TTInstaller, "config.xml");
                        File.Copy(preTTInstaller, TTInst, true);
                        File.SetAttributes(TTInst, File.GetAttributes(TTInst) & ~FileAttributes.ReadOnly);
                    }
                }
                bool bIsUpdate = false;
                // A reinstall happens only when ADDFEATURE is defined, is not "0", and this
                // product code is already installed. Every other case is a normal install.
                if( featureDetected != null &&
                    featureDetected.Value.ToString() != "0" &&
                    detectIfFeatureInstalled(productInfo.MsiProductCode) )
                {
                    bIsUpdate = true;
                }

                // The name is recorded before the install call, so the next call sees this
                // package's name even if this install throws.
                prevMsiInstall = productInfo.MsiProductName.ToLower();
                if (bIsUpdate)
                {
                    bool supportReinstallRecache = true;
                    // Assertion if package path cannot be determined from InstallerAPI, the package is assumed
                    // to exist in the current directory... who knows, may be it does and there is no hard 
                    // requirement to provide full path in the config.
                    try
                    {
                        // Reading MsiPackagePath is only a probe. If it throws InstallerException,
                        // the reinstall uses the product code instead of recaching.
                        String doesNotMatter = productInfo.MsiPackagePath;
                    }
                    catch(InstallerException pathException)
                    {
                        ApplicationUtils.WriteLiteLog(String.Format("MSI package {0}, path unknown, error {1}", productInfo.MsiProductCode, pathException));
                        supportReinstallRecache = false;
                    }
                    if (supportReinstallRecache)
                        m_msiInstallDriver.ReInstallProductWithRecaching(productInfo, m_winHandle, out m_userCanceled);
                    else
                        m_msiInstallDriver.ReInstallUsingProductCode(productInfo, m_winHandle, out m_userCanceled);
                }
                else
                {
                    m_msiInstallDriver.InstallProduct(productInfo, m_winHandle, out m_userCanceled);
                }
            }
            catch (Exception e)
            {
                // 65535 marks a failure that is not an MsiException. In UI mode it is looked up
                // through the error controller like any other code.
                uint MSIErrorCode = 65535;
                if (e is MsiException)
                {
                    MSIErrorCode = (e as MsiException).ErrorCode;
                }
                string message = String.Format("ApplicationController: MSI Install Exception occurred: {0} with error code: {1}{2}stack trace: {3}{4}",
                                                        e.Message, MSIErrorCode, Environment.NewLine,
                                                        e.StackTrace, Environment.NewLine);

                if (ApplicationUtils.enableVerboseLogging(null))
                {
                    System.Diagnostics.Trace.Write(String.Format("ApplicationController: MSI Installing Package: {0} located in {1}", package.Name, package.MsiPackagePath));
                    System.Diagnostics.Trace.Write(String.Format("ApplicationController: MSI Install Exception details: {0}", e));
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(String.Format("ApplicationController: MSI Installing Package: {0} located in {1}", package.Name, package.MsiPackagePath));
                    sb.Append(String.Format("ApplicationController: MSI Install : Error Code : {0} : Exception details: {1}", MSIErrorCode, e));
                    ApplicationUtils.WriteLiteLog(sb.ToString());
                }

                if (m_showUI)
                {
                    // MSIERRORROLLBACK "1" marks an install failure; "2" is set for uninstall
                    // failures and "3" for a failed signature check. A known code uses the error
                    // controller's entry, and an unknown one gets a new entry built from the
                    // message and package path. Codes in the graceful-exit list mark the error as
                    // handled, so no problem report is shown.
                    setInstallVariableForKey("MSIERRORROLLBACK", new RuntimeVariable("MSIERRORROLLBACK", "1"));
                    InstallationErrorsController errorsController = InstallationErrorsController.ControllerInstance;
                    InstallationError installationError = null;
                    if (MSIErrorCode != 65535)
                    {
                        if (errorsController.IsErrorCodeDefined(MSIErrorCode))
                        {
                            installationError = errorsController.GetErrorObjectForCode(MSIErrorCode);
                        }
                        else
                        {
                            installationError = new InstallationError(
                                MSIErrorCode,
                                "Error Installing " + package.MsiPackagePath,
                                message,
                                "http://help.example/support/in-product/install-dotnet-errors/?tmSrc=qs&pf=w&type={sku#}");
                        }
                    }
                    else
                    {
                        installationError = errorsController.GetErrorObjectForCode(MSIErrorCode);
                    }
                    bool bDisplayGracefulExit = false;
                    if (errorsController.IsErrorCodeDefinedInGracefulExitList(MSIErrorCode))
                    {
                        ProblemReporter.ErrorHandled = true;
                        bDisplayGracefulExit = true;
                    }
                    m_uiController.displayRollbackScreen(installationError, bDisplayGracefulExit);

                    if (ProblemReporter.ErrorHandled == false)
                    {
                        Exception e1 = new Exception(installationError.ErrorDetails);
                        ProblemReporter reporter = new ProblemReporter((int)MSIErrorCode, e1, this);
                        reporter.SetMessage(installationError.ErrorDescription);
                        reporter.ShowDialogCheckForSolution();
                    }
                }
                else
                {
                    // All configured packages, not only those installed in this run, are removed
                    // silently in ascending InstallOrder, and then the process exits.
                    List<MsiPackageVariable> variables = this.getVariablesOfType<MsiPackageVariable>();

                    if (variables.Count > 0)
                    {
                        variables.Sort(delegate(MsiPackageVariable x, MsiPackageVariable y) {
                            return Comparer<int>.Default.Compare(x.InstallOrder, y.InstallOrder);
                        });

                        foreach (MsiPackageVariable variable in variables)
                        {
                            ApplicationUtils.SilentlyUninstallMSIPackage(variable.MsiProductCode, variable.MsiPackagePath);
                        }
                    }
                    this.ExitApplication();
                }
            }
        }

        /// <summary>
        /// Removes one package, always adding MSIFASTINSTALL=7. A package that is not installed is
        /// skipped by passing installProgressChanged a made-up 100 report, which pops the next
        /// package. A run of missing packages therefore unwinds by recursion through that handler.
        /// Failures follow the same UI or silent-removal split as installMsiPackage.
        /// </summary>
        private void uninstallMsiPackage(MsiPackageVariable package)
        {                        
            try
            {
                m_currentMsiPackage = package;
                List<String> cmdLineArgs = new List<String>();
                List<MsiInstallVariable> installVariables = this.getVariablesOfType<MsiInstallVariable>();

                // Inlucde msi log location to command line arg list.
                String logFilePath = ApplicationUtils.getLogFilePath(m_currentMsiPackage.Name + "_log.txt");
                if( ApplicationUtils.enableVerboseLogging(this.getInstallVariableForKey<MsiInstallVariable>("MSILOGLEVEL") as MsiInstallVariable))
                {
                        MsiHelper.EnableMsiLogging(logFilePath, true);
                }
                else
                {
                        MsiHelper.EnableMsiLogging(logFilePath, false);
                }

                setCmdLineArgs(ref cmdLineArgs, package.CommandLineArgs);

                // Extra command arguments to reduce install time for fresh delivery scenario
                cmdLineArgs.Add(MSIFASTINSTALL_OPTION);

                String message = String.Format("Uninstalling {0} package located in {1}: time {2}", m_currentMsiPackage.Name, m_currentMsiPackage.MsiPackagePath, DateTime.UtcNow.ToLocalTime());
                Trace.WriteLine(message);
                MsiProductInfo productInfo = new MsiProductInfo(m_currentMsiPackage.MsiPackagePath, m_currentMsiPackage.Name, m_currentMsiPackage.MsiProductCode, cmdLineArgs, m_currentMsiPackage.ShowInAddRemove);
                if (detectIfFeatureInstalled(productInfo.MsiProductCode))
                {
                    // For the InstallOrder 1 package on a run that is not add-feature, the
                    // config.xml in the wrapper folder of its install location is deleted first.
                    // Attributes are set to Normal first because File.Delete fails on read-only
                    // files.
                    if (package.InstallOrder == 1 )
                    {
                        string TTInstallDir = MsiHelper.GetProductInstallLocation(package.MsiProductCode);
                        string TTInstaller = null;
                        MsiInstallVariable TTWrapperDir = this.getInstallVariableForKey<MsiInstallVariable>("TTWRAPPER") as MsiInstallVariable;
                        RuntimeVariable featureDetected = this.getInstallVariableForKey<RuntimeVariable>("ADDFEATURE") as RuntimeVariable;

                        if (TTWrapperDir != null)
                        {
                            if (featureDetected == null || featureDetected.Value.ToString() == "0")
                            {
                                TTInstaller = Path.Combine(TTInstallDir, TTWrapperDir.Value as string);
                                TTInstaller = Path.Combine(TTInstaller, "config.xml");
                                if (File.Exists(TTInstaller))
                                {
                                    File.SetAttributes(TTInstaller, FileAttributes.Normal);
                                    File.Delete(TTInstaller);
                                }
                            }
                        }
                    }
                    m_msiInstallDriver.UnInstallProduct(productInfo.MsiProductCode, m_winHandle, out m_userCanceled);
                }
                else
                {
                    MsiProgressChangedEventArgs fakeProgressArgs = MsiProgressChangedEventArgs.GetStaticProgressChangedEventArgs(
                                String.Format("Fastrack uninstall package name {0}",m_currentMsiPackage.Name),
                                InstallProgressChangedEventArgs.ProgressDirection.Backward,
                                100,
                                TimeSpan.FromMinutes(10),
                                false);
                    this.installProgressChanged(this, fakeProgressArgs);
                }
            }
            catch (Exception e)
            {
                uint MSIErrorCode = 65535;
                if (e is MsiException)
                {
                    MSIErrorCode = (e as MsiException).ErrorCode;
                }

                if (ApplicationUtils.enableVerboseLogging(null))
                {
                    System.Diagnostics.Trace.Write(String.Format("ApplicationController: MSI Uninstall Package: {0} located in {1}", package.Name, package.MsiPackagePath));
                    System.Diagnostics.Trace.Write(String.Format("ApplicationController: MSI Uninstall Exception details: {0}", e));
                    Trace.Write(e);
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(String.Format("ApplicationController: MSI Uninstall Package: {0} located in {1}", package.Name, package.MsiPackagePath));
                    sb.Append(String.Format("ApplicationController: MSI Uninstall : Error Code {0} : Exception details: {1}", MSIErrorCode, e));
                    ApplicationUtils.WriteLiteLog(sb.ToString());
                }

                if (m_showUI)
                {
                    setInstallVariableForKey("MSIERRORROLLBACK", new RuntimeVariable("MSIERRORROLLBACK", "2"));
                    InstallationErrorsController errorsController = InstallationErrorsController.ControllerInstance;
                    InstallationError installationError = null;
                    // In UI mode, error 1306 reads the product's UninstallString from its
                    // uninstall key and passes it to rebootCleanup, which schedules it for the
                    // next start-up and offers a restart. No rollback screen or problem report is
                    // shown for this code.
                    if (MSIErrorCode == 1306)
                    {
                        MsiInstallVariable productVar = this.getInstallVariableForKey<MsiInstallVariable>("APPNAME") as MsiInstallVariable;
                        if (productVar != null)
                        {
                            String regKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + productVar.Value;
                            String cleanupCommand = RegistryVariable.GetValue(regKey, "UninstallString");
                            rebootCleanup(cleanupCommand);
                        }
                    }
                    else
                    {
                        // For other codes, the rollback screen and problem report appear only when
                        // no earlier step has marked the error as handled.
                        installationError = errorsController.GetErrorObjectForCode(MSIErrorCode);
                        if (ProblemReporter.ErrorHandled == false)
                        {
                            m_uiController.displayRollbackScreen(installationError, false);

                            Exception e1 = new Exception(installationError.ErrorDetails);
                            ProblemReporter reporter = new ProblemReporter((int)MSIErrorCode, e1, this);
                            reporter.SetMessage(installationError.ErrorDescription);
                            reporter.ShowDialogCheckForSolution();
                        }
                    }                                     
                }
                else
                {
                    List<MsiPackageVariable> variables = this.getVariablesOfType<MsiPackageVariable>();

                    if (variables.Count > 0)
                    {
                        variables.Sort(delegate(MsiPackageVariable x, MsiPackageVariable y) {
                            return Comparer<int>.Default.Compare(x.InstallOrder, y.InstallOrder);
                        });

                        foreach (MsiPackageVariable variable in variables)
                        {
                            ApplicationUtils.SilentlyUninstallMSIPackage(variable.MsiProductCode, variable.MsiPackagePath);
                        }
                    }
                    this.ExitApplication();
                }
            }
        }
        /// <summary>
        /// Returns true before any package starts and after the last one completes, and false while
        /// a package is in progress.
        /// </summary>
        public bool isOkToQuitApplication()
        {
            return (m_currentMsiPackage == null);
        }

        /// <summary>
        /// Together with itemsInstalled this gives the total package count used in progress labels
        /// and tray percentages.
        /// </summary>
        public int itemsToInstall()
        {
            return m_msiPackagesToInstallQueue.Count;
        }

        public int itemsInstalled()
        {
            return m_msiInstalledPackagesStack.Count;
        }

        public ApplicationMode getMode()
        {
            return m_mode;
        }

        /// <summary>
        /// Checks only packages hidden from Add/Remove (ShowInAddRemove false) and returns true at
        /// the first one whose product code is installed. It returns false when no hidden package
        /// is installed or there are no hidden packages.
        /// </summary>
        private bool detectIfProductInstalled()
        {
            bool retVal = false;

            List<MsiPackageVariable> variables = this.getVariablesOfType<MsiPackageVariable>();
            foreach (InstallVariable var in variables)
            {
                MsiPackageVariable msiPackageVar = var as MsiPackageVariable;
                if (msiPackageVar != null && !msiPackageVar.ShowInAddRemove )
                {
                    if (MsiHelper.IsProductInstalled(msiPackageVar.MsiProductCode))
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns true only when ADDFEATURE is defined and equals "1" or "2"; for example, "0" or
        /// "3" gives false.
        /// </summary>
        private bool isStateProduct()
        {
            if (isInstallVariableDefined("ADDFEATURE"))
            {
                RuntimeVariable featureDetected = this.getInstallVariableForKey<RuntimeVariable>("ADDFEATURE") as RuntimeVariable;
                string strFeatureDetected = featureDetected.Value.ToString();
                if (strFeatureDetected == m_stateInstaller || strFeatureDetected == m_superPatch)
                {
                    return true;
                }
            }
            return false;
        }


        private bool detectIfFeatureInstalled(string productCode)
        {
            return MsiHelper.IsProductInstalled(productCode);
        }

        /// <summary>
        /// Copies each package with InstallOrder above 0 into the TTSRCMSICACHE folder, creating
        /// the folder if needed, overwriting earlier copies and clearing read-only on each copy. It
        /// runs synchronously in recache mode and in the background otherwise. The first failed
        /// copy stops the loop with an InstallerException.
        /// </summary>
        private void cacheMSIPackage(List<MsiPackageVariable> packages)
        {

            // copy packages needed for TurboTax to the right location
            MsiInstallVariable appDataVar = this.getInstallVariableForKey<MsiInstallVariable>("TTSRCMSICACHE") as MsiInstallVariable;
            if (appDataVar == null)
            {
                throw new InstallerException("Install Variable TTSRCMSICACHE is not defined");
            }

            string TTAppDataFolder = appDataVar.Value as string;
            if (!Directory.Exists(TTAppDataFolder))
            {
                Directory.CreateDirectory(TTAppDataFolder);
            }

            foreach (MsiPackageVariable variable in packages)
            {
                try
                {
                    // only cache main turbotax msi, not prereq msi and hotfix msp
                    if(variable.InstallOrder > 0)
                    {
                        string target = Path.Combine(TTAppDataFolder, variable.Name);

                        Trace.WriteLine(string.Format("Caching file {0} to {1}", variable.MsiPackagePath, target));
                        File.Copy(variable.MsiPackagePath, target, true);
                        //  When recaching... do it fast.
                        if (!ApplicationUtils.isReCacheMode())
                        {
                            // Outside recache mode, each copy is followed by a 300 ms pause, so
                            // three packages add about 0.9 seconds.
                            Thread.Sleep(300);
                        }

                        // remove read only flag on files cached
                        File.SetAttributes(target, File.GetAttributes(target) & ~FileAttributes.ReadOnly);

                    }
                }
                catch (Exception e)
                {
                    ApplicationUtils.WriteLiteLog(String.Format("Failed to cache MSI package in {0} {1}", TTAppDataFolder, e));
                    throw new InstallerException(String.Format("Failed to cache MSI package in {0} {1}", TTAppDataFolder, e));
                }

            }

        }

        /// <summary>
        /// Finds the install folder from the first package whose location the installer reports,
        /// skipping any that throw MsiException. For runs that are not add-feature, it deletes
        /// prd.ini, perwin.ini, sig1.bin and sig2.bin from the TTEXEPARDIR folder and clears the
        /// tax-year registry entry when the other product class has no key. Any other exception is
        /// logged, shown in UI mode and rethrown, so startUninstallProcess never reaches its first
        /// removal.
        /// </summary>
        private void preUninstallCleanup()
        {
            try
            {
                RuntimeVariable featureDetected = this.getInstallVariableForKey<RuntimeVariable>("ADDFEATURE") as RuntimeVariable;
                
                String TTInstallDir = null;
                List<MsiPackageVariable> variables = this.getVariablesOfType<MsiPackageVariable>();

                foreach( InstallVariable var in variables )
                {
                    MsiPackageVariable msiVar = var as MsiPackageVariable;
                    try
                    {
                        TTInstallDir = MsiHelper.GetProductInstallLocation(msiVar.MsiProductCode);
                        if( TTInstallDir != null )
                            break;
                    }
                    catch (MsiException ex)
                    {
                        string strMsg = String.Format("Pre Uninstall Cleanup exception occurred {0}", ex);
                        ApplicationUtils.WriteLiteLog(strMsg);
                    }
                }
                if (featureDetected != null && featureDetected.Value.ToString() != "0")
                {
                    return;
                }

                if (TTInstallDir != null)
                {
                    String installFilePath;
                    // delete perwin.ini and prd.ini and cert when uninstall
                    MsiInstallVariable TTEXEParDir = this.getInstallVariableForKey<MsiInstallVariable>("TTEXEPARDIR") as MsiInstallVariable;
                    if (TTEXEParDir != null)
                    {
                        installFilePath = Path.Combine(TTInstallDir, TTEXEParDir.Value as string);
                        installFilePath = Path.Combine(installFilePath, "prd.ini");
                        if (File.Exists(installFilePath))
                        {
                            File.Delete(installFilePath);
                        }
                        
                        installFilePath = Path.Combine(TTInstallDir, TTEXEParDir.Value as string);
                        installFilePath = Path.Combine(installFilePath, "perwin.ini");
                        if (File.Exists(installFilePath))
                        {
                            File.Delete(installFilePath);
                        }
                        installFilePath = Path.Combine(TTInstallDir, TTEXEParDir.Value as string);
                        installFilePath = Path.Combine(installFilePath, "sig1.bin");
                        if (File.Exists(installFilePath))
                        {
                            File.Delete(installFilePath);
                        }

                        installFilePath = Path.Combine(TTInstallDir, TTEXEParDir.Value as string);
                        installFilePath = Path.Combine(installFilePath, "sig2.bin");
                        if (File.Exists(installFilePath))
                        {
                            File.Delete(installFilePath);
                        }
                    }

                    RuntimeVariable prodClass = this.getInstallVariableForKey<RuntimeVariable>("PRODUCTCLASS") as RuntimeVariable;
                    /*
                     * If the other product exists, preserve the installdate key.  This will allow for
                     * correct past dates to be returned when calculating trial periods.  Also facilitate
                     * restoring of files of the current year if only one of the products are installed.
                     * */
                    if (prodClass.Value.ToString() == "PER")
                    {
                        // For example, removing a "PER" product while the matching BIZ key exists
                        // leaves the entry in place.
                        if( !RegistryVariable.RegistryExists(String.Format(@"Intuit\{0}BIZ", TaxYearConst.CyTynn))){
                            RegistryVariable instDate = new RegistryVariable("HKLM", String.Format(@"Intuit\{0}", TaxYearConst.CyTynn), "", Microsoft.Win32.RegistryValueKind.String, DateTime.Now.ToShortDateString());
                            instDate.RemoveFromRegistry();
                        }
                    }
                    else  //BIZ
                    {
                        if( !RegistryVariable.RegistryExists(String.Format(@"Intuit\{0}PER", TaxYearConst.CyTynn))){
                            RegistryVariable instDate = new RegistryVariable("HKLM", String.Format(@"Intuit\{0}", TaxYearConst.CyTynn), "", Microsoft.Win32.RegistryValueKind.String, DateTime.Now.ToShortDateString());
                            instDate.RemoveFromRegistry();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                String strMsg = String.Format("Pre Uninstall Cleanup exception occurred {0}", e.Message);
                ApplicationUtils.WriteLiteLog(strMsg + Environment.NewLine + e);
                if (m_showUI && !ProblemReporter.ErrorHandled)
                {
                    m_uiController.displayRuntimeErrorMessageAndExit(strMsg, "ApplicationController: MSI Pre-Uninstall exception");
                }
                throw;
            }
        }


        /// <summary>
        /// For uninstalls that are not add-feature runs, deletes in turn the cached packages, the
        /// APPDATA folder, the REGISTRYROOT tree under HKLM, the product's uninstall key, and the
        /// "32bit" and "Import" subfolders of INSTALLDIR. Each step is skipped when its variable is
        /// missing. Failures in the cache step and a SecurityException on the uninstall key are
        /// only logged; other exceptions are logged, shown in UI mode and rethrown to
        /// installProcessFinished.
        /// </summary>
        private void postUninstallCleanup()
        {
            String strFileName;
            String strSubKeyName;
            RuntimeVariable featureDetected = this.getInstallVariableForKey<RuntimeVariable>("ADDFEATURE") as RuntimeVariable;
            if (featureDetected != null && featureDetected.Value.ToString() != "0")
            {
                return;
            }
            
            MsiInstallVariable regVariable = this.getInstallVariableForKey<MsiInstallVariable>("TTSRCMSICACHE") as MsiInstallVariable;

            try
            {
                // delete the cached msi files on the user machine, for efficient integration and improved install performance.
                try
                {
                    if (regVariable != null)
                    {
                        strFileName = regVariable.Value as string;
                        DirectoryInfo cachedFolder = new DirectoryInfo(strFileName);
                        if (cachedFolder.Exists)
                        {
                            FileInfo[] cacheFiles = cachedFolder.GetFiles();
                            String targetFile;
                            foreach (FileInfo cacheFile in cacheFiles)
                            {
                                targetFile = strFileName + "\\" + cacheFile.Name;
                                // Only files whose permission change succeeds are deleted; the
                                // rest stay in the cache folder.
                                if (ApplicationUtils.changeFilePermission(targetFile))
                                {
                                    File.Delete(targetFile);
                                }

                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    ApplicationUtils.WriteLiteLog(
                        "\nUnable to delete cached MSI files during post uninstall cleanup.\n" + e.ToString());
                }

                // delete roaming profile folders only when uninstalling the application
                regVariable = this.getInstallVariableForKey<MsiInstallVariable>("APPDATA") as MsiInstallVariable;
                if (regVariable != null)
                {
                    strSubKeyName = regVariable.Value as string;
                    ApplicationUtils.deleteFolder(strSubKeyName, true);
                }

                // Delete TurboTax Registry tree
                regVariable = this.getInstallVariableForKey<MsiInstallVariable>("REGISTRYROOT") as MsiInstallVariable;
                if (regVariable != null)
                {
                    strSubKeyName = regVariable.Value as string;
                    // The tree is deleted only when OpenSubKey finds the key, and the opened
                    // handle is closed before the delete.
                    RegistryKey ttRegRoot = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strSubKeyName);
                    if (ttRegRoot != null)
                    {
                        ttRegRoot.Close();
                        Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(strSubKeyName, false);
                    }
                }

                // Delete app name registry tree
                regVariable = this.getInstallVariableForKey<MsiInstallVariable>("APPNAME") as MsiInstallVariable;
                if (regVariable != null)
                {
                    strSubKeyName = String.Format(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\{0}", regVariable.Value as string);
                    try
                    {
                        RegistryKey productReg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strSubKeyName);
                        if (productReg != null)
                        {
                            productReg.Close();
                            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(strSubKeyName, false);
                        }

                    }
                    catch (System.Security.SecurityException sx)
                    {
                        StringBuilder errorMessage = new StringBuilder();
                        errorMessage.Append("ApplicationController: Post Uninstall Cleanup occured while deleting Uninstall/TurboTax <Tax Year> Registry key");
                        errorMessage.Append(String.Format("ApplicationController:  Exception details: {0}", sx));
                        ApplicationUtils.WriteLiteLog(errorMessage.ToString());
                    }
                }

                // remove hidden files and folders being displayed in the installation directory.
                regVariable = this.getInstallVariableForKey<MsiInstallVariable>("INSTALLDIR") as MsiInstallVariable;
                if (regVariable != null)
                {
                    strFileName = regVariable.Value as string;
                    DirectoryInfo dirInfo = new DirectoryInfo(strFileName);
                    if (dirInfo.Exists)
                    {
                        DirectoryInfo[] dirs = dirInfo.GetDirectories();
                        foreach (DirectoryInfo dir in dirs)
                        {
                            // Only subfolders named 32bit or Import, in any letter case, are
                            // deleted.
                            if (dir.Name.Equals("32bit", StringComparison.InvariantCultureIgnoreCase)
                                || dir.Name.Equals("Import", StringComparison.InvariantCultureIgnoreCase))
                            {
                                try
                                {
                                    ApplicationUtils.deleteFolder(dir.FullName, true);
                                }
                                catch (Exception e)
                                {
                                    String strMsg = String.Format("Post Uninstall Cleanup exception occurred while deleting a folder {0}", e.Message);
                                    // Do a cmd prompt delete after reboot. This is required while upgrading from previous 
                                    // tax year as Import Folder is used by another process.
                                    if (strMsg.Contains("used by another process"))
                                    {
                                        // If the error text says the folder is in use, an rmdir of
                                        // the whole INSTALLDIR is scheduled for the next start-up
                                        // and the loop stops. Any other error shows a message box
                                        // and, in UI mode, the error screen, and the loop goes on.
                                        rebootCleanup("cmd /c \"rmdir /S /Q \"" + strFileName + "\"\"");
                                        break;
                                    }
                                    MessageBox.Show(strMsg);
                                    ApplicationUtils.WriteLiteLog(e.ToString());
                                    if (m_showUI && !ProblemReporter.ErrorHandled)
                                    {
                                        m_uiController.displayRuntimeErrorMessageAndExit(strMsg, "ApplicationController: MSI Post-Uninstall exception");
                                    }
                                }
                            }
                        }
                    }
                }
                
            }
            catch (Exception e)
            {
                String strMsg = String.Format("Post Uninstall Cleanup exception occurred {0}", e.Message);
                ApplicationUtils.WriteLiteLog(strMsg + Environment.NewLine + e);
                if (m_showUI && !ProblemReporter.ErrorHandled)
                {
                    m_uiController.displayRuntimeErrorMessageAndExit(strMsg, "ApplicationController: MSI Post-Uninstall exception");
                }
                throw;
            }
        }

        /// <summary>
        /// Stores the command as a RunOnce value under HKLM, named for the tax year; Windows runs
        /// such values once at the next start-up and then removes them. It then shows the reboot
        /// dialog. When the dialog sets bShutdown, shutdown /r /t 0 restarts the machine
        /// immediately. The UI is closed in either case.
        /// </summary>
        public void rebootCleanup(string cleanupCmd)
        {
            // save cleanup commands to RunOnce to be run after the next boot
            RegistryVariable rebootRegKey = new RegistryVariable("HKLM", @"Microsoft\Windows\CurrentVersion\RunOnce", String.Format("TurboTax {0} Cleanup", TaxYearConst.Cy4Digit), Microsoft.Win32.RegistryValueKind.String, cleanupCmd);
            rebootRegKey.SaveToRegistry();

            // notify the user that shutdown is required to complete the install/uninstall, and we will shutdown when user is ready
            bool bShutdown = false;
            m_uiController.displayRebootMessage(
                "TurboTax Needs to Restart Your Computer",
                "To finish uninstalling, TurboTax needs to restart your computer.  Please save any unsaved work, and then select Restart Now.",
                "If this isn't a good time to restart, that's cool.  Select Restart Later and we'll finish uninstalling TurboTax the next time you restart your computer.",
                String.Format("TurboTax {0} Installer", TaxYearConst.Cy4Digit),
                ref bShutdown);

            // run the command to shutdown.  ShutDown works in Windows 2000 and above
            if (bShutdown == true)
            {
                Process.Start("ShutDown", "/r /t 0");
            }

            // exit the window anyway
            m_uiController.exitUI(true);
        }

        /// <summary>
        /// Returns the requested screen unchanged unless ADDFEATURE is defined. In that case it
        /// substitutes "NoProductInstallDetectedScreen" when neither DETECTGUID nor DETECTGUIDDEBUG
        /// names an installed product. The GUIDs are read only for ADDFEATURE values other than
        /// "0", so "0" always gets the substitute screen.
        /// </summary>
        public string getAlternateScreenFromOwner(string origScreen)
        {
            string alternateScreen = origScreen;
            
            if (isInstallVariableDefined("ADDFEATURE") )
            {
                RuntimeVariable featureDetected = this.getInstallVariableForKey<RuntimeVariable>("ADDFEATURE") as RuntimeVariable;
                RuntimeVariable productCodeVar = null;  // this block is also present above.
                RuntimeVariable productCodeVarDebug = null; // this block is also present above.
                if (featureDetected.Value.ToString() != "0")
                {
                    if (isInstallVariableDefined("DETECTGUID"))
                    {
                        productCodeVar = this.getInstallVariableForKey<RuntimeVariable>("DETECTGUID") as RuntimeVariable;
                    }

                    if (isInstallVariableDefined("DETECTGUIDDEBUG"))
                    {
                        productCodeVarDebug = this.getInstallVariableForKey<RuntimeVariable>("DETECTGUIDDEBUG") as RuntimeVariable;
                    }

                }
                // validate if a product corresponding to with a guid is installed where the GUID location is 
                // present in the installer variable
                bool variableInstalled = false;
                if (productCodeVar != null)
                {
                    String productCode = productCodeVar.Value.ToString();
                    if (!detectIfFeatureInstalled(productCode))
                    {
                        variableInstalled = false;
                    }
                    else
                    {
                        variableInstalled = true;
                    }
                }

                if (!variableInstalled && productCodeVarDebug != null)
                {
                    String productCodeDebug = productCodeVarDebug.Value.ToString();
                    if (!detectIfFeatureInstalled(productCodeDebug))
                    {
                        variableInstalled = false;
                    }
                    else
                    {
                        variableInstalled = true;
                    }

                }
                if( !variableInstalled || (productCodeVar == null && productCodeVarDebug == null ))
                {
                    alternateScreen = "NoProductInstallDetectedScreen";
                }
                
                
            }
            return alternateScreen;

        }
        /// <summary>
        /// For uninstall runs, reads the states registry key for the product class (PERSTATES for
        /// "PER", BIZSTATES otherwise) and adds a package variable for each product code there that
        /// no configured package has. MSIPACKAGECOUNT becomes the configured count plus the added
        /// entries: 3 configured and 2 new give 5.
        /// </summary>
        private void updateMSIPackageCount()
        {
            try
            {
                 // upgrade, uninstall part 1: update msipackagecount per what's installed to make UI correct
                RuntimeVariable prodClassVar = this.getInstallVariableForKey<RuntimeVariable>("PRODUCTCLASS") as RuntimeVariable;
                if (prodClassVar != null)
                {
                    string sub_key = String.Format(@"SOFTWARE\Intuit\{0}\PERSTATES", TaxYearConst.CyTynn);
                    if (prodClassVar.Value.ToString() != "PER") {
                        sub_key = String.Format(@"SOFTWARE\Intuit\{0}\BIZSTATES", TaxYearConst.CyTynn);
                    }
                    
                    List<MsiPackageVariable> variables = getVariablesOfType<MsiPackageVariable>();
                    int newMsiPackageCount = variables.Count;
                    MsiInstallVariable cachePath = this.getInstallVariableForKey<MsiInstallVariable>("TTSRCMSICACHE") as MsiInstallVariable;

                    RegistryKey upgradeReg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sub_key);
                    foreach (string valueName in upgradeReg.GetValueNames())
                    {
                        string product_code = upgradeReg.GetValue(valueName).ToString();
                        // Codes are wrapped in braces before the case-insensitive comparison, so
                        // "ABC-123" becomes "{ABC-123}" and matches a configured "{abc-123}".
                        if (!product_code.StartsWith("{"))
                            product_code = "{" + product_code + "}";
                        bool bNewEntry = true;
                        foreach (MsiPackageVariable variable in variables)
                        {
                            if (String.Compare(variable.MsiProductCode, product_code, true) == 0)
                            {
                                bNewEntry = false;
                                break;
                            }
                        }

                        if (bNewEntry)
                        {
                            newMsiPackageCount = newMsiPackageCount + 1;
                            // Each new entry is numbered by the running count and stored under its
                            // registry value name.
                            MsiPackageVariable newVar = new MsiPackageVariable(valueName , cachePath.ToString() , product_code, newMsiPackageCount , false, "0" , valueName, "");
                            setInstallVariableForKey(valueName, newVar);
                        }
                    }

                    RuntimeVariable msiPackageCount = new RuntimeVariable("MSIPACKAGECOUNT", newMsiPackageCount);
                    setInstallVariableForKey("MSIPACKAGECOUNT", msiPackageCount);
                }
            }
            catch (Exception e)
            {
                // A missing states key makes OpenSubKey return null and GetValueNames throw
                // NullReferenceException, which is one of the logged types, so the count keeps its
                // constructor value. Other exception types propagate to the constructor's handler.
                if ((e is ArgumentNullException) || (e is ArgumentException) || (e is NullReferenceException) || (e is System.Security.SecurityException))
                {
                    ApplicationUtils.WriteLiteLog(String.Format("MSI package count updating error {0}", e));
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// When the store holds more package variables than the queue, for example after
        /// updateMSIPackageCount added registry entries, the queue is rebuilt from all of them in
        /// ascending InstallOrder, now including InstallOrder 0 packages. MSIPACKAGECOUNT is then
        /// set to the new queue length. With equal or fewer variables, the queue is left unchanged.
        /// </summary>
        private void updateInstallQueue()
        {
           List<MsiPackageVariable> variables = getVariablesOfType<MsiPackageVariable>();
           if (variables.Count > m_msiPackagesToInstallQueue.Count)
           {
                m_msiPackagesToInstallQueue.Clear();
                if (variables.Count == 0)
                {
                    throw new InstallerException("No MSI packages to install, check configuration file and MSI directory");
                }

                // sort by install order field
                variables.Sort(delegate(MsiPackageVariable x, MsiPackageVariable y) {
                    return Comparer<int>.Default.Compare(x.InstallOrder, y.InstallOrder);
                }
                );
                foreach (InstallVariable var in variables)
                {
                    MsiPackageVariable msiPackageVar = var as MsiPackageVariable;
                    if (msiPackageVar != null)
                    {
                        Trace.WriteLine(String.Format("Install Order {0}, name = {1}", msiPackageVar.InstallOrder, msiPackageVar.Name));
                        m_msiPackagesToInstallQueue.Enqueue(msiPackageVar);
                    }
                }

                RuntimeVariable msiPackageCount = new RuntimeVariable("MSIPACKAGECOUNT", m_msiPackagesToInstallQueue.Count);
                setInstallVariableForKey("MSIPACKAGECOUNT", msiPackageCount);
            }
        }

    }
}
