/*
 * Lists test definitions in a checked list, lets the user start a run once at least one is
 * checked, and shows the run's result as packed Base64 text that can be copied.
 * TestRunnerForm_Load fills the list from TestDefinitions.All, and each check change schedules
 * UpdateRunButton through BeginInvoke. ResultDialogRunner holds the owner form and the chosen
 * tests, runs them in a modal progress dialog, then writes the encoded status text into the result
 * box and enables copy and send.
 */
using EO.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.IO.Compression;
using System.Xml.Serialization;

namespace App.Internal
{
    public partial class TestRunnerForm : Form
    {
        /// <summary>
        /// Owning main form, which ResultDialogRunner passes to the progress dialog.
        /// </summary>
        private MainForm mainForm;
        private Label testsLabel;
        private Label noteLabel;
        private Label resultLabel;
        private TextBox resultTextBox;
        private Button runButton;
        private Button copyButton;
        private Button sendButton;
        private Button closeButton;
        private CheckedListBox testsListBox;
        private IContainer components = null;

        public TestRunnerForm(MainForm owner)
        {
            mainForm = owner;
            InitializeComponent();
        }

        private void TestRunnerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void TestRunnerForm_Load(object sender, EventArgs e)
        {
            // The definition objects themselves become the items, so the list shows whatever their
            // ToString returns.
            TestDefinitions[] tests = TestDefinitions.All;
            testsListBox.Items.AddRange(tests);
        }

        private void testsListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before CheckedItems reflects the new state, so the count is read
            // after a deferred call instead of inside this handler.
            BeginInvoke(new VELTELIX.Base.Action(UpdateRunButton));
        }

        private void copyButton_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(resultTextBox.Text);
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and this guard skips
            // it unless something else fills it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Close has DialogResult.Cancel and is the form's CancelButton, so Escape or Close ends
        /// the form without a click handler.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(TestRunnerForm));
            testsLabel = new Label();
            noteLabel = new Label();
            resultLabel = new Label();
            resultTextBox = new TextBox();
            runButton = new Button();
            copyButton = new Button();
            sendButton = new Button();
            closeButton = new Button();
            testsListBox = new CheckedListBox();
            SuspendLayout();
            testsLabel.AutoSize = true;
            testsLabel.Location = new Point(12, 43);
            testsLabel.Name = "label1";
            testsLabel.Size = new Size(36, 13);
            testsLabel.TabIndex = 0;
            testsLabel.Text = "Tests:";
            noteLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            noteLabel.BackColor = SystemColors.Info;
            noteLabel.BorderStyle = BorderStyle.FixedSingle;
            noteLabel.Location = new Point(15, 12);
            noteLabel.Name = "label2";
            noteLabel.Padding = new System.Windows.Forms.Padding(2);
            noteLabel.Size = new Size(804, 23);
            noteLabel.TabIndex = 1;
            noteLabel.Text = "Note: please contact Fabrikam Software first on which test to run.";
            resultLabel.AutoSize = true;
            resultLabel.Location = new Point(280, 43);
            resultLabel.Name = "label3";
            resultLabel.Size = new Size(40, 13);
            resultLabel.TabIndex = 3;
            resultLabel.Text = "Result:";
            resultTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            resultTextBox.Location = new Point(283, 60);
            resultTextBox.Multiline = true;
            resultTextBox.Name = "txtResult";
            resultTextBox.ReadOnly = true;
            resultTextBox.ScrollBars = ScrollBars.Both;
            resultTextBox.Size = new Size(536, 407);
            resultTextBox.TabIndex = 4;
            resultTextBox.BackColor = SystemColors.Window;
            resultTextBox.Font = new Font("Consolas", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            runButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            runButton.Enabled = false;
            runButton.Location = new Point(324, 473);
            runButton.Name = "btnRun";
            runButton.Size = new Size(143, 23);
            runButton.TabIndex = 5;
            runButton.Text = "&Run Selected Test(s)";
            runButton.UseVisualStyleBackColor = true;
            copyButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            copyButton.Enabled = false;
            copyButton.Location = new Point(473, 473);
            copyButton.Name = "btnCopy";
            copyButton.Size = new Size(159, 23);
            copyButton.TabIndex = 6;
            copyButton.Text = "&Copy Result to Clipboard";
            copyButton.UseVisualStyleBackColor = true;
            sendButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            sendButton.Enabled = false;
            sendButton.Location = new Point(638, 473);
            sendButton.Name = "btnSend";
            sendButton.Size = new Size(100, 23);
            sendButton.TabIndex = 7;
            sendButton.Text = "&Send Result";
            sendButton.UseVisualStyleBackColor = true;
            closeButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            closeButton.DialogResult = DialogResult.Cancel;
            closeButton.Location = new Point(744, 473);
            closeButton.Name = "btnClose";
            closeButton.Size = new Size(75, 23);
            closeButton.TabIndex = 8;
            closeButton.Text = "Cl&ose";
            closeButton.UseVisualStyleBackColor = true;
            testsListBox.CheckOnClick = true;
            testsListBox.FormattingEnabled = true;
            testsListBox.IntegralHeight = false;
            testsListBox.Location = new Point(15, 60);
            testsListBox.Name = "lbTests";
            testsListBox.Size = new Size(262, 407);
            testsListBox.TabIndex = 3;
            runButton.Click += new EventHandler(runButton_Click);
            copyButton.Click += new EventHandler(copyButton_Click);
            sendButton.Click += new EventHandler(sendButton_Click);
            testsListBox.ItemCheck += new ItemCheckEventHandler(testsListBox_ItemCheck);
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = closeButton;
            ClientSize = new Size(831, 506);
            Controls.Add(testsListBox);
            Controls.Add(closeButton);
            Controls.Add(sendButton);
            Controls.Add(copyButton);
            Controls.Add(runButton);
            Controls.Add(resultTextBox);
            Controls.Add(resultLabel);
            Controls.Add(noteLabel);
            Controls.Add(testsLabel);
            Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
            Name = "TestForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Run Tests";
            FormClosing += new FormClosingEventHandler(TestRunnerForm_FormClosing);
            Load += new EventHandler(TestRunnerForm_Load);
            ResumeLayout(false);
            PerformLayout();
        }

        private void UpdateRunButton()
        {
            // At least one test must be checked before a run can start.
            runButton.Enabled = (testsListBox.CheckedItems.Count > 0);
        }

        /// <summary>
        /// Both fields must be set before ShowResults, which reads them without null checks.
        /// </summary>
        private sealed class ResultDialogRunner
        {
            public TestRunnerForm Owner;
            public List<TestCase> Tests;

            internal void ShowResults()
            {
                using (TestProgressForm progressForm = new TestProgressForm(this.Owner.mainForm, this.Tests.ToArray()))
                {
                    // ShowDialog blocks until the progress dialog closes, so StatusText is read
                    // only after the run ends.
                    progressForm.ShowDialog(this.Owner);
                    // The status text is packed into bytes before encoding, so the result box
                    // holds only Base64 text, never the raw status.
                    byte[] array = ResultPacker.Pack(progressForm.StatusText);
                    // InsertLineBreaks splits the encoded text every 76 characters, so the
                    // multiline box shows short lines that copy and paste as plain text.
                    string text = Convert.ToBase64String(array, Base64FormattingOptions.InsertLineBreaks);
                    this.Owner.resultTextBox.Text = text;
                    // Copy and send stay disabled until a first result has been shown.
                    this.Owner.copyButton.Enabled = true;
                    this.Owner.sendButton.Enabled = true;
                }
            }

            public ResultDialogRunner()
            {
            }
        }
    }
}
