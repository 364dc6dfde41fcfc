/*
 * Connects the transfer screens to services resolved from Ioc on every call, so each call uses
 * whichever ITaxReturnService and ITaxDataModelService are registered at that moment.
 * TransferableReturns wraps the scanned paths in ReturnInfo rows, while TransferReturn and
 * CompleteCalculations forward to the service. TransferReport copies values of the active return,
 * looked up by TransferReportData's ids, into a new report object.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Intuit.Dalvevik.Map.Factory;
using Intuit.Dalvevik.Wte.Service;
using Intuit.Dalvevik.Wte.Service.TaxDataModel;
using Intuit.Dalvevik.Wte.UseCase.TaxReturn.ViewModel;

namespace Intuit.Dalvevik.Wte.UseCase.TaxReturn
{
    /// <summary>
    /// Joins the transfer screens to the tax program's services and engine.
    /// </summary>
    public class TaxReturnPresenter
    {
        /// <summary>
        /// The returns the tax program's scan finds, as grid rows.
        /// </summary>
        public IEnumerable<ReturnInfo> TransferableReturns
        {
            // The scan runs when the getter is called, but Select is deferred: every enumeration
            // of the result builds new ReturnInfo objects and reads each file's last write time
            // again.
            get { return Ioc.Resolve<ITaxReturnService>().ScanForTransferableReturns().Select(file => new ReturnInfo(file)); }
        }

        public static bool TransferReturn(TransferTaxReturnProjectContext context)
        {
            // Returns the service's own success flag unchanged.
            return Ioc.Resolve<ITaxReturnService>().TransferReturn(context);
        }

        public static void CompleteCalculations()
        {
            // Calculates on whatever project is active at call time; both services are resolved
            // anew.
            Ioc.Resolve<ITaxReturnService>().CompleteCalculations(Ioc.Resolve<ITaxDataModelService>().ActiveTaxReturnProject);
        }

        /// <summary>
        /// The transfer report, read from the active return.
        /// </summary>
        public static TransferReportData TransferReport
        {
            get
            {
                // Each indexer call on r reads one value of the active return by its id; the
                // values are copied at get time into a new TransferReportData, so later edits show
                // only on the next read.
                TaxReturnProject r = Ioc.Resolve<ITaxDataModelService>().ActiveTaxReturnProject;
                return new TransferReportData
                {
                    TaxPayerFirstName = r[TransferReportData.TaxPayerFirstNameId],
                    TaxPayerLastName = r[TransferReportData.TaxPayerLastNameId],
                    TaxPayerMiddleInitial = r[TransferReportData.TaxPayerMiddleInitialId],
                    TaxPayerSuffix = r[TransferReportData.TaxPayerSuffixId],
                    SpouseFirstName = r[TransferReportData.SpouseFirstNameId],
                    SpouseLastName = r[TransferReportData.SpouseLastNameId],
                    SpouseMiddleInitial = r[TransferReportData.SpouseMiddleInitialId],
                    SpouseSuffix = r[TransferReportData.SpouseSuffixId],
                    FilingStatus = r[TransferReportData.FilingStatusId],
                    FilingMethod = r[TransferReportData.FilingMethodId],
                    AdjustedGrossIncome = r[TransferReportData.AdjustedGrossIncomeId],
                    FederalRefund = r[TransferReportData.FederalRefundId],
                    FederalBalanceDue = r[TransferReportData.FederalBalanceDueId],
                    StateRefund = r[TransferReportData.StateRefundId],
                    StateBalanceDue = r[TransferReportData.StateBalanceDueId],
                    FederalRebates = r[TransferReportData.FederalRebatesId],
                    FormsEnteredOrImported = r[TransferReportData.FormsEnteredOrImportedId],
                    Credits = r[TransferReportData.CreditsId],
                    DeductionsTaken = r[TransferReportData.DeductionsTakenId],
                    Name = r[TransferReportData.NameId],
                    Address = r[TransferReportData.AddressId],
                    CityStateZip = r[TransferReportData.CityStateZipId],
                    EmailAddress = r[TransferReportData.EmailAddressId],
                    Phone = r[TransferReportData.PhoneId],
                    Dependents = r[TransferReportData.DependentsId]
                };
            }
        }
    }

    /// <summary>
    /// A grid row: a return found by the scan, shown by its file name up to the first dot.
    /// </summary>
    public class ReturnInfo : TaxReturnFilterInfo
    {
        /// <summary>
        /// Passes the bare file name, the last write date in the current culture's short format and
        /// the full path to the base; for example C:\Returns\Smith.2019.tax gives Smith.2019.tax.
        /// </summary>
        public ReturnInfo(string fullFileName)
            : base(Path.GetFileName(fullFileName), File.GetLastWriteTime(fullFileName).ToShortDateString(), fullFileName)
        {
            // Keeps the text before the first dot: Smith.2019.tax shows as Smith, and a name with
            // no dot is kept whole.
            DisplayName = FileName.Split('.')[0];
        }

        public string DisplayName { get; }
    }
}
