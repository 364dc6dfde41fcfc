/*
 * Checks that the current-year app data folder starts with the directory separator and ends in a
 * TY17 folder, and that last year's folder differs only by TY16.
 */
using System.IO;
using Intuit.Dalvevik.Wte.Common;
using Xunit;

namespace Tests.Common
{
    public class TaxYearConstTests
    {
        [Fact]
        public void YearFoldersFollowTheYearConstants()
        {
            char s = Path.DirectorySeparatorChar;
            Assert.StartsWith(s.ToString(), TaxYearConst.CyAppDataDir);
            Assert.EndsWith(s + "TY17", TaxYearConst.CyAppDataDir);
            Assert.Equal(TaxYearConst.CyAppDataDir.Replace("TY17", "TY16"), TaxYearConst.LyAppDataDir);
        }
    }
}
