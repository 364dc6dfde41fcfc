/*
 * Holds what transferring last year's return needs: search states and results, prompt texts, the
 * browse folder, and an error path that asks the shell to show an alert through its mediator
 * instead of showing a message box itself.
 */
using System;
using System.Windows.Forms;
using Intuit.Dalvevik.Map.Factory;
using Intuit.Dalvevik.Map.Mediator;
using Intuit.Dalvevik.Map.UI;

namespace Intuit.Dalvevik.Wte.UseCase.TaxReturn
{
    public enum SearchOperationState { Searching, Ended }

    public enum TaxFileSearchResults { SearchingNoFilesFound, FilesFound, SearchEndedNoFilesFound }

    /// <summary>
    /// The transfer progress screen, told whether the transfer was a PDF import.
    /// </summary>
    public interface ITaxReturnProgress
    {
        bool PDFTransfer { get; set; }
    }

    public static class TaxReturnUseCaseController
    {
        /// <summary>
        /// Where the browse dialog opens.
        /// </summary>
        public static string DefaultDirectory { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
    }

    public static class UserPrompts
    {
        public const string OpenDialogTitle = "Open Last Year's Tax Return";
        /// <summary>
        /// Written in the file dialog Filter format: the text shown, a bar, then the file pattern.
        /// </summary>
        public const string DefaultTransferExtension = "Last year's tax return (*.tax2016)|*.tax2016";
        /// <summary>
        /// The {0} placeholder has to be filled by string.Format before the text is shown.
        /// </summary>
        public const string TransferFailedPathContainsBadCharacters =
            "Your return could not be transferred because its path has characters that are not supported. Move or rename it and try again:\n{0}";
        public const string TransferFailed = "Your return could not be transferred.";
    }

    public static class HandleTransferException
    {
        /// <summary>
        /// Shows the message with the file in the host's alert.
        /// </summary>
        public static void DisplayErrorMessage(string file, string message)
        {
            // Needs the shell's UseCaseMediator in Ioc; the alert text is the message with the
            // file on its own line below it.
            Ioc.Resolve<UseCaseMediator>().CommandMediator.Publish("Intuit.Dalvevik.Wte.UseCase.Commands.AlertPrompt", null,
                new AlertEventArgs(message + "\n" + file, MessageBoxButtons.OK, MessageBoxIcon.Error));
        }
    }
}
