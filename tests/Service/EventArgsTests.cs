/*
 * Checks event-argument and report types: the display text built from debug arguments, the line
 * layout of print metrics, the context and defaults on reporter, help and search arguments, and
 * how TransferReportData formats names and decides emptiness.
 */
using System;
using System.Collections.Generic;
using Intuit.Dalvevik.Wte.Service.GlobalSearch;
using Intuit.Dalvevik.Wte.Service.Outline;
using Intuit.Dalvevik.Wte.Service.Print;
using Intuit.Dalvevik.Wte.Service.Reporter;
using Intuit.Dalvevik.Wte.Service.TaxDataModel;
using Xunit;

namespace Tests.Service
{
    public class EventArgsTests
    {
        [Fact]
        public void DebugArgsDisplayIsBuiltWhenArgsAreSet()
        {
            var args = new EasyStepDebugEventArgs { Args = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("a", "1"), new KeyValuePair<string, string>("b", "2") } };
            // Each pair becomes "key : value" followed by a newline, joined in list order.
            Assert.Equal("a : 1" + Environment.NewLine + "b : 2" + Environment.NewLine, args.ArgsDisplay);
            // After Args is set to null, ArgsDisplay still starts with the earlier text, so the
            // built display is kept rather than cleared.
            args.Args = null;
            Assert.StartsWith("a : 1", args.ArgsDisplay);
            // A new web-transaction debug argument defaults its source to ElectronicFiling.
            Assert.Equal(WebDataSource.ElectronicFiling, new EasyStepDebugWebTransactionEventArgs().Source);
        }

        [Fact]
        public void PrintMetricTextWritesOnlyTheOptionalLinesThatAreSet()
        {
            var args = new FPSPrintMetricEventArgs(FPSPrintMetricEventArgs.ResultSuccess, FPSPrintMetricEventArgs.OptionInterviewButton) { EventType = "PrintJobGenerated_Local", FpsDuration = "12" };
            string n = Environment.NewLine;
            // ToString writes a header, the event type without a semicolon, the choice, the
            // result, and then only the optional fields that are set. Here only FpsDuration is
            // set.
            Assert.Equal("FPSPrintMetricEventArgs;" + n + "PrintEventType=PrintJobGenerated_Local" + n + "PrintChoice=InterviewButton;" + n + "Result=Success;" + n + "FpsDuration=12;" + n, args.ToString());
            args.Duration = "1"; args.DataSize = "2"; args.PdfFileSize = "3";
            // Once set, the optional fields appear in a fixed order: Duration, FpsDuration,
            // DataSize, PdfFileSize.
            Assert.EndsWith("Duration=1;" + n + "FpsDuration=12;" + n + "DataSize=2;" + n + "PdfFileSize=3;" + n, args.ToString());
            Assert.Throws<NullReferenceException>(() => new FPSPrintMetricEventArgs(null, "x").ToString());
        }

        [Fact]
        public void ReporterAndSearchArgsCarryTheirContext()
        {
            var metrics = new MetricsEventArgs(new MetricsEventContext(MetricsEventContext.MetricsEvent));
            metrics.Context.EventDetails.Add("k", "v");
            // EventName is the full MetricsEvent constant, which the transfer tests also use as
            // the mediator event name.
            Assert.Equal("Intuit.Dalvevik.Map.MetricsEvent", metrics.Context.EventName);
            Assert.False(metrics.Context.ForceSend);
            Assert.Equal(FeedbackStartContext.Error, new FeedbackEventArgs(FeedbackStartContext.Error).StartContext);
            // HelpScreenId defaults to an empty string rather than null.
            Assert.Equal("", new HelpContext().HelpScreenId);
            Assert.Null(new SearchEventArgs(null).Keyword);
        }

        [Fact]
        public void TransferReportNamesAndEmptiness()
        {
            var report = new TransferReportData { TaxPayerFirstName = "John", TaxPayerMiddleInitial = "Q", TaxPayerLastName = "Public", TaxPayerSuffix = "Jr" };
            // The full name is first name, middle initial with a period, last name, then a comma
            // and the suffix.
            Assert.Equal("John Q. Public, Jr", report.TaxPayerFullName());
            // No spouse fields are set, so the spouse name is empty. IsEmpty is still true
            // although the taxpayer names are filled.
            Assert.Equal("", report.SpouseFullName());
            Assert.False(report.HasSpouseName());
            Assert.True(report.IsEmpty());

            report.SpouseFirstName = "";
            report.SpouseLastName = "Lee";
            // An empty first name still leaves the separating space before the last name.
            Assert.Equal(" Lee", report.SpouseFullName());
            Assert.True(report.HasSpouseName());
            // A last name alone is enough, whether the first name is empty or null. Only when both
            // are empty or null is there no spouse name.
            report.SpouseFirstName = null;
            Assert.True(report.HasSpouseName());
            report.SpouseLastName = "";
            Assert.False(report.HasSpouseName());
            // Setting Phone, even to an empty string, makes the report non-empty.
            report.Phone = "";
            Assert.False(report.IsEmpty());
            Assert.Equal("FINFOWKS.TFN", TransferReportData.TaxPayerFirstNameId);
        }
    }
}
