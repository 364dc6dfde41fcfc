using System;
using System.Collections.Generic;

namespace Intuit.Dalvevik.Wte.Service.Outline
{
    /// <summary>
    /// Provides arguments for the Build Topics event.
    /// </summary>
    public class BuildTopicsEventArgs : EventArgs
    {
        /// <summary>
        /// Instantiates the BuildTopicsEventArgs class.
        /// </summary>
        /// <param name="formSetIds">The form set id to build topics for.</param>
        public BuildTopicsEventArgs(List<string> formSetIds)
        {
            // The list reference is kept as passed, not copied. Later changes the caller makes to
            // the list show up here too.
            FormSetIds = formSetIds;
        }

        /// <summary>
        /// Gets the form set ids to build topics for.
        /// </summary>
        public List<string> FormSetIds { get; private set; }
    }

    /// <summary>
    /// Contains the various transaction point names for EasyStep logging.
    /// </summary>
    public class EasyStepDebugTransactions
    {
        /// <summary>
        /// Name of the event for a web transaction.
        /// </summary>
        public static readonly string WebTransaction = "Intuit.Dalvevik.Wte.Service.Outline.WebTransaction";

        /// <summary>
        /// Name of the event for a flow action.
        /// </summary>
        public static readonly string Flow = "Intuit.Dalvevik.Wte.Service.Outline.Flow";

        /// <summary>
        /// Default name of the History event when no custom name is specified for the event.
        /// </summary>
        public static readonly string History = "Intuit.Dalvevik.Wte.Service.Outline.History";

        /// <summary>
        /// Name of the event for generic action.
        /// </summary>
        public static readonly string GenericAction = "Intuit.Dalvevik.Wte.Service.Outline.GenericAction";

        /// <summary>
        /// Name of the event for presenting an e-federal counter update.
        /// </summary>
        public static readonly string EFCounterUpdate = "Intuit.Dalvevik.Wte.Service.Outline.EFCounterUpdate";

        /// <summary>
        /// Name of the event for the EF validation file.
        /// </summary>
        public static readonly string EFValidationFile = "Intuit.Dalvevik.Wte.Service.Outline.EFValidationFile";

        /// <summary>
        /// Name of the event for printing.
        /// </summary>
        public static readonly string Print = "Intuit.Dalvevik.Wte.Service.Outline.Print";

        /// <summary>
        /// Name of the event for importing.
        /// </summary>
        public static readonly string Import = "Intuit.Dalvevik.Wte.Service.Outline.Import";

        /// <summary>
        /// Name of the event for the URL filter being enabled.
        /// </summary>
        public static readonly string URLFilterEvent = "Intuit.Dalvevik.Wte.Service.Security";

        /// <summary>
        /// Name of the event for the TaxDocument.
        /// </summary>
        public static readonly string TaxDocument = "Intuit.Dalvevik.Wte.Service.TaxDataModel";

        /// <summary>
        /// Name of the event for raising flow engine events.
        /// </summary>
        public static readonly string Event = "Intuit.Dalvevik.Wte.Service.Event";

        /// <summary>
        /// Name of the event for authentication.
        /// </summary>
        public static readonly string Authentication = "Intuit.Dalvevik.Wte.Service.Authentication";
    }

    /// <summary>
    /// Contains the args for the web transaction event.
    /// </summary>
    public class EasyStepDebugWebTransactionEventArgs : EventArgs
    {
        /// <summary>
        /// Instantiates the default instance of EasyStepDebugWebTransactionEventArgs.
        /// </summary>
        public EasyStepDebugWebTransactionEventArgs()
        {
            // Everything starts non-null. Source and DataType default to ElectronicFiling and
            // Text, so print transactions have to set Source explicitly.
            Title = "";
            Source = WebDataSource.ElectronicFiling;
            DataType = WebDataType.Text;
            IsResponse = false;
            Data = "";
        }

