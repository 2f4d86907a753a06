/*
 * Posts a byte array through WebClient while a small modal form is shown, and closes the form when
 * the upload completes. The upload starts in the Shown handler, and the completion handler stores
 * either the reply or the error in fields that SendMessage reads after ShowDialog returns.
 */
using System;
using System.Drawing;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace App.Internal
{
    /// <summary>
    /// Posts data to a URL while showing that it is sending; the user may cancel.
    /// </summary>
    public class SendMessageForm : Form
    {
        private WebClient client = new WebClient();
        private string reply;
        private Exception error;

        private SendMessageForm(string url, byte[] data)
        {
            Controls.Add(new Label { Text = "Sending message, please wait...", Location = new Point(12, 12), Size = new Size(260, 20) });
            var btnCancel = new Button { Text = "&Cancel", Location = new Point(197, 40), Size = new Size(75, 23) };
            // CancelAsync ends the upload with Cancelled set, so neither field is set and
            // SendMessage returns null.
            btnCancel.Click += delegate { client.CancelAsync(); };
            Controls.Add(btnCancel);
            ClientSize = new Size(284, 75);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Contact Us";
            client.UploadDataCompleted += delegate(object sender, UploadDataCompletedEventArgs e)
            {
                // A cancelled upload sets neither field, even if an error is also reported.
                if (e.Error != null && !e.Cancelled)
                    error = e.Error;
                else if (!e.Cancelled)
                    reply = Encoding.UTF8.GetString(e.Result);
                Close();
            };
            // Starting on Shown ensures the form is visible before the upload begins, so the
            // completion handler always has an open form to close.
            Shown += delegate { client.UploadDataAsync(new Uri(url), "POST", data); };
        }

        /// <summary>
        /// Returns the reply text, or null when the user cancels; a failed post throws.
        /// </summary>
        public static string SendMessage(IWin32Window owner, string url, byte[] data)
        {
            using (var form = new SendMessageForm(url, data))
            {
                form.ShowDialog(owner);
                form.client.Dispose();
                if (form.error != null)
                    throw form.error;
                return form.reply;
            }
        }
    }
}
