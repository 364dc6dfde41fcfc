/*
 * Runs the screens for moving a prior-year return into the current one. It lists the returns the
 * presenter reports as transferable, lets the user pick one from the grid or browse for a file,
 * asks for credentials when a file is protected, and runs the transfer. After that it swaps the
 * displayed control through the progress and report screens. Bound views send string parameters to
 * ActionCommand, and ExecuteAction maps each one to an interview result code, a help topic or the
 * transfer path. Every transfer ends in TransferReturn(string, AuthenticationCredentialsData),
 * whose finally block sends metrics and clears the progress indicator whether or not it succeeded.
 */
using Intuit.Dalvevik.Map;
using Intuit.Dalvevik.Map.Base.Config;
using Intuit.Dalvevik.Map.Factory;
using Intuit.Dalvevik.Map.Factory.Impl;
using Intuit.Dalvevik.Map.Mediator;
using Intuit.Dalvevik.Map.Model;
using Intuit.Dalvevik.Map.UI;
using Intuit.Dalvevik.Map.UI.WinForm;
using Intuit.Dalvevik.Map.ViewModel;
using Intuit.Dalvevik.Wte.Kernel.Config;
using Intuit.Dalvevik.Wte.Service;
using Intuit.Dalvevik.Wte.Service.Authentication;
using Intuit.Dalvevik.Wte.Service.Authentication.Authentication.WPF;
using Intuit.Dalvevik.Wte.Service.EasyStep;
using Intuit.Dalvevik.Wte.Service.EasyStep.ElectronicFiling;
using Intuit.Dalvevik.Wte.Service.Help;
using Intuit.Dalvevik.Wte.Service.Import;
using Intuit.Dalvevik.Wte.Service.Interview;
using Intuit.Dalvevik.Wte.Service.IRSSchema;
using Intuit.Dalvevik.Wte.Service.Reporter;
using Intuit.Dalvevik.Wte.Service.TaxDataModel;
using Intuit.Dalvevik.Wte.UseCase.TaxReturn.WPF.Personal;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Factory = Intuit.Dalvevik.Map.Factory;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using Point = System.Drawing.Point;
using UserControl = System.Windows.Controls.UserControl;

namespace Intuit.Dalvevik.Wte.UseCase.TaxReturn.ViewModel
{
    /// <summary>
    /// View Model for Transfer Returns.
    /// </summary>
    public class TransferFilesViewModel : ViewModelBase
    {
        /// <summary>
        /// Only the default constructor creates this, and only to read TransferableReturns. The
        /// other presenter members used in this class are reached through the type name, so this
        /// field stays null when the ViewExecutionContext constructor is used.
        /// </summary>
        private TaxReturnPresenter myTaxReturnPresenter = null;
        // Are we demoing PDF yet?
        private bool isPDFTransfer = false;
        // Is PDF transfer supported in this build?
        private bool isPDFTransferSupported;
        /// <summary>
        /// The entries are display labels only; nothing in this class reads them back to filter or
        /// validate files.
        /// </summary>
        private ObservableCollection<string> mySupportedFileFormats;
        private SearchOperationState mySearchState; //Used with the ProgressImageControl to show a spinner during search
        private TaxFileSearchResults myTaxFileSearchResults; //Used to show Image and Text based on available files
        //String declarations
        private string m_taxCutFileExt = String.Format("{0}{1}", ".t", "16") ;    // transfer file extension
        /// <summary>
        /// Both extension fields join two literals and are read only by SendTransferYOYMetrics.
        /// There they are compared with a file's extension, ignoring case, to pick the metrics
        /// source label.
        /// </summary>
        private string m_taxActFileExt = String.Format("{0}{1}", ".ta", "6");    // transfer file extension

        // Utility Properties in case we want to externalize this information
        public string CY4Digit => "2017";
        /// <summary>
        /// This value is appended to ".tax" to build the extension that GuardPYStatusUpdate and
        /// SendTransferYOYMetrics treat as a prior-year return. It also appears in the first
        /// supported-format label.
        /// </summary>
        public string LY4Digit => "2016";
        /// <summary>
        /// Used only to build a supported-format label in the default constructor.
        /// </summary>
        public string LY2Digit => "16";
        /// <summary>
        /// Used only to build a supported-format label in the default constructor.
        /// </summary>
        public string LY1Digit => "6";

        /// <summary>
        /// The setter runs UpdateState before raising its own change notification, so bound views
        /// may see SearchResults change before SearchState.
        /// </summary>
        public SearchOperationState SearchState
        {
            get { return mySearchState; }
            set
            {
                // This check ends the re-entry between the two setters. UpdateState sets
                // SearchResults, whose setter calls UpdateState again. The second pass computes
                // the same value, so the SearchResults check stops it.
                if (mySearchState != value)
                {
                    mySearchState = value;
                    OnSearchStateChanged();
                    OnPropertyChanged("SearchState");
                }
            }
        }

        /// <summary>
        /// The setter calls OnSearchStateChanged, so every real change to this property re-runs
        /// UpdateState once more. Normally that pass yields the same value and changes nothing.
        /// </summary>
        public TaxFileSearchResults SearchResults
        {
            get { return myTaxFileSearchResults; }
            set
            {
                if (myTaxFileSearchResults != value)
                {
                    myTaxFileSearchResults = value;
                    OnSearchStateChanged();
                    OnPropertyChanged("SearchResults");
                }
            }
        }

