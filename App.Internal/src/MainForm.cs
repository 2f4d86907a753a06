namespace App.Internal {
    using System;
    using System.Threading;
    using System.IO;
    using System.Windows.Forms;

    ////////////////////////////////////////////////////////////////

    public partial class MainForm {

        /// <summary>
        /// Creates the EO.Total folder under roaming application data first, so the settings file
        /// always has a directory. CreateDirectory does nothing if the folder exists.
        /// </summary>
        public MainForm() {
            InitializeComponent();

            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string my_app_dir = Path.Combine(path, "EO.Total");
            Directory.CreateDirectory(my_app_dir);
            string file_path = Path.Combine(my_app_dir, "DebugTools.xml");

            SettingsLock.Run(delegate() {
                // settings is static, so every form shares it, and the last MainForm built
                // replaces it.
                settings = new ContactLoader(file_path);
            });
        }

        /// <summary>
        /// Runs action and shows any exception in an error dialog instead of letting it escape.
        /// </summary>
        public void RunWithErrorReport(VELTELIX.Base.Action action, string message = null) {
            try {
                action();
            }
            catch (Exception ex) {
                if (message == null)
                    message = "An exception has occurred.";
                // For example, a null message gives "An exception has occurred.", then a line
                // break, then the full exception text.
                message = message + "\r\n" + ex.ToString();

                ErrorMessageForm.ShowMessage(this, message);

            }
        }

        /// <summary>
        /// Logs the saved path, then offers the contact form with that file; answering No just
        /// returns.
        /// </summary>
        public void PromptSendFile(string event_name, string file_path) {
            string buf = string.Format("{0} saved to file: {1}.", event_name, file_path);
            AppendLog("{0}", buf);
            bool yes = System.Windows.Forms.MessageBox.Show(this, buf + " Do you want to send this file to Contoso Software?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            if (!yes)
                return;
            ContactForm.ShowContactForm(this, null, file_path);
        }

        /// <summary>
        /// message is a format string, so a literal brace must be doubled or string.Format throws.
        /// </summary>
        private void AppendLog(string message, params object[] message_args) {
            message = string.Format(message, message_args);
            message = string.Format("{0}\r\n", message);

            txtLogs.AppendText(message);
        }

        private void ShowInfo(string message) {
            System.Windows.Forms.MessageBox.Show(this, message, this.Text);
        }

        private void mnuExit_Click(object sender, EventArgs e) {
            this.Close();
        }

        private void MainForm_Load(object sender, EventArgs e) {
            // Captured here on the UI thread; sessions that post log lines can only start later
            // from the menu.
            syncContext = System.Threading.SynchronizationContext.Current;
            this.AppendLog("EO Debug Tools {0}", AppInfo.GetVersion(true));
        }

        private void mnuTools_DropDownOpening(object sender, EventArgs e) {
            // Relabelled on every opening so the text matches whether a session exists.
            mnuRDM.Text = string.Format("{0} &Remote Debug Monitor", monitorSession == null ? "Start" : "Stop");
        }

        /// <summary>
        /// With no session, this asks for a pipe name and starts the session and RemoteMonitor.
        /// Otherwise it stops both.
        /// </summary>
        private void mnuRDM_Click(object sender, EventArgs e) {
            if (monitorSession == null) {
                string pipe_name = SessionNameForm.ShowSessionNameDialog(this);
                // A null name starts nothing, so the next click asks again.
                if (pipe_name == null)
                    return;

                monitorSession = new DebugMonitorSession(this, pipe_name);
                monitorSession.Start();

                bool show_alert = false;
                // Alerts are on whenever the showalert switch is present, whatever its value.
                if (Launcher.CommandLine.Arguments["showalert"] != null)
                    show_alert = true;

                RemoteMonitor.Start(this, show_alert);
            }
            else {
                // Stopped in the reverse order of starting. monitorSession is cleared last so the
                // next click starts a new session.
                RemoteMonitor.Stop();
                monitorSession.Stop();
                monitorSession = null;
            }
        }

        private void mnuCaptureDump_Click(object sender, EventArgs e) {
            string debugData = DebugChannelBase.GetDebugData();
            // Null debug data means no process with EO components was found.
            if (debugData == null) {
                ShowInfo("Can not find any process with EO components running.");
                return;
            }

            this.RunWithErrorReport(
                delegate() {
                    DebugCaptureSaver.Save(new DebugCapture.Session() { Data = debugData });
                });
        }

        private void mnuFetchLogs_Click(object sender, EventArgs e) {
            using (LogViewerForm dialog = new LogViewerForm(this))
                dialog.ShowDialog(this);
        }

        private void mnuBuiltinTest_Click(object sender, EventArgs e) {
            using (TestRunnerForm dialog = new TestRunnerForm(this))
                dialog.ShowDialog(this);
        }

        private void mnuAbout_Click(object sender, EventArgs e) {
            System.Windows.Forms.MessageBox.Show(this, "EO Debug Tools " + AppInfo.GetVersion(true), this.Text);
        }

        private void mnuCustomTest_Click(object sender, EventArgs e) {
            using (CustomTestForm dialog = new CustomTestForm())
                dialog.ShowDialog(this);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private DebugMonitorSession monitorSession;

        private void submitTestFiles_Click(object sender, EventArgs e) {
        	// Resets the suggested name each time so an earlier choice is not reused.
        	saveFileDialog1.FileName = "DebugFiles.eoddf";
            if (saveFileDialog1.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                return;

            PackagedFiles packaged = null;
            this.RunWithErrorReport(delegate() {
                packaged = Launcher.PackageDebugFiles(settings, this.saveFileDialog1.FileName);
            }, null);

            // packaged stays null if packaging threw, since RunWithErrorReport already reported it,
            // so no send prompt appears.
            if (packaged == null)
                return;

            this.PromptSendFile("Debug files packaged", packaged.FilePath);
        }

        internal static ContactLoader settings;

        /// <summary>
        /// Synchronization context for current thread
        /// </summary>
        private System.Threading.SynchronizationContext syncContext;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TextBox txtLogs;

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem filesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mnuExit;
        private System.Windows.Forms.ToolStripMenuItem mnuTools;
        private System.Windows.Forms.ToolStripMenuItem mnuAbout;
        private System.Windows.Forms.ToolStripMenuItem mnuRDM;
        private System.Windows.Forms.ToolStripMenuItem mnuCaptureDump;
        private System.Windows.Forms.ToolStripMenuItem submitTestFilesToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.ToolStripMenuItem mnuFetchLogs;
        private System.Windows.Forms.ToolStripMenuItem mnuRunTest;
        private System.Windows.Forms.ToolStripMenuItem mnuBuiltinTest;
        private System.Windows.Forms.ToolStripMenuItem mnuCustomTest;
    }
}
