/*
 * Collects a test number, arguments and an optional name, then runs the test on a background
 * thread while the form shows its output. btnStart_Click checks and stores the inputs, disables
 * them and starts a thread on run. Output reaches the read-only result box through
 * WriteInformation or writeLine, which both post to the UI thread with BeginInvoke. The thread
 * field acts as the busy flag: it is set on start, cleared only inside writeLine's posted action,
 * and checked by the FormClosing and Escape handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace App.Internal {
    public partial class CustomTestForm : Form , IResultWriter {
        /// <summary>
        /// Trimmed copies of the inputs, taken on Start so that code running off the UI thread need
        /// not read the controls.
        /// </summary>
        private string testNo;
        private string args;
        private string testName;
        private Thread thread;

        private Label label1;
        private TextBox txtTestNo;
        private Label label2;
        private Button btnStart;
        private TextBox txtResult;
        private Label label3;
        private TextBox txtArgs;
        private Label label4;
        private TextBox txtName;
        private IContainer components = null;

        public CustomTestForm() {
            InitializeComponent();
        }

        private void btnStart_Click( object sender , EventArgs e ) {
            // Upper-casing lets "ct" typed in lower case pass the prefix check.
            string testNo = this.txtTestNo.Text.Trim().ToUpper() ;
            // For example, " ct42 " becomes "CT42" and passes, while "42" or blank input is
            // rejected and no thread starts.
            if ( string.IsNullOrEmpty( testNo ) || ! testNo.StartsWith( "CT" ) ) {
                MessageBox.Show( "Please enter a valid test number." ) ;
                return;
            }

            this.testNo = testNo;
            this.testName = this.txtName.Text.Trim();
            this.args = this.txtArgs.Text.Trim();

            // Inputs stay disabled while the thread is set, so a second test cannot start.
            this.txtTestNo.Enabled = false;
            this.txtArgs.Enabled = false;
            this.txtName.Enabled = false;
            this.btnStart.Enabled = false;
            this.txtResult.Clear();

            // The fields above are assigned before Start, so they are set before the thread
            // begins.
            this.thread = new Thread(new ThreadStart(this.run));
            this.thread.Start();
        }

        void IResultWriter.WriteInformation(string str)
        {
            // Called from the worker thread, so the append must be posted to the UI thread.
            this.BeginInvoke(new Action(() =>
            {
                // The newline is added inside the posted action, so each call adds its own line.
                str += Environment.NewLine ;
                this.txtResult.AppendText(str);
            })) ;
        }

        private void writeLine(string text)
        {
            // Marshals to the UI thread because controls may only be touched there. Re-enables the
            // inputs; a null text appends nothing.
            this.BeginInvoke(new Action(() =>
            {
                this.txtTestNo.Enabled = true;
                this.txtArgs.Enabled = true;
                this.txtName.Enabled = true;
                this.btnStart.Enabled = true;
                if (text != null)
                {
                    text += Environment.NewLine;
                    this.txtResult.AppendText(text);
                }
                // Clearing the thread here, on the UI thread, is what lets FormClosing and Escape
                // close the form again.
                this.thread = null;
            }));
        }

        private void CustomTestForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.thread != null) {
                MessageBox.Show("The test is still running.");
                // Cancelling keeps the form open, so the running thread and the controls it posts
                // to remain in use.
                e.Cancel = true;
            }
        }

        private void CustomTestForm_KeyDown(object sender, KeyEventArgs e)
        {
            Keys key = e.KeyCode ;
            if ( key == Keys.Escape ) {
                // Escape is ignored silently during a test rather than showing the FormClosing
                // message.
                if (this.thread != null)
                    return;
                this.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The tab order runs test number, arguments, name, result, then Start. KeyPreview, set
        /// below, sends Escape to CustomTestForm_KeyDown before the focused control handles it.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CustomTestForm));
            this.label1 = new Label();
            this.txtTestNo = new TextBox();
            this.label2 = new Label();
            this.btnStart = new Button();
            this.txtResult = new TextBox();
            this.label3 = new Label();
            this.txtArgs = new TextBox();
            this.label4 = new Label();
            this.txtName = new TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(15, 62);
            this.label1.Name = "label1";
            this.label1.Size = new Size(71, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Test Number:";
            // 
            // txtTestNo
            // 
            this.txtTestNo.Location = new Point(87, 59);
            this.txtTestNo.Name = "txtTestNo";
            this.txtTestNo.Size = new Size(166, 20);
            this.txtTestNo.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.label2.BackColor = SystemColors.Info;
            this.label2.BorderStyle = BorderStyle.FixedSingle;
            this.label2.Location = new Point(12, 9);
            this.label2.Name = "label2";
            this.label2.Padding = new Padding(2);
            this.label2.Size = new Size(465, 45);
            this.label2.TabIndex = 2;
            this.label2.Text = "Note: please contact Fabrikam support for test number and argument. You can also optionally enter your name that will help the support to associate this test result to you.";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // btnStart
            // 
            this.btnStart.Location = new Point(402, 57);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new Size(75, 23);
            this.btnStart.TabIndex = 5;
            this.btnStart.Text = "&Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new EventHandler(this.btnStart_Click);
            // 
            // txtResult
            // 
            this.txtResult.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtResult.Location = new Point(15, 148);
            this.txtResult.Multiline = true;
            this.txtResult.Name = "txtResult";
            this.txtResult.ReadOnly = true;
            this.txtResult.ScrollBars = ScrollBars.Both;
            this.txtResult.Size = new Size(462, 265);
            this.txtResult.TabIndex = 4;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(15, 92);
            this.label3.Name = "label3";
            this.label3.Size = new Size(60, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Arguments:";
            // 
            // txtArgs
            // 
            this.txtArgs.Location = new Point(87, 89);
            this.txtArgs.Name = "txtArgs";
            this.txtArgs.Size = new Size(390, 20);
            this.txtArgs.TabIndex = 2;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(15, 120);
            this.label4.Name = "label4";
            this.label4.Size = new Size(63, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "Your Name:";
            // 
            // txtName
            // 
            this.txtName.Location = new Point(87, 116);
            this.txtName.Name = "txtName";
            this.txtName.Size = new Size(166, 20);
            this.txtName.TabIndex = 3;
            // 
            // CustomTestForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(489, 421);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtArgs);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtResult);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtTestNo);
            this.Controls.Add(this.label1);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomTestForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Custom Test";
            this.FormClosing += new FormClosingEventHandler(this.CustomTestForm_FormClosing);
            this.KeyDown += new KeyEventHandler(this.CustomTestForm_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
