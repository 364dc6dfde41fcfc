/*
 * Wraps Windows Installer calls made through MsiInterop. Static helpers query a product's state
 * and install location and enable logging, while each instance method starts one install,
 * reinstall or uninstall through Run. Run gives the call to a worker thread and registers
 * InstallerMessage as the external UI handler; messages pass one at a time through shared fields
 * to the calling thread, where OnMessage interprets them and Raise reports progress. The progress
 * fields are reset at the start of each Run and shared by the whole instance, so one MsiHelper
 * runs one job at a time.
 */
using System;
using System.Text;
using System.Threading;
using Intuit.Dalvevik.Esd.Core.Specific.Installation;

namespace Intuit.Tax.Installers.Setup
{
    public class MsiException : Exception
    {
        /// <summary>
        /// Run and GetProductInstallLocation throw this with the installer's return code for any
        /// result other than success.
        /// </summary>
        public MsiException(uint errorCode) : base("Windows Installer error " + errorCode)
        {
            ErrorCode = errorCode;
        }

        public uint ErrorCode { get; private set; }
    }

    public class FilesInUseDetectedEventArgs : EventArgs
    {
        public FilesInUseDetectedEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    /// <summary>
    /// Runs one Windows Installer job at a time and turns its messages into ProgressChanged (and
    /// exactly 100 once the product is done) and FilesInUseDetected events on the caller's thread.
    /// Setting the userCanceled flag handed in (from an event handler or another thread) cancels the job.
    /// </summary>
    public class MsiHelper
    {
        private const MsiInterop.MsiInstallLogMode LogDefault = MsiInterop.MsiInstallLogMode.INSTALLLOGMODE_FATALEXIT
            | MsiInterop.MsiInstallLogMode.INSTALLLOGMODE_ERROR | MsiInterop.MsiInstallLogMode.INSTALLLOGMODE_WARNING
            | MsiInterop.MsiInstallLogMode.INSTALLLOGMODE_INFO | MsiInterop.MsiInstallLogMode.INSTALLLOGMODE_ACTIONSTART;
        /// <summary>
        /// The verbose mode adds user messages, action data, property dumps and verbose output to
        /// the default log contents.
        /// </summary>
        private const MsiInterop.MsiInstallLogMode LogVerbose = LogDefault | MsiInterop.MsiInstallLogMode.INSTALLLOGMODE_USER
            | MsiInterop.MsiInstallLogMode.INSTALLLOGMODE_ACTIONDATA | MsiInterop.MsiInstallLogMode.INSTALLLOGMODE_PROPERTYDUMP
            | MsiInterop.MsiInstallLogMode.INSTALLLOGMODE_VERBOSE;
        /// <summary>
        /// Only these four message kinds are passed to InstallerMessage.
        /// </summary>
        private const uint MessageFilter = (uint)(MsiInterop.MsiInstallLogMode.INSTALLLOGMODE_FILESINUSE
            | MsiInterop.MsiInstallLogMode.INSTALLLOGMODE_ACTIONSTART | MsiInterop.MsiInstallLogMode.INSTALLLOGMODE_ACTIONDATA
            | MsiInterop.MsiInstallLogMode.INSTALLLOGMODE_PROGRESS);

        private readonly object m_lock = new object();
        /// <summary>
        /// One-slot mailbox between the installer thread and Run, guarded by m_lock: a non-null
        /// m_message is waiting for its answer in m_reply.
        /// </summary>
        private uint m_messageType;
        private string m_message;
        private int m_reply;
        private long m_ticksTotal, m_ticksDone;
        private InstallProgressChangedEventArgs.ProgressDirection m_direction;
        private string m_description;
        private DateTime m_started;

        public event EventHandler<MsiProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<FilesInUseDetectedEventArgs> FilesInUseDetected;

        public static bool IsProductInstalled(string productCode)
        {
            // Only the fully installed state counts; advertised, absent or unknown products give
            // false.
            return MsiInterop.MsiQueryProductState(productCode) == MsiInterop.MsiInstallState.INSTALLSTATE_DEFAULT;
        }

