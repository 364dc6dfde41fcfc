// Stands in for the tax program's services and engine: the open return (field id -> value), the
// scan for last year's returns, the transfer (last year's return is a text file of FIELD.ID=value
// lines), the interview's result codes, PDF import, customer type and the EasyStep form checks.
// The e-file status server, the help viewer and the IRS schema update are not rebuilt: their
// stand-ins record each request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Intuit.Dalvevik.Map;
using Intuit.Dalvevik.Map.Base.Config;
using Intuit.Dalvevik.Map.Factory;
using Intuit.Dalvevik.Map.Mediator;
using Intuit.Dalvevik.Wte.Kernel.Config;
using Intuit.Dalvevik.Wte.Service.Authentication;
using Intuit.Dalvevik.Wte.Service.TaxDataModel;

namespace Intuit.Dalvevik.Wte.Kernel.Config
{
    public static class ConfigConst
    {
        public const string ProductAttributes = "ProductAttributes";
        public const string WntaConfiguration = "WntaConfiguration";
        // Keys of ProductAttributes.
        public const string PriorYearReturnFolder = "PriorYearReturnFolder";
        public const string CustomerType = "CustomerType";
    }
}

namespace Intuit.Dalvevik.Wte.Service.TaxDataModel
{
    public class TaxReturnProject
    {
        public TaxReturnProject(string formType) { FormType = formType; }
        public string FormType { get; }
        public Dictionary<string, string> Fields { get; } = new Dictionary<string, string>();
        public string this[string fieldId]
        {
            get
            {
                string value;
                return Fields.TryGetValue(fieldId, out value) ? value : null;
            }
        }
        public bool IsCalculated { get; set; }
    }

    public interface ITaxDataModelService
    {
        TaxReturnProject ActiveTaxReturnProject { get; }
    }

    public class TaxDataModelService : ITaxDataModelService
    {
        public TaxReturnProject ActiveTaxReturnProject { get; private set; }

        /// <summary>Opens a new return; one started with last year's file tells the open use cases.</summary>
        public TaxReturnProject CreateTaxReturnProject(string formType, string transferFilename)
        {
            ActiveTaxReturnProject = new TaxReturnProject(formType);
            Ioc.Resolve<UseCaseMediator>().EventMediator.Publish("Intuit.Dalvevik.Wte.UseCase.UseCaseEvents.TaxReturnProjectCreated",
                this, new TaxReturnCreatedEventArgs(transferFilename));
            return ActiveTaxReturnProject;
        }
    }
}

namespace Intuit.Dalvevik.Wte.Service
{
    public class ServiceOperationException : Exception
    {
        public ServiceOperationException(string message, Exception inner) : base(message, inner) { }
    }

    public class TaxReturnCreatedEventArgs : EventArgs
    {
        public TaxReturnCreatedEventArgs(string transferFilename) { TransferFilename = transferFilename; }
        public string TransferFilename { get; }
    }

    /// <summary>What the import of another program's return reports.</summary>
    public class CFIDetails
    {
        public string LibraryName { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class TransferTaxReturnProjectContext
    {
        public TransferTaxReturnProjectContext(TaxReturnProject activeProject) { ActiveProject = activeProject; }
        public TaxReturnProject ActiveProject { get; }
        public string FileNameToTransfer { get; set; }
        public bool TransferYearOverYear { get; set; }
        public AuthenticationCredentialsData Credentials { get; set; }
        public CFIDetails CFIDetails { get; set; }
    }

    public interface ITaxReturnService
    {
        IEnumerable<string> ScanForTransferableReturns();
        void EndScanForTransferableReturns();
        bool TransferReturn(TransferTaxReturnProjectContext context);
        void CompleteCalculations(TaxReturnProject project);
    }

    public class TaxReturnService : ITaxReturnService
    {
        public const string ReturnExtension = ".tax2016";

        public bool ScanEnded { get; private set; }

        /// <summary>Last year's returns in the folder that ProductAttributes names (default: the user's documents).</summary>
        public IEnumerable<string> ScanForTransferableReturns()
        {
            ScanEnded = false;
            string folder = ConfigManager.GetConfiguration(ConfigConst.ProductAttributes).GetString(ConfigConst.PriorYearReturnFolder,
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
            foreach (string file in Directory.EnumerateFiles(folder, "*" + ReturnExtension))
            {
                if (ScanEnded) yield break;
                yield return file;
            }
        }

        public void EndScanForTransferableReturns() { ScanEnded = true; }

        /// <summary>Copies last year's fields into the active return; true when it held any.</summary>
        public bool TransferReturn(TransferTaxReturnProjectContext context)
        {
            string file = context.FileNameToTransfer;
            // Other programs' returns go through the import library, which reports its details.
            if (!file.EndsWith(ReturnExtension, StringComparison.OrdinalIgnoreCase))
            {
                context.CFIDetails = new CFIDetails { LibraryName = typeof(TaxReturnService).Assembly.GetName().Name };
            }
            try
            {
                if (FileProtectionService.Instance.Authenticate(file, context.Credentials) == AuthenticationResultCode.InvalidCredential)
                {
                    throw new UnauthorizedAccessException("The password does not open " + file);
                }
                Dictionary<string, string> fields = ReadFields(file);
                fields.Remove(FileProtectionService.PasswordFieldId);
                foreach (KeyValuePair<string, string> field in fields) context.ActiveProject.Fields[field.Key] = field.Value;
                return fields.Count > 0;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                if (context.CFIDetails != null) context.CFIDetails.ErrorMessage = ex.Message;
                throw new ServiceOperationException("Cannot transfer " + file, ex);
            }
        }

        public void CompleteCalculations(TaxReturnProject project) { project.IsCalculated = true; }

        internal static Dictionary<string, string> ReadFields(string file)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string[] pair in File.ReadLines(file).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2))
            {
                fields[pair[0].Trim()] = pair[1].Trim();
            }
            return fields;
        }
    }

