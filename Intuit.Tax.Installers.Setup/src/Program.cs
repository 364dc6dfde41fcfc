using System;
using System.Diagnostics;

namespace Intuit.Tax.Installers.Setup
{
    internal static class Program
    {
        // The controller's constructor does the whole run: the window's message loop in UI mode;
        // in command-line mode it installs or uninstalls and ends the process itself.
        [STAThread]
        private static void Main()
        {
            Trace.Listeners.Add(new TextWriterTraceListener(ApplicationUtils.getLogFilePath(ApplicationController.LITE_LOG_FILENAME)));
            Trace.AutoFlush = true;
            new ApplicationController();
        }
    }
}
