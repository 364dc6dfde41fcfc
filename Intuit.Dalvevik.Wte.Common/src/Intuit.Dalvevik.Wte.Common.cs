/*
 * Gathers current-year, prior-year and next-year values in several text and numeric forms, plus
 * derived app-data folder paths and a shared application identifier.
 */
using System;
using System.IO;

namespace Intuit.Dalvevik.Wte.Common
{
    public static class TaxYearConst
    {
        /// <summary>
        /// Built at type initialization because the separator differs by platform; reading CyTynn
        /// declared below is fine since constants are inlined at compile time.
        /// </summary>
        public static readonly string CyAppDataDir = String.Format("{0}Intuit{0}TurboTax{0}{1}", Path.DirectorySeparatorChar, CyTynn);
        public static readonly string LyAppDataDir = String.Format("{0}Intuit{0}TurboTax{0}{1}", Path.DirectorySeparatorChar, LyTynn);
        public const string CyTynn = "TY17";
        public const string LyTynn = "TY16";
        public const string Cy4Digit = "2017";
        public const string Cy2Digit = "17";
        /// <summary>
        /// One-digit forms keep only the final digit of the year.
        /// </summary>
        public const string Cy1Digit = "7";
        public const string Ly4Digit = "2016";
        public const string Ly2Digit = "16";
        public const string Ly1Digit = "6";
        public const int CyInt = 2017;
        public const int LyInt = 2016;
        public const int NyInt = 2018;
        public const string Ny4Digit = "2018";
        /// <summary>
        /// Holds only the day of the month.
        /// </summary>
        public const string FilingDueDate = "18";
        public const string FilingDueDateFull = "April 18, 2018";
        public const string TaxSeasonEndDate = "April 18";

    }

    public static class CommonConst
    {
        public const string TTWin_App_GuidConst = "A49F652F-2447-49A7-BE52-AA456452ED81"; // for use with any TTWin app
    }
}
