/*
 * Lists a fixed set of candidate DLLs, optionally narrowed to given file names, and lets a
 * WinForms checked list show and change whether each one is in the GAC. Initialize reads the
 * installed .NET runtimes from the registry and fills the runtime combo box. BeginRefresh and
 * PopulateList then list the items selectable for the chosen runtime and check the installed ones,
 * and ApplyGacChanges reads the user's checks and commits them inside a progress dialog. Every
 * query or change runs a helper tool copied from embedded resources into a fresh temp folder,
 * taking the Net20 or Net40 copy according to UseNet20, which reads the shared forceNet40 and
 * selectedRuntime fields.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Text;
using Microsoft.Win32;

namespace AssemblyCache.Internal
{
    public class GacInstaller
    {
        bool hasNet20;
        bool hasNet40;
        /// <summary>
        /// While true, UseNet20 returns false; the per-item loops set it from the current item and
        /// reset it to false afterwards.
        /// </summary>
        bool forceNet40;
        string baseDirectory;
        /// <summary>
        /// Held true while Initialize sets the combo's index, so any BeginRefresh call made during
        /// that returns at once; BeginRefresh also sets it to block re-entry.
        /// </summary>
        bool refreshing;
        ComboBox runtimeComboBox;
        /// <summary>
        /// Combo index read by BeginRefresh, null before then; index 0 is the 2.0 entry when 2.0
        /// was detected, otherwise the 4.0 entry.
        /// </summary>
        int? selectedRuntime;
        CheckedListBox assemblyListBox;
        AssemblyItem[] items;
        const String Title = "GAC Tools";
        public GacInstaller(String directory, String[] fileNames)
        {
            // This must come before the candidates are built, because each item combines
            // baseDirectory with its file name in its constructor.
            baseDirectory = directory ?? Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            List<AssemblyItem> list = new List<AssemblyItem>();
            // The second argument marks the item as WPF, which changes both its runtime choice and
            // whether it is listed.
            ManagedAssemblyItem[] candidates = new ManagedAssemblyItem[]
        {
          new ManagedAssemblyItem(this, false, "VELTELIX.Base.dll"),
          new ManagedAssemblyItem(this, false, "VELTELIX.Pdf.dll"),
          new ManagedAssemblyItem(this, false, "VELTELIX.Pdf.Mvc.dll"),
          new ManagedAssemblyItem(this, false, "VELTELIX.Pdf.Wpf.dll"),
          new ManagedAssemblyItem(this, false, "VELTELIX.Web.dll"),
          new ManagedAssemblyItem(this, false, "VELTELIX.Web.Design.dll"),
          new ManagedAssemblyItem(this, true, "VELTELIX.Wpf.dll"),
          new ManagedAssemblyItem(this, false, "VELTELIX.WebEngine.dll"),
          new ManagedAssemblyItem(this, false, "VELTELIX.WebBrowser.dll"),
          new ManagedAssemblyItem(this, false, "VELTELIX.WebBrowser.Wpf.dll"),
        };
            int i = 0;
            while (i < candidates.Length)
            {
                ManagedAssemblyItem candidate = candidates[i];
                // A null array keeps every candidate; otherwise a candidate is kept when any name
                // matches case-insensitively, and the break adds it once even if the name is
                // repeated, e.g. "a.dll" and "A.DLL". Order follows the candidates, not fileNames.
                if (fileNames == null)
                {
                    list.Add(candidate);
                }
                else
                {
                    int j = 0;
                    while (j < fileNames.Length)
                    {
                        if (string.Compare(fileNames[j], candidate.FileName, true) == 0)
                        {
                            list.Add(candidate);
                            break;
                        }
                        j++;
                    }
                }
                i++;
            }
            items = list.ToArray();
        }
        bool HasNoRuntimeSelector()
        {
            return runtimeComboBox == null;
        }
        /// <summary>
        /// Returns false after an error box when no runtime was found; otherwise returns true after
        /// refreshing the state.
        /// </summary>
        public bool Initialize(ComboBox comboBox, CheckedListBox listBox)
        {
            runtimeComboBox = comboBox;
            assemblyListBox = listBox;
            refreshing = true;
            DetectRuntimes();
            if (!hasNet20 && !hasNet40)
            {
                ShowError("No supported .NET version detected.");
                return false;
            }
            // Picks the first entry, so with both runtimes present 2.0 starts as the selected
            // runtime.
            if (!HasNoRuntimeSelector())
            {
                comboBox.SelectedIndex = 0;
            }
            refreshing = false;
            // With a combo the list box is rebuilt; without one the list box is left untouched and
            // only each item's isChecked is refreshed.
            if (!HasNoRuntimeSelector())
            {
                BeginRefresh();
            }
            else
            {
                try
                {
                    int i = 0;
                    while (i < items.Length)
                    {
                        ManagedAssemblyItem item = (ManagedAssemblyItem)items[i];
                        // WPF items are always queried against 4.0. An item that throws shows its
                        // error and the loop goes on with the next one.
                        forceNet40 = item.IsWpf;
                        RunSafe(delegate (Object state) { item.RefreshChecked(); });
                        i++;
                    }
                }
                catch
                {
                }
                forceNet40 = false;
            }
            return true;
        }
        /// <summary>
        /// Sets the runtime flags from the subkey names under the NDP key: e.g. "v2.0.50727" sets
        /// hasNet20, "v4" or "v4.0" sets hasNet40, and "v3.5" sets neither. The 2.0 entry is added
        /// before the 4.0 entry, which fixes the index meaning used by UseNet20.
        /// </summary>
        void DetectRuntimes()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\");
            using (key)
            {
                String[] names = key.GetSubKeyNames();
                int i = 0;
                while (i < names.Length)
                {
                    String name = names[i];
                    if (name.StartsWith("v2.0.")) hasNet20 = true;
                    if (name.StartsWith("v4"))
                    {
                        hasNet40 = true;
                    }
                    i++;
                }
            }
            if (runtimeComboBox == null)
            {
                return;
            }
            runtimeComboBox.Items.Clear();
            if (hasNet20)
            {
                runtimeComboBox.Items.Add(".NET 2.0 Runtime (2.0, 3.0, 3.5)");
            }
            if (hasNet40)
            {
                runtimeComboBox.Items.Add(".NET 4.0 Runtime (4.0, 4.5)");
            }
        }
        /// <summary>
        /// True only when no WPF override is active, no runtime other than index 0 is selected, and
        /// 2.0 exists. Example: both runtimes and index 1 selected gives false; only 4.0 present
        /// and index 0 selected gives false through hasNet20.
        /// </summary>
        bool UseNet20
        {
            get
            {
                if (forceNet40)
                    return false;
                if (selectedRuntime != null && selectedRuntime.Value != 0)
                    return false;
                return hasNet20;
            }
        }
        /// <summary>
        /// Copies the combo's current index into selectedRuntime before listing, so UseNet20
        /// follows the user's choice from here on.
        /// </summary>
        public void BeginRefresh()
        {
            if (refreshing) return;
            refreshing = true;
            if (runtimeComboBox != null)
            {
                selectedRuntime = runtimeComboBox.SelectedIndex;
            }
            RunSafe(PopulateList);
            refreshing = false;
        }
        public void ShowError(String message)
        {
            MessageBox.Show(message, Title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        public void ShowError(Exception error)
        {
            ShowError(error.Message);
        }
        public void ShowInfo(String message)
        {
            MessageBox.Show(message, Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        /// <summary>
        /// Passes a null state, shows any exception's message in an error box and returns normally,
        /// so callers carry on after a failure.
        /// </summary>
        void RunSafe(Action<Object> action)
        {
            try
            {
                action(null);
            }
            catch (Exception error)
            {
                ShowError(error);
            }
        }
        /// <summary>
        /// Copies every row's checkbox into its item's pendingChecked before the dialog starts, so
        /// the commit action reads only the items and not the list box. WPF rows are shown only
        /// when UseNet20 is false, so they are committed with the 4.0 tool here too.
        /// </summary>
        public void ApplyGacChanges(IWin32Window owner)
        {
            RunSafe(delegate (Object state)
            {
                AssemblyItem[] changedItems = new AssemblyItem[assemblyListBox.Items.Count];
                int i = 0;
                while (i < assemblyListBox.Items.Count)
                {
                    AssemblyItem item = (AssemblyItem)assemblyListBox.Items[i];
                    changedItems[i] = item;
                    item.ReadCheckedState(assemblyListBox, i);
                    i++;
                }
                // A false result from the dialog skips the success message; items whose wished
                // state equals their known state run no tool during the commit.
                if (!ProgressDialog.Execute(owner, Title,
                    "Please wait while GAC is being updated...",
                    delegate (Object progressState)
                    {
                        int j = 0;
                        while (j < changedItems.Length)
                        {
                            changedItems[j].CommitChecked();
                            j++;
                        }
                    }))
                {
                    return;
                }
                ShowInfo("Successfully added/removed the DLL(s) to/from the GAC.");
            });
        }
        /// <summary>
        /// Installs or removes every listed file whose file exists. Unlike ApplyGacChanges, it does
        /// not depend on the list box contents.
        /// </summary>
        public void SetAllChecked(bool isChecked)
        {
            try
            {
                int i = 0;
                while (i < items.Length)
                {
                    ManagedAssemblyItem item = (ManagedAssemblyItem)items[i];
                    // Same per-item override as in Initialize, so a WPF item is installed or
                    // removed with the 4.0 tool. As in the list, only files present are set, and a
                    // failing item shows its error and the loop goes on.
                    forceNet40 = item.IsWpf;
                    if (File.Exists(item.FullPath))
                        RunSafe(delegate (Object state) { item.SetChecked(isChecked); });
                    i++;
                }
            }
            catch
            {
            }
            forceNet40 = false;
        }
        /// <summary>
        /// Works in two passes. The first adds each item that can be selected and whose file
        /// exists. The second queries the GAC for each added row and sets its check by index, so
        /// index i always matches the i-th added item.
        /// </summary>
        void PopulateList(Object state)
        {
            assemblyListBox.Items.Clear();
            int i = 0;
            while (i < items.Length)
            {
                AssemblyItem item = items[i];
                if (item.CanSelect() && File.Exists(item.FullPath))
                {
                    assemblyListBox.Items.Add(item);
                }
                i++;
            }
            int index = 0;
            while (index < assemblyListBox.Items.Count)
            {
                ((AssemblyItem)assemblyListBox.Items[index]).DisplayState(assemblyListBox, index);
                index++;
            }
        }
        /// <summary>
        /// isChecked holds the last known GAC state and pendingChecked the user's wish captured by
        /// ReadCheckedState. CommitChecked applies the wish through SetChecked, which runs a tool
        /// only when the two differ.
        /// </summary>
        abstract class AssemblyItem
        {
            GacInstaller owner;
            String fileName;
            String fullPath;
            protected bool isChecked;
            bool pendingChecked;
            public AssemblyItem(GacInstaller owner, String fileName)
            {
                this.owner = owner;
                this.fileName = fileName;
                fullPath = Path.Combine(owner.baseDirectory, this.fileName);
            }
            public GacInstaller Owner
            {
                get { return owner; }
            }
            public String FileName
            {
                get { return fileName; }
            }
            public String FullPath
            {
                get { return fullPath; }
            }
            public virtual bool CanSelect()
            {
                return true;
            }
            public void RefreshChecked()
            {
                isChecked = QueryInstalled();
            }
            /// <summary>
            /// Queries the GAC again before setting the check, so the row shows the current state
            /// rather than a cached one.
            /// </summary>
            public void DisplayState(CheckedListBox listBox, int index)
            {
                RefreshChecked();
                listBox.SetItemChecked(index, isChecked);
            }
            public void ReadCheckedState(CheckedListBox listBox, int index)
            {
                pendingChecked = listBox.GetItemChecked(index);
            }
            public void CommitChecked()
            {
                SetChecked(pendingChecked);
            }
            /// <summary>
            /// isChecked is updated only after SetInstalled returns, so the cached state changes
            /// only after the tool has run.
            /// </summary>
            public void SetChecked(bool value)
            {
                if (value == isChecked)
                {
                    return;
                }
                SetInstalled(value);
                isChecked = value;
            }
            /// <summary>
            /// The list box shows this text as the row label.
            /// </summary>
            public override string ToString()
            {
                return fileName;
            }
            protected abstract bool QueryInstalled();
            protected abstract void SetInstalled(bool installed);
        }
        class ManagedAssemblyItem : AssemblyItem
        {
            bool isWpf;
            AssemblyName assemblyName;
            public ManagedAssemblyItem(GacInstaller owner, bool isWpf, String fileName)
              : base(owner, fileName)
            {
                this.isWpf = isWpf;
            }
            public bool IsWpf
            {
                get
                {
                    return isWpf;
                }
            }
            /// <summary>
            /// With UseNet20 true only non-WPF items are listed. With UseNet20 false and 2.0
            /// present only WPF items are listed, and with only 4.0 present every item is listed.
            /// Example: both runtimes with 4.0 selected lists just the WPF item.
            /// </summary>
            public override bool CanSelect()
            {
                if (Owner.UseNet20) return !isWpf;
                return isWpf || !Owner.hasNet20;
            }
            protected override bool QueryInstalled()
            {
                // The name is read once and then cached for later queries, whichever runtime is
                // active then; a null result is not cached, so the next query tries to read it
                // again.
                if (assemblyName == null)
                {
                    assemblyName = GacUtilRunner.ReadAssemblyName(FullPath, Owner.UseNet20);
                }
                return GacUtilRunner.IsInGac(assemblyName, Owner.UseNet20);
            }
            protected override void SetInstalled(bool installed)
            {
                // A tool that reports failure throws, so isChecked keeps the old state.
                if (installed)
                {
                    if (!GacUtilRunner.InstallToGac(FullPath, Owner.UseNet20))
                        throw new Exception("Failed to add " + FileName + " to the GAC.");
                }
                else
                {
                    if (!GacUtilRunner.UninstallFromGac(FullPath, Owner.UseNet20))
                        throw new Exception("Failed to remove " + FileName + " from the GAC.");
                }
            }
        }
        class GacUtilRunner
        {
            public static AssemblyName ReadAssemblyName(String path, bool useNet20)
            {
                // Runs the tool on the quoted path and parses the trimmed output as an assembly
                // display name; output that does not parse yields null.
                String output = RunTool(
                  "GetAssVersion", String.Format("\"{0}\"", path), useNet20);
                output = output.Trim();
                try
                {
                    return new AssemblyName(output);
                }
                catch
                {
                    return null;
                }
            }
            public static bool IsInGac(AssemblyName name, bool useNet20)
            {
                // A file whose name could not be read is not in the GAC.
                if (name == null) return false;
                // The full display name is passed so the /l lookup matches this exact assembly
                // identity.
                String displayName = name.ToString();
                return RunGacUtil(String.Format("/l \"{0}\"", displayName), useNet20);
            }
            public static bool InstallToGac(String path, bool useNet20)
            {
                return RunGacUtil(String.Format("/i \"{0}\"", path), useNet20);
            }
            public static bool UninstallFromGac(String path, bool useNet20)
            {
                return RunGacUtil(String.Format("/u \"{0}\"", path), useNet20);
            }
            /// <summary>
            /// Success means the trimmed standard output is exactly "true"; any other text counts
            /// as failure.
            /// </summary>
            static bool RunGacUtil(String arguments, bool useNet20)
            {
                return RunTool("gacutil", arguments, useNet20).Trim() == "true";
            }
            /// <summary>
            /// Each call works in its own new folder, named from the temp path plus a GUID, and
            /// deletes it afterwards, ignoring delete errors. Any text on standard error, including
            /// the exit-code line added by RunProcess, raises an exception instead of returning
            /// output.
            /// </summary>
            static String RunTool(String toolName, String arguments, bool useNet20)
            {
                String exePath;
                String tempPath = Path.GetTempPath();
                String workDirectory = tempPath + Guid.NewGuid().ToString();
                Directory.CreateDirectory(workDirectory);
                String result;
                try
                {
                    String folder = useNet20 ? "Net20" : "Net40";
                    exePath = Path.Combine(workDirectory, toolName + ".exe");
                    // The config resource is named after its folder but saved as
                    // toolName.exe.config, the name the .NET runtime looks for beside an
                    // executable.
                    ExtractResource(folder + "." + folder + ".exe.config",
                      Path.Combine(workDirectory, toolName + ".exe.config"));
                    ExtractResource(folder + "." + toolName + ".exe", exePath);
                    StringBuilder outputText = new StringBuilder();
                    TextWriter output = new StringWriter(outputText);
                    StringBuilder errorText = new StringBuilder();
                    TextWriter error = new StringWriter(errorText);
                    RunProcess(exePath, arguments, workDirectory, output, error);
                    output.Flush();
                    error.Flush();
                    if (errorText.Length > 0)
                    {
                        throw new Exception("Failed to run " + toolName + ".exe. Error message:" +
                          errorText.ToString());
                    }
                    result = outputText.ToString();
                }
                finally
                {
                    try
                    {
                        Directory.Delete(workDirectory, true);
                    }
                    catch
                    {
                    }
                }
                return result;
            }
            static void DeleteFile(String path)
            {
                try
                {
                    File.Delete(path);
                }
                catch
                {
                }
            }
            /// <summary>
            /// Resource names get the "GacTools." prefix; the whole stream is read into one buffer
            /// sized to its length and written out as the target file.
            /// </summary>
            static void ExtractResource(String resourceName, String targetPath)
            {
                using Stream stream = typeof(GacToolsForm).Assembly.GetManifestResourceStream("GacTools." + resourceName);
                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);
                File.WriteAllBytes(targetPath, data);
            }
            /// <summary>
            /// Standard output is always redirected, and standard error unless the file name
            /// contains "ildasm.exe". Both streams are drained at the same time on asynchronous
            /// delegate calls, so neither pipe can fill up and stall the child. The method waits
            /// for the process to exit and then for each reader, and only then appends a non-zero
            /// exit code to the error writer.
            /// </summary>
            static void RunProcess(String fileName, String arguments, String workingDirectory, TextWriter output, TextWriter error)
            {
                using Process process = new Process();
                bool redirectError = (fileName.ToLower().IndexOf("ildasm.exe") < 0);
                process.StartInfo.FileName = fileName;
                process.StartInfo.WorkingDirectory = workingDirectory;
                process.StartInfo.Arguments = arguments;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = redirectError;
                process.StartInfo.UseShellExecute = false;
                process.Start();
                IAsyncResult outputResult = new OutputReader(ReadOutput).BeginInvoke(process,
                  process.StandardOutput, output, null, null);
                IAsyncResult errorResult = null;
                if (redirectError)
                {
                    errorResult = new OutputReader(ReadOutput).BeginInvoke(process,
                      process.StandardError, error, null, null);
                }
                process.WaitForExit();
                outputResult.AsyncWaitHandle.WaitOne();
                if (errorResult != null)
                {
                    errorResult.AsyncWaitHandle.WaitOne();
                }
                if (process.ExitCode != 0)
                {
                    error.WriteLine("Exit code: {0}.", process.ExitCode);
                }
            }
            /// <summary>
            /// Copies lines until the stream ends or until more than one second has passed since
            /// the loop first saw the process had exited. The time check runs before each ReadLine,
            /// so it cannot cut short a read that is already blocking.
            /// </summary>
            static void ReadOutput(Process process, StreamReader reader, TextWriter writer)
            {
                DateTime exitTime = DateTime.MaxValue;
                for (; ; )
                {
                    DateTime now = DateTime.Now;
                    if (process.HasExited)
                    {
                        if (now < exitTime) exitTime = now;
                    }
                    if (now - exitTime > new TimeSpan(0, 0, 1)) break;
                    String line = reader.ReadLine();
                    if (line == null) break;
                    writer.WriteLine(line);
                }
            }
            delegate void OutputReader(Process p, StreamReader reader, TextWriter writer);
        }
    }
}