        /// <summary>
        /// Runtime path: it reads the PDF flag, subscribes to project creation, builds the format
        /// list and return list, then shows the file-list screen. In the designer it only fills
        /// sample formats.
        /// </summary>
        public TransferFilesViewModel()
        {
            if (!IsInDesignMode)
            {
                InitPDFInformation();
                // Release removes this subscription. The handler only reacts when the created
                // project names a file that matches a listed return.
                UseCaseMeditor.EventMediator.Subscribe("Intuit.Dalvevik.Wte.UseCase.UseCaseEvents.TaxReturnProjectCreated", TaxReturnProjectCreatedHandler);
                ReturnInfo = new ObservableCollection<ReturnInfo>();
                SupportedFileFormats = new ObservableCollection<string>();
                // Both defaults are written to the fields directly, so neither setter runs and
                // UpdateState is not triggered yet. They already match what UpdateState would
                // choose for an empty list in the Searching state.
                mySearchState = SearchOperationState.Searching; //Default
                myTaxFileSearchResults = TaxFileSearchResults.SearchingNoFilesFound;  //Default
                TransferFileSelected = false;

                SupportedFileFormats.Add(string.Format("TurboTax (.tax{0})", LY4Digit));
                // Is1040 queries EasyStepActions at this point. The two extra format labels are
                // added only when that query returns the true literal.
                if (Is1040)
                {
                    SupportedFileFormats.Add(string.Format("H&R Block at Home (.t{0})", LY2Digit));
                    SupportedFileFormats.Add(string.Format("TaxAct (.ta{0})", LY1Digit));
                }

                // The handler is attached before the list is filled, so each Add re-runs
                // UpdateState. For example, with the state still Searching, the first Add moves
                // SearchResults from SearchingNoFilesFound to FilesFound, and later Adds compute
                // FilesFound again and change nothing.
                ReturnInfo.CollectionChanged += OnReturnInfoCollectionChanged;
                //Get the list of files for the grid
                try
                {
                    myTaxReturnPresenter = new TaxReturnPresenter();
                    ConfigManager.GetConfiguration(ConfigConst.ProductAttributes);
                    foreach (var info in myTaxReturnPresenter.TransferableReturns)
                    {
                        ReturnInfo.Add(info);
                    }
                }
                catch (Exception exception)
                {
                    // Any failure while building the presenter or enumerating returns is logged.
                    // Entries added before the failure stay in the list, and the file-list screen
                    // is still shown below.
                    Logger.Instance().Error(
                        "Intuit.Dalvevik.Wte.UseCase.TaxReturn.ViewModel.TransferFilesViewModel() - Unable to retrieve TransferableReturns.",
                        exception);
                }
                // This runs outside the try, so the file-list control is assigned to
                // TransferContent even when no returns were loaded.
                ShowTransferFilesUserControl();
            }
            else
            {
                // Design-time data is a fixed sample. No return list, presenter, subscription or
                // PDF configuration is set up in this branch.
                SupportedFileFormats = new ObservableCollection<string>();
                SupportedFileFormats.Add("TurboTax (.tax2011)");
                SupportedFileFormats.Add("H&R Block at Home (.t11)");
                SupportedFileFormats.Add("TaxAct (.ta1)");
            }
        }

        /// <summary>
        /// Adding or removing grid entries re-evaluates SearchResults from the new count.
        /// </summary>
        private void OnReturnInfoCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateState();
        }
        private void OnSearchStateChanged()
        {
            UpdateState();
        }
        private void UpdateState()
        {
            // Only the Searching and Ended states are mapped. With zero entries each gets its own
            // no-files result, and with any entries both give FilesFound. Any other state leaves
            // SearchResults as it is.
            switch (SearchState)
            {
                case SearchOperationState.Searching:
                    if (ReturnInfo.Count == 0)
                        SearchResults = TaxFileSearchResults.SearchingNoFilesFound;
                    else
                        SearchResults = TaxFileSearchResults.FilesFound;
                    break;
                case SearchOperationState.Ended:
                    if (ReturnInfo.Count == 0)
                        SearchResults = TaxFileSearchResults.SearchEndedNoFilesFound;
                    else
                        SearchResults = TaxFileSearchResults.FilesFound;
                    break;
            }
        }
        /// <summary>
        /// Constructor used by the usecase controller.
        /// </summary>
        /// <param name="env"></param>
        public TransferFilesViewModel(ViewExecutionContext env)
        {
            // This constructor only reads the PDF setting. ReturnInfo, SupportedFileFormats and
            // the presenter are left unset, and the project-created subscription is not made.
            InitPDFInformation();
        }

        private void InitPDFInformation()
        {
            // This flag becomes true only after a successful PDF import in TransferReturn. The
            // progress control and TransferProgressCompleted read it to choose the PDF path.
            isPDFTransfer = false;
            IBaseConfiguration config = ConfigManager.GetConfiguration(ConfigConst.WntaConfiguration);

            // The key is read with true as the default value, so PDF transfer counts as supported
            // unless the configuration sets it otherwise.
            this.isPDFTransferSupported = config.GetBoolean("Intuit.Dalvevik.Wte.UseCase.TaxReturn.TransferPDFSupportKey", true);
        }

        ~TransferFilesViewModel()
        {
        }

        public void Release()
        {
            // This undoes the subscription made by the default constructor and must use the same
            // event name and handler to match it.
            this.UseCaseMeditor.EventMediator.Unsubscribe("Intuit.Dalvevik.Wte.UseCase.UseCaseEvents.TaxReturnProjectCreated",
                TaxReturnProjectCreatedHandler);
        }

        private object myTransferContent;

        /// <summary>
        /// This holds the screen currently shown. Each Show method replaces it with a new control,
        /// and the change notification lets the bound host swap views.
        /// </summary>
        public object TransferContent
        {
            get
            {
                return myTransferContent;
            }
            set
            {
                myTransferContent = value;
                OnPropertyChanged("TransferContent");
            }
        }