        /// <summary>
        /// The title used in the debug window to describe the request and response.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The source of the web transaction, e-file or print.
        /// </summary>
        public WebDataSource Source { get; set; }

        /// <summary>
        /// The type of data, XML or text (for SOAP).
        /// </summary>
        public WebDataType DataType { get; set; }

        /// <summary>
        /// Flag indicating that the marshalled data is a request or a response.
        /// </summary>
        public bool IsResponse { get; set; }

        /// <summary>
        /// The raw data (still marshalled) that was sent or received.
        /// </summary>
        public string Data { get; set; }
    }

    /// <summary>
    /// Contains the args for the interview step event.
    /// </summary>
    public class InterviewDebugItem
    {
        /// <summary>
        /// Contains the navigation location outline item.
        /// </summary>
        public OutlineItem navigationLocation { get; set; }
    }

    /// <summary>
    /// Contains the args for the interview step event.
    /// </summary>
    public class EasyStepDebugInterviewStepEventArgs : EventArgs
    {
        /// <summary>
        /// Instantiates the default instance of EasyStepDebugInterviewStepEventArgs.
        /// </summary>
        public EasyStepDebugInterviewStepEventArgs()
        {
            // Items starts as an empty list, so producers can add to it without a null check.
            Items = new List<InterviewDebugItem>();
        }

        /// <summary>
        /// Holds the list of interview step items.
        /// </summary>
        public List<InterviewDebugItem> Items { get; set; }
    }

    /// <summary>
    /// Contains the args for the generic action event.
    /// </summary>
    public class EasyStepDebugGenericActionEventArgs : EventArgs
    {
        /// <summary>
        /// Instantiates the default instance of EasyStepDebugGenericActionEventArgs.
        /// </summary>
        public EasyStepDebugGenericActionEventArgs()
        {
            // Strings default to "" and the collections are allocated. IsGenericStep defaults to
            // true, so replaying answers from captions has to clear it.
            Action = "";
            IsGenericStep = true;
            IsError = false;
            ErrorMessage = "";
            // A GenericStepResult is created up front so that StepResult is never null unless it
            // is replaced.
            StepResult = new GenericStepResult();
            ButtonResult = "";
            KeyValuePairs = new Dictionary<string, string>();
        }

        /// <summary>
        /// Name of the action being executed.
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// Flag indicating that we are executing a generic step as opposed to simply replaying the caption answers.
        /// </summary>
        public bool IsGenericStep { get; set; }

        /// <summary>
        /// Flag indicating that there was an error, by default false.
        /// </summary>
        public bool IsError { get; set; }

        /// <summary>
        /// Error message if IsError is true.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Keep track of key value pairs from generic step flows.
        /// </summary>
        public Dictionary<string, string> KeyValuePairs { get; set; }

        /// <summary>
        /// Contains the button result for presenting the generic action.
        /// </summary>
        public string ButtonResult { get; set; }

        /// <summary>
        /// Contains the step result for the generic action.
        /// </summary>
        public GenericStepResult StepResult { get; set; }
    }

    /// <summary>
    /// Contains the args for the E-File Validation file event.
    /// </summary>
    public class EFValidationFileEventArgs : EventArgs
    {
        /// <summary>
        /// Filename of the validation file.
        /// </summary>
        public string FileName { get; set; }
    }

    /// <summary>
    /// Contains effective values of flow entry points.
    /// </summary>
    public class FlowDebugItem
    {
        /// <summary>
        /// Specifies the entry point currently evaluating.
        /// </summary>
        public EntryPoint Location { get; set; }

        /// <summary>
        /// Specifies the entry point result being evaluated.
        /// </summary>
        public string Result { get; set; }
    }

    /// <summary>
    /// Contains the args for the flow step event.
    /// </summary>
    public class EasyStepDebugFlowStepEventArgs : EventArgs
    {
        /// <summary>
        /// Instantiates the default instance of EasyStepDebugFlowStepEventArgs.
        /// </summary>
        public EasyStepDebugFlowStepEventArgs()
        {
            // Items starts as an empty list that is ready for appending.
            Items = new List<FlowDebugItem>();
        }

