/*
 * Shows a fixed-size modal window with one centred message while a callback runs on a thread-pool
 * thread, then reports whether it finished. Execute blocks in ShowDialog. OnShown queues the
 * callback. The worker stores any exception in the error field and asks the UI thread to close the
 * window. Only after ShowDialog returns does Execute read that field, so the worker's write always
 * comes before the read.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace AssemblyCache.Internal
{
    /// <summary>
    /// Shows a message while a callback runs off the UI thread.
    /// </summary>
    public class ProgressDialog : Form
    {
        Action<Object> callback;
        /// <summary>
        /// Written only by the worker thread; read by Execute once the dialog has closed.
        /// </summary>
        Exception error;

        ProgressDialog(String title, String message, Action<Object> callback)
        {
            this.callback = callback;
            Text = title;
            ClientSize = new Size(360, 60);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }

        /// <summary>
        /// Returns true when the callback finished; when it threw, shows the error and returns false.
        /// </summary>
        public static bool Execute(IWin32Window owner, String title, String message, Action<Object> callback)
        {
            using (ProgressDialog dialog = new ProgressDialog(title, message, callback))
            {
                dialog.ShowDialog(owner);
                // Null means the callback returned normally, so the caller gets true without any
                // message.
                if (dialog.error == null)
                    return true;
                MessageBox.Show(owner, dialog.error.Message, title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Queued here rather than in the constructor, so the window and its handle exist
            // before the worker calls BeginInvoke.
            ThreadPool.QueueUserWorkItem(delegate (Object state)
            {
                try
                {
                    callback(state);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                // Runs whether or not the callback threw, so the dialog always closes; Close has
                // to run on the UI thread.
                BeginInvoke(new MethodInvoker(Close));
            });
        }
    }
}
