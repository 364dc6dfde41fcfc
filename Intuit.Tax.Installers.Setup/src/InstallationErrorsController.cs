/*
 * Maps numeric installation error codes to user-facing text and a help address per code, and marks
 * which codes end the install gracefully. InstallationError is a read-only record; the controller
 * builds its whole table once, in its private constructor, and is reached through
 * ControllerInstance.
 */
using System;
using System.Collections.Generic;

namespace Intuit.Tax.Installers.Setup
{
    internal class InstallationError
    {
        public InstallationError(uint errorCode, string description, string details, string helpUrl)
        {
            ErrorCode = errorCode;
            ErrorDescription = description;
            ErrorDetails = details;
            HelpUrl = helpUrl;
        }

        public uint ErrorCode { get; private set; }
        public string ErrorDescription { get; private set; }
        public string ErrorDetails { get; private set; }
        public string HelpUrl { get; private set; }
    }

    /// <summary>
    /// The known installation errors, and those that end the install gracefully.
    /// </summary>
    internal class InstallationErrorsController
    {
        public static readonly InstallationErrorsController ControllerInstance = new InstallationErrorsController();
        private const string HelpUrl = "http://help.example/support/in-product/install-errors/?error={0}&type={{sku#}}";
        private Dictionary<uint, InstallationError> m_errors = new Dictionary<uint, InstallationError>();
        /// <summary>
        /// Only these two codes (the cancel and install-in-progress entries below) count as a
        /// graceful exit; any other code, known or not, does not.
        /// </summary>
        private List<uint> m_gracefulExitList = new List<uint> { 1602, 1618 };

        private InstallationErrorsController()
        {
            // This entry is the fallback that GetErrorObjectForCode returns for any code missing
            // from the table.
            add(65535, "The installation ran into an unexpected problem.", "An unexpected error stopped the installation.");
            add(32767, "The installed files could not be verified.", "A program file in the installation folder has no valid digital signature.");
            add(1602, "The installation was canceled.", "The installation was canceled by the user.");
            add(1603, "A fatal error occurred during installation.", "Windows Installer reported a fatal error.");
            add(1605, "The product is not installed.", "This action is only valid for products that are currently installed.");
            add(1612, "The installation source is not available.", "The installation package can't be found in its source folders.");
            add(1618, "Another installation is already in progress.", "Complete that installation before proceeding with this install.");
            add(1619, "An installation package could not be opened.", "Verify that the package exists and that you can access it.");
            add(1620, "An installation package is not valid.", "The package is not a valid Windows Installer package.");
            add(1622, "The installation log could not be written.", "Windows Installer could not open its log file.");
        }

        private void add(uint code, string description, string details)
        {
            // The code fills the {0} slot, and the doubled braces come out of Format as a literal
            // single-braced {sku#}. Adding the same code twice keeps the later entry.
            m_errors[code] = new InstallationError(code, description, details, String.Format(HelpUrl, code));
        }

        public bool IsErrorCodeDefined(uint code)
        {
            return m_errors.ContainsKey(code);
        }

        // Unknown codes give the unexpected-failure error.
        public InstallationError GetErrorObjectForCode(uint code)
        {
            // E.g. 1601 is not in the table, so it gets the 65535 entry.
            return IsErrorCodeDefined(code) ? m_errors[code] : m_errors[65535];
        }

        public bool IsErrorCodeDefinedInGracefulExitList(uint code)
        {
            return m_gracefulExitList.Contains(code);
        }
    }
}