        /// <summary>
        /// ExecuteAction records which action started a browse here. TransferUpgradeSuccessful
        /// re-runs the grid transfer only when this equals "TransferFilesTransferReturn".
        /// </summary>
        public string TransferUpgradeEntryPoint { get; set; }



        private bool myTransferNoFilesYesSelection = false;

        /// <summary>
        /// The two selection flags are kept opposite: setting either one writes the negation into
        /// the other's field. Neither setter raises a change notification.
        /// </summary>
        public bool TransferNoFilesYesSelection
        {
            get
            {
                return myTransferNoFilesYesSelection;
            }
            set
            {
                myTransferNoFilesYesSelection = value;
                myTransferNoFilesNoSelection = !value;
            }
        }

        private bool myTransferNoFilesNoSelection = false;

        public bool TransferNoFilesNoSelection
        {
            get
            {
                return myTransferNoFilesNoSelection;
            }
            set
            {
                myTransferNoFilesNoSelection = value;
                myTransferNoFilesYesSelection = !value;
            }
        }

        /// <summary>
        /// The title is composed once from literal year strings when the object is built. Only an
        /// explicit set changes it afterwards.
        /// </summary>
        private string myTitle =
            string.Format("Transferring Your {0} Tax Info To Your {1} Tax Return", "2016", "2017");

