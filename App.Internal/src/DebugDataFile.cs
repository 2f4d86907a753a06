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
    internal static class YRPT
    {
        internal class DebugData
        {
            public readonly string Text;

            public DebugData(string text)
            {
                Text = text;
            }
        }

        internal class YRPTPackage
        {
            readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();

            public static YRPTPackage AddSnapshot(DebugData data)
            {
                var package = new YRPTPackage();
                package.Add("DebugData.txt", data.Text);
                return package;
            }

            public void Add(string name, string text)
            {
                entries.Add(new KeyValuePair<string, string>(name, text));
            }

            public void SaveAs(string path)
            {
                using (var archive = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
                    foreach (var entry in entries)
                        using (var writer = new StreamWriter(archive.CreateEntry(entry.Key).Open()))
                            writer.Write(entry.Value);
            }
        }
    }

    internal static class ntom
    {
        /// <summary>A captured debug session: xucs holds its debug data.</summary>
        internal class ntoo
        {
            public string xucs;
        }
    }

    internal static class bslu
    {
        /// <summary>
        /// Saves the captured data as a package to a file the user chooses, then offers to send it.
        /// </summary>
        public static void tebf(ntom.ntoo capture)
        {
            MainForm owner = Application.OpenForms.OfType<MainForm>().First();
            using (var dialog = new SaveFileDialog { DefaultExt = "eoddf", FileName = "DebugData.eoddf",
                Filter = "EO Debug Data Files|*.eoddf|All Files|*.*", Title = "Save Debug Data File" })
            {
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                    return;
                YRPT.YRPTPackage.AddSnapshot(new YRPT.DebugData(capture.xucs)).SaveAs(dialog.FileName);
                owner.PromptSendFile("Debug information", dialog.FileName);
            }
        }
    }
}
