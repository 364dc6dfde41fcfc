/*
 * Builds a problem report from the error code, the message, the exception and every
 * InstallVariable in the installer data. It writes the report to the lite log, then shows a short
 * box on the window's thread. SetMessage must be called before ShowDialogCheckForSolution, or both
 * the report and the box carry an empty message. The static ErrorHandled flag is shared by every
 * instance and is set once a report has been shown.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Intuit.Tax.Installers.Setup;

namespace Intuit.Spc.Map.Reporter
{
    /// <summary>
    /// The problem-report dialog. There is no solution server: the report, with the install
    /// variables, goes to the lite log.
    /// </summary>
    internal class ProblemReporter
    {
        public static bool ErrorHandled;
        private int m_errorCode;
        private Exception m_exception;
        private IInstallerDataDictionary m_data;
        private string m_message;

        public ProblemReporter(int errorCode, Exception exception, IInstallerDataDictionary data)
        {
            m_errorCode = errorCode;
            m_exception = exception;
            m_data = data;
        }

        public void SetMessage(string message)
        {
            m_message = message;
        }

        public void ShowDialogCheckForSolution()
        {
            StringBuilder report = new StringBuilder();
            report.AppendFormat("Problem report: error {0}: {1}{2}{3}", m_errorCode, m_message, Environment.NewLine, m_exception);
            foreach (InstallVariable var in m_data.getVariablesOfType<InstallVariable>())
            {
                report.AppendFormat("{0}  {1} = {2}", Environment.NewLine, var.Name, var.Value);
            }
            ApplicationUtils.WriteLiteLog(report.ToString());
            // The log write comes first, on the calling thread, so the report is kept even if the
            // box cannot be shown.
            InstallerUIController.invokeOnUI(delegate
            {
                MessageBox.Show(String.Format("{0}{1}{1}Error {2}. A problem report was written to the installation log.", m_message, Environment.NewLine, m_errorCode),
                    "Problem Report", MessageBoxButtons.OK, MessageBoxIcon.Error);
            });
            ErrorHandled = true;
        }
    }
}
