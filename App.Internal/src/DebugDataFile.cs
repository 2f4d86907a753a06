/*
 * Builds a debug data package, a zip archive of named text entries, from captured session data and
 * saves it where the user chooses. Package keeps name and text pairs in the order they were added,
 * and SaveAs writes each pair as its own zip entry. DebugCaptureSaver ties the steps together: it
 * asks for a path, wraps Session.Data in a one-entry package, saves it and then lets the main form
 * offer to send the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace App.Internal
{
    /// <summary>
    /// The debug data package (.eoddf): a zip archive of named text entries.
    /// </summary>
    internal static class DebugDataFile
    {
        internal class DebugData
        {
            public readonly string Text;

            public DebugData(string text)
            {
                Text = text;
            }
        }

        internal class Package
        {
            /// <summary>
            /// Keeps insertion order; adding a name twice keeps both pairs.
            /// </summary>
            readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();

            /// <summary>
            /// Returns a new package whose single entry is "DebugData.txt" holding the captured
            /// text.
            /// </summary>
            public static Package AddSnapshot(DebugData data)
            {
                var package = new Package();
                package.Add("DebugData.txt", data.Text);
                return package;
            }

            public void Add(string name, string text)
            {
                entries.Add(new KeyValuePair<string, string>(name, text));
            }

            public void SaveAs(string path)
            {
                // File.Create replaces any existing file; each writer is disposed before the next
                // CreateEntry, which Create mode requires because only one entry may be open at a
                // time.
                using (var archive = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
                    foreach (var entry in entries)
                        using (var writer = new StreamWriter(archive.CreateEntry(entry.Key).Open()))
                            writer.Write(entry.Value);
            }
        }
    }

    internal static class DebugCapture
    {
        /// <summary>A captured debug session: Data holds its debug data.</summary>
        internal class Session
        {
            public string Data;
        }
    }

    internal static class DebugCaptureSaver
    {
        /// <summary>
        /// Saves the captured data as a package to a file the user chooses, then offers to send it.
        /// </summary>
        public static void Save(DebugCapture.Session capture)
        {
            // First throws if no MainForm is open.
            MainForm owner = Application.OpenForms.OfType<MainForm>().First();
            using (var dialog = new SaveFileDialog { DefaultExt = "eoddf", FileName = "DebugData.eoddf",
                Filter = "EO Debug Data Files|*.eoddf|All Files|*.*", Title = "Save Debug Data File" })
            {
                // Cancelling the dialog writes nothing and offers nothing.
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                    return;
                DebugDataFile.Package.AddSnapshot(new DebugDataFile.DebugData(capture.Data)).SaveAs(dialog.FileName);
                owner.PromptSendFile("Debug information", dialog.FileName);
            }
        }
    }
}
