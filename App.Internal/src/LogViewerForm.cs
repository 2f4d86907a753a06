/*
 * Shows the runtime log in a read-only box and lets the user save that text to a file, after which
 * the main form offers to send the saved file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EO.Base;

namespace App.Internal
{
    /// <summary>
    /// Shows the runtime log and lets the user save it and send it.
    /// </summary>
    public class LogViewerForm : Form
    {
        private MainForm mainForm;
        private TextBox txtLogs;
        private Button btnSave;
        private Button btnClose;

        public LogViewerForm(MainForm owner)
        {
            mainForm = owner;
            InitializeComponent();
            // The log is read once, when the form is built; later log lines do not appear.
            txtLogs.Text = Runtime.GetLogs();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog { DefaultExt = "log", FileName = "Runtime.log", Filter = "Log Files|*.log|All Files|*.*" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                // Overwrites any existing file with the text exactly as shown.
                File.WriteAllText(dialog.FileName, txtLogs.Text);
                mainForm.PromptSendFile("Logs", dialog.FileName);
            }
        }

        private void InitializeComponent()
        {
            txtLogs = new TextBox();
            btnSave = new Button();
            btnClose = new Button();
            SuspendLayout();
            txtLogs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txtLogs.Location = new Point(12, 12);
            txtLogs.Multiline = true;
            txtLogs.Name = "txtLogs";
            txtLogs.ReadOnly = true;
            txtLogs.ScrollBars = ScrollBars.Both;
            txtLogs.Size = new Size(660, 400);
            txtLogs.WordWrap = false;
            btnSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnSave.Location = new Point(516, 422);
            btnSave.Size = new Size(75, 23);
            btnSave.Text = "&Save...";
            btnSave.Click += new EventHandler(btnSave_Click);
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new Point(597, 422);
            btnClose.Size = new Size(75, 23);
            btnClose.Text = "Cl&ose";
            CancelButton = btnClose;
            ClientSize = new Size(684, 457);
            Controls.Add(txtLogs);
            Controls.Add(btnSave);
            Controls.Add(btnClose);
            Name = "LogViewerForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Runtime Logs";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
