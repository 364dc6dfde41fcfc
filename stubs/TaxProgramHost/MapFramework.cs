// Stands in for the Map framework of the tax program's shell: its logger, Ioc container, use case
// mediators (events and commands by name), view model base, commands and event arguments.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Input;
using Intuit.Dalvevik.Map.Factory;
using Intuit.Dalvevik.Map.Mediator;
using Intuit.Dalvevik.Wte.Service.Reporter;

namespace Intuit.Dalvevik.Map
{
    public class Logger
    {
        private static readonly Logger myInstance = new Logger();
        public static Logger Instance() { return myInstance; }
        public bool TraceEnabled { get; set; }
        public bool IsTraceEnabled() { return TraceEnabled; }
        public void Trace(string message) { if (TraceEnabled) System.Diagnostics.Trace.WriteLine(message); }
        public void Error(string message) { System.Diagnostics.Trace.TraceError(message); }
        public void Error(Exception exception) { Error(exception.ToString()); }
        public void Error(string message, Exception exception) { Error(message + "\n" + exception); }
    }

    /// <summary>What the shell hands a use case it starts.</summary>
    public class ViewExecutionContext { }
}

namespace Intuit.Dalvevik.Map.Factory
{
    /// <summary>The shell's container: one registered instance per type.</summary>
    public static class Ioc
    {
        private static readonly Dictionary<Type, object> myInstances = new Dictionary<Type, object>();
        public static void Register<T>(T instance) where T : class { lock (myInstances) myInstances[typeof(T)] = instance; }
        public static T TryResolve<T>() where T : class
        {
            object instance;
            lock (myInstances) return myInstances.TryGetValue(typeof(T), out instance) ? (T)instance : null;
        }
        public static T Resolve<T>() where T : class
        {
            T instance = TryResolve<T>();
            if (instance == null) throw new InvalidOperationException(typeof(T).FullName + " is not registered");
            return instance;
        }
    }
}

namespace Intuit.Dalvevik.Map.Mediator
{
    /// <summary>The mediators a use case talks to the shell through; the shell registers one in Ioc.</summary>
    public class UseCaseMediator
    {
        public EventMediator EventMediator { get; } = new EventMediator();
        public CommandMediator CommandMediator { get; } = new CommandMediator();
    }

    public class EventMediator
    {
        private readonly Dictionary<string, EventHandler> myHandlers = new Dictionary<string, EventHandler>();
        public void Subscribe(string eventName, EventHandler handler)
        {
            EventHandler handlers;
            myHandlers.TryGetValue(eventName, out handlers);
            myHandlers[eventName] = handlers + handler;
        }
        public void Unsubscribe(string eventName, EventHandler handler)
        {
            EventHandler handlers;
            if (myHandlers.TryGetValue(eventName, out handlers)) myHandlers[eventName] = handlers - handler;
        }
        public void Publish(string eventName, object sender, EventArgs args)
        {
            EventHandler handlers;
            if (myHandlers.TryGetValue(eventName, out handlers) && handlers != null) handlers(sender, args);
        }
    }

    /// <summary>One handler per command name; Publish returns its result, null when there is none.</summary>
    public class CommandMediator
    {
        private readonly Dictionary<string, Func<object, EventArgs, object>> myHandlers = new Dictionary<string, Func<object, EventArgs, object>>();
        public void Register(string commandName, Func<object, EventArgs, object> handler) { myHandlers[commandName] = handler; }
        public object Publish(string commandName, object sender, EventArgs args)
        {
            Func<object, EventArgs, object> handler;
            return myHandlers.TryGetValue(commandName, out handler) ? handler(sender, args) : null;
        }
    }
}

namespace Intuit.Dalvevik.Map.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public UseCaseMediator UseCaseMeditor { get; } = Ioc.Resolve<UseCaseMediator>();
        public bool IsInDesignMode { get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; } }
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> myExecute;
        public RelayCommand(Action<T> execute) { myExecute = execute; }
        // These commands can always run, so CanExecute never changes.
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) { return true; }
        public void Execute(object parameter) { myExecute((T)parameter); }
    }
}

namespace Intuit.Dalvevik.Map.Model
{
    /// <summary>A metrics event by name with its details (the service's MetricsEventArgs).</summary>
    public class MetricsAggregatorEventArgs : MetricsEventArgs
    {
        public MetricsAggregatorEventArgs(string eventName, Dictionary<string, string> data)
            : base(new MetricsEventContext(eventName) { EventDetails = data }) { }
    }
}

namespace Intuit.Dalvevik.Map.UI
{
    /// <summary>A prompt the shell shows when its dialog command handler gets it; Show returns the dialog's result.</summary>
    public interface IDialogPrompt
    {
        object Show();
    }

    public class AlertEventArgs : EventArgs
    {
        public AlertEventArgs(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Text = text;
            Buttons = buttons;
            Icon = icon;
        }
        public string Text { get; }
        public MessageBoxButtons Buttons { get; }
        public MessageBoxIcon Icon { get; }
    }

    /// <summary>Progress of an operation; an empty one (no message) ends the progress shown.</summary>
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs() : this(null, null) { }
        public ProgressEventArgs(string operation, string message)
        {
            Operation = operation;
            Message = message;
        }
        public string Operation { get; }
        public string Message { get; }
    }
}

namespace Intuit.Dalvevik.Map.UI.WinForm
{
    public class CommonDialogPromptProxy : UI.IDialogPrompt
    {
        private readonly CommonDialog myDialog;
        public CommonDialogPromptProxy(CommonDialog dialog) { myDialog = dialog; }
        public object Show() { return myDialog.ShowDialog(); }
    }
}