        public string Title
        {
            get
            {
                return myTitle;
            }
            set
            {
                myTitle = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// supported file format
        /// </summary>
        public ObservableCollection<string> SupportedFileFormats
        {
            get { return mySupportedFileFormats; }
            set
            {
                mySupportedFileFormats = value;
                OnPropertyChanged("SupportedFileFormats");
            }
        }
        private TaxReturnFilterInfo myUserSelectedTransferFileFromGridView;
        /// <summary>
        /// This is the grid row the user picked. The "TransferFilesTransferReturn" action and
        /// TransferUpgradeSuccessful transfer its FullFileName, and they do nothing while it is
        /// null.
        /// </summary>
        public TaxReturnFilterInfo UserSelectedTransferFileFromGridView
        {
            get
            {
                return myUserSelectedTransferFileFromGridView;
            }
            set
            {
                myUserSelectedTransferFileFromGridView = value;
                OnPropertyChanged("UserSelectedTransferFileFromGridView");
            }
        }
        private bool myTransferFileSelected;
        /// <summary>
        /// The constructor sets this to false. The setter raises a change notification only when
        /// the value actually differs.
        /// </summary>
        public bool TransferFileSelected
        {
            get { return myTransferFileSelected; }
            set
            {
                if (myTransferFileSelected != value)
                {
                    myTransferFileSelected = value;
                    OnPropertyChanged("TransferFileSelected");
                }
            }
        }
        /// <summary>
        /// Connector to the core of this ViewModel to pull in the files.
        /// </summary>
        public ObservableCollection<ReturnInfo> ReturnInfo { get; set; }

        /// <summary>
        /// Gets or sets the transfer report information.
        /// </summary>
        public TransferReportData ReportData { get; set; }

       /// <summary>
        /// Gets or sets TransferReportDataBodyText.
        /// </summary>
        private string myTransferReportDataBodyText;

        /// <summary>
        /// The setter raises a change notification. The value is not derived from ReportData in
        /// this class.
        /// </summary>
        public string TransferReportDataBodyText
        {
            get
            {
                return myTransferReportDataBodyText;
            }
            set
            {
                myTransferReportDataBodyText = value;
                OnPropertyChanged("TransferReportDataBodyText");
            }
        }

        /// <summary>
        /// Determine whether the return being imported is 1099 and W2 tax return.
        /// </summary>
        public bool Is1099W2
        {
            // The query runs again on every read, with three null arguments, and only the exact
            // literal "kEPRC_True" counts as true. GetDefaultExtension and TransferReturn
            // therefore each re-ask EasyStepActions.
            get { return EasyStepActions.Is1099W2(null, null, null) == "kEPRC_True"; }
        }

        public bool Is1040
        {
            // This is re-evaluated on every read like Is1099W2. The constructor, TransferReturn
            // and GuardPYStatusUpdate each query it separately.
            get { return EasyStepActions.Is1040() == "kEPRC_True"; }
        }

        //Use to pass a file name from Transfer Returns at Upgrade NIU page
        public string TransferFilename { get; set; }

        #region Commands
        #region Action command
        /// <summary>
        /// Initializes ActionCommand Command.
        /// </summary>
        private RelayCommand<string> myActionCommand;

        /// <summary>
        /// Gets the command to ActionCommand.
        /// </summary>
        public ICommand ActionCommand
        {
            get
            {
                // The command is created on the first read and cached, so every binding shares one
                // instance that forwards its string parameter to ExecuteAction.
                if (this.myActionCommand == null)
                {
                    this.myActionCommand = new RelayCommand<string>(
                        (o) =>
                        {
                            this.ExecuteAction(o);
                        });
                }

                return this.myActionCommand;
            }
        }

        #endregion

        #region Transfer Return Command
        /// <summary>
        /// Initializes TransferReturnCommand Command.
        /// </summary>
        private RelayCommand<TaxReturnFilterInfo> myTransferReturnCommand;

        /// <summary>
        /// Gets the command to TransferReturnCommand.
        /// </summary>
        public ICommand TransferReturnCommand
        {
            get
            {
                // This is created lazily like ActionCommand. It forwards the bound
                // TaxReturnFilterInfo to ExecuteTransferReturnCommand.
                if (this.myTransferReturnCommand == null)
                {
                    this.myTransferReturnCommand = new RelayCommand<TaxReturnFilterInfo>(
                        (o) =>
                        {
                            this.ExecuteTransferReturnCommand(o);
                        });
                }

                return this.myTransferReturnCommand;
            }
        }
        private void ExecuteAction(string param)
        {
            // The parameter is traced before dispatch, so even unrecognised parameters show up in
            // the trace log.
            if (Logger.Instance().IsTraceEnabled())
            {
                Logger.Instance().Trace(string.Format("Execute Action: {0}", param));
            }
            // Parameters are matched by exact, case-sensitive string comparison, so the view must
            // send this spelling as it stands. A parameter that matches no branch does nothing.
            if (param == "TranferNoFilesBack")
            {
                Factory.Ioc.Resolve<IInterview>().SetUserControlResultCode(1004);
                return;
            }
            if (param == "TransferNoFilesContinue")
            {
                // When the yes option is chosen, the parameter is recorded as the entry point and
                // a browse starts. Because the recorded value is not
                // "TransferFilesTransferReturn", a later TransferUpgradeSuccessful will not re-run
                // a transfer.
                if (TransferNoFilesYesSelection)
                {
                    TransferUpgradeEntryPoint = param;
                    TransferNoFilesBrowse();
                    return;
                }
                // Without the yes selection, the interview gets result code 1008 and no file is
                // opened.
                Factory.Ioc.Resolve<IInterview>().SetUserControlResultCode(1008);
                return;
            }
            // These three parameters all report result code 1004, the same as the no-files back
            // action.
            if (param == "TransferReportBack" || param == "TransferFilesBack" || param == "TransferReportDataBack")
            {
                Factory.Ioc.Resolve<IInterview>().SetUserControlResultCode(1004);
                return;
            }
            if (param == "TransferReportContinue"
                || param == "TransferFilesSkipTransfer"
                || param == "TransferReportDataContinue")
            {
                // The scan for transferable returns is ended before result code 1008 is set, so
                // continuing or skipping stops the scan.
                Factory.Ioc.Resolve<ITaxReturnService>().EndScanForTransferableReturns();
                Factory.Ioc.Resolve<IInterview>().SetUserControlResultCode(1008);
                return;
            }
            if (param == "TransferFilesTransferReturn")
            {
                // The scan is ended first, then the grid selection is transferred. If nothing is
                // selected, only the scan ends.
                Factory.Ioc.Resolve<ITaxReturnService>().EndScanForTransferableReturns();
                UserSelectedTransferReturn();
                return;
            }
            if (param == "TransferFindTaxFile")
            {
                // The entry point is set before browsing, so a later "TransferUpgradeSuccessful"
                // action transfers the grid selection.
                TransferUpgradeEntryPoint = "TransferFilesTransferReturn";
                BrowseAndTransferReturn();
                return;
            }
            if (param == "TransferUpgradeSuccessful")
            {
                TransferUpgradeSuccessful();
                return;
            }
            if (param == "WhatIsPDFPONHelp")
            {
                // The four help branches differ only in the help type, the topic identifier and
                // the final flag passed to DisplayHelp.
                HelpService.Instance.DisplayHelp(HelpType.Image, "nimport17", true);
                return;
            }
            if (param == "TransferExplainThisPONHelp")
            {
                HelpService.Instance.DisplayHelp(HelpType.Image, "nimport27", true);
                return;
            }
            if (param == "UseDiffComputerExplainThisPONHelp")
            {
                HelpService.Instance.DisplayHelp(HelpType.Url, "401-transfer-different-computer", false);
                return;
            }
            if (param == "UseTTLastYearExplainThisPONHelp")
            {
                HelpService.Instance.DisplayHelp(HelpType.Url, "scr30553", false);
                return;
            }
        }
        #endregion

        private void ExecuteTransferReturnCommand(TaxReturnFilterInfo param)
        {
            // A null row is ignored. Otherwise the file goes through the overload that checks
            // credentials first.
            if (param == null) return;
            TransferReturn(param.FullFileName);
        }
        #endregion

        #region Actions
        /// <summary>
        /// Ask the user for the name of the file to be transferred.
        /// </summary>
        /// <returns></returns>
        public string BrowseForFile()
        {
            // The dialog's filter and default extension come from GetDefaultExtension, and its
            // start folder is the folder of the last successful transfer.
            OpenFileDialog dc = new OpenFileDialog();

            string fileTypeDefaultExtension = this.GetDefaultExtension();

            dc.InitialDirectory = TaxReturnUseCaseController.DefaultDirectory;
            dc.DefaultExt = fileTypeDefaultExtension;
            // The same configured string is used both as the default extension and as the filter.
            dc.Filter = fileTypeDefaultExtension;
            dc.Title = UserPrompts.OpenDialogTitle;
            dc.SupportMultiDottedExtensions = true;
            dc.ValidateNames = true;

            // Get the result of user selection of dialog
            CommonDialogPromptProxy prompt = new CommonDialogPromptProxy(dc);
            // The dialog is shown through the command mediator, and its reply is treated as a
            // DialogResult. The method returns the chosen path only for a non-null OK result with
            // a non-empty file name, and an empty string otherwise.
            object result = this.UseCaseMeditor.CommandMediator.Publish("Intuit.Dalvevik.Wte.UseCase.Commands.DialogPrompt", prompt,
                            new System.EventArgs());

            // Transfer the file
            if (result != null && dc.FileName.Length > 0 && ((DialogResult)result == DialogResult.OK))
            {
                // Open document 
                return dc.FileName;
            }
            // No file selected; open up old view.
            return "";
        }
        /// <summary>
        /// Get the default extension for the type of import file.
        /// </summary>
        /// <returns>a string for the default extension</returns>
        /// Marked as internal because FXCop thinks it should be static.
        internal string GetDefaultExtension()
        {
            string fileTypeDefaultExtension = string.Empty;
            // Each branch reads a different configuration key but falls back to the same
            // UserPrompts.DefaultTransferExtension.
            IBaseConfiguration config = ConfigManager.GetConfiguration(ConfigConst.WntaConfiguration);

            // This check handles two scenarios: 
            //      1) Verfied that we're processing a 1099/W2 tax return
            //      2) Verified that it is an individual; and the customer doesn't have a 1099/W2 tax return        
            if (Is1099W2)
            {
                // The 1099/W2 check comes first, so it wins even when PDF transfer is supported.
                fileTypeDefaultExtension = config.GetString("Intuit.Dalvevik.Wte.UseCase.TaxReturn.W21099TransferExtension", UserPrompts.DefaultTransferExtension);
            }
            else if (isPDFTransferSupported)
            {
                fileTypeDefaultExtension = config.GetString("Intuit.Dalvevik.Wte.UseCase.TaxReturn.PDFImportScreenFileTransferExtension", UserPrompts.DefaultTransferExtension);
            }
            else
            {
                fileTypeDefaultExtension = config.GetString("Intuit.Dalvevik.Wte.UseCase.TaxReturn.DefaultTransferExtension", UserPrompts.DefaultTransferExtension);
            }
            // Configured filters may be HTML-encoded. For example, "&amp;" becomes "&" before the
            // string is used as the dialog filter.
            fileTypeDefaultExtension = WebUtility.HtmlDecode(fileTypeDefaultExtension);

            return fileTypeDefaultExtension;
        }

        internal void TransferNoFilesBrowse()
        {
            // This only delegates. The "TransferNoFilesContinue" action reaches the browse through
            // here.
            this.BrowseAndTransferReturn();
        }
        public void BrowseAndTransferReturn()
        {
            // An empty string from BrowseForFile means the dialog was cancelled or gave no name,
            // so no transfer is attempted.
            string filename = this.BrowseForFile();
            if (filename.Length > 0)
            {
                TransferReturn(filename);
            }
        }
        private void UserSelectedTransferReturn()
        {
            // With no grid selection this does nothing, without any prompt or alert.
            if (UserSelectedTransferFileFromGridView != null)
            {
                TransferReturn(UserSelectedTransferFileFromGridView.FullFileName);
            }
        }

        public void PerformAutoTransfer(string file, AuthenticationCredentialsData credentials)
        {
            // Auto transfer skips the credential check in TransferFileCredentials. The caller's
            // credentials go straight to the transfer.
            this.TransferReturn(file, credentials);
        }
        private void TransferReturn(string file)
        {
            // Pending UI messages are processed before the possible credential prompt and the
            // transfer work that follows.
            System.Windows.Forms.Application.DoEvents();
            AuthenticationCredentialsData credentials = new AuthenticationCredentialsData();
            // Credentials start empty. TransferFileCredentials may replace them through the ref
            // parameter, and a false result means the user declined the prompt, so nothing is
            // transferred.
            if (TransferFileCredentials(file, ref credentials) == false)
            {
                return;
            }
            this.TransferReturn(file, credentials);
        }

        private void TransferReturn(string file, AuthenticationCredentialsData credentials)
        {


            bool transferSuccessful = false;
            // The context is created before the try so the finally block can pass it to the
            // metrics call whatever path was taken.
            TransferTaxReturnProjectContext context = new TransferTaxReturnProjectContext(Factory.Ioc.Resolve<ITaxDataModelService>().ActiveTaxReturnProject);

            try
            {
                if (Logger.Instance().IsTraceEnabled())
                {
                    Logger.Instance()
                          .Trace(String.Format("User wants to transfer file: {0}", file));
                }



                // The PDF path needs all three conditions. The extension is lowered first, so
                // ".PDF" matches too. A failed PDF import shows nothing further here.
                if (this.Is1040 && this.isPDFTransferSupported && Path.GetExtension(file).ToLower() == ".pdf")
                {
                    //Import data from pdf into /RF
                    if (Factory.Ioc.Resolve<IImportService>().ImportPDF(file))
                    {
                        // Both flags are set together. isPDFTransfer is read later by the progress
                        // control and by TransferProgressCompleted to pick the PDF path.
                        transferSuccessful = this.isPDFTransfer = true;
                        ShowTransferProgressUserControl();
                    }
                }
                else
                {
                    int maxAnsiCharValue = 128;
                    // Any character with a code above 128 rejects the path. For example, an
                    // accented "é" (code 233) in a folder name triggers the alert and the return
                    // below.
                    bool charInFileExceedsAnsiRange = file.ToCharArray().Any(c => c > maxAnsiCharValue);
                    if (charInFileExceedsAnsiRange == true)
                    {
                        //String declarations
                        string msgText = string.Format(UserPrompts.TransferFailedPathContainsBadCharacters, file);

                        AlertEventArgs transferPathFailArgs = new AlertEventArgs(msgText, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        UseCaseMeditor.CommandMediator.Publish("Intuit.Dalvevik.Wte.UseCase.Commands.AlertPrompt", this, transferPathFailArgs);
                        // Returning here still runs the finally block, so metrics record a failed
                        // attempt and the progress indicator is cleared.
                        return;
                    }
                    //Transfer the return
                    UseCaseMeditor.EventMediator.Publish(
                        "Intuit.Dalvevik.Wte.UseCase.UseCaseEvents.Progress",
                        this,
                        new ProgressEventArgs("transfer", "Reading Your Return..."));
                    // The context receives the path, the year-over-year flag and the credentials
                    // before the presenter performs the transfer.
                    context.FileNameToTransfer = file;
                    context.TransferYearOverYear = true;
                    context.Credentials = credentials;
                    transferSuccessful = TaxReturnPresenter.TransferReturn(context);
                    if (transferSuccessful)
                    {
                        // An empty ProgressEventArgs clears the "Reading Your Return..." indicator
                        // started above. The finally block publishes another one afterwards.
                        UseCaseMeditor.EventMediator.Publish(
                             "Intuit.Dalvevik.Wte.UseCase.UseCaseEvents.Progress",
                             this,
                             new ProgressEventArgs());
                        // This stores the file's folder. BrowseForFile uses this value as the
                        // dialog's InitialDirectory next time.
                        TaxReturnUseCaseController.DefaultDirectory = Path.GetDirectoryName(file);
                        // 1099/W2 returns skip the progress screen and hand control back to the
                        // interview with code 1008.
                        if (this.Is1099W2)
                        {
                            Factory.Ioc.Resolve<IInterview>().SetUserControlResultCode(1008);
                        }
                        else
                        {
                            ShowTransferProgressUserControl();
                        }
                        //call GetPYEFileStatus after successful transfer of a PY tax return.
                        GuardPYStatusUpdate(file);
                        // The UI is pumped between the prior-year status check and the schema
                        // update.
                        System.Windows.Forms.Application.DoEvents();
                        IRSSchemaHandler.UpdateIRSSchemaInformation();
                    }
                }
            }
            catch (ServiceOperationException serviceException)
            {
                // Only ServiceOperationException is handled with an error message. Any other
                // exception leaves the method after the finally block runs.
                Logger.Instance().Error(serviceException);
                HandleTransferException.DisplayErrorMessage(file, UserPrompts.TransferFailed);
            }
            finally
            {
                // Metrics are sent on every path through the try, including the early bad-path
                // return and a caught service failure.
                this.SendTransferYOYMetrics(file, transferSuccessful, context);

                UseCaseMeditor.EventMediator.Publish(
                          "Intuit.Dalvevik.Wte.UseCase.UseCaseEvents.Progress",
                          this,
                          new ProgressEventArgs());
            }
        }
        
        /// <summary>
        /// Send Metrics for Successful or Attempted Transfers
        /// </summary>
        /// <param name="file"></param>
        /// <param name="isTransfered"></param>
        /// <param name="context"></param>
        internal void SendTransferYOYMetrics(string file, bool isTransfered,
            TransferTaxReturnProjectContext context = null)
        {
            // The extension includes its leading dot. A path without one sends no metrics at all.
            string fileExtension = Path.GetExtension(file);
            if (!string.IsNullOrEmpty(fileExtension))
            {
                Dictionary<string, string> data = new Dictionary<string, string>();

                // Extensions are compared ignoring case, so ".PDF" matches ".pdf". An extension
                // that matches none of the three branches still sends an event carrying only the
                // Success entry.
                if (string.Compare(fileExtension, m_taxActFileExt, true) == 0)
                {
                    data["ImportFrom"] = "TaxAct";
                }
                else if (string.Compare(fileExtension, m_taxCutFileExt, true) == 0)
                {
                    // TaxCut Import - set second dot
                    data["ImportFrom"] = "TaxCut";
                    // The library name comes from the context's CFIDetails, with "Null" recorded
                    // when the context or its details are missing.
                    data["LibraryUsed"] = (context != null && context.CFIDetails != null) ?
                       context.CFIDetails.LibraryName : "Null";

                    if (isTransfered == false)
                    {
                        data["ErrorMessage"] = (context != null && context.CFIDetails != null) ?
                           context.CFIDetails.ErrorMessage : "NotAvailable";
                    }
                    // LogFileSize!!!
                    try
                    {
                        // Reading the file size can fail, for example when the file no longer
                        // exists. That case is logged and the SourceFileSize entry is left out, so
                        // the event is still sent.
                        System.IO.FileInfo fileInfo = new System.IO.FileInfo(file);
                        long fileSize = fileInfo.Length;
                        data["SourceFileSize"] = fileSize.ToString();
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance().Error("Exception when attempting to read CFI file : " + file);
                        Logger.Instance().Error("\n" + ex);
                    }
                }
                else if (string.Compare(fileExtension, ".pdf", true) == 0)
                {
                    data["ImportFrom"] = "PDF";
                }
                // "True" or "False" is stored as text, the same way the other entries are strings.
                data["Success"] = isTransfered ? "True" : "False";

                this.UseCaseMeditor.EventMediator.Publish(
                    MetricsEventContext.MetricsEvent,
                    this,
                    new MetricsAggregatorEventArgs(
                        "ImportPriorYearReturn",
                        data));
                // If the transfer was successful, log even for Data Returning.
                if ((isTransfered) && 
                    (fileExtension == string.Format(".tax{0}", LY4Digit)))
                {
                    // This is reached only after a successful transfer whose extension exactly
                    // equals ".tax" plus LY4Digit, with case counted, unlike the comparisons
                    // above. The second event is then sent only for a new customer.
                    if (ApplicationUtils.IdentifyCustomerType() == CustomerType.NewCustomer)
                    {

                        // This event carries no data. Its name alone marks the occurrence.
                        Dictionary<string, string> dataids = new Dictionary<string, string>();

                        this.UseCaseMeditor.EventMediator.Publish(
                            MetricsEventContext.MetricsEvent,
                            this,
                            new MetricsAggregatorEventArgs(
                                "PY_ ReturnUser",
                                dataids));
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// Decouple this namespace using diagnostic info provided in file name.
        /// </summary>
        internal void GuardPYStatusUpdate(string path)
        {
            // The extension must equal ".tax" plus LY4Digit exactly and with case counted. The
            // status call runs only when the return is also a 1040.
            bool isPY = (Path.GetExtension(path) == string.Format(".tax{0}", LY4Digit));
            
            if (Is1040 && isPY)
            {
                GetPYStatusUpdate();
            }
            

        }
        /// <summary>
        /// Make an Import call to get PY Filing status.
        /// </summary>
        internal void GetPYStatusUpdate()
        {
            // This is called from GuardPYStatusUpdate after a successful prior-year transfer.
            ElectronicFilingStatus.GetPYEFileStatus();
        }
        /// <summary>
        /// Invoke transfer return functionality.
        /// </summary>
        /// <param name="transferFile"></param>
        /// <param name="credentials"></param>
        /// <returns></returns>
        internal bool TransferFileCredentials(string transferFile, ref AuthenticationCredentialsData credentials)
        {
            // The method starts at true, and only an explicit non-true answer to the credential
            // prompt turns it false.
            bool returnValue = true;
            AuthenticationResultCode authenticationToken;
            try
            {


                authenticationToken = FileProtectionService.Instance.Authenticate(transferFile, credentials);

                // Only an InvalidCredential result opens the prompt. Every other authentication
                // result lets the transfer go ahead with the credentials as passed in.
                if (authenticationToken == AuthenticationResultCode.InvalidCredential)
                {
                    PromptForCredentialsViewModel credentialsPrompt = new PromptForCredentialsViewModel(transferFile, credentials);
                    IDialogPrompt dialog = new Intuit.Dalvevik.Map.UI.Wpf.WpfDialogPromptProxy(new PromptForCredentialsView(credentialsPrompt));

                    object ret = UseCaseMeditor.CommandMediator.Publish("Intuit.Dalvevik.Wte.UseCase.Commands.DialogPrompt", dialog, new EventArgs());
                    if (ret != null)
                    {
                        // A true reply replaces the caller's credentials with those entered. Any
                        // other non-null reply cancels the transfer. A null reply leaves the
                        // result true and the credentials unchanged.
                        if ((bool?)ret == true)
                        {
                            credentials = credentialsPrompt.Credentials;
                        }
                        else
                        {
                            returnValue = false;
                        }
                    }
                }
            }
            catch (FileNotFoundException x)
            {
                // A missing file is only logged, and the method still returns true, so the
                // transfer is attempted and fails or succeeds on its own.
                Logger.Instance().Error(x);
            }
            return returnValue;
        }

        /// <summary>
        /// Fired when a transfer has arrived.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal void TaxReturnProjectCreatedHandler(object sender, EventArgs args)
        {
            // Events that are not TaxReturnCreatedEventArgs, or that lack a file name, are
            // ignored. So is a name that matches no listed return. A match stores the name and
            // shows the year-over-year screen.
            TaxReturnCreatedEventArgs createArgs = args as TaxReturnCreatedEventArgs;
            if (createArgs != null && !string.IsNullOrEmpty(createArgs.TransferFilename) && IsFileTransferable(createArgs.TransferFilename))
            {
                TransferFilename = createArgs.TransferFilename;
                ShowTransferYOYFileUserControl();
            }
        }

        /// <summary>
        /// Check whether the transfer file is transferable.
        /// </summary>
        /// <param name="trmFilename">Name of the transfer file.</param>
        /// <returns>A value indicating whether the transfer file is transferable.</returns>
        private bool IsFileTransferable(string trmFilename)
        {
            bool isTransferable = false;
            // An empty ReturnInfo list makes every file non-transferable.
            if (ReturnInfo.Count > 0)
            {
                if (!string.IsNullOrEmpty(trmFilename))
                {
                    // Only backslashes separate folders here, and the name is cut at its first
                    // dot. For example, "C:\Data\return1.backup.dat" gives "return1", which then
                    // matches a DisplayName of "RETURN1" because both sides are lowercased.
                    string[] pathSegments = trmFilename.Split('\\');
                    string tempfilename = pathSegments.Last();
                    string[] nameParts = tempfilename.Split('.');
                    string filename = nameParts.First();
                    foreach (ReturnInfo tfinfo in ReturnInfo)
                    {
                        if (tfinfo.DisplayName != null && tfinfo.DisplayName.ToLower().Equals(filename.ToLower()))
                        {
                            isTransferable = true;
                            break;
                        }
                    }
                }
            }
            return isTransferable;
        }
        /// <summary>
        /// Gets a usercontrol using the dynamin built
        /// </summary>
        /// <param name="taxReturnConstantKey">Contains the useControl type</param>
        /// <param name="screenName">screenName</param>
        /// <returns>user control instance</returns>
        private UserControl GetTransferUserControl(string taxReturnConstantKey, string screenName)
        {
            UserControl myTransferUserControl = null;
            // This is dynamic to allow us to work in easier ways
            try
            {
                // The control type comes from the configuration entry under the given key. If that
                // object is not a UserControl, the cast yields null just as a failure does.
                myTransferUserControl =
                    DeclaredBuilder.ObjectFromConfig(ConfigConst.WntaConfiguration, taxReturnConstantKey) as UserControl;
            }
            catch (ConfigModuleException fileEx)
            {
                // The two configuration exceptions are logged with the screen name and give null,
                // and callers then fall back to the built-in control. Other exceptions propagate.
                Logger.Instance()
                .Error("Failed to Hydrate Transfer File User Control; reverting to " + screenName);
                Logger.Instance().Error(fileEx);
            }
            catch (DeclaredObjectModelException ex)
            {
                Logger.Instance()
                    .Error("Failed to Hydrate Transfer File Control; reverting to " + screenName);
                Logger.Instance().Error(ex);

            }
            return myTransferUserControl;
        }
        internal void ShowTransferFilesUserControl()
        {
            // The fallback keeps the screen available when the configured control cannot be built.
            UserControl myTransferUserControl =
                this.GetTransferUserControl("Intuit.Dalvevik.Wte.UseCase.TaxReturn.TransferFilesXamlKey", "Individual Tax Transfer Screen");
            if (myTransferUserControl == null)
            {
                myTransferUserControl = new WpfTransferFilesUserControl();
            }
            TransferContent = myTransferUserControl;
            Logger.Instance().Trace("ShowTransferFilesUserControl() -- done");
        }
        internal void ShowTransferProgressUserControl()
        {
            // The configured object must implement ITaxReturnProgress, or the built-in progress
            // control is used instead.
            ITaxReturnProgress myTransferProgressUserControl =
                GetTransferUserControl("Intuit.Dalvevik.Wte.UseCase.TaxReturn.TransferProgressXamlKey", 
                "Individual Tax Progress Screen") as ITaxReturnProgress;

            if (myTransferProgressUserControl == null)
            {
                myTransferProgressUserControl = new WpfTransferProgressUserControl();
            }
            // The PDF flag is set before the control is published, so the view knows the mode as
            // soon as it appears.
            myTransferProgressUserControl.PDFTransfer = this.isPDFTransfer;
            TransferContent = myTransferProgressUserControl;
            Logger.Instance().Trace("ShowTransferProgressUserControl() -- done");
        }

        public void TransferProgressCompleted()
        {
            // Calculations are completed before any screen decision. The PDF path then returns
            // code 1008 to the interview without a report screen.
            TaxReturnPresenter.CompleteCalculations();

            if (isPDFTransfer)
            {
                Factory.Ioc.Resolve<IInterview>().SetUserControlResultCode(1008);
            }
            else
            {
                ITaxDataModelService taxDataModelService = Factory.Ioc.TryResolve<ITaxDataModelService>();
                // Without a resolved service or an active project, no report screen is shown and
                // TransferContent stays as it was.
                if (taxDataModelService != null && taxDataModelService.ActiveTaxReturnProject != null)
                {
                    this.ReportData = TaxReturnPresenter.TransferReport;
                    // An empty report shows the plain report screen, and a report with data shows
                    // the data screen.
                    if (this.ReportData.IsEmpty())
                    {
                        ShowTransferReportUserControl();
                    }
                    else
                    {
                        ShowTransferReportDataUserControl();
                    }
                }
            }
        }
        internal void ShowTransferReportUserControl()
        {
            UserControl myTransferUserControl =
                this.GetTransferUserControl("Intuit.Dalvevik.Wte.UseCase.TaxReturn.TransferReportXamlKey", "Individual Transfer Report Screen");
            if (myTransferUserControl == null)
            {
                myTransferUserControl = new WpfTransferReportUserControl();
            }
            TransferContent = myTransferUserControl;
            Logger.Instance().Trace("ShowTransferReportUserControl() -- done");
        }
        internal void ShowTransferReportDataUserControl()
        {
            UserControl myTransferUserControl =
                this.GetTransferUserControl("Intuit.Dalvevik.Wte.UseCase.TaxReturn.TransferReportDataXamlKey", "Individual Transfer Report Data Screen");
            if (myTransferUserControl == null)
            {
                myTransferUserControl = new WpfTransferReportDataUserControl();

            }
            TransferContent = myTransferUserControl;
            Logger.Instance().Trace("ShowTransferReportDataUserControl() -- done");
        }
        internal void TransferUpgradeSuccessful()
        {
            // Only a browse started by "TransferFindTaxFile" records this entry point. The re-run
            // transfers the grid selection, not the browsed file.
            if (TransferUpgradeEntryPoint == "TransferFilesTransferReturn")
            {
                this.UserSelectedTransferReturn();
            }
        }
        internal void ShowTransferYOYFileUserControl()
        {
            // Unlike the other screens, this one is never looked up in configuration. A new
            // built-in control is created on each call.
            TransferContent = new WpfTransferYOYFileUserControl();
        }
    }

    /// <summary>
    /// Transfer Filter information for gridview.
    /// </summary>
    public class TaxReturnFilterInfo
    {
        /// <summary>
        /// This type holds one grid row: the short name, the modification date as text, and the
        /// full path.
        /// </summary>
        private string myFileName;
        /// <summary>
        /// File name of tax return.
        /// </summary>
        public string FileName
        {
            get { return myFileName; }
            set { myFileName = value; }
        }

        private string myModifiedDate;
        /// <summary>
        /// Date the return was last modified.
        /// </summary>
        public string ModifiedDate
        {
            get { return myModifiedDate; }
            set { myModifiedDate = value; }
        }

        private string myFullFileName;
        /// <summary>
        /// FullFileName is the value both grid transfer paths hand to TransferReturn. FileName and
        /// ModifiedDate are not used in this file.
        /// </summary>
        public string FullFileName
        {
            get { return myFullFileName; }
            set { myFullFileName = value; }
        }

        /// <summary>
        /// Initialize a new instance of this type.
        /// </summary>
        /// <param name="filename">Name of file.</param>
        /// <param name="date">Date file was modified.</param>
        /// <param name="fullFileName">Filename and Path to file.</param>
        public TaxReturnFilterInfo(string filename, string date, string fullFileName)
        {
            // The constructor stores the three strings as given, without checking or changing
            // them.
            myFileName = filename;
            myModifiedDate = date;
            myFullFileName = fullFileName;
        }
    }
}
