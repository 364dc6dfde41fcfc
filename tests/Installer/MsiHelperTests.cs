/*
 * Drives MsiHelper against a package built on the fly: a zip archive named Product.msi holding a
 * Property entry and two files, with a new product code for each test instance. Progress events
 * are collected in m_progress and the cancel flag is the m_canceled field; Dispose turns MSI
 * logging off, removes the product by its code whatever the test did, and deletes the folder. The
 * tests cover a full install and uninstall, failures that must leave nothing installed, a
 * reinstall blocked by a locked file, and a reinstall whose package has moved to a registered
 * source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Intuit.Dalvevik.Esd.Core.Specific.Installation;
using Intuit.Tax.Installers.Setup;
using Xunit;

namespace Tests.Installer
{
    public class MsiHelperTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "msitest" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// An upper-case GUID in braces, the form of an MSI product code, new for each instance.
        /// </summary>
        private readonly string m_code = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
        private readonly MsiHelper m_helper = new MsiHelper();
        private readonly List<int> m_progress = new List<int>();
        private bool m_canceled;

        public MsiHelperTests()
        {
            Directory.CreateDirectory(m_dir);
            // Every reported percentage is appended, in order.
            m_helper.ProgressChanged += (s, e) => m_progress.Add(e.ProgressPercentage);
        }

        public void Dispose()
        {
            MsiHelper.EnableMsiLogging(null, false);
            // The result is ignored, so this also runs when nothing is installed.
            MsiInterop.MsiConfigureProduct(m_code, MsiInterop.MsiInstallLevel.INSTALLLEVEL_DEFAULT, MsiInterop.MsiInstallState.INSTALLSTATE_ABSENT);
            Directory.Delete(m_dir, true);
        }

        private string Target { get { return Path.Combine(m_dir, "Program Files", "Product"); } }

        private MsiProductInfo Package()
        {
            string path = Path.Combine(m_dir, "Product.msi");
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
                foreach (string[] entry in new[] { new[] { "Property", "ProductCode=" + m_code + "\nProductName=Engine\nProductVersion=1.0" },
                                                   new[] { "bin/app.txt", "app" }, new[] { "readme.txt", "readme" } })
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entry[0]).Open()))
                        writer.Write(entry[1]);
            // The INSTALLDIR value is quoted because Target contains "Program Files".
            return new MsiProductInfo(path, "Engine", m_code, new List<string> { "INSTALLDIR=\"" + Target + "\"" }, false);
        }

        [Fact]
        public void InstallThenUninstall_LaysDownAndRemovesTheFiles_EndingAtExactly100()
        {
            string log = Path.Combine(m_dir, "Engine_log.txt");
            MsiHelper.EnableMsiLogging(log, true);
            m_helper.InstallProduct(Package(), IntPtr.Zero, out m_canceled);
            Assert.Equal("app", File.ReadAllText(Path.Combine(Target, "bin", "app.txt")));
            Assert.Equal(Target, MsiHelper.GetProductInstallLocation(m_code));
            // SkipWhile drops the reports below 100, and what is left must be exactly one 100: for
            // example 0, 40, 100 passes, while 0, 100, 100 or 100, 60 fails.
            Assert.Equal(new[] { 100 }, m_progress.SkipWhile(p => p < 100));
            Assert.Contains("Property(S): ProductCode = " + m_code, File.ReadAllText(log));

            // Cleared so the uninstall's progress is checked on its own.
            m_progress.Clear();
            m_helper.UnInstallProduct(m_code, IntPtr.Zero, out m_canceled);
            Assert.False(Directory.Exists(Target));
            Assert.False(MsiHelper.IsProductInstalled(m_code));
            Assert.Equal(new[] { 100 }, m_progress.SkipWhile(p => p < 100));
        }

        [Theory]
        [InlineData("unreadable package", 1619u)]
        [InlineData("unknown product", 1605u)]
        [InlineData("cancel after the first file", 1602u)]
        public void FailedJob_ThrowsTheInstallerCode_AndLeavesNothingInstalled(string fault, uint code)
        {
            MsiProductInfo product = Package();
            if (fault == "unreadable package")
                File.WriteAllText(product.MsiPackagePath, "not a package");
            // m_canceled is the same storage the helper gets as its out argument, so this handler
            // sets the flag the helper is using; |= keeps it true once the first report above 0
            // arrives, and only in the cancel case.
            m_helper.ProgressChanged += (s, e) => m_canceled |= fault.StartsWith("cancel") && e.ProgressPercentage > 0;
            MsiException error = Assert.Throws<MsiException>(() =>
            {
                if (fault == "unknown product")
                    m_helper.UnInstallProduct(m_code, IntPtr.Zero, out m_canceled);
                else
                    m_helper.InstallProduct(product, IntPtr.Zero, out m_canceled);
            });
            Assert.Equal(code, error.ErrorCode);
            // A failed job must never report 100.
            Assert.DoesNotContain(100, m_progress);
            Assert.False(Directory.Exists(Target));
            Assert.False(MsiHelper.IsProductInstalled(m_code));
        }

        [Fact]
        public void ReinstallWithAFileInUse_RaisesFilesInUse_AndPutsBackTheReplacedFiles()
        {
            MsiProductInfo product = Package();
            m_helper.InstallProduct(product, IntPtr.Zero, out m_canceled);
            string busy = Path.Combine(Target, "readme.txt");
            string reported = null;
            m_helper.FilesInUseDetected += (s, e) => reported = e.Message;
            // FileShare.None keeps readme.txt locked while the reinstall runs, so it fails with
            // 1602 and FilesInUseDetected reports that path.
            using (File.Open(busy, FileMode.Open, FileAccess.Read, FileShare.None))
                Assert.Equal(1602u, Assert.Throws<MsiException>(() => m_helper.ReInstallProductWithRecaching(product, IntPtr.Zero, out m_canceled)).ErrorCode);
            Assert.Equal(busy, reported);
            // The file that was replaced during the failed reinstall is back with its old content.
            Assert.Equal("app", File.ReadAllText(Path.Combine(Target, "bin", "app.txt")));
        }

        [Fact]
        public void ReinstallByProductCode_WhenThePackageMoved_TakesItFromTheSourceList()
        {
            MsiProductInfo product = Package();
            m_helper.InstallProduct(product, IntPtr.Zero, out m_canceled);
            string cache = Directory.CreateDirectory(Path.Combine(m_dir, "cache")).FullName;
            File.Move(product.MsiPackagePath, Path.Combine(cache, "Product.msi"));
            // Registers the new folder as a source for the product, after the package was moved
            // there.
            Assert.Equal(MsiInterop.ERROR_SUCCESS, MsiInterop.MsiSourceListAddSource(m_code, null, 0, cache));
            // Deleting a file gives the reinstall something to restore.
            File.Delete(Path.Combine(Target, "readme.txt"));

            // The package is gone from its old path, so reading MsiPackagePath throws.
            Assert.Throws<InstallerException>(() => product.MsiPackagePath);
            m_helper.ReInstallUsingProductCode(product, IntPtr.Zero, out m_canceled);
            Assert.Equal("readme", File.ReadAllText(Path.Combine(Target, "readme.txt")));
        }
    }
}
