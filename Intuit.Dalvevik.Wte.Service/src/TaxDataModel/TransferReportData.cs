namespace Intuit.Dalvevik.Wte.Service.TaxDataModel
{
    /// <summary>
    /// The data required to populate the Transfer Report
    /// </summary>
    public class TransferReportData
    {
        /// <summary>
        /// First name, without space
        /// </summary>
        private string myTaxPayerFirstName;
        /// <summary>
        /// XPath to Tax Payer First Name
        /// </summary>
        public const string TaxPayerFirstNameId = "FINFOWKS.TFN";

        /// <summary>
        /// Last name, without space
        /// </summary>
        private string myTaxPayerLastName;
        /// <summary>
        /// XPath to Tax Payer Last Name
        /// </summary>
        public const string TaxPayerLastNameId = "FINFOWKS.TLN";

        /// <summary>
        /// Middle Initial, without punctuation
        /// </summary>
        private string myTaxPayerMiddleInitial;
        /// <summary>
        /// XPath to Tax Payer Middle Initial
        /// </summary>
        public const string TaxPayerMiddleInitialId = "FINFOWKS.TMI";

        /// <summary>
        /// suffix, without space
        /// </summary>
        private string myTaxPayerSuffix;
        /// <summary>
        /// XPath to Tax Payer suffix
        /// </summary>
        public const string TaxPayerSuffixId = "FINFOWKS.TSF";

        /// <summary>
        /// First name, without space
        /// </summary>
        private string mySpouseFirstName;
        /// <summary>
        /// XPath to Spouse First Name
        /// </summary>
        public const string SpouseFirstNameId = "FINFOWKS.SFN";

        /// <summary>
        /// Last name, without space
        /// </summary>
        private string mySpouseLastName;
        /// <summary>
        /// XPath to Spouse Last Name
        /// </summary>
        public const string SpouseLastNameId = "FINFOWKS.SLN";

        /// <summary>
        /// Middle Initial, without punctuation
        /// </summary>
        private string mySpouseMiddleInitial;
        /// <summary>
        /// XPath to Spouse MiddleInitial
        /// </summary>
        public const string SpouseMiddleInitialId = "FINFOWKS.SMI";

        /// <summary>
        /// suffix, without space
        /// </summary>
        private string mySpouseSuffix;
        /// <summary>
        /// XPath to Spouse SUffix
        /// </summary>
        public const string SpouseSuffixId = "FINFOWKS.SSF";

        /// <summary>
        /// Filing Status
        /// </summary>
        private string myFilingStatus;
        /// <summary>
        /// XPath to filing status
        /// </summary>
        public const string FilingStatusId = "FONLINE.FILESTAT";

        /// <summary>
        /// Filing Method
        /// </summary>
        private string myFilingMethod;
        /// <summary>
        /// XPath to filing method
        /// </summary>
        public const string FilingMethodId = "FONLINE.FILEMETH";

        /// <summary>
        /// AGI
        /// </summary>
        private string myAdjustedGrossIncome;
        /// <summary>
        /// XPath to AGI
        /// </summary>
        public const string AdjustedGrossIncomeId = "FONLINE.ADJINC";

        /// <summary>
        /// Federal Refund
        /// </summary>
        private string myFederalRefund;
        /// <summary>
        /// XPath to Federal Refund
        /// </summary>
        public const string FederalRefundId = "FONLINE.FEDREF";

        /// <summary>
        /// Federal Balance Due
        /// </summary>
        private string myFederalBalanceDue;
        /// <summary>
        /// XPath to Federal Balance Due
        /// </summary>
        public const string FederalBalanceDueId = "FONLINE.FEDDUE";

        /// <summary>
        /// State Refund
        /// </summary>
        private string myStateRefund;
        /// <summary>
        /// XPath to State Refund
        /// </summary>
        public const string StateRefundId = "FONLINE.STREF";

        /// <summary>
        /// State Balance Due
        /// </summary>
        private string myStateBalanceDue;
        /// <summary>
        /// XPath to State Balance Due
        /// </summary>
        public const string StateBalanceDueId = "FONLINE.STDUE";

        /// <summary>
        /// Federal Rebates
        /// </summary>
        private string myFederalRebates;
        /// <summary>
        /// XPath to Federal Rebates
        /// </summary>
        public const string FederalRebatesId = "FONLINE.FEDREB";

        /// <summary>
        /// How the Tax Payer Entered their Data
        /// </summary>
        private string myFormsEnteredOrImported;
        /// <summary>
        /// XPath to Forms Entered Or Imported
        /// </summary>
        public const string FormsEnteredOrImportedId = "FONLINE.FORMSENT";

        /// <summary>
        /// Credits listed on the Tax Return
        /// </summary>
        private string myCredits;
        /// <summary>
        /// XPath to Credits
        /// </summary>
        public const string CreditsId = "FONLINE.CREDS";

        /// <summary>
        /// Deductions Taken on the Tax Return
        /// </summary>
        private string myDeductionsTaken;
        /// <summary>
        /// XPath to DeductionsTaken
        /// </summary>
        public const string DeductionsTakenId = "FONLINE.DEDS";

        /// <summary>
        /// Name on which Refund Check or Take will be mailed
        /// </summary>
        private string myName;
        /// <summary>
        /// XPath to CheckMailName
        /// </summary>
        public const string NameId = "FONLINE.ACCTNAME";

        /// <summary>
        /// Address on which R/BD check will be sent
        /// </summary>
        private string myAddress;
        /// <summary>
        /// XPath to address
        /// </summary>
        public const string AddressId = "FONLINE.ACCTADDR";

        /// <summary>
        /// City, State and zipcode on which R/BD pieces will be sent
        /// </summary>
        private string myCityStateZip;
        /// <summary>
        /// XPath to CityStateZip
        /// </summary>
        public const string CityStateZipId = "FONLINE.ACCTCSZ";

        /// <summary>
        /// Email Address on which R/BD Cheque will be sent
        /// </summary>
        private string myEmailAddress;
        /// <summary>
        /// XPath to EmailAddress
        /// </summary>
        public const string EmailAddressId = "FONLINE.ACCTEML";

        /// <summary>
        /// Phone Number of the User
        /// </summary>
        private string myPhone;
        /// <summary>
        /// XPath to Phone
        /// </summary>
        public const string PhoneId = "FONLINE.ACCTPHO";

        /// <summary>
        /// Dependents in this Tax Return
        /// </summary>
        private string myDependents;
        /// <summary>
        /// XPath to DependentsId
        /// </summary>
        public const string DependentsId = "FONLINE.DPNAME";

        /// <summary>
        /// return true is there is some spouse name
        /// </summary>
        /// <returns>return true is there is some spouse name</returns>
        public bool HasSpouseName()
        {
            // A null name counts as an empty one. The spouse name is missing only when both are
            // null or empty, so a null or empty first name with last name "Lee" returns true.
            if (string.IsNullOrEmpty(SpouseFirstName) && string.IsNullOrEmpty(SpouseLastName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// TaxPayerFirstName
        /// </summary>
        public string TaxPayerFirstName
        {
            get { return myTaxPayerFirstName; }
            set { myTaxPayerFirstName = value; }
        }

        /// <summary>
        ///  TaxPayerLastName
        /// </summary>
        public string TaxPayerLastName
        {
            get { return myTaxPayerLastName; }
            set { myTaxPayerLastName = value; }
        }

        /// <summary>
        /// TaxPayerMiddleInitial
        /// </summary>
        public string TaxPayerMiddleInitial
        {
            get { return myTaxPayerMiddleInitial; }
            set { myTaxPayerMiddleInitial = value; }
        }

        /// <summary>
        /// TaxPayerSuffix
        /// </summary>
        public string TaxPayerSuffix
        {
            get { return myTaxPayerSuffix; }
            set { myTaxPayerSuffix = value; }
        }

        /// <summary>
        /// returns the full name of the tax payer
        /// </summary>
        public string TaxPayerFullName()
        {
            // The result starts empty, so a taxpayer with every name part null yields "" rather
            // than null.
            string fullName = "";

            if (TaxPayerFirstName != null)
            {
                // Only a null check is made, so an empty first name adds nothing and the next part
                // then begins with a leading space.
                fullName = fullName + TaxPayerFirstName;
            }

            if (TaxPayerMiddleInitial != null)
            {
                // The middle initial gets a leading space and a trailing period, on the assumption
                // that it is stored without punctuation. For example, "John", "Q", "Public" and
                // "Jr" give "John Q. Public, Jr".
                fullName = fullName + " " + TaxPayerMiddleInitial + ".";
            }

            if (TaxPayerLastName != null)
            {
                // The space is added even when no first name came before it. A last name alone,
                // "Public", gives " Public".
                fullName = fullName + " " + TaxPayerLastName;
            }

            if (TaxPayerSuffix != null)
            {
                // The suffix follows a comma and a space, so a suffix with no other parts gives ",
                // Jr".
                fullName = fullName + ", " + TaxPayerSuffix;
            }

            return fullName;
        }

        /// <summary>
        /// SpouseFirstName
        /// </summary>
        public string SpouseFirstName
        {
            get { return mySpouseFirstName; }
            set { mySpouseFirstName = value; }
        }

        /// <summary>
        /// SpouseLastName
        /// </summary>
        public string SpouseLastName
        {
            get { return mySpouseLastName; }
            set { mySpouseLastName = value; }
        }

        /// <summary>
        /// SpouseMiddleInitial
        /// </summary>
        public string SpouseMiddleInitial
        {
            get { return mySpouseMiddleInitial; }
            set { mySpouseMiddleInitial = value; }
        }

        /// <summary>
        /// SpouseSuffix
        /// </summary>
        public string SpouseSuffix
        {
            get { return mySpouseSuffix; }
            set { mySpouseSuffix = value; }
        }

        /// <summary>
        /// Filing Status
        /// </summary>
        public string FilingStatus
        {
            get { return myFilingStatus; }
            set { myFilingStatus = value; }
        }

        /// <summary>
        /// returns the full name of the spouse
        /// </summary>
        public string SpouseFullName()
        {
            // This builds the spouse name the same way as TaxPayerFullName. Null parts are
            // skipped, empty ones are not, and the leading separators stay in place.
            string fullName = "";

            if (SpouseFirstName != null)
            {
                fullName = fullName + SpouseFirstName;
            }

            if (SpouseMiddleInitial != null)
            {
                // The middle initial is stored without punctuation, so the period is added here.
                // "Ann", "B", "Lee" gives "Ann B. Lee".
                fullName = fullName + " " + SpouseMiddleInitial + ".";
            }

            if (SpouseLastName != null)
            {
                fullName = fullName + " " + SpouseLastName;
            }

            if (SpouseSuffix != null)
            {
                fullName = fullName + ", " + SpouseSuffix;
            }

            return fullName;
        }

        /// <summary>
        /// Filing Method
        /// </summary>
        public string FilingMethod
        {
            get { return myFilingMethod; }
            set { myFilingMethod = value; }
        }

        /// <summary>
        /// AGI
        /// </summary>
        public string AdjustedGrossIncome
        {
            get { return myAdjustedGrossIncome; }
            set { myAdjustedGrossIncome = value; }
        }

        /// <summary>
        /// Federal Refund
        /// </summary>
        public string FederalRefund
        {
            get { return myFederalRefund; }
            set { myFederalRefund = value; }
        }

        /// <summary>
        /// Federal BalanceDue
        /// </summary>
        public string FederalBalanceDue
        {
            get { return myFederalBalanceDue; }
            set { myFederalBalanceDue = value; }
        }

        /// <summary>
        /// State Refund
        /// </summary>
        public string StateRefund
        {
            get { return myStateRefund; }
            set { myStateRefund = value; }
        }

        /// <summary>
        /// State  BalanceDue
        /// </summary>
        public string StateBalanceDue
        {
            get { return myStateBalanceDue; }
            set { myStateBalanceDue = value; }
        }

        /// <summary>
        /// Federal Rebate
        /// </summary>
        public string FederalRebates
        {
            get { return myFederalRebates; }
            set { myFederalRebates = value; }
        }

        /// <summary>
        /// How the Tax Payer Entered their Data
        /// </summary>
        public string FormsEnteredOrImported
        {
            get { return myFormsEnteredOrImported; }
            set { myFormsEnteredOrImported = value; }
        }

        /// <summary>
        /// Credits listed on the Tax Return
        /// </summary>
        public string Credits
        {
            get { return myCredits; }
            set { myCredits = value; }
        }

        /// <summary>
        /// Deductions listed on the Tax Return
        /// </summary>
        public string DeductionsTaken
        {
            get { return myDeductionsTaken; }
            set { myDeductionsTaken = value; }
        }

        /// <summary>
        /// CheckMailName
        /// </summary>
        public string Name
        {
            get { return myName; }
            set { myName = value; }
        }

        /// <summary>
        /// address
        /// </summary>
        public string Address
        {
            get { return myAddress; }
            set { myAddress = value; }
        }

        /// <summary>
        /// city state zipcode
        /// </summary>
        public string CityStateZip
        {
            get { return myCityStateZip; }
            set { myCityStateZip = value; }
        }

        /// <summary>
        /// email address
        /// </summary>
        public string EmailAddress
        {
            get { return myEmailAddress; }
            set { myEmailAddress = value; }
        }

        /// <summary>
        /// Phone number
        /// </summary>
        public string Phone
        {
            get { return myPhone; }
            set { myPhone = value; }
        }

        /// <summary>
        /// Dependents on this Tax Return
        /// </summary>
        public string Dependents
        {
            get { return myDependents; }
            set { myDependents = value; }
        }

        /// <summary>
        /// returns whether all the fields are empty
        /// </summary>
        public bool IsEmpty()
        {
            // Only null counts as absent here, so a field holding "" makes the data non-empty. The
            // taxpayer and spouse name fields are not checked at all, so data holding only names
            // still reports as empty.
            if (Address == null && AdjustedGrossIncome == null && CityStateZip == null 
             && Credits == null && DeductionsTaken == null && EmailAddress == null 
             && FederalRebates == null && FederalRefund == null && FederalBalanceDue == null
             && FilingMethod == null && FilingStatus == null && FormsEnteredOrImported == null 
             && Name == null && Phone == null && StateRefund == null && StateBalanceDue == null
             && Dependents == null)
            {
                return true;
            }

            return false;
        }
    }
}
