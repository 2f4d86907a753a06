namespace App.Internal {
    using System;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;
    using System.Threading;
    using System.IO;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;

    ////////////////////////////////////////////////////////////////

    public partial class MainForm : System.Windows.Forms.Form {

        /// <summary>
        /// Builds the menus and the read-only, unwrapped log box; the monitor item's text is reset
        /// each time Tools opens.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            menuStrip1 = new System.Windows.Forms.MenuStrip();
            filesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            mnuExit = new System.Windows.Forms.ToolStripMenuItem();
            mnuTools = new System.Windows.Forms.ToolStripMenuItem();
            mnuRDM = new System.Windows.Forms.ToolStripMenuItem();
            mnuCaptureDump = new System.Windows.Forms.ToolStripMenuItem();
            mnuFetchLogs = new System.Windows.Forms.ToolStripMenuItem();
            mnuRunTest = new System.Windows.Forms.ToolStripMenuItem();
            mnuBuiltinTest = new System.Windows.Forms.ToolStripMenuItem();
            mnuCustomTest = new System.Windows.Forms.ToolStripMenuItem();
            submitTestFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            mnuAbout = new System.Windows.Forms.ToolStripMenuItem();
            txtLogs = new System.Windows.Forms.TextBox();
            saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            filesToolStripMenuItem,
            mnuTools,
            mnuAbout});
            menuStrip1.Location = new System.Drawing.Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new System.Drawing.Size(800, 24);
            menuStrip1.TabIndex = 0;
            menuStrip1.Text = "menuStrip1";
            // 
            // filesToolStripMenuItem
            // 
            filesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            mnuExit});
            filesToolStripMenuItem.Name = "filesToolStripMenuItem";
            filesToolStripMenuItem.Size = new System.Drawing.Size(42, 20);
            filesToolStripMenuItem.Text = "&Files";
            // 
            // mnuExit
            // 
            mnuExit.Name = "mnuExit";
            mnuExit.Size = new System.Drawing.Size(93, 22);
            mnuExit.Text = "&Exit";
            mnuExit.Click += new System.EventHandler(mnuExit_Click);
            // 
            // mnuTools
            // 
            mnuTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            mnuRDM,
            mnuCaptureDump,
            mnuFetchLogs,
            mnuRunTest,
            submitTestFilesToolStripMenuItem});
            mnuTools.Name = "mnuTools";
            mnuTools.Size = new System.Drawing.Size(46, 20);
            mnuTools.Text = "&Tools";
            mnuTools.DropDownOpening += new System.EventHandler(mnuTools_DropDownOpening);
            // 
            // mnuRDM
            // 
            mnuRDM.Name = "mnuRDM";
            mnuRDM.Size = new System.Drawing.Size(226, 22);
            mnuRDM.Text = "Start &Remote Debug Monitor";
            mnuRDM.Click += new System.EventHandler(mnuRDM_Click);
            // 
            // mnuCaptureDump
            // 
            mnuCaptureDump.Name = "mnuCaptureDump";
            mnuCaptureDump.Size = new System.Drawing.Size(226, 22);
            mnuCaptureDump.Text = "Capture &Debug Information";
            mnuCaptureDump.Click += new System.EventHandler(mnuCaptureDump_Click);
            // 
            // mnuFetchLogs
            // 
            mnuFetchLogs.Name = "mnuFetchLogs";
            mnuFetchLogs.Size = new System.Drawing.Size(226, 22);
            mnuFetchLogs.Text = "Collect &Logs";
            mnuFetchLogs.Click += new System.EventHandler(mnuFetchLogs_Click);
            // 
            // mnuRunTest
            // 
            mnuRunTest.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            mnuBuiltinTest,
            mnuCustomTest});
            mnuRunTest.Name = "mnuRunTest";
            mnuRunTest.Size = new System.Drawing.Size(226, 22);
            mnuRunTest.Text = "Run Test";
            // 
            // mnuBuiltinTest
            // 
            mnuBuiltinTest.Name = "mnuBuiltinTest";
            mnuBuiltinTest.Size = new System.Drawing.Size(139, 22);
            mnuBuiltinTest.Text = "Build In Test";
            mnuBuiltinTest.Click += new System.EventHandler(mnuBuiltinTest_Click);
            // 
            // mnuCustomTest
            // 
            mnuCustomTest.Name = "mnuCustomTest";
            mnuCustomTest.Size = new System.Drawing.Size(139, 22);
            mnuCustomTest.Text = "Custom Test";
            mnuCustomTest.Click += new System.EventHandler(mnuCustomTest_Click);
            // 
            // submitTestFilesToolStripMenuItem
            // 
            submitTestFilesToolStripMenuItem.Name = "submitTestFilesToolStripMenuItem";
            submitTestFilesToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            submitTestFilesToolStripMenuItem.Text = "&Contact Us";
            submitTestFilesToolStripMenuItem.Click += new System.EventHandler(submitTestFiles_Click);
            // 
            // mnuAbout
            // 
            mnuAbout.Name = "mnuAbout";
            mnuAbout.Size = new System.Drawing.Size(52, 20);
            mnuAbout.Text = "&About";
            mnuAbout.Click += new System.EventHandler(mnuAbout_Click);
            // 
            // txtLogs
            // 
            txtLogs.AcceptsReturn = true;
            txtLogs.Dock = System.Windows.Forms.DockStyle.Fill;
            txtLogs.Location = new System.Drawing.Point(0, 24);
            txtLogs.MaxLength = 0;
            txtLogs.Multiline = true;
            txtLogs.Name = "txtLogs";
            txtLogs.ReadOnly = true;
            txtLogs.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            txtLogs.Size = new System.Drawing.Size(800, 426);
            txtLogs.TabIndex = 4;
            txtLogs.WordWrap = false;
            // 
            // saveFileDialog1
            // 
            saveFileDialog1.DefaultExt = "eoddf";
            saveFileDialog1.Filter = "EO Debug Data Files|*.eoddf|All Files|*.*";
            saveFileDialog1.Title = "Save Debug Data File";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(txtLogs);
            this.Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "EO Debug Tools";
            Load += new System.EventHandler(MainForm_Load);
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
