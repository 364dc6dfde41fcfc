/*
 * Holds one MSI product's name, product code, package path and command-line arguments. The package
 * path is checked against the file system on each read, so an empty or missing path surfaces as an
 * InstallerException that names the product code.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Intuit.Tax.Installers.Setup
{
    public class MsiProductInfo
    {
        private string m_msiPackagePath;
        private List<string> m_cmdLineArgs;

        public MsiProductInfo(string msiPackagePath, string name, string productCode, List<string> cmdLineArgs, bool showInAddRemove)
        {
            m_msiPackagePath = msiPackagePath;
            MsiProductName = name;
            MsiProductCode = productCode;
            m_cmdLineArgs = cmdLineArgs;
        }

        public string MsiProductCode { get; private set; }
        public string MsiProductName { get; private set; }

        // The package must be where the configuration says; if it is not, only the product code is known.
        public string MsiPackagePath
        {
            get
            {
                if (String.IsNullOrEmpty(m_msiPackagePath) || !File.Exists(m_msiPackagePath))
                    throw new InstallerException(String.Format("MSI package {0} of product {1} not found", m_msiPackagePath, MsiProductCode));
                return m_msiPackagePath;
            }
        }

        public string CommandLine
        {
            // Joins the arguments with single spaces and no quoting, so an argument that contains
            // spaces is not kept whole; an empty list gives an empty string.
            get { return String.Join(" ", m_cmdLineArgs); }
        }
    }
}
