/*
 * Connects the install owner to the single MainWindow. It chooses which screen to show and wires
 * each screen's buttons to install, uninstall, cancel or exit. It also turns the owner's progress,
 * files-in-use, rollback and reboot calls into window updates. The static s_window lets the static
 * helpers marshal onto the UI thread through invokeOnUI, so constructing a controller changes the
 * window they target. The flags m_canceled, m_rolledBack and m_rollbackShown are set by cancel and
 * by the rollback screen. They are read later to choose the closing text and to decide whether the
 * complete screen appears.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Intuit.Tax.Installers.Setup.UI;

namespace Intuit.Tax.Installers.Setup
{
    /// <summary>
    /// Drives the installer window: welcome, progress, complete and rollback screens, and the
    /// installer's message boxes.
    /// </summary>
    internal class InstallerUIController
    {
        private static MainWindow s_window;
        private IInstallProcessOwner m_owner;
        private MainWindow m_window;
        private bool m_exiting, m_canceled, m_rollbackShown, m_rolledBack, m_restartBootstrapper;

        public InstallerUIController(IInstallProcessOwner owner)
        {
            m_owner = owner;
            s_window = m_window = new MainWindow();
            m_window.FormClosing += delegate(object sender, FormClosingEventArgs e)
            {
                // Form.Close called from code also reports UserClosing, so exitUI(false) still
                // asks the owner. Only exitUI(true), or a close for another reason such as Windows
                // shutting down, skips that question.
                e.Cancel = !m_exiting && e.CloseReason == CloseReason.UserClosing && !m_owner.isOkToQuitApplication();
            };
            // The window has no handle yet at this point, so invokeOnUI runs the screen setup
            // directly. In install mode the owner may supply another screen name in place of the
            // welcome screen; uninstall mode always starts on UninstallWelcomeScreen.
            displayInstallerScreen(null, owner.getMode() == ApplicationMode.Install
                ? owner.getAlternateScreenFromOwner("WelcomeScreen") : "UninstallWelcomeScreen", false);
        }

        public MainWindow ParentWindow
        {
            get { return m_window; }
        }

        // Runs an action on the window's thread (message boxes and screens are shown from worker threads too).
        internal static void invokeOnUI(Action action)
        {
            // The action runs directly before the handle exists (as in the constructor, before
            // runUI) or when already on the UI thread. Otherwise Invoke blocks the caller until
            // the action has finished on the UI thread.
            if (s_window != null && s_window.IsHandleCreated && s_window.InvokeRequired)
                s_window.Invoke(action);
            else
                action();
        }

        private static void showMessage(string message, string caption)
        {
            ApplicationUtils.WriteLiteLog(caption + ": " + message);
            // The message is logged either way; in command-line mode it goes to the console
            // instead of a box.
            if (ApplicationUtils.isCommandLineMode())
                Console.WriteLine(message);
            else
                MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowRuntimeErrorMessageBoxAndExit(IInstallProcessOwner owner, string message, string caption)
        {
            showMessage(message, caption);
            // displayRuntimeErrorMessageAndExit wraps this call in invokeOnUI, so there both the
            // message and the exit run on the window's thread.
            owner.ExitApplication();
        }

        // True when the user chooses to remove the installed product.
        public static bool ShowMultipleInstanceDetectionDialog(IInstallProcessOwner owner)
        {
            // Unlike showMessage, this always shows a box, even in command-line mode.
            return MessageBox.Show("A version of the product is already installed on this computer.\nDo you want to remove it now?",
                "Product Already Installed", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public static void ShowInvalidMSIErrorMessage(IInstallProcessOwner owner)
        {
            showMessage("The setup's installation files did not pass verification. Please download the setup again.", "Invalid Setup Package");
        }

        public static void ShowInvalidSetupErrorMessage(IInstallProcessOwner owner)
        {
            showMessage("This setup is not valid: neither its configuration nor its packages pass verification. Please download the setup again.", "Invalid Setup");
        }

        public void runUI()
        {
            // Blocks until the window closes. invokeOnUI can marshal to the window only once this
            // loop has created the window's handle.
            Application.Run(m_window);
        }

        public void exitUI(bool force)
        {
            // The flag is stored before Close so the FormClosing handler sees it; with false, the
            // owner can still refuse the close.
            m_exiting = force;
            invokeOnUI(m_window.Close);
        }

        // Set when the user leaves the no-product screen, to go back to the setup's bootstrapper.
        public bool RestartBootstrapper()
        {
            return m_restartBootstrapper;
        }

        public void displayRuntimeErrorMessageAndExit(string message, string caption)
        {
            invokeOnUI(delegate { ShowRuntimeErrorMessageBoxAndExit(m_owner, message, caption); });
        }

        public void displayInstallerScreen(object sender, string screenName, bool allowCancel)
        {
            Action exit = m_owner.ExitApplication;
            // The closing text is fixed when the screen is requested, and cancel outranks
            // rollback. For example, an install that was canceled and then rolled back sets both
            // flags and shows the canceled text.
            string removed = m_canceled ? "The installation was canceled and its changes were removed."
                : m_rolledBack ? "The installation was rolled back." : "The product was removed from your computer.";
            invokeOnUI(delegate
            {
                switch (screenName)
                {
                    case "WelcomeScreen":
                        m_window.showScreen("Welcome", "Setup will install the product on your computer.", "Install", startInstall, exit, false, null);
                        break;
                    case "UninstallWelcomeScreen":
                        m_window.showScreen("Remove the Product", "The product is installed on this computer. Setup will remove it.", "Uninstall", startUninstall, exit, false, null);
                        break;
                    case "NoProductInstallDetectedScreen":
                        m_window.showScreen("No Product Found", "The product this update is for is not installed on this computer. Install the product first.",
                            "Close", delegate { m_restartBootstrapper = true; exit(); }, null, false, null);
                        break;
                    case "ProgressScreen":
                        // The progress screen has no primary button. Cancel appears only when
                        // allowCancel is true, which startInstall passes and startUninstall does
                        // not.
                        m_window.showScreen(m_owner.getMode() == ApplicationMode.Install ? "Installing" : "Removing", "Preparing...", null, null,
                            allowCancel ? (Action)cancel : null, true, null);
                        break;
                    case "InstallCompleteScreen":
                        m_window.showScreen("Installation Complete", "The product was installed on your computer.", "Finish", exit, null, false, null);
                        break;
                    case "UninstallCompleteScreen":
                        m_window.showScreen("Removal Complete", removed, "Finish", exit, null, false, null);
                        break;
                }
            });
        }

        private void startInstall()
        {
            // The progress screen is put up before the owner starts, so status and progress
            // updates have somewhere to go. Exceptions from startInstallProcess are written to the
            // lite log and are not shown to the user.
            displayInstallerScreen(this, "ProgressScreen", true);
            m_window.toggleFormCloseButton(false);
            try
            {
                m_owner.startInstallProcess();
            }
            catch (Exception e)
            {
                ApplicationUtils.WriteLiteLog("Install: " + e.Message);
            }
        }

        private void startUninstall()
        {
            displayInstallerScreen(this, "ProgressScreen", false);
            // Marshaled because startUninstall is called both from the Uninstall button and from
            // displayRollbackScreen's close action.
            invokeOnUI(delegate { m_window.toggleFormCloseButton(false); });
            // The removal runs on a pool thread, which keeps the UI thread free to handle the
            // invokeOnUI calls made while it runs.
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    m_owner.startUninstallProcess();
                }
                catch (Exception e)
                {
                    ApplicationUtils.WriteLiteLog("Uninstall: " + e.Message);
                }
            });
        }

        private void cancel()
        {
            // The flag is set before the owner is asked to stop, so installProgressChanged and
            // displayRollbackScreen already see the cancel when the owner reports back. setStatus
            // with false also disables Cancel, so it cannot be pressed twice.
            m_canceled = true;
            m_window.setStatus("Canceling...", false);
            m_owner.cancelInstallProcess();
        }

        // When the last package reaches 100 the owner finishes the process and the complete screen shows.
        public void installProgressChanged(object sender, MsiProgressChangedEventArgs e)
        {
            // Each package counts for 100 points. With MSIPACKAGECOUNT 3 the bar's maximum is 300,
            // and the run counts as finished once a report reaches 300.
            int total = 100 * Convert.ToInt32(m_owner.getInstallVariableForKey<RuntimeVariable>("MSIPACKAGECOUNT").Value);
            invokeOnUI(delegate { m_window.setProgress(e.ProgressPercentage, total, e.Description); });
            bool install = m_owner.getMode() == ApplicationMode.Install;
            // A canceled install never reaches the complete screen here, but a canceled uninstall
            // does. While a rollback screen is up, the owner is still told the process finished,
            // but that screen stays in place.
            if (e.ProgressPercentage >= total && !(install && m_canceled))
            {
                m_owner.installProcessFinished(sender, e);
                if (!m_rollbackShown)
                {
                    displayInstallerScreen(sender, install ? "InstallCompleteScreen" : "UninstallCompleteScreen", false);
                    // Re-enables the title-bar close button that the start of the run turned off.
                    invokeOnUI(delegate { m_window.toggleFormCloseButton(true); });
                }
            }
        }

        public void installFilesInUseDetected(object sender, FilesInUseDetectedEventArgs e)
        {
            invokeOnUI(delegate { m_window.setStatus("Files are in use by other programs. Close them to continue.", true); });
        }

        // The rollback screen; closing it removes what the failed install laid down (MSIERRORROLLBACK 1
        // or 3). A canceled install is rolled back at once.
        public void displayRollbackScreen(InstallationError error, bool gracefulExit)
        {
            // With any value other than 1 or 3, or with no such variable, Close simply exits and
            // removes nothing.
            InstallVariable kind = m_owner.getInstallVariableForKey<RuntimeVariable>("MSIERRORROLLBACK");
            InstallVariable sku = m_owner.getInstallVariableForKey<InstallVariable>("SKUName");
            bool rollback = kind != null && (kind.ToString() == "1" || kind.ToString() == "3");
            Action close = delegate
            {
                m_rollbackShown = false;
                m_rolledBack = true;
                startUninstall();
            };
            // While this flag is true, installProgressChanged leaves the rollback screen up. close
            // clears it before starting the uninstall, so the removal's own complete screen can
            // show.
            m_rollbackShown = true;
            if (rollback && m_canceled)
            {
                close();
                return;
            }
            invokeOnUI(delegate
            {
                m_window.showScreen(gracefulExit ? "Installation Stopped" : "Installation Failed",
                    String.Format("{0}{1}{1}Error {2}: {3}", error.ErrorDescription, Environment.NewLine, error.ErrorCode, error.ErrorDetails),
                    "Close", rollback ? close : m_owner.ExitApplication, null, false, error.HelpUrl.Replace("{sku#}", sku == null ? "" : sku.ToString()));
                // Hides the title-bar close button, which leaves the screen's Close button as the
                // visible way out.
                m_window.toggleFormCloseButton(false);
            });
        }

        public void displayRebootMessage(string title, string restartNowText, string restartLaterText, string caption, ref bool shutdown)
        {
            // A ref parameter cannot be used inside an anonymous method, so the answer goes into a
            // local first. invokeOnUI runs the box synchronously in both of its branches, so
            // restart is set before shutdown is assigned. Yes means restart now.
            bool restart = false;
            invokeOnUI(delegate
            {
                restart = MessageBox.Show(String.Format("{0}\n\n{1}\n\n{2}", title, restartNowText, restartLaterText), caption,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes;
            });
            shutdown = restart;
        }
    }
}
