/*
 * Drives the prior-year transfer view model, the presenter and the transfer metrics through the
 * Ioc locator and the use-case mediator. The constructor registers the services, subscribes lists
 * that record progress messages, metrics events and alert texts, and writes a config file pointing
 * the prior-year folder at a fresh temporary directory. Dispose clears that config and deletes the
 * directory. Tests write returns as files of key=value lines, build a view model over a newly
 * created project, and then check the project data, the interview result code, the recorded lists
 * and the request logs. xUnit creates a new instance for each test, so the lists start empty. The
 * static request logs on ElectronicFilingStatus and HelpService may already hold entries, so tests
 * count them first and compare the difference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Intuit.Dalvevik.Map;
using Intuit.Dalvevik.Map.Base.Config;
using Intuit.Dalvevik.Map.Factory;
using Intuit.Dalvevik.Map.Mediator;
using Intuit.Dalvevik.Map.UI;
using Intuit.Dalvevik.Map.UI.WinForm;
using Intuit.Dalvevik.Wte.Service;
using Intuit.Dalvevik.Wte.Service.Authentication;
using Intuit.Dalvevik.Wte.Service.EasyStep.ElectronicFiling;
using Intuit.Dalvevik.Wte.Service.Help;
using Intuit.Dalvevik.Wte.Service.Import;
using Intuit.Dalvevik.Wte.Service.Interview;
using Intuit.Dalvevik.Wte.Service.Reporter;
using Intuit.Dalvevik.Wte.Service.TaxDataModel;
using Intuit.Dalvevik.Wte.UseCase.TaxReturn;
using Intuit.Dalvevik.Wte.UseCase.TaxReturn.ViewModel;
using Xunit;

namespace Tests.TaxReturn
{
    /// <summary>
    /// The transfer view model with the host stand-in registered, as the host registers it. Runs
    /// what does not touch WPF; a successful transfer pumps WinForms events, so needs an X display.
    /// </summary>
    public class TransferTests : IDisposable
    {
        /// <summary>
        /// A GUID folder name keeps each test's returns and config apart from every other test's.
        /// </summary>
        private readonly string myDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly UseCaseMediator myMediator = new UseCaseMediator();
        private readonly TaxDataModelService myData = new TaxDataModelService();
        private readonly TaxReturnService myService = new TaxReturnService();
        private readonly HostInterview myInterview = new HostInterview();
        private readonly List<string> myProgress = new List<string>();
        private readonly List<string> myMetrics = new List<string>();
        private readonly List<string> myAlerts = new List<string>();

        public TransferTests()
        {
            Directory.CreateDirectory(myDir);
            Ioc.Register(myMediator);
            Ioc.Register<ITaxDataModelService>(myData);
            Ioc.Register<ITaxReturnService>(myService);
            Ioc.Register<IImportService>(new ImportService());
            Ioc.Register<IInterview>(myInterview);
            // A progress message of null is recorded as "end", so the expected sequences show
            // where progress was closed.
            myMediator.EventMediator.Subscribe("Intuit.Dalvevik.Wte.UseCase.UseCaseEvents.Progress",
                (s, e) => myProgress.Add(((ProgressEventArgs)e).Message ?? "end"));
            myMediator.EventMediator.Subscribe(MetricsEventContext.MetricsEvent, (s, e) =>
            {
                MetricsEventContext c = ((MetricsEventArgs)e).Context;
                // Each metric becomes name{key=value,...} in the order the details enumerate,
                // which the expected strings depend on.
                myMetrics.Add(c.EventName + "{" + string.Join(",", c.EventDetails.Select(d => d.Key + "=" + d.Value)) + "}");
            });
            myMediator.CommandMediator.Register("Intuit.Dalvevik.Wte.UseCase.Commands.AlertPrompt", (s, e) =>
            {
                myAlerts.Add(((AlertEventArgs)e).Text);
                // The alert handler only records the text and returns null as the command result.
                return null;
            });
            // Starts with an empty WntaConfiguration section and the NewCustomer customer type.
            // Tests that need other settings call Configure again.
            Configure("");
        }

        public void Dispose()
        {
            // The config path is cleared before the folder holding that file is deleted.
            ConfigManager.ConfigurationFile = null;
            Directory.Delete(myDir, true);
        }

        private void Configure(string wnta, string customer = "NewCustomer")
        {
            string file = Path.Combine(myDir, "host.xml");
            // Values are concatenated into the XML unescaped, so callers pass text that is already
            // escaped, as the default-extension test does with &amp;amp;.
            File.WriteAllText(file, "<configurations><configuration name='ProductAttributes'>"
                + "<add key='PriorYearReturnFolder' value='" + myDir + "'/><add key='CustomerType' value='" + customer + "'/></configuration>"
                + "<configuration name='WntaConfiguration'>" + wnta + "</configuration></configurations>");
            ConfigManager.ConfigurationFile = file;
        }

        private string Return(string name, params string[] lines)
        {
            string file = Path.Combine(myDir, name);
            // Each argument becomes one line, such as a "FINFOWKS.TFN=..." pair, in the format the
            // transfer reads.
            File.WriteAllLines(file, lines);
            return file;
        }

        // The constructor the use case controller calls; the other one builds the WPF screen.
        private TransferFilesViewModel ViewModel(string formType)
        {
            // Creates the active project of the requested form type first, which tests later read
            // through myData.
            myData.CreateTaxReturnProject(formType, null);
            return new TransferFilesViewModel(new ViewExecutionContext());
        }

        [Fact]
        public void PresenterListsLastYearsReturnsAndReportsTheActiveReturn()
        {
            string smith = Return("Smith.2016.tax2016", "FINFOWKS.TFN=Ann", "FONLINE.FEDREF=1200");
            Return("notes.txt", "x=y");
            // Only the return file is listed, not notes.txt. Its display name is the file name up
            // to the first dot, so "Smith.2016.tax2016" shows as "Smith".
            List<ReturnInfo> found = new TaxReturnPresenter().TransferableReturns.ToList();
            Assert.Equal(new[] { "Smith" }, found.Select(r => r.DisplayName));
            Assert.Equal(smith, found[0].FullFileName);

            myData.CreateTaxReturnProject("1040", null);
            // Transferring the listed file fills the static TransferReport with values read from
            // it, such as the federal refund line.
            TaxReturnPresenter.TransferReturn(new TransferTaxReturnProjectContext(myData.ActiveTaxReturnProject) { FileNameToTransfer = smith });
            TransferReportData report = TaxReturnPresenter.TransferReport;
            Assert.Equal("Ann", report.TaxPayerFirstName);
            Assert.Equal("1200", report.FederalRefund);
            Assert.False(report.IsEmpty());
        }

        [Fact]
        public void WholeTransferOfA1099W2ReturnLeavesWith1008()
        {
            string file = Return("Smith.tax2016", "FINFOWKS.TFN=Ann", "FONLINE.FEDREF=1200");
            TransferFilesViewModel viewModel = ViewModel("1099W2");
            // Records the count first so that only the request made by this transfer is checked.
            int efileRequests = ElectronicFilingStatus.Requests.Count;

            viewModel.PerformAutoTransfer(file, new AuthenticationCredentialsData());

            Assert.Equal("Ann", myData.ActiveTaxReturnProject["FINFOWKS.TFN"]);
            Assert.Equal(1008, myInterview.ResultCode);
            Assert.Equal(Path.GetDirectoryName(file), TaxReturnUseCaseController.DefaultDirectory);
            // One reading message while the file is read, then two progress closes.
            Assert.Equal(new[] { "Reading Your Return...", "end", "end" }, myProgress);
            // A successful .tax2016 transfer by a NewCustomer sends the import metric followed by
            // the new-user metric.
            Assert.Equal(new[] { "ImportPriorYearReturn{Success=True}", "PY_ ReturnUser{}" }, myMetrics);
            // Exactly one new e-filing status request is made, and it is for the active project.
            Assert.Same(myData.ActiveTaxReturnProject, ElectronicFilingStatus.Requests.Skip(efileRequests).Single());
        }

        [Theory]
        [InlineData("Smith\u00e9.tax2016", "path has characters")]
        [InlineData("Missing.t16", "could not be transferred.")]
        public void FailedTransferAlertsAndRecordsTheAttempt(string name, string alert)
        {
            string file = Path.Combine(myDir, name);
            // Only the accented name is written to disk, so that case fails on the characters in
            // its path. The .t16 file does not exist and gets the general could-not-transfer
            // alert.
            if (name.Contains("\u00e9")) Return(name, "FINFOWKS.TFN=Ann");
            ViewModel("1040").PerformAutoTransfer(file, new AuthenticationCredentialsData());

            Assert.Contains(alert, myAlerts.Single());
            // A failed transfer copies no data and sets no result code, yet it still closes
            // progress and sends one Success=False metric.
            Assert.Null(myData.ActiveTaxReturnProject["FINFOWKS.TFN"]);
            Assert.Null(myInterview.ResultCode);
            Assert.Equal("end", myProgress.Last());
            Assert.EndsWith("Success=False}", myMetrics.Single());
        }

        /// <summary>
        /// Back actions give 1004. Continue and skip actions give 1008, and some of them also end
        /// the return scan. TransferFilesTransferReturn only ends the scan. Help actions send one
        /// request formatted kind:target:flag. Parameter strings are used exactly as written.
        /// </summary>
        [Theory]
        [InlineData("TranferNoFilesBack", 1004, false, null)]
        [InlineData("TransferNoFilesContinue", 1008, false, null)]
        [InlineData("TransferReportBack", 1004, false, null)]
        [InlineData("TransferFilesBack", 1004, false, null)]
        [InlineData("TransferReportDataBack", 1004, false, null)]
        [InlineData("TransferReportContinue", 1008, true, null)]
        [InlineData("TransferFilesSkipTransfer", 1008, true, null)]
        [InlineData("TransferReportDataContinue", 1008, true, null)]
        [InlineData("TransferFilesTransferReturn", null, true, null)]
        [InlineData("TransferUpgradeSuccessful", null, false, null)]
        [InlineData("WhatIsPDFPONHelp", null, false, "Image:nimport17:True")]
        [InlineData("TransferExplainThisPONHelp", null, false, "Image:nimport27:True")]
        [InlineData("UseDiffComputerExplainThisPONHelp", null, false, "Url:401-transfer-different-computer:False")]
        [InlineData("UseTTLastYearExplainThisPONHelp", null, false, "Url:scr30553:False")]
        public void ActionCommandRoutesEachParameter(string parameter, int? code, bool scanEnded, string help)
        {
            // Counts earlier help requests so that at most one new one is taken from this action.
            int helpRequests = HelpService.Instance.Requests.Count;
            ViewModel("1040").ActionCommand.Execute(parameter);
            Assert.Equal(code, myInterview.ResultCode);
            Assert.Equal(scanEnded, myService.ScanEnded);
            Assert.Equal(help, HelpService.Instance.Requests.Skip(helpRequests).SingleOrDefault());
        }

        [Theory]
        [InlineData("TransferFindTaxFile", false, "TransferFilesTransferReturn")]
        [InlineData("TransferNoFilesContinue", true, "TransferNoFilesContinue")]
        public void BrowseActionsAskTheHostForAFile(string parameter, bool yes, string entryPoint)
        {
            object prompt = null;
            // The handler captures the sender and returns null as the prompt result, and the
            // asserts show that nothing is then transferred and no metric is sent.
            myMediator.CommandMediator.Register("Intuit.Dalvevik.Wte.UseCase.Commands.DialogPrompt", (s, e) => { prompt = s; return null; });
            TransferFilesViewModel viewModel = ViewModel("1040");
            viewModel.TransferNoFilesYesSelection = yes;
            viewModel.ActionCommand.Execute(parameter);
            Assert.IsType<CommonDialogPromptProxy>(prompt);
            // TransferFindTaxFile records TransferFilesTransferReturn as the entry point.
            // TransferNoFilesContinue with the yes selection keeps its own name.
            Assert.Equal(entryPoint, viewModel.TransferUpgradeEntryPoint);
            Assert.Null(myInterview.ResultCode);
            Assert.Empty(myMetrics);
        }

        [Theory]
        [InlineData("1099W2", "true", "W-2 &amp; 1099|*.tax2016")]
        [InlineData("1040", "true", "PDF|*.pdf")]
        [InlineData("1040", "false", "Default|*.tax2016")]
        public void DefaultExtensionFollowsReturnAndPDFSupport(string formType, string pdf, string expected)
        {
            // A 1099W2 return takes the W-2 filter whatever the PDF setting. A 1040 return takes
            // the PDF filter only when support is "true", and otherwise the default filter.
            Configure("<add key='Intuit.Dalvevik.Wte.UseCase.TaxReturn.TransferPDFSupportKey' value='" + pdf + "'/>"
                + "<add key='Intuit.Dalvevik.Wte.UseCase.TaxReturn.W21099TransferExtension' value='W-2 &amp;amp; 1099|*.tax2016'/>"
                + "<add key='Intuit.Dalvevik.Wte.UseCase.TaxReturn.PDFImportScreenFileTransferExtension' value='PDF|*.pdf'/>"
                + "<add key='Intuit.Dalvevik.Wte.UseCase.TaxReturn.DefaultTransferExtension' value='Default|*.tax2016'/>");
            // The config holds &amp;amp;, which XML parsing reads as &amp;. The view model returns
            // a plain &, so the value is unescaped once more after reading.
            Assert.Equal(expected.Replace("&amp;", "&"), ViewModel(formType).GetDefaultExtension());
        }

        /// <summary>
        /// Each extension selects its own ImportFrom value, and .t16 matches in any case. A
        /// .tax2016 file sends no ImportFrom, and a name without an extension sends nothing. The
        /// .t16 payload adds LibraryUsed (Null without a context), an ErrorMessage only on failure
        /// (NotAvailable without a context) and SourceFileSize when the file exists.
        /// </summary>
        [Theory]
        [InlineData("r.ta6", true, null, "ImportPriorYearReturn{ImportFrom=TaxAct,Success=True}")]
        [InlineData("r.T16", false, null, "ImportPriorYearReturn{ImportFrom=TaxCut,LibraryUsed=Null,ErrorMessage=NotAvailable,Success=False}")]
        [InlineData("r.t16", false, "lib", "ImportPriorYearReturn{ImportFrom=TaxCut,LibraryUsed=lib,ErrorMessage=bad,SourceFileSize=7,Success=False}")]
        [InlineData("r.t16", true, "lib", "ImportPriorYearReturn{ImportFrom=TaxCut,LibraryUsed=lib,SourceFileSize=7,Success=True}")]
        [InlineData("r.pdf", false, null, "ImportPriorYearReturn{ImportFrom=PDF,Success=False}")]
        [InlineData("r.tax2016", true, null, "ImportPriorYearReturn{Success=True}|PY_ ReturnUser{}")]
        [InlineData("r.tax2016", false, null, "ImportPriorYearReturn{Success=False}")]
        [InlineData("r", true, null, "")]
        public void TransferMetricsPayloads(string name, bool success, string library, string expected)
        {
            // The file is written only for the library cases. "A=1\r\n\r\n" is 3 + 2 + 2 = 7
            // bytes, which is the expected SourceFileSize.
            if (library != null) File.WriteAllText(Path.Combine(myDir, name), "A=1\r\n\r\n");
            TransferTaxReturnProjectContext context = library == null ? null
                : new TransferTaxReturnProjectContext(null) { CFIDetails = new CFIDetails { LibraryName = library, ErrorMessage = "bad" } };
            ViewModel("1040").SendTransferYOYMetrics(Path.Combine(myDir, name), success, context);
            Assert.Equal(expected, string.Join("|", myMetrics));
        }

        [Fact]
        public void ReturningCustomerSendsNoNewUserMetric()
        {
            // A ReturningCustomer gets only the import metric, without the new-user one.
            Configure("", "ReturningCustomer");
            ViewModel("1040").SendTransferYOYMetrics("r.tax2016", true);
            Assert.Equal(new[] { "ImportPriorYearReturn{Success=True}" }, myMetrics);
        }

        /// <summary>
        /// Only a 1040 return with the lowercase .tax2016 extension asks for prior-year status. An
        /// uppercase extension or another form type makes no request.
        /// </summary>
        [Theory]
        [InlineData("1040", @"C:\r\Smith.tax2016", 1)]
        [InlineData("1040", "Smith.TAX2016", 0)]
        [InlineData("1120", "Smith.tax2016", 0)]
        public void PYStatusIsAskedOnlyForLastYearsIndividualReturns(string formType, string path, int requests)
        {
            int before = ElectronicFilingStatus.Requests.Count;
            ViewModel(formType).GuardPYStatusUpdate(path);
            Assert.Equal(requests, ElectronicFilingStatus.Requests.Count - before);
        }

        [Fact]
        public void SearchStateAndFoundReturnsSetTheSearchResults()
        {
            TransferFilesViewModel viewModel = ViewModel("1040");
            // SearchResults depends on the state just set and on whether ReturnInfo holds items.
            // Ended with none gives SearchEndedNoFilesFound, any items give FilesFound, and
            // Searching with none gives SearchingNoFilesFound.
            viewModel.ReturnInfo = new ObservableCollection<ReturnInfo>();
            viewModel.SearchState = SearchOperationState.Ended;
            Assert.Equal(TaxFileSearchResults.SearchEndedNoFilesFound, viewModel.SearchResults);
            viewModel.ReturnInfo.Add(new ReturnInfo(Return("Smith.tax2016", "A=1")));
            viewModel.SearchState = SearchOperationState.Searching;
            Assert.Equal(TaxFileSearchResults.FilesFound, viewModel.SearchResults);
            viewModel.ReturnInfo.Clear();
            // Setting Ended and then Searching checks that the results are worked out again on
            // each state change, not kept from an earlier one.
            viewModel.SearchState = SearchOperationState.Ended;
            viewModel.SearchState = SearchOperationState.Searching;
            Assert.Equal(TaxFileSearchResults.SearchingNoFilesFound, viewModel.SearchResults);
        }
    }
}
