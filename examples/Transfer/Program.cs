/*
 * Starts a WPF window on the transfer view model once the host's services are registered in Ioc
 * and the mediator's dialog, alert and metrics handlers are wired. The order matters:
 * CreateTaxReturnProject and ViewModelBase both resolve the mediator from Ioc, and Resolve throws
 * for a type that is not registered. A third argument opens a second return, started with that
 * file, after the window has loaded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Intuit.Dalvevik.Map;
using Intuit.Dalvevik.Map.Base.Config;
using Intuit.Dalvevik.Map.Factory;
using Intuit.Dalvevik.Map.Mediator;
using Intuit.Dalvevik.Map.UI;
using Intuit.Dalvevik.Wte.Service;
using Intuit.Dalvevik.Wte.Service.EasyStep;
using Intuit.Dalvevik.Wte.Service.Import;
using Intuit.Dalvevik.Wte.Service.Interview;
using Intuit.Dalvevik.Wte.Service.Reporter;
using Intuit.Dalvevik.Wte.Service.TaxDataModel;
using Intuit.Dalvevik.Wte.UseCase.TaxReturn.ViewModel;

namespace TransferExample
{
    /// <summary>
    /// The host's part for the transfer screens: TransferExample.exe [host.xml] [form type] [last year's file].
    /// The file, when given, starts a new return with it once the screen is up.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WPF windows and the WinForms MessageBox both need a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // With no first argument the file stays null, so every configuration key gives its
            // default.
            ConfigManager.ConfigurationFile = args.Length > 0 ? args[0] : null;
            Logger.Instance().TraceEnabled = true;
            UseCaseMediator mediator = new UseCaseMediator();
            TaxDataModelService data = new TaxDataModelService();
            // Must come before CreateTaxReturnProject and the view model are built, since both
            // resolve the mediator from Ioc.
            Ioc.Register(mediator);
            Ioc.Register<ITaxDataModelService>(data);
            Ioc.Register<ITaxReturnService>(new TaxReturnService());
            Ioc.Register<IImportService>(new ImportService());
            Ioc.Register<IInterview>(new HostInterview());
            string formType = args.Length > 1 ? args[1] : EasyStepActions.Form1040;
            // Opens an empty return first, so ActiveTaxReturnProject is set before any screen
            // reads it; its creation event finds no subscriber yet, so nothing happens on it.
            data.CreateTaxReturnProject(formType, null);

            // The prompt arrives as the sender, and its Show result becomes the command's return
            // value.
            mediator.CommandMediator.Register("Intuit.Dalvevik.Wte.UseCase.Commands.DialogPrompt", (sender, e) => ((IDialogPrompt)sender).Show());
            mediator.CommandMediator.Register("Intuit.Dalvevik.Wte.UseCase.Commands.AlertPrompt", (sender, e) =>
            {
                AlertEventArgs alert = (AlertEventArgs)e;
                // The DialogResult goes back to the caller that published the alert.
                return System.Windows.Forms.MessageBox.Show(alert.Text, "Transfer", alert.Buttons, alert.Icon);
            });
            mediator.EventMediator.Subscribe(MetricsEventContext.MetricsEvent, (sender, e) =>
            {
                MetricsEventContext metrics = ((MetricsEventArgs)e).Context;
                // Writes "name: key=value, ..." lines, which appear only because TraceEnabled was
                // set above.
                Logger.Instance().Trace(metrics.EventName + ": " + string.Join(", ", metrics.EventDetails.Select(d => d.Key + "=" + d.Value)));
            });

            TransferFilesViewModel viewModel = new TransferFilesViewModel();
            Window window = new Window { Title = viewModel.Title, DataContext = viewModel, Width = 720, Height = 560 };
            // The window's content follows the TransferContent property of the view model set as
            // DataContext.
            window.SetBinding(ContentControl.ContentProperty, "TransferContent");
            // Publishes the creation event again, this time carrying the file name, after the
            // window is up.
            if (args.Length > 2) window.Loaded += (s, e) => data.CreateTaxReturnProject(formType, args[2]);
            // Run blocks until the window closes, and its exit code becomes Main's result.
            return new Application().Run(window);
        }
    }
}
