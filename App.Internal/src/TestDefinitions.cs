/*
 * Defines a fixed catalogue of tests, each with a number, a name and a delegate that writes lines
 * to an IResultWriter. TestCase pairs a test with its arguments and catches its exceptions, so a
 * failing test writes a "Failed:" line instead of stopping the rest. TestProgressForm runs the
 * cases on a background thread and sends progress to the UI thread through BeginInvoke. All output
 * goes into one buffer, guarded by a lock, that StatusText returns. ResultPacker turns output into
 * gzipped XML, and the two partial forms run tests from a checked list or by number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using EO.Base;

namespace App.Internal
{
    public interface IResultWriter
    {
        void WriteInformation(string str);
    }

    /// <summary>
    /// The catalogue of tests: the built-in list, and custom tests found by number.
    /// </summary>
    public class TestDefinitions
    {
        /// <summary>
        /// Numbers are matched without regard to case by Find, so "ct2" finds the Runtime Log test.
        /// </summary>
        public static readonly TestDefinitions[] All =
        {
            new TestDefinitions("CT1", "System Information", delegate(string args, IResultWriter writer)
            {
                writer.WriteInformation("OS: " + Environment.OSVersion);
                // The Mono runtime is detected by whether the type "Mono.Runtime" can be found.
                writer.WriteInformation("CLR: " + Environment.Version + (Type.GetType("Mono.Runtime") != null ? " (Mono)" : ""));
                writer.WriteInformation("64-bit process: " + Environment.Is64BitProcess);
                writer.WriteInformation("Debug Tools: " + AppInfo.GetVersion(true));
            }),
            new TestDefinitions("CT2", "Runtime Log", delegate(string args, IResultWriter writer)
            {
                // Without arguments, the text ends in a new GUID written as 32 hex digits with no
                // hyphens, so the line written is unique and reading it back proves that this
                // write reached the log.
                string text = "Runtime log test " + (string.IsNullOrEmpty(args) ? Guid.NewGuid().ToString("N") : args);
                Logger.Write(text);
                writer.WriteInformation("Log file: " + Runtime.LogPath);
                writer.WriteInformation(Runtime.GetLogs().Contains(text) ? "Read back: " + text : "Not found in the log: " + text);
            }),
        };

        public readonly string Number;
        public readonly string Name;
        readonly Action<string, IResultWriter> run;

        /// <summary>
        /// Private, so All is the only source of definitions.
        /// </summary>
        TestDefinitions(string number, string name, Action<string, IResultWriter> run)
        {
            Number = number;
            Name = name;
            this.run = run;
        }

        /// <summary>The test with that number, or null.</summary>
        public static TestDefinitions Find(string number)
        {
            // Returns null when no number matches, including when number is null.
            return All.FirstOrDefault(test => string.Equals(test.Number, number, StringComparison.OrdinalIgnoreCase));
        }

        public void Run(string args, IResultWriter writer)
        {
            run(args, writer);
        }

        public override string ToString()
        {
            return Number + " " + Name;
        }
    }

    /// <summary>One run of a test with its arguments.</summary>
    public class TestCase
    {
        public readonly TestDefinitions Definition;
        public readonly string Arguments;

        public TestCase(TestDefinitions definition, string arguments)
        {
            Definition = definition;
            Arguments = arguments;
        }

        /// <summary>Runs the test, writing a header, its output and any error.</summary>
        public void Run(IResultWriter writer)
        {
            // The header uses ToString, giving for example "== CT1 System Information ==".
            writer.WriteInformation("== " + Definition + " ==");
            try
            {
                Definition.Run(Arguments, writer);
            }
            catch (Exception ex)
            {
                writer.WriteInformation("Failed: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Runs the tests with a progress bar; StatusText holds their output afterwards.
    /// </summary>
    public class TestProgressForm : Form, IResultWriter
    {
        private MainForm mainForm;
        private TestCase[] tests;
        /// <summary>
        /// Written by the worker thread and read through StatusText, so every access takes a lock
        /// on this builder.
        /// </summary>
        private StringBuilder output = new StringBuilder();
        private Label lblStatus;
        private ProgressBar progressBar;

        public TestProgressForm(MainForm owner, TestCase[] tests)
        {
            mainForm = owner;
            this.tests = tests;
            lblStatus = new Label { Location = new Point(12, 9), Size = new Size(360, 20) };
            // Value is set to the index of the test about to run, so three tests show 0, 1 and 2
            // on a bar whose Maximum is 3.
            progressBar = new ProgressBar { Location = new Point(12, 32), Size = new Size(360, 20), Maximum = tests.Length };
            ClientSize = new Size(384, 64);
            Controls.Add(lblStatus);
            Controls.Add(progressBar);
            // Without a control box the user cannot close the form; it closes itself after the
            // last test.
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Running Tests";
        }

        public string StatusText
        {
            get { lock (output) return output.ToString(); }
        }

        void IResultWriter.WriteInformation(string str)
        {
            lock (output)
                output.AppendLine(str);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Running tests off the UI thread keeps the form painting; IsBackground stops the
            // thread from keeping the process alive.
            new Thread(delegate()
            {
                for (int i = 0; i < tests.Length; i++)
                {
                    // The delegate runs later on the UI thread, and a for loop shares one i among
                    // closures, so each update copies the current value first.
                    int index = i;
                    BeginInvoke(new Action(delegate { lblStatus.Text = "Running " + tests[index].Definition; progressBar.Value = index; }));
                    tests[i].Run(this);
                }
                // Queued after every progress update, so the form closes only after all of them
                // have run.
                BeginInvoke(new Action(Close));
            }) { IsBackground = true }.Start();
        }
    }

    /// <summary>
    /// Packs a test result: the XML of the result and this machine's details, gzipped.
    /// </summary>
    public static class ResultPacker
    {
        /// <summary>
        /// The type and its fields are public because XmlSerializer only handles public types and
        /// members.
        /// </summary>
        public class TestResult
        {
            public string Machine;
            public DateTime Time;
            public string Output;
        }

        public static byte[] Pack(string output)
        {
            var result = new TestResult { Machine = Environment.MachineName, Time = DateTime.UtcNow, Output = output };
            var stream = new MemoryStream();
            // The GZipStream must be disposed before ToArray so its final compressed block is
            // written; ToArray still works on the closed MemoryStream.
            using (var zip = new GZipStream(stream, CompressionMode.Compress))
                new XmlSerializer(typeof(TestResult)).Serialize(zip, result);
            return stream.ToArray();
        }
    }

    public partial class TestRunnerForm
    {
        private void runButton_Click(object sender, EventArgs e)
        {
            new ResultDialogRunner
            {
                Owner = this,
                Tests = testsListBox.CheckedItems.Cast<TestDefinitions>().Select(test => new TestCase(test, null)).ToList()
            }.ShowResults();
        }

        private void sendButton_Click(object sender, EventArgs e)
        {
            // Opens the contact form with the result text as its message and no attachment.
            ContactForm.ShowContactForm(this, resultTextBox.Text, null);
        }
    }

    public partial class CustomTestForm
    {
        private void run()
        {
            TestDefinitions test = TestDefinitions.Find(testNo);
            if (test == null)
            {
                writeLine("Unknown test number: " + testNo);
                return;
            }
            IResultWriter writer = this;
            // With a non-empty testName, a "Run by:" line is written before the test's header.
            if (testName.Length > 0)
                writer.WriteInformation("Run by: " + testName);
            new TestCase(test, args).Run(writer);
            writeLine("Test completed.");
        }
    }
}
