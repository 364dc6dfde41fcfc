/*
 * Calls the setup library in-process rather than through a child: command-line switches, loading
 * and checking the config and its packages, normalizing folder values, registry variables, the
 * error table, signatures and the eStore form-set mapping. Each test works on a fresh copy of the
 * setup folder made by InstallerJobTests.CopySetup, and Dispose puts back the real command line
 * and deletes the copy.
 */
using System;
using System.IO;
using System.Security.Cryptography.Xml;
using Intuit.Tax.Installers.Setup;
using Intuit.Tax.Installers.Setup.Common;
using Microsoft.Win32;
using Xunit;

namespace Tests.Installer
{
    // The rules the installer's jobs rest on. One class: the switches and the inventory flags are static.
    public class InstallerRulesTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "rules" + Guid.NewGuid().ToString("N"));

        public InstallerRulesTests()
        {
            // Copied straight into m_dir, so config.xml and the packages sit side by side there.
            InstallerJobTests.CopySetup(m_dir);
        }

        public void Dispose()
        {
            // Switches overwrites the static command line, so it is restored here before the next
            // test reads it.
            ApplicationUtils.CommandLineArgs = Environment.GetCommandLineArgs();
            Directory.Delete(m_dir, true);
        }

        private string Config { get { return Path.Combine(m_dir, "config.xml"); } }

        /// <summary>
        /// Dash and upper case are accepted ("-S"); /r counts as install mode as well as re-cache;
        /// /u with /s gives command-line mode but not install; a bare /c is not command-line mode
        /// and, with no path after it, the config falls back to config.xml beside the executable.
        /// </summary>
        [Theory]
        [InlineData("/s /u /c cfg.xml", true, false, false, "cfg.xml")]
        [InlineData("-S /r", true, true, true, null)]
        [InlineData("/u /s", true, false, false, null)]
        [InlineData("/c", false, true, false, null)]
        public void Switches(string args, bool commandLine, bool install, bool reCache, string config)
        {
            // Split on single spaces, so no case may hold a quoted argument with spaces.
            ApplicationUtils.CommandLineArgs = ("setup.exe " + args).Split(' ');
            Assert.Equal(commandLine, ApplicationUtils.isCommandLineMode());
            Assert.Equal(install, ApplicationUtils.isInstallMode());
            Assert.Equal(reCache, ApplicationUtils.isReCacheMode());
            // An explicit config is resolved to a full path against the current directory.
            Assert.Equal(Path.GetFullPath(config ?? Path.Combine(ApplicationUtils.getExecutableParentDirectory(), "config.xml")),
                ApplicationUtils.getConfigFilePath("config.xml"));
        }

        /// <summary>
        /// Untouched: both flags true; Forms.msi deleted: the inventory fails but the checksum flag
        /// stays true; S2017ZCA.msi with a byte appended: present, but the checksum fails.
        /// </summary>
        [Theory]
        [InlineData(null, true, true)]
        [InlineData("Forms.msi", true, true)]
        [InlineData("S2017ZCA.msi", false, false)]
        public void ConfigLoading_ExpandsTheValues_AndSetsTheInventoryFlags(string package, bool deleteIt, bool checksumOk)
        {
            if (package != null && deleteIt)
                File.Delete(Path.Combine(m_dir, package));
            else if (package != null)
                File.AppendAllText(Path.Combine(m_dir, package), "x");
            InstallRuntimeDataSource data = new InstallRuntimeDataSource(Config);

            Assert.Equal(package == null || !deleteIt, InstallRuntimeDataSource.InstallInventoryValidated);
            Assert.Equal(checksumOk, InstallRuntimeDataSource.MSIChecksumValidationSucceeded);
            // All three package entries are loaded even when a package file is missing.
            Assert.Equal(3, data.getVariablesOfType<MsiPackageVariable>().Count);
            // Package paths are resolved against the config's folder.
            Assert.Equal(Path.Combine(m_dir, "Forms.msi"), ((MsiPackageVariable)data.getInstallVariableForKey<MsiPackageVariable>("Forms.msi")).MsiPackagePath);
            // INSTALLDIR is expanded with HOME and joined with forward slashes.
            Assert.Equal(Environment.GetEnvironmentVariable("HOME") + "/Intuit/Tax 2017", data.getInstallVariableForKey<MsiInstallVariable>("INSTALLDIR").ToString());
            // The lookup typed as MsiInstallVariable returns null for PRODUCTCLASS.
            Assert.Null(data.getInstallVariableForKey<MsiInstallVariable>("PRODUCTCLASS"));
        }

        [Fact]
        public void Normalize_GivesFolderValuesOneForm_AndLeavesOtherValuesAndTypes()
        {
            InstallRuntimeDataSource data = new InstallRuntimeDataSource(Config);
            data.setInstallVariableForKey("INSTALLDIR", new MsiInstallVariable("INSTALLDIR", "/opt/a/../b/"));
            data.setInstallVariableForKey("X", new RuntimeVariable("X", "/opt/a/../b/"));
            // Only MsiInstallVariable values change: "/opt/a/../b/" becomes "/opt/b", with ".."
            // collapsed and the trailing slash dropped, while the RuntimeVariable X keeps its
            // value and the relative TTWRAPPER stays "Installer".
            data.normalizeVariableValuesOfType<MsiInstallVariable>();

            Assert.Equal("/opt/b", data.getInstallVariableForKey<MsiInstallVariable>("INSTALLDIR").ToString());
            Assert.Equal("Installer", data.getInstallVariableForKey<MsiInstallVariable>("TTWRAPPER").ToString());
            Assert.Equal("/opt/a/../b/", data.getInstallVariableForKey<RuntimeVariable>("X").ToString());
        }

        [Fact]
        public void RegistryVariable_KeepsHklmKeysBelowSoftware_AndDWordsAsInt()
        {
            // A unique key name per run, so runs do not see each other's values.
            string key = "TestsInstaller" + Guid.NewGuid().ToString("N");
            // The DWord is given as the double 1.0; reading back the int 1 shows the variable
            // converts it before writing.
            new RegistryVariable("HKLM", key, "Limit", RegistryValueKind.DWord, Convert.ToDouble("1")).SaveToRegistry();
            new RegistryVariable("HKLM", key, "Name", RegistryValueKind.String, "x").SaveToRegistry();

            Assert.True(RegistryVariable.RegistryExists(key));
            // Opening the key under SOFTWARE shows where an HKLM variable is stored.
            Assert.Equal(1, Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" + key).GetValue("Limit"));
            // Removing one value leaves the key and its other values in place.
            new RegistryVariable("HKLM", key, "Limit", RegistryValueKind.DWord, 0).RemoveRegistryValue();
            Assert.Null(RegistryVariable.GetValue(@"SOFTWARE\" + key, "Limit"));
            Assert.Equal("x", RegistryVariable.GetValue(@"SOFTWARE\" + key, "Name"));
            // With an empty name, RemoveFromRegistry removes the whole key.
            new RegistryVariable("HKLM", key, "", RegistryValueKind.String, "").RemoveFromRegistry();
            Assert.False(RegistryVariable.RegistryExists(key));
            Assert.Null(RegistryVariable.GetValue(@"SOFTWARE\" + key, "Name"));
        }

        [Fact]
        public void InstallVariable_ToStringIsTheValue_AndCloneCopiesTheVariable()
        {
            Assert.Equal("PER", new RuntimeVariable("PRODUCTCLASS", "PER").ToString());
            MsiPatchPackageVariable patch = new MsiPatchPackageVariable("Fix", "{CODE}", @"C:\fix.msp");
            // Clone must return a new object carrying the same name, product code and package
            // path.
            MsiPatchPackageVariable copy = (MsiPatchPackageVariable)patch.Clone();
            Assert.NotSame(patch, copy);
            Assert.Equal(new[] { "Fix", "{CODE}", @"C:\fix.msp" }, new[] { copy.Name, copy.MsiProductCode, copy.MsiPackagePath });
        }

        [Theory]
        [InlineData(1619u, true, 1619u, false)]
        [InlineData(1602u, true, 1602u, true)]
        [InlineData(1618u, true, 1618u, true)]
        [InlineData(1234u, false, 65535u, false)]
        public void ErrorTable_AndGracefulExitList(uint code, bool defined, uint shown, bool graceful)
        {
            // 1619 is defined but not a graceful exit; 1602 (user cancel) and 1618 (another
            // install running) are graceful; an undefined code such as 1234 comes back as an error
            // object with code 65535.
            InstallationErrorsController errors = InstallationErrorsController.ControllerInstance;
            Assert.Equal(defined, errors.IsErrorCodeDefined(code));
            Assert.Equal(shown, errors.GetErrorObjectForCode(code).ErrorCode);
            Assert.Equal(graceful, errors.IsErrorCodeDefinedInGracefulExitList(code));
        }

        [Fact]
        public void Signatures_OfTheConfigAndOfInstalledProgramFiles()
        {
            DigitalSigningServiceProvider signing = DigitalSigningServiceProvider.Instance;
            // The shipped config verifies; changing one value breaks it; re-signing with Sign
            // restores it; renaming the XmlDsig namespace leaves no signature element to find,
            // which also fails.
            Assert.True(signing.IsXmlFileSignatureValid(Config));
            File.WriteAllText(Config, File.ReadAllText(Config).Replace("value=\"Deluxe\"", "value=\"Premier\""));
            Assert.False(signing.IsXmlFileSignatureValid(Config));
            InstallerJobTests.Sign(Config);
            Assert.True(signing.IsXmlFileSignatureValid(Config));
            File.WriteAllText(Config, File.ReadAllText(Config).Replace(SignedXml.XmlDsigNamespaceUrl, "urn:none"));
            Assert.False(signing.IsXmlFileSignatureValid(Config));

            string dir = Path.Combine(m_dir, "Program");
            // A missing folder fails; a folder holding only an ini file passes; adding this test's
            // own unsigned assembly as a dll makes it fail.
            Assert.False(signing.verifyInstalledFiles(dir));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "prd.ini"), "[Product]");
            Assert.True(signing.verifyInstalledFiles(dir));
            File.Copy(typeof(InstallVariable).Assembly.Location, Path.Combine(dir, "unsigned.dll"));
            Assert.False(signing.verifyInstalledFiles(dir));
        }

        [Theory]
        [InlineData("S2017ZCA", "wcaiper", "S2017ZCA")]
        [InlineData("S2016ZNY", "wnyiper", "S2017ZNY")]
        [InlineData("S2016CA100", "wcacbpm", "S2017CA100")]
        [InlineData("s2017zca", null, null)]
        public void eStoreMapping_ComponentLookups_WithLastYearsFallback(string fsid, string component, string thisYearsFsid)
        {
            string found, back;
            // This year's FSID maps directly; last year's S2016 FSID finds the same component,
            // which maps back to the S2017 FSID; the lookup is case-sensitive, so lower-case
            // "s2017zca" finds nothing and the out value is null.
            Assert.Equal(component != null, eStoreMapping.TryGetComponentName(fsid, out found));
            Assert.Equal(component, found);
            if (component != null)
            {
                Assert.True(eStoreMapping.TryGetFSIDFromComponentName(found, out back));
                Assert.Equal(thisYearsFsid, back);
            }
        }

        [Fact]
        public void eStoreMapping_FormSets_BeforeAnyLookup()
        {
            // A new domain, where no lookup has built the map yet.
            AppDomain domain = AppDomain.CreateDomain("FormSets", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // The callback runs in the new domain, whose statics start fresh, so FormSets is
                // read before any lookup there has built the map.
                domain.DoCallBack(ReadFormSets);
            }
            finally
            {
                // Unloading in finally frees the domain even when the assertion throws.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Runs inside the other domain through DoCallBack, which needs a static method.
        /// </summary>
        private static void ReadFormSets()
        {
            Assert.Contains("S2017ZCA", eStoreMapping.FormSets);
        }
    }
}
