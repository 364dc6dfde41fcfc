using System;
using System.Text;

namespace Intuit.Dalvevik.Wte.Service.Print
{
    /// <summary>
    /// PrintEventArgs
    /// </summary>
    public class PrintConst
    {
        /// <summary>
        /// Name of the event sent by the plugline on callback.
        /// </summary>
        public const string FPSPrintMetricEvent = "Intuit.Dalvevik.Wte.Service.Print.FPSPrintMetricEvent";
    }
    
    /// <summary>
    /// Provides arguments for events raised by the PrintManager.
    /// </summary>
    public class FPSPrintMetricEventArgs : EventArgs
    {
        public enum PrintEventType
        {
            PrintListGenerated_Local,
            PrintListGenerated_Remote,
            PrintJobGenerated_Local,
            PrintJobGenerated_Remote
        }
        
        public const string ResultSuccess = "Success";
        public const string ResultClientVersionBlocked = "ClientVersionBlocked";
        public const string ResultServerVersionBehind = "ServerVersionBehind";

        public const string OptionInterviewButton = "InterviewButton";
        public const string OptionPrintListSpecified = "PrintListSpecified";

        /// <summary>
        /// The optional metrics start as "" so that ToString can leave them out. Result and choice
        /// are stored as given.
        /// </summary>
        public FPSPrintMetricEventArgs(string result, string choice)
        {
            Result = result;
            PrintChoice = choice;
            // ToString skips empty strings, so each field left as "" stays out of the text.
            DataSize = string.Empty;
            EventType = string.Empty;
            PdfFileSize = string.Empty;
            Duration = string.Empty;
            FpsDuration = string.Empty;
        }

        public string Result { get; set; }

        public string PrintChoice { get; set; }

        public string EventType { get; set; }

        /** @brief hold the file size of the generated pdf file */
        public string PdfFileSize { get; set; }

        /** @brief hold the size of the egioned print data */
        public string DataSize { get; set; }

        /** @brief hold the total time from call the print manager to the generated pdf*/
        public string Duration { get; set; }

        /** @brief hold the pure time from call the FPS to the generated pdf*/
        public string FpsDuration { get; set; }

        public override string ToString()
        {
            StringBuilder data = new StringBuilder();
            data.AppendLine("FPSPrintMetricEventArgs;");
            // This line has no trailing ';', unlike the other key/value lines.
            data.AppendLine(string.Format("PrintEventType={0}", EventType));
            // Calling ToString on a null PrintChoice or Result throws NullReferenceException. Both
            // must be set before this method is called.
            data.AppendLine(string.Format("PrintChoice={0};", this.PrintChoice.ToString()));
            data.AppendLine(string.Format("Result={0};", this.Result.ToString()));
            // Duration, FpsDuration, DataSize and PdfFileSize are optional and are written only
            // when non-empty. The first two lines are always written.
            if (!string.IsNullOrEmpty(Duration))
            {
                data.AppendLine(string.Format("Duration={0};", this.Duration));
            }
            if (!string.IsNullOrEmpty(FpsDuration))
            {
                data.AppendLine(string.Format("FpsDuration={0};", this.FpsDuration));
            }
            if (!string.IsNullOrEmpty(DataSize))
            {
                data.AppendLine(string.Format("DataSize={0};", this.DataSize));
            }
            if (!string.IsNullOrEmpty(PdfFileSize))
            {
                data.AppendLine(string.Format("PdfFileSize={0};", this.PdfFileSize));
            }

            return data.ToString();
        }
    }
}
