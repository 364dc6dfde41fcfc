// Stands in for the Map framework's WPF dialog prompt: a view shown in a modal window.
using System.Windows;

namespace Intuit.Dalvevik.Map.UI.Wpf
{
    public class WpfDialogPromptProxy : IDialogPrompt
    {
        private readonly FrameworkElement myView;
        public WpfDialogPromptProxy(FrameworkElement view) { myView = view; }
        public object Show()
        {
            Window window = new Window { Content = myView, SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize };
            window.Owner = Application.Current != null ? Application.Current.MainWindow : null;
            return window.ShowDialog();
        }
    }
}
