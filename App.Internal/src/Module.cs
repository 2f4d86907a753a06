using System;
using System.IO;
using System.Reflection;
using EO.Base;

namespace App.Internal
{
    public static class AppInfo
    {
        static readonly string IdPath = Path.Combine(Path.GetDirectoryName(Runtime.LogPath), "ServerId");

        /// <summary>
        /// This machine's id: made once and kept, so every run reads the same one.
        /// </summary>
        public static string GetOrCreateId()
        {
            SettingsLock.Run(delegate
            {
                if (File.Exists(IdPath))
                    return;
                Directory.CreateDirectory(Path.GetDirectoryName(IdPath));
                File.WriteAllText(IdPath, Guid.NewGuid().ToString("N"));
            });
            return File.ReadAllText(IdPath).Trim();
        }

        /// <summary>
        /// The version text: full gives all four parts, else major.minor.
        /// </summary>
        public static string GetVersion(bool full)
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            return full ? version.ToString() : version.ToString(2);
        }

        /// <summary>
        /// The channel on which VELTELIX processes ask the remote debug monitor for an alert.
        /// </summary>
        public static string GetAlertChannelName()
        {
            return "VELTELIX.RDMAlert";
        }
    }

    internal static class Module
    {
        static DebugChannelBase console;

        public static void Initialize()
        {
            Logger.Write("EO Debug Tools {0} started", AppInfo.GetVersion(true));
        }

        /// <summary>
        /// Joins the session (on server serverId, where given) and prints each message that
        /// arrives, until the process ends.
        /// </summary>
        public static void ShowConsoleWindow(bool newConsole, string sessionName, string serverId)
        {
            console = new ConsoleSession(serverId == null ? sessionName : sessionName + "@" + serverId);
            console.Start();
            Console.WriteLine("Remote Debug Monitor joined session '{0}'.", sessionName);
        }

        class ConsoleSession : DebugChannelBase
        {
            public ConsoleSession(string name) : base(name) { }

            public override void PostMessage(string message)
            {
                Console.WriteLine(ValueReader<ValueSource<MonitorMessage>>.Read(message));
            }
        }
    }

    static partial class Launcher
    {
        static string GetArgument(System.Collections.Specialized.NameValueCollection args, string name)
        {
            string value = args[name];
            if (string.IsNullOrEmpty(value))
                throw new Exception(name + " is required");
            return value;
        }

        /// <summary>
        /// Packages the runtime log, and the debug data where a process runs, into path.
        /// </summary>
        internal static PackagedFiles PackageDebugFiles(ContactLoader settings, string path)
        {
            string debugInfo = DebugChannelBase.GetDebugData();
            DebugDataFile.Package package = debugInfo == null ? new DebugDataFile.Package()
                : DebugDataFile.Package.AddSnapshot(new DebugDataFile.DebugData(debugInfo));
            package.Add("Runtime.log", Runtime.GetLogs());
            package.SaveAs(path);
            return new PackagedFiles { FilePath = path };
        }
    }

    /// <summary>What Launcher.PackageDebugFiles packaged: the saved path.</summary>
    internal class PackagedFiles
    {
        public string FilePath;
    }
}
