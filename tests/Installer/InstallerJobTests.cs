/*
 * Runs the setup program as a child process against a per-test copy of the shipped setup folder,
 * then checks what it leaves behind: installed files, the cache, lite.log in the temp folder, and
 * the values files Mono writes for its registry. The constructor copies the setup into m_dir, Run
 * points HOME, TMPDIR and MONO_REGISTRY_PATH into m_dir so every effect lands there, and Dispose
 * deletes the whole tree. InstallerRulesTests also calls CopySetup and Sign.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Intuit.Tax.Installers.Setup;
using Xunit;

namespace Tests.Installer
{
    // The installer's jobs, run as the program runs them: "mono <exe> /s ..." against a copy of the
    // shipped setup, with HOME, the temp folder and Mono's registry in a temp folder. Needs a display
    // (xvfb-run); msiexec.exe (stubs/msiexec, built with the solution) goes on the child's PATH.
    public class InstallerJobTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes; xUnit builds a new instance for each
        /// test, so each test gets its own tree.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "setup" + Guid.NewGuid().ToString("N"));

        public InstallerJobTests()
        {
            // Config and the package paths in the tests point into this setup subfolder.
            CopySetup(Path.Combine(m_dir, "setup"));
        }

        public void Dispose()
        {
            // The recursive delete also removes the home, reg and tmp folders that Run creates.
            Directory.Delete(m_dir, true);
        }

        private static string Root
        {
            get
            {
                // Walks up from the test's output folder to the first ancestor that holds
                // Intuit.Tax.Installers.Setup/setup; with no such ancestor the walk reaches the
                // root, GetDirectoryName returns null and Path.Combine throws
                // ArgumentNullException.
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(dir, "Intuit.Tax.Installers.Setup", "setup")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        internal static void CopySetup(string target)
        {
            Directory.CreateDirectory(target);
            // Copies only the top-level files of the shipped setup folder, not its subfolders.
            foreach (string file in Directory.GetFiles(Path.Combine(Root, "Intuit.Tax.Installers.Setup", "setup")))
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
        }

        internal static void Sign(string path)
        {
            // Keeping whitespace as loaded means the saved file holds exactly the text that was
            // signed.
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(path);
            // XmlNodeList's indexer returns null when there are no matches, so an unsigned file
            // skips the removal.
            XmlNode old = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0];
            if (old != null)
                old.ParentNode.RemoveChild(old);
            // A fresh 1024-bit key each call; its public half goes into KeyInfo, so a check that
            // reads the key from the document accepts the result.
            RSA key = new RSACryptoServiceProvider(1024);
            SignedXml signed = new SignedXml(doc) { SigningKey = key, KeyInfo = new KeyInfo() };
            // An empty URI references the whole document; the enveloped transform leaves the
            // Signature element itself out of the digest.
            Reference reference = new Reference("");
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signed.AddReference(reference);
            signed.KeyInfo.AddClause(new RSAKeyValue(key));
            signed.ComputeSignature();
            // The signature is appended to the root element only after ComputeSignature, which is
            // what the enveloped transform expects.
            doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));
            doc.Save(path);
        }

        private string Config { get { return Path.Combine(m_dir, "setup", "config.xml"); } }
        private string InstallDir { get { return Path.Combine(m_dir, "home", "Intuit", "Tax 2017"); } }
        private string Cache { get { return Path.Combine(m_dir, "home", "Intuit", "Setup Cache", "TY17"); } }
        /// <summary>
        /// Read anew on each access, so a check after a second Run sees the current contents.
        /// </summary>
        private string LiteLog { get { return File.ReadAllText(Path.Combine(m_dir, "tmp", "lite.log")); } }

        // The values file of an HKLM key in Mono's registry folder.
        private string Registry(string key)
        {
            // Maps HKLM\SOFTWARE\key onto Mono's file layout, for example Intuit\TY17 becoming
            // reg/LocalMachine/software/intuit/ty17/values.xml.
            return Path.Combine(m_dir, "reg", "LocalMachine", "software", key.ToLowerInvariant().Replace('\\', '/'), "values.xml");
        }

        private void SetRegistry(string key, string name, string value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Registry(key)));
            // Replaces any existing values in that key with this one string value.
            File.WriteAllText(Registry(key), String.Format("<values><value name=\"{0}\" type=\"string\">{1}</value></values>", name, value));
        }

        private string Run(params string[] args)
        {
            // Every argument is wrapped in quotes, so a path with a space such as "Tax 2017" stays
            // one argument; the exe comes from the test's own output folder.
            ProcessStartInfo info = new ProcessStartInfo("mono", String.Join(" ",
                new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Intuit.Tax.Installers.Setup.exe") }.Concat(args).Select(a => "\"" + a + "\"")));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            // The three folders must exist before the child starts, since its environment points
            // into them.
            foreach (string name in new[] { "home", "reg", "tmp" })
                Directory.CreateDirectory(Path.Combine(m_dir, name));
            info.EnvironmentVariables["HOME"] = Path.Combine(m_dir, "home");
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(m_dir, "reg");
            info.EnvironmentVariables["TMPDIR"] = Path.Combine(m_dir, "tmp");
            // Lets Mono resolve Windows-style paths case-insensitively and with backslashes.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            // The stub's folder goes first, so it is found before any other msiexec on PATH.
            info.EnvironmentVariables["PATH"] = Path.Combine(Root, "stubs", "msiexec", "bin", "Debug", "net48") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            using (Process process = Process.Start(info))
            {
                // 120000 ms is two minutes; after a kill the output read so far is still returned.
                if (!process.WaitForExit(120000))
                    process.Kill();
                // Standard output comes first, then standard error, in one string, which is what
                // the tamper test searches.
                return process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            }
        }

        private void AssertInOrder(string text, params string[] parts)
        {
            // Each part's first occurrence is found; the check passes only if all are present and
            // their positions never decrease, and the message lists the positions. For example 10,
            // 40, 25 fails with "10, 40, 25", and a missing part shows as -1.
            int[] at = parts.Select(p => text.IndexOf(p)).ToArray();
            Assert.True(at.All(i => i >= 0) && at.SequenceEqual(at.OrderBy(i => i)), String.Join(", ", at));
        }

        [Fact]
        public void Install_LaysDownThePackagesInOrderWithTheirEntries_AndARerunFindsTheProductInstalled()
        {
            // Seeds last year's (TY16) state entry; the install is then expected to record this
            // year's S2017ZNY under PERPREFILL.
            SetRegistry(@"Intuit\TY16\PERSTATES", "S2016ZNY", "{6F1D3A52-1B7E-4C1A-9E0B-2D5C8A1F7E09}");
            Run("/s", "/c", Config);

            // Program, then Forms, then the state package, and only after them the signing step.
            AssertInOrder(LiteLog, "Installing Program.msi", "Installing Forms.msi", "Installing S2017ZCA.msi", "Successfully signed file");
            Assert.True(File.Exists(Path.Combine(InstallDir, "Forms", "S2017ZCA.frm")));
            // This copy of the config is the one the uninstall test runs from.
            Assert.True(File.Exists(Path.Combine(InstallDir, "Installer", "config.xml")));
            Assert.Contains("Class=PER", File.ReadAllText(Path.Combine(InstallDir, "Program", "prd.ini")));
            Assert.True(File.Exists(Path.Combine(Cache, "S2017ZCA.msi")));
            Assert.Contains("InstallerVersion", File.ReadAllText(Registry(@"Intuit\TY17")));
            Assert.Contains("UninstallString", File.ReadAllText(Registry(@"Microsoft\Windows\CurrentVersion\Uninstall\Tax Return 2017")));
            Assert.Contains("wcaiper", File.ReadAllText(Registry(@"Intuit\TY17\ESD")));
            Assert.Contains("name=\"S2017ZNY\"", File.ReadAllText(Registry(@"Intuit\TY17\PERPREFILL")));
            Assert.DoesNotContain("LimitSystemRestoreCheckpointing", File.ReadAllText(Registry(@"Policies\Microsoft\Windows\Installer")));

            // A second run with the same config must see the product already installed.
            Run("/s", "/c", Config);
            Assert.Contains("product is currently installed", LiteLog);
        }

        [Fact]
        public void Uninstall_RemovesPackagesInReverseOrder_WithTheStatesFoundInTheRegistry_AndCleansUp()
        {
            Run("/s", "/c", Config);
            // Adds an S2017ZNY entry straight into the PERSTATES values file by rewriting its
            // closing tag, so the uninstall finds a state that the config does not list.
            File.WriteAllText(Registry(@"Intuit\TY17\PERSTATES"), File.ReadAllText(Registry(@"Intuit\TY17\PERSTATES")).Replace("</values>",
                "<value name=\"S2017ZNY\" type=\"string\">6F1D3A52-1B7E-4C1A-9E0B-2D5C8A1F7E04</value></values>"));
            Run("/s", "/u", "/c", Path.Combine(InstallDir, "Installer", "config.xml"));

            // Searching from the last "Start Uninstall Process" keeps lines from the earlier
            // install run from matching; the extra state goes first, then the packages in the
            // reverse of install order.
            AssertInOrder(LiteLog.Substring(LiteLog.LastIndexOf("Start Uninstall Process")), "Uninstalling S2017ZNY", "Uninstalling S2017ZCA.msi",
                "Uninstalling Forms.msi", "Uninstalling Program.msi", "Rollback Process Finished");
            Assert.False(Directory.Exists(InstallDir));
            // The cache folder itself stays, but its files are gone.
            Assert.Empty(Directory.GetFiles(Cache));
            Assert.False(File.Exists(Registry(@"Intuit\TY17")));
            Assert.False(File.Exists(Registry(@"Microsoft\Windows\CurrentVersion\Uninstall\Tax Return 2017")));
        }

        [Fact]
        public void ReCache_CopiesThePackagesToTheCacheFolder()
        {
            // /r only fills the cache: three packages there and no install folder.
            Run("/s", "/r", "/c", Config);
            Assert.Equal(3, Directory.GetFiles(Cache, "*.msi").Length);
            Assert.False(Directory.Exists(InstallDir));
        }

        /// <summary>
        /// A changed config fails verification, a missing package fails it too, and both together
        /// give a different message; the message is looked for in the program's output, not in the
        /// log.
        /// </summary>
        [Theory]
        [InlineData(true, false, "did not pass verification")]
        [InlineData(false, true, "did not pass verification")]
        [InlineData(true, true, "neither its configuration nor its packages")]
        public void ATamperedConfigOrPackage_StopsTheInstall(bool tamperConfig, bool dropPackage, string message)
        {
            if (tamperConfig)
                File.WriteAllText(Config, File.ReadAllText(Config).Replace("value=\"Deluxe\"", "value=\"Premier\""));
            if (dropPackage)
                File.Delete(Path.Combine(m_dir, "setup", "S2017ZCA.msi"));
            // In every case nothing is installed.
            Assert.Contains(message, Run("/s", "/c", Config));
            Assert.False(Directory.Exists(InstallDir));
        }

        [Fact]
        public void APackageTheInstallerCannotOpen_IsRolledBackSilently()
        {
            // The package is replaced with plain text, then its checksum in the config is updated
            // and the config re-signed, so the setup's own checks pass and only opening the
            // package fails.
            string package = Path.Combine(m_dir, "setup", "Forms.msi");
            File.WriteAllText(package, "not a package");
            // The ${1} form keeps the captured prefix even when the new checksum starts with a
            // digit, which "$1" would read as a longer group number.
            File.WriteAllText(Config, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(Config),
                "(name=\"Forms.msi\"[^>]*checksum=\")\\w+", "${1}" + InstallRuntimeDataSource.getChecksum(package)));
            Sign(Config);
            Run("/s", "/c", Config);

            // 1619 is the Windows Installer code for a package that could not be opened; the
            // missing program.txt shows Program.msi was not left installed.
            Assert.Contains("Error Code : 1619", LiteLog);
            Assert.False(File.Exists(Path.Combine(InstallDir, "Program", "program.txt")));
        }
    }
}