    public enum CustomerType { NewCustomer, ReturningCustomer }

    public static class ApplicationUtils
    {
        /// <summary>As ProductAttributes says; a customer it does not name is new.</summary>
        public static CustomerType IdentifyCustomerType()
        {
            CustomerType type;
            return Enum.TryParse(ConfigManager.GetConfiguration(ConfigConst.ProductAttributes).GetString(ConfigConst.CustomerType, null), out type)
                ? type : CustomerType.NewCustomer;
        }
    }
}

namespace Intuit.Dalvevik.Wte.Service.Interview
{
    public interface IInterview
    {
        void SetUserControlResultCode(int code);
    }

    /// <summary>Records the result code a screen ends with (1004 back, 1008 forward).</summary>
    public class HostInterview : IInterview
    {
        public int? ResultCode { get; private set; }
        public void SetUserControlResultCode(int code) { ResultCode = code; }
    }
}

namespace Intuit.Dalvevik.Wte.Service.Import
{
    public interface IImportService
    {
        bool ImportPDF(string file);
    }

    public class ImportService : IImportService
    {
        /// <summary>Brings a PDF's FIELD.ID=value lines into the active return; a file that is no PDF imports nothing.</summary>
        public bool ImportPDF(string file)
        {
            try
            {
                if (!File.ReadAllText(file).StartsWith("%PDF")) return false;
                TaxReturnProject project = Ioc.Resolve<ITaxDataModelService>().ActiveTaxReturnProject;
                foreach (KeyValuePair<string, string> field in TaxReturnService.ReadFields(file)) project.Fields[field.Key] = field.Value;
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                throw new ServiceOperationException("Cannot import " + file, ex);
            }
        }
    }
}

namespace Intuit.Dalvevik.Wte.Service.EasyStep
{
    public static class EasyStepActions
    {
        // A 1099/W-2 return is an individual (1040) return with income from W-2s and 1099s only.
        public const string Form1040 = "1040";
        public const string Form1099W2 = "1099W2";

        public static string Is1099W2(object step, object topic, object args) { return Code(FormType() == Form1099W2); }
        public static string Is1040() { return Code(FormType() == Form1040 || FormType() == Form1099W2); }

        private static string FormType()
        {
            ITaxDataModelService data = Ioc.TryResolve<ITaxDataModelService>();
            return data != null && data.ActiveTaxReturnProject != null ? data.ActiveTaxReturnProject.FormType : null;
        }
        private static string Code(bool value) { return value ? "kEPRC_True" : "kEPRC_False"; }
    }
}

namespace Intuit.Dalvevik.Wte.Service.EasyStep.ElectronicFiling
{
    public static class ElectronicFilingStatus
    {
        /// <summary>The returns last year's e-file status was asked for.</summary>
        public static List<TaxReturnProject> Requests { get; } = new List<TaxReturnProject>();
        public static void GetPYEFileStatus() { Requests.Add(Ioc.Resolve<ITaxDataModelService>().ActiveTaxReturnProject); }
    }
}

namespace Intuit.Dalvevik.Wte.Service.Help
{
    public enum HelpType { Image, Url }

    public class HelpService
    {
        public static HelpService Instance { get; } = new HelpService();
        /// <summary>Each help request as "type:id:popup".</summary>
        public List<string> Requests { get; } = new List<string>();
        public void DisplayHelp(HelpType type, string helpId, bool popup)
        {
            Requests.Add(type + ":" + helpId + ":" + popup);
            Logger.Instance().Trace("Help requested: " + Requests.Last());
        }
    }
}

namespace Intuit.Dalvevik.Wte.Service.IRSSchema
{
    public static class IRSSchemaHandler
    {
        public static int Updates { get; private set; }
        public static void UpdateIRSSchemaInformation() { Updates++; }
    }
}
