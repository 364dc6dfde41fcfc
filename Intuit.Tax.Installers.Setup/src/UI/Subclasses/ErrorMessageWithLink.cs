/*
 * A small fixed dialog with the message on top, a link that shows linkText and starts link through
 * Process.Start, and an OK button. OK carries DialogResult.OK and is the accept button, so Enter
 * or a click ends a ShowDialog call with OK.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace Intuit.Tax.Installers.Setup.UI.Subclasses
{
    /// <summary>
    /// An error message with a help link below it.
    /// </summary>
    internal class ErrorMessageWithLink : Form
    {
        public ErrorMessageWithLink(string message, string link, string linkText)
        {
            Text = "Setup Error";
            Width = 420;
            Height = 180;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            LinkLabel linkLabel = new LinkLabel { Text = linkText, Top = 70, Left = 12, Width = 380 };
            linkLabel.LinkClicked += delegate { Process.Start(link); };
            Button ok = new Button { Text = "OK", Top = 105, Left = 310, DialogResult = DialogResult.OK };
            Controls.Add(new Label { Text = message, Top = 12, Left = 12, Width = 380, Height = 50 });
            Controls.Add(linkLabel);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