        /// <summary>
        /// Holds the list of flow step items.
        /// </summary>
        public List<FlowDebugItem> Items { get; set; }
    }

    /// <summary>
    /// Contains the args for the History item update and presentation events.
    /// </summary>
    public class EasyStepDebugHistoryEventArgs : EventArgs
    {
        /// <summary>
        /// The complete list of history items.
        /// </summary>
        public List<HistoryItem> History { get; set; }

        /// <summary>
        /// The action being performed at this history step.
        /// </summary>
        public string Action { get; set; }
    }

    /// <summary>
    /// Contains the args for the Print event.
    /// </summary>
    public class EasyStepDebugPrintEventArgs : EventArgs
    {
        /// <summary>
        /// The message to print.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Category of the message.
        /// </summary>
        public PrintLogType LogType { get; set; }
    }

    /// <summary>
    /// URL filter arguments for the URLFilterEvent (for debug window).
    /// </summary>
    public class URLFilterEventArgs : EventArgs
    {
        /// <summary>
        /// Contains the URL being tested against the filter.
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// Flag indicating that the filter was passed (true) or failed (false).
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// The pattern that matched the URL if there was a match.
        /// </summary>
        public string MatchingPattern { get; set; }
    }

    /// <summary>
    /// Contains the Ez Debug message args.
    /// </summary>
    public class EasyStepDebugEventArgs : EventArgs
    {
        /// <summary>
        /// ArgsDisplay returns "" until Args is assigned a non-null list.
        /// </summary>
        private string myArgsDisplay = string.Empty;

        /// <summary>
        /// Gets or sets start or stop event.
        /// </summary>
        public string EventType { get; set; }

        /// <summary>
        /// Gets or sets name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets arg pairs.
        /// </summary>
        private IList<KeyValuePair<string, string>> myArgs;

        /// <summary>
        /// Gets or sets arg pairs.
        /// </summary>
        public IList<KeyValuePair<string, string>> Args
        {
            get
            {
                return myArgs;
            }

            set
            {
                // Assigning null clears Args but leaves ArgsDisplay holding the text of the
                // previous non-null list.
                myArgs = value;

                if (myArgs != null)
                {
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();

                    // The display text is built once, when the list is assigned. Later changes to
                    // the same list are not reflected until Args is set again.
                    foreach (KeyValuePair<string, string> argument in myArgs)
                    {
                        // Each pair takes one line in the form "key : value". For example,
                        // [("a","1"),("b","2")] gives "a : 1" and "b : 2", each followed by a
                        // newline.
                        builder.Append(argument.Key + " : " + argument.Value);
                        builder.AppendLine();
                    }

                    myArgsDisplay = builder.ToString();
                }
            }
        }

        /// <summary>
        /// Gets args display.
        /// </summary>
        public string ArgsDisplay
        {
            get
            {
                return myArgsDisplay;
            }
        }

        /// <summary>
        /// Gets or sets success flag.
        /// </summary>
        public bool Success { get; set; }
    }

    /// <summary>
    /// Provides Outline item configuration settings.
    /// </summary>
    public class OutlineItemConfiguration
    {
        /// <summary>
        /// Gets or sets ExpansionState.
        /// </summary>
        public ExpansionState ExpansionState { get; set; }

        /// <summary>
        /// Gets or sets Description.
        /// </summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// Arguments for the EntryPoint event.
    /// </summary>
    public class EntryPointEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the EntryPointEventArgs class.
        /// </summary>
        /// <param name="entryPointFile">The registry entry point file.</param>
        public EntryPointEventArgs(string entryPointFile)
        {
            // This stores the path of the registry entry point file as given, with no check that
            // the file exists.
            EntryPointFile = entryPointFile;
        }

        /// <summary>
        /// Gets the registry entry point file.
        /// </summary>
        public string EntryPointFile { get; set; }
    }
}