        // null when the product is installed but has no install location.
        public static string GetProductInstallLocation(string productCode)
        {
            StringBuilder value = new StringBuilder(260);
            uint length = (uint)value.Capacity;
            uint result = MsiInterop.MsiGetProductInfo(productCode, "InstallLocation", value, ref length);
            if (result == MsiInterop.ERROR_MORE_DATA)
            {
                // On ERROR_MORE_DATA the returned length leaves out the terminating null, hence
                // the increment before the single retry.
                value.Capacity = (int)++length;
                result = MsiInterop.MsiGetProductInfo(productCode, "InstallLocation", value, ref length);
            }
            if (result != MsiInterop.ERROR_SUCCESS)
                throw new MsiException(result);
            // An empty install location gives null rather than an empty string.
            return value.Length > 0 ? value.ToString() : null;
        }

        public static void EnableMsiLogging(string logFilePath, bool verbose)
        {
            MsiInterop.MsiEnableLog(verbose ? LogVerbose : LogDefault, logFilePath,
                                    MsiInterop.MsiInstallLogAttributes.INSTALLLOGATTRIBUTES_FLUSHEACHLINE);
        }

        public void InstallProduct(MsiProductInfo product, IntPtr hwnd, out bool userCanceled)
        {
            string package = product.MsiPackagePath;
            Run(hwnd, delegate { return MsiInterop.MsiInstallProduct(package, product.CommandLine); }, out userCanceled);
        }

        public void ReInstallProductWithRecaching(MsiProductInfo product, IntPtr hwnd, out bool userCanceled)
        {
            string package = product.MsiPackagePath;
            // The extra properties reinstall every feature from this package and recache it, in
            // addition to the product's usual command line.
            Run(hwnd, delegate { return MsiInterop.MsiInstallProduct(package, product.CommandLine + " REINSTALL=ALL REINSTALLMODE=vomus"); }, out userCanceled);
        }

        public void ReInstallUsingProductCode(MsiProductInfo product, IntPtr hwnd, out bool userCanceled)
        {
            Run(hwnd, delegate
            {
                // Reinstalls by product code with no command line, replacing older files and
                // rewriting machine data, user data and shortcuts.
                return MsiInterop.MsiReinstallProduct(product.MsiProductCode, MsiInterop.MsiReinstallMode.REINSTALLMODE_FILEOLDERVERSION
                    | MsiInterop.MsiReinstallMode.REINSTALLMODE_MACHINEDATA | MsiInterop.MsiReinstallMode.REINSTALLMODE_USERDATA
                    | MsiInterop.MsiReinstallMode.REINSTALLMODE_SHORTCUT);
            }, out userCanceled);
        }

        public void UnInstallProduct(string productCode, IntPtr hwnd, out bool userCanceled)
        {
            Run(hwnd, delegate
            {
                // Uninstalling means configuring the product to the absent state.
                return MsiInterop.MsiConfigureProduct(productCode, MsiInterop.MsiInstallLevel.INSTALLLEVEL_DEFAULT,
                                                      MsiInterop.MsiInstallState.INSTALLSTATE_ABSENT);
            }, out userCanceled);
        }

        // The installer works on its own thread; each of its messages waits here until this thread has
        // raised the events for it, and is answered IDCANCEL once userCanceled is set.
        private void Run(IntPtr hwnd, Func<uint> installerCall, out bool userCanceled)
        {
            userCanceled = false;
            uint result = MsiInterop.ERROR_INSTALL_FAILURE;
            bool done = false;
            // Progress state is reset so that a job never starts with ticks or a description left
            // over from the previous one.
            m_ticksTotal = m_ticksDone = 0;
            m_direction = InstallProgressChangedEventArgs.ProgressDirection.Forward;
            m_description = "";
            m_started = DateTime.Now;
            // Internal UI is turned off and its old level kept; the level is restored after the
            // job.
            MsiInterop.MsiInstallUILevel uiLevel = MsiInterop.MsiSetInternalUI(MsiInterop.MsiInstallUILevel.None, ref hwnd);
            MsiInterop.MsiInstallUIHandler previous = MsiInterop.MsiSetExternalUI(InstallerMessage, MessageFilter, IntPtr.Zero);
            Thread installer = new Thread(delegate()
            {
                // done is set in finally, so the loop below ends even if the installer call
                // throws.
                try { result = installerCall(); }
                finally { lock (m_lock) { done = true; Monitor.Pulse(m_lock); } }
            });
            installer.Start();
            // Monitor.Wait releases the lock, letting InstallerMessage post; each posted message
            // is answered here on the calling thread until done is set.
            lock (m_lock)
            {
                while (!done)
                {
                    if (m_message == null)
                    {
                        Monitor.Wait(m_lock);
                        continue;
                    }
                    int reply = OnMessage(m_messageType, m_message);
                    // userCanceled is read after the handlers have run, so a flag set inside a
                    // handler already cancels this message.
                    m_reply = userCanceled ? MsiInterop.IDCANCEL : reply;
                    // Clearing the slot and pulsing releases the installer thread, which is
                    // waiting in InstallerMessage for m_reply.
                    m_message = null;
                    Monitor.Pulse(m_lock);
                }
            }
            installer.Join();
            MsiInterop.MsiSetExternalUI(previous, 0, IntPtr.Zero);
            MsiInterop.MsiSetInternalUI(uiLevel, ref hwnd);
            // Any non-success result throws MsiException with that code; the 100 percent event is
            // raised only after success.
            if (result != MsiInterop.ERROR_SUCCESS)
                throw new MsiException(result);
            Raise(100);
        }

