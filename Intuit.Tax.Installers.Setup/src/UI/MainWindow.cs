/*
 * A fixed-size dialog whose six controls are laid out once in code and then relabeled by
 * showScreen for each step. The primary and Cancel buttons call whichever actions the last
 * showScreen stored. The link starts whatever text it currently shows, through Process.Start.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Intuit.Tax.Installers.Setup.Properties;

namespace Intuit.Tax.Installers.Setup.UI
{
    /// <summary>
    /// The installer's one window; it shows one screen at a time.
    /// </summary>
    internal class MainWindow : Form
    {
        private Label m_title = new Label { Left = 20, Top = 15, Width = 460, Height = 30 };
        private Label m_text = new Label { Left = 20, Top = 55, Width = 460, Height = 130 };
        private ProgressBar m_progress = new ProgressBar { Left = 20, Top = 190, Width = 460, Height = 22 };
        private LinkLabel m_link = new LinkLabel { Left = 20, Top = 220, Width = 460, Height = 20, UseMnemonic = false };
        private Button m_primary = new Button { Left = 300, Top = 255, Width = 85, Height = 28 };
        private Button m_cancel = new Button { Left = 395, Top = 255, Width = 85, Height = 28, Text = "Cancel" };
        private Action m_onPrimary, m_onCancel;

        public MainWindow()
        {
            Text = "Setup";
            Icon = Resources.ApplicationIcon;
            ClientSize = new Size(500, 300);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            m_title.Font = new Font(Font.FontFamily, 14, FontStyle.Bold);
            // The handlers read the stored action at click time, so a later showScreen changes
            // what the same button does.
            m_primary.Click += delegate { m_onPrimary(); };
            m_cancel.Click += delegate { m_onCancel(); };
            m_link.LinkClicked += delegate { Process.Start(m_link.Text); };
            Controls.AddRange(new Control[] { m_title, m_text, m_progress, m_link, m_primary, m_cancel });
        }

        // A null action hides its button; a null link hides the link; progress shows the bar.
        public void showScreen(string title, string text, string primaryText, Action onPrimary, Action onCancel, bool progress, string link)
        {
            m_title.Text = title;
            m_text.Text = text;
            m_primary.Text = primaryText;
            m_primary.Visible = (m_onPrimary = onPrimary) != null;
            // Showing Cancel also enables it again, undoing an earlier setStatus call that passed
            // false.
            m_cancel.Visible = m_cancel.Enabled = (m_onCancel = onCancel) != null;
            m_progress.Visible = progress;
            m_link.Text = link;
            m_link.Visible = link != null;
        }

        public void setProgress(int value, int maximum, string status)
        {
            // Maximum is set before Value, and Value is capped at it. A report past the end, for
            // example 310 against 300, shows a full bar instead of throwing.
            m_progress.Maximum = maximum;
            m_progress.Value = Math.Min(value, maximum);
            m_text.Text = status;
        }

        public void setStatus(string status, bool allowCancel)
        {
            m_text.Text = status;
            m_cancel.Enabled = allowCancel;
        }

        public void toggleFormCloseButton(bool enable)
        {
            // With ControlBox false the title bar loses its buttons, including the close button.
            ControlBox = enable;
        }
    }
}
