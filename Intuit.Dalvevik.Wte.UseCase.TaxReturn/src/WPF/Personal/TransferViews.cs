/*
 * Builds the transfer screens in code. Every button sends a string parameter to the ActionCommand
 * of the DataContext it inherits. Whole panels are shown or collapsed by comparing a bound view
 * model value's text to a state name, so the view model switches what is visible by changing
 * values. The progress control listens on the use case mediator and, on the final progress event,
 * unsubscribes and tells the view model on the UI thread. The file list and YOY controls cast
 * DataContext to TransferFilesViewModel, which must be set before their handlers run.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Intuit.Dalvevik.Map.Factory;
using Intuit.Dalvevik.Map.Mediator;
using Intuit.Dalvevik.Map.UI;
using Intuit.Dalvevik.Wte.UseCase.TaxReturn.ViewModel;

namespace Intuit.Dalvevik.Wte.UseCase.TaxReturn.WPF.Personal
{
    /// <summary>
    /// Parts the transfer screens share. Each screen binds to its DataContext, the TransferFilesViewModel.
    /// </summary>
    internal static class Ui
    {
        /// <summary>
        /// The binding path ActionCommand resolves against the DataContext the button inherits once
        /// it sits in a screen; parameter names the action, e.g. TransferFilesBack.
        /// </summary>
        internal static Button Action(string text, string parameter)
        {
            Button button = new Button { Content = text, CommandParameter = parameter, Margin = new Thickness(4) };
            button.SetBinding(ButtonBase.CommandProperty, "ActionCommand");
            return button;
        }

        internal static TextBlock Text(string path)
        {
            TextBlock text = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };
            // One-way text binding on the inherited DataContext; paths may be nested, as
            // ReportData.Phone.
            text.SetBinding(TextBlock.TextProperty, path);
            return text;
        }

        internal static StackPanel Panel(Orientation orientation, params UIElement[] children)
        {
            StackPanel panel = new StackPanel { Orientation = orientation };
            // Children are added in the given order, which is the order they stack in.
            foreach (UIElement child in children) panel.Children.Add(child);
            return panel;
        }

        /// <summary>
        /// Shows the element only while the bound value is the named one.
        /// </summary>
        internal static T ShownWhen<T>(T element, string path, string value) where T : FrameworkElement
        {
            // Each element gets its own converter; Collapsed takes no space, so panels for
            // different search states can share one place in the stack.
            element.SetBinding(UIElement.VisibilityProperty, new Binding(path) { Converter = new ShownConverter(), ConverterParameter = value });
            return element;
        }

        private class ShownConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Static object.Equals compares the value's text to the parameter string:
                // SearchState Searching gives "Searching" and so Visible; a null or any other
                // value gives Collapsed.
                return Equals(value?.ToString(), parameter) ? Visibility.Visible : Visibility.Collapsed;
            }
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Visibility binds one-way by default, so these bindings never call this.
                throw new NotSupportedException();
            }
        }
    }

    public class WpfTransferFilesUserControl : UserControl
    {
        public WpfTransferFilesUserControl()
        {
            GridView columns = new GridView();
            // Columns read FileName and ModifiedDate from each row item.
            columns.Columns.Add(new GridViewColumn { Header = "Return", DisplayMemberBinding = new Binding("FileName") });
            columns.Columns.Add(new GridViewColumn { Header = "Modified", DisplayMemberBinding = new Binding("ModifiedDate") });
            ListView list = new ListView { View = columns, Height = 150, Margin = new Thickness(4) };
            // Rows come from the view model's ReturnInfo property; SelectedItem binds two-way by
            // default, so a click writes the row into UserSelectedTransferFileFromGridView.
            list.SetBinding(ItemsControl.ItemsSourceProperty, "ReturnInfo");
            list.SetBinding(Selector.SelectedItemProperty, "UserSelectedTransferFileFromGridView");
            // Clearing the selection sets TransferFileSelected false, which through the IsEnabled
            // binding below disables Transfer.
            list.SelectionChanged += (s, e) => ViewModel.TransferFileSelected = list.SelectedItem != null;
            Button transfer = Ui.Action("Transfer", "TransferFilesTransferReturn");
            transfer.SetBinding(IsEnabledProperty, "TransferFileSelected");

            // Both radio buttons have no GroupName and end up in the same parent panel, so WPF
            // makes them exclusive; IsChecked binds two-way by default.
            RadioButton yes = new RadioButton { Content = "Yes, let me find it", Margin = new Thickness(4) };
            yes.SetBinding(ToggleButton.IsCheckedProperty, "TransferNoFilesYesSelection");
            RadioButton no = new RadioButton { Content = "No, continue without it", Margin = new Thickness(4) };
            no.SetBinding(ToggleButton.IsCheckedProperty, "TransferNoFilesNoSelection");

            ItemsControl formats = new ItemsControl { Margin = new Thickness(4) };
            // One item per entry of SupportedFileFormats, shown by its ToString as no template is
            // set.
            formats.SetBinding(ItemsControl.ItemsSourceProperty, "SupportedFileFormats");

            // Title first, then the progress bar while SearchState is Searching, the list while
            // SearchResults is FilesFound and the no-files question while it is
            // SearchEndedNoFilesFound, so only one of those two shows; the format list and help
            // buttons are always visible.
            Content = Ui.Panel(Orientation.Vertical,
                Ui.Text("Title"),
                Ui.ShownWhen(new ProgressBar { IsIndeterminate = true, Height = 12 }, "SearchState", "Searching"),
                Ui.ShownWhen(Ui.Panel(Orientation.Vertical, list, Ui.Panel(Orientation.Horizontal,
                    Ui.Action("Back", "TransferFilesBack"), transfer, Ui.Action("Find my return", "TransferFindTaxFile"),
                    Ui.Action("Skip", "TransferFilesSkipTransfer"))), "SearchResults", "FilesFound"),
                Ui.ShownWhen(Ui.Panel(Orientation.Vertical,
                    new TextBlock { Text = "No return from last year was found. Do you want to look for it?", Margin = new Thickness(4) },
                    yes, no, Ui.Panel(Orientation.Horizontal, Ui.Action("Back", "TranferNoFilesBack"), Ui.Action("Continue", "TransferNoFilesContinue"))),
                    "SearchResults", "SearchEndedNoFilesFound"),
                new TextBlock { Text = "Returns that can be transferred:", Margin = new Thickness(4) },
                formats,
                Ui.Panel(Orientation.Horizontal,
                    Ui.Action("What is a PDF return?", "WhatIsPDFPONHelp"),
                    Ui.Action("Explain this", "TransferExplainThisPONHelp"),
                    Ui.Action("Return on another computer?", "UseDiffComputerExplainThisPONHelp"),
                    Ui.Action("Used the product last year?", "UseTTLastYearExplainThisPONHelp")));
            // The host's scan has run to its end when the screen is shown.
            Loaded += (s, e) => ViewModel.SearchState = SearchOperationState.Ended;
        }

        /// <summary>
        /// Cast on each use: a DataContext of another type throws InvalidCastException, and a null
        /// one makes the handlers above throw NullReferenceException.
        /// </summary>
        private TransferFilesViewModel ViewModel { get { return (TransferFilesViewModel)DataContext; } }
    }

    public class WpfTransferProgressUserControl : UserControl, ITaxReturnProgress
    {
        /// <summary>
        /// Name the mediator keys subscriptions on; Subscribe and Unsubscribe pass the same name
        /// and handler.
        /// </summary>
        private const string ProgressEvent = "Intuit.Dalvevik.Wte.UseCase.UseCaseEvents.Progress";
        /// <summary>
        /// Holds the status line that PDFTransfer rewrites.
        /// </summary>
        private readonly TextBlock myText = new TextBlock { Margin = new Thickness(4) };
        private bool myPDFTransfer;

        public WpfTransferProgressUserControl()
        {
            // Set through the property so the text block gets its initial message.
            PDFTransfer = false;
            Content = Ui.Panel(Orientation.Vertical, myText, new ProgressBar { IsIndeterminate = true, Height = 12 });
            // Each instance subscribes on construction and unsubscribes only after the final
            // progress event.
            Ioc.Resolve<UseCaseMediator>().EventMediator.Subscribe(ProgressEvent, OnProgress);
        }

        public bool PDFTransfer
        {
            get { return myPDFTransfer; }
            set
            {
                myPDFTransfer = value;
                myText.Text = value ? "Importing your PDF return..." : "Transferring your return...";
            }
        }

        /// <summary>
        /// The host's progress ends with an empty ProgressEventArgs; once the transfer call has
        /// returned, the view model moves on.
        /// </summary>
        private void OnProgress(object sender, EventArgs args)
        {
            ProgressEventArgs progress = args as ProgressEventArgs;
            // Other argument types, and messages with text, are intermediate progress and ignored.
            if (progress == null || progress.Message != null) return;
            // Unsubscribes before dispatching, so this handler is already detached when the view
            // model is told.
            Ioc.Resolve<UseCaseMediator>().EventMediator.Unsubscribe(ProgressEvent, OnProgress);
            // BeginInvoke queues the call on the control's UI thread, as the event may arrive on
            // another thread; it returns at once, and DataContext is read only when the queued
            // call runs.
            Dispatcher.BeginInvoke(new Action(() => ((TransferFilesViewModel)DataContext).TransferProgressCompleted()));
        }
    }

    public class WpfTransferReportUserControl : UserControl
    {
        public WpfTransferReportUserControl()
        {
            // Besides the two actions this screen has no bindings of its own.
            Content = Ui.Panel(Orientation.Vertical,
                new TextBlock { Text = "Your return from last year was transferred.", Margin = new Thickness(4) },
                Ui.Panel(Orientation.Horizontal, Ui.Action("Back", "TransferReportBack"), Ui.Action("Continue", "TransferReportContinue")));
        }
    }

    public class WpfTransferReportDataUserControl : UserControl
    {
        /// <summary>
        /// Each name is both the label and a property under ReportData; a name that matches no
        /// property leaves its value blank, as WPF binding errors don't throw.
        /// </summary>
        private static readonly string[] Fields =
        {
            "TaxPayerFirstName", "TaxPayerLastName", "SpouseFirstName", "SpouseLastName", "FilingStatus", "FilingMethod",
            "AdjustedGrossIncome", "FederalRefund", "FederalBalanceDue", "StateRefund", "StateBalanceDue", "FederalRebates",
            "FormsEnteredOrImported", "Credits", "DeductionsTaken", "Name", "Address", "CityStateZip", "EmailAddress", "Phone", "Dependents"
        };

        public WpfTransferReportDataUserControl()
        {
            StackPanel panel = Ui.Panel(Orientation.Vertical, Ui.Text("TransferReportDataBodyText"));
            foreach (string field in Fields)
            {
                // Label 180 wide, then the bound value, e.g. the path ReportData.FederalRefund.
                panel.Children.Add(Ui.Panel(Orientation.Horizontal, new TextBlock { Text = field, Width = 180, Margin = new Thickness(4) }, Ui.Text("ReportData." + field)));
            }
            panel.Children.Add(Ui.Panel(Orientation.Horizontal, Ui.Action("Back", "TransferReportDataBack"), Ui.Action("Continue", "TransferReportDataContinue")));
            // Twenty-one rows plus text and buttons can exceed the screen's height, so the panel
            // scrolls.
            Content = new ScrollViewer { Content = panel };
        }
    }

    public class WpfTransferYOYFileUserControl : UserControl
    {
        public WpfTransferYOYFileUserControl()
        {
            Button transfer = new Button { Content = "Transfer this return", Margin = new Thickness(4) };
            // Uses a click handler instead of the shared ActionCommand: it runs
            // TransferReturnCommand with a TaxReturnFilterInfo built from TransferFilename, e.g.
            // C:\Returns\Smith.tax gives file name Smith.tax, no date and the full path.
            transfer.Click += (s, e) =>
            {
                TransferFilesViewModel viewModel = (TransferFilesViewModel)DataContext;
                viewModel.TransferReturnCommand.Execute(new TaxReturnFilterInfo(Path.GetFileName(viewModel.TransferFilename), null, viewModel.TransferFilename));
            };
            Content = Ui.Panel(Orientation.Vertical,
                new TextBlock { Text = "Your new return was started from last year's return:", Margin = new Thickness(4) },
                Ui.Text("TransferFilename"),
                Ui.Panel(Orientation.Horizontal, Ui.Action("Back", "TransferFilesBack"), transfer, Ui.Action("Skip", "TransferFilesSkipTransfer")));
        }
    }
}
