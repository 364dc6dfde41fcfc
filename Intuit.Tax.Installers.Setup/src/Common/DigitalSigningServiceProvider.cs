/*
 * Checks two kinds of signature: an enveloped XML-DSig signature inside an XML file, verified
 * against the key information that signature carries, and Authenticode signatures on the .exe and
 * .dll files directly inside a folder. Both methods report a failed check as false rather than
 * throwing, and callers reach them through the shared Instance.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Intuit.Tax.Installers.Setup.Common
{
    internal class DigitalSigningServiceProvider
    {
        public static readonly DigitalSigningServiceProvider Instance = new DigitalSigningServiceProvider();

        // The file's enveloped XML signature checks out with the key it carries.
        public bool IsXmlFileSignatureValid(string path)
        {
            XmlDocument doc = new XmlDocument();
            // Whitespace must stay exactly as loaded, because the signed digest covers the exact
            // text; normalizing it would make a valid signature fail.
            doc.PreserveWhitespace = true;
            doc.Load(path);
            XmlNodeList signatures = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            // Zero Signature elements in the XML-DSig namespace count as invalid, and so do two or
            // more.
            if (signatures.Count != 1)
            {
                return false;
            }
            SignedXml signedXml = new SignedXml(doc);
            signedXml.LoadXml((XmlElement)signatures[0]);
            bool valid = signedXml.CheckSignature();
            Trace.WriteLine(String.Format("Signature of {0}: {1}", path, valid ? "valid" : "invalid"));
            return valid;
        }

        // The folder is there and every program file in it carries an Authenticode signature.
        public bool verifyInstalledFiles(string dir)
        {
            if (!Directory.Exists(dir))
            {
                return false;
            }
            foreach (string file in Directory.GetFiles(dir))
            {
                // Lower-casing lets ".EXE" or ".Dll" count too; GetFiles without a search option
                // lists only this folder, not subfolders.
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext != ".exe" && ext != ".dll")
                {
                    continue;
                }
                try
                {
                    // CreateFromSignedFile throws when the file has no Authenticode certificate;
                    // the returned certificate is unused, and the first such file ends the scan.
                    X509Certificate.CreateFromSignedFile(file);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(String.Format("No valid signature on {0}: {1}", file, e.Message));
                    return false;
                }
            }
            return true;
        }
    }
}
