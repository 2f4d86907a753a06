/*
 * Dialog that hands its runtime combo box and assembly list to a GacInstaller, which fills and
 * reads them. If Initialize returns false on load, the form closes at once. Changing the runtime
 * starts a refresh. Apply and OK both apply the changes, and OK then closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AssemblyCache.Internal
{
    /// <summary>
    /// The "GAC Tools" window: a runtime selector and the VELTELIX assemblies beside this program.
    /// </summary>
    public class GacToolsForm : Form
    {
        /// <summary>
        /// Created with the form and shared by every handler; Initialize runs first, on Load.
        /// </summary>
        GacInstaller installer = new GacInstaller(null, null);
        ComboBox cboRuntime;
        CheckedListBox lstAssemblies;
        Button btnOK;
        Button btnCancel;
        Button btnApply;

        public GacToolsForm()
        {
            InitializeComponent();
        }

        private void GacToolsForm_Load(object sender, EventArgs e)
        {
            if (!installer.Initialize(cboRuntime, lstAssemblies))
                Close();
        }

        private void cboRuntime_SelectedIndexChanged(object sender, EventArgs e)
        {
            installer.BeginRefresh();
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            installer.ApplyGacChanges(this);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            installer.ApplyGacChanges(this);
            // Closes after the apply call returns.
            Close();
        }

        private void InitializeComponent()
        {
            Label lblRuntime = new Label();
            cboRuntime = new ComboBox();
            lstAssemblies = new CheckedListBox();
            btnOK = new Button();
            btnCancel = new Button();
            btnApply = new Button();
            SuspendLayout();
            lblRuntime.AutoSize = true;
            lblRuntime.Location = new Point(12, 15);
            lblRuntime.Text = "Runtime:";
            cboRuntime.DropDownStyle = ComboBoxStyle.DropDownList;
            cboRuntime.Location = new Point(70, 12);
            cboRuntime.Name = "cboRuntime";
            cboRuntime.Size = new Size(302, 21);
            cboRuntime.SelectedIndexChanged += new EventHandler(cboRuntime_SelectedIndexChanged);
            lstAssemblies.CheckOnClick = true;
            lstAssemblies.Location = new Point(12, 42);
            lstAssemblies.Name = "lstAssemblies";
            lstAssemblies.Size = new Size(360, 184);
            btnOK.Location = new Point(135, 236);
            btnOK.Size = new Size(75, 23);
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(btnOK_Click);
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(216, 236);
            btnCancel.Size = new Size(75, 23);
            btnCancel.Text = "Cancel";
            btnCancel.Click += delegate { Close(); };
            btnApply.Location = new Point(297, 236);
            btnApply.Size = new Size(75, 23);
            btnApply.Text = "&Apply";
            btnApply.Click += new EventHandler(btnApply_Click);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(384, 271);
            Controls.Add(lblRuntime);
            Controls.Add(cboRuntime);
            Controls.Add(lstAssemblies);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            Controls.Add(btnApply);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "GAC Tools";
            Load += new EventHandler(GacToolsForm_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
