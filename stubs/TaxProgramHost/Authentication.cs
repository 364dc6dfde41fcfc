// Stands in for the tax program's file protection: a protected return holds a FILE.PASSWORD field,
// and its password prompt (WPF).
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Intuit.Dalvevik.Wte.Service.Authentication;

namespace Intuit.Dalvevik.Wte.Service.Authentication
{
    public class AuthenticationCredentialsData
    {
        public string Password { get; set; }
    }

    public enum AuthenticationResultCode { Success, InvalidCredential }

    public class FileProtectionService
    {
        public const string PasswordFieldId = "FILE.PASSWORD";
        public static FileProtectionService Instance { get; } = new FileProtectionService();

        /// <summary>Throws FileNotFoundException for a missing file.</summary>
        public AuthenticationResultCode Authenticate(string file, AuthenticationCredentialsData credentials)
        {
            string password;
            if (!File.Exists(file)) throw new FileNotFoundException("No such file", file);
            return TaxReturnService.ReadFields(file).TryGetValue(PasswordFieldId, out password)
                && (credentials == null || credentials.Password != password)
                ? AuthenticationResultCode.InvalidCredential : AuthenticationResultCode.Success;
        }
    }
}

namespace Intuit.Dalvevik.Wte.Service.Authentication.Authentication.WPF
{
    public class PromptForCredentialsViewModel
    {
        public PromptForCredentialsViewModel(string transferFile, AuthenticationCredentialsData credentials)
        {
            TransferFile = transferFile;
            Credentials = credentials;
        }
        public string TransferFile { get; }
        public AuthenticationCredentialsData Credentials { get; set; }
    }

    public class PromptForCredentialsView : UserControl
    {
        public PromptForCredentialsView(PromptForCredentialsViewModel viewModel)
        {
            PasswordBox password = new PasswordBox { Margin = new Thickness(4) };
            Button ok = new Button { Content = "OK", IsDefault = true, Margin = new Thickness(4) };
            ok.Click += (s, e) =>
            {
                viewModel.Credentials = new AuthenticationCredentialsData { Password = password.Password };
                Window.GetWindow(this).DialogResult = true;
            };
            Content = new StackPanel
            {
                Margin = new Thickness(8),
                Children =
                {
                    new TextBlock { Text = "Enter the password of " + viewModel.TransferFile },
                    password, ok,
                    new Button { Content = "Cancel", IsCancel = true, Margin = new Thickness(4) }
                }
            };
        }
    }
}