        private int InstallerMessage(IntPtr context, uint messageType, string message)
        {
            lock (m_lock)
            {
                m_messageType = messageType;
                // A null message becomes empty text, because a null m_message means that nothing
                // is waiting.
                m_message = message ?? "";
                Monitor.Pulse(m_lock);
                // Blocks the installer thread until Run has answered this message and cleared the
                // slot.
                while (m_message != null)
                    Monitor.Wait(m_lock);
                return m_reply;
            }
        }

        // A progress message is "1: type 2: ticks 3: ..." with type 0 reset (3: 1 backward), 2 ticks done,
        // 3 ticks added to the total. Percentages stay below 100 until the job has succeeded.
        private int OnMessage(uint messageType, string message)
        {
            // The top byte of messageType holds the message kind; the lower bits are masked off.
            switch ((MsiInterop.MsiInstallMessage)(messageType & 0xFF000000))
            {
                case MsiInterop.MsiInstallMessage.INSTALLMESSAGE_FILESINUSE:
                    EventHandler<FilesInUseDetectedEventArgs> filesInUse = FilesInUseDetected;
                    if (filesInUse != null)
                        filesInUse(this, new FilesInUseDetectedEventArgs(message));
                    // Answered IDCANCEL whatever the handlers do.
                    return MsiInterop.IDCANCEL;
                case MsiInterop.MsiInstallMessage.INSTALLMESSAGE_ACTIONSTART:
                case MsiInterop.MsiInstallMessage.INSTALLMESSAGE_ACTIONDATA:
                    m_description = message;
                    return MsiInterop.IDOK;
                case MsiInterop.MsiInstallMessage.INSTALLMESSAGE_PROGRESS:
                    // E.g. "1: 2 2: 250" splits into ["1:","2","2:","250"]: fields[1] is the type
                    // and fields[3] is the tick count. With a total of 1000 and 500 done, the
                    // count grows to 750, and 750 * 100 / 1000 gives 75.
                    string[] fields = message.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // A message without a tick field counts as zero ticks.
                    long value = fields.Length > 3 ? Int64.Parse(fields[3]) : 0;
                    if (fields[1] == "0")
                    {
                        m_ticksTotal = value;
                        m_ticksDone = 0;
                        m_direction = fields.Length > 5 && fields[5] == "1" ? InstallProgressChangedEventArgs.ProgressDirection.Backward
                                                                          : InstallProgressChangedEventArgs.ProgressDirection.Forward;
                    }
                    else if (fields[1] == "2")
                        m_ticksDone += value;
                    else if (fields[1] == "3")
                        m_ticksTotal += value;
                    if (m_ticksTotal > 0)
                        Raise((int)Math.Min(99, m_ticksDone * 100 / m_ticksTotal));
                    return MsiInterop.IDOK;
            }
            // Other message kinds are answered 0, which leaves them to the installer.
            return 0;
        }

        private void Raise(int percentage)
        {
            TimeSpan elapsed = DateTime.Now - m_started;
            // Elapsed time is scaled by the share still left: 30 s at 25 percent gives 30 × 75 /
            // 25 = 90 s, and 0 percent gives zero.
            TimeSpan remaining = percentage > 0 ? TimeSpan.FromTicks(elapsed.Ticks * (100 - percentage) / percentage) : TimeSpan.Zero;
            EventHandler<MsiProgressChangedEventArgs> progressChanged = ProgressChanged;
            if (progressChanged != null)
                progressChanged(this, new MsiProgressChangedEventArgs(m_description, m_direction, percentage, remaining, percentage < 100));
        }
    }
}
