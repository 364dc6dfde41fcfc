namespace Intuit.Dalvevik.Wte.Service.TaxDataModel
{
   /// <summary>
    /// YearToYearComparisonData
    /// </summary>
    public class YearToYearComparisonData
    {
        /// <summary>
        /// PrevYearDataExists
        /// </summary>
        private string myPrevYearDataExists;
        /// <summary>
        /// XPath for Prev Year Data Exists
        /// </summary>
        public const string PrevYearDataExistsId = "FADVICE.NODATA";

        /// <summary>
        /// Last Year Deduction
        /// </summary>
        private string myLastYearDeduction;
        /// <summary>
        /// Xpath for Last Year Deduction
        /// </summary>
        public const string LastYearDeductionId = "FADVICE.BDANDC";

        /// <summary>
        /// This Year Deduction
        /// </summary>
        private string myThisYearDeduction;
        /// <summary>
        /// Xpath for This Year Deduction
        /// </summary>
        public const string ThisYearDeductionId = "FADVICE.DANDC";

        /// <summary>
        /// Last Year Income
        /// </summary>
        private string myLastYearIncome;
        /// <summary>
        /// Xpath for Last Year Income
        /// </summary>
        public const string LastYearIncomeId = "FADVICE.BINC";

        /// <summary>
        /// This Year Income
        /// </summary>
        private string myThisYearIncome;
        /// <summary>
        /// Xpath for This Year Income
        /// </summary>
        public const string ThisYearIncomeId = "FADVICE.INC";

        /// <summary>
        /// Last Year Tax
        /// </summary>
        private string myLastYearTax;
        /// <summary>
        /// Xpath for Last Year Tax
        /// </summary>
        public const string LastYearTaxId = "FADVICE.BTAX";

        /// <summary>
        /// This Year Tax
        /// </summary>
        private string myThisYearTax;
        /// <summary>
        /// Xpath for This Year Tax
        /// </summary>
        public const string ThisYearTaxId = "FADVICE.TAX";

        /// <summary>
        /// Last Year WithHolding
        /// </summary>
        private string myLastYearWithHolding;
        /// <summary>
        /// Xpath for Last Year WithHolding
        /// </summary>
        public const string LastYearWithHoldingId = "FADVICE.BWITHOLD";

        /// <summary>
        /// This Year WithHolding
        /// </summary>
        private string myThisYearWithHolding;
        /// <summary>
        /// Xpath for This Year WithHolding
        /// </summary>
        public const string ThisYearWithHoldingId = "FADVICE.WITHOLD";

        /// <summary>
        /// This holds the raw string read from FADVICE.NODATA. The shown code does not interpret
        /// the value.
        /// </summary>
        public string PrevYearDataExists
        {
            // Every comparison value is kept as the unparsed string read from the return, so any
            // numeric comparison has to parse it first.
            get { return myPrevYearDataExists; }
            set { myPrevYearDataExists = value; }
        }

      /// <summary>
        /// Last Year Deduction
        /// </summary>
        public string LastYearDeduction
        {
            get { return myLastYearDeduction; }
            set { myLastYearDeduction = value; }
        }

        /// <summary>
        /// This Year Deduction
        /// </summary>
        public string ThisYearDeduction
        {
            get { return myThisYearDeduction; }
            set { myThisYearDeduction = value; }
        }

        /// <summary>
        /// Last Year Income
        /// </summary>
        public string LastYearIncome
        {
            get { return myLastYearIncome; }
            set { myLastYearIncome = value; }
        }

        /// <summary>
        /// This Year Income
        /// </summary>
        public string ThisYearIncome
        {
            get { return myThisYearIncome; }
            set { myThisYearIncome = value; }
        }

        /// <summary>
        /// Last Year Tax
        /// </summary>
        public string LastYearTax
        {
            get { return myLastYearTax; }
            set { myLastYearTax = value; }
        }

        /// <summary>
        /// This Year Tax
        /// </summary>
        public string ThisYearTax
        {
            get { return myThisYearTax; }
            set { myThisYearTax = value; }
        }

        /// <summary>
        /// Last Year withHolding
        /// </summary>
        public string LastYearWithHolding
        {
            get { return myLastYearWithHolding; }
            set { myLastYearWithHolding = value; }
        }

        /// <summary>
        /// This Year withHolding
        /// </summary>
        public string ThisYearWithHolding
        {
            get { return myThisYearWithHolding; }
            set { myThisYearWithHolding = value; }
        }
    }
}
