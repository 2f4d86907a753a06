using System;
using System.Collections.Generic;
using System.IO;
using App.Internal;

namespace VELTELIX.Base
{
    public delegate void Action();
}

namespace EO.Base
{
    /// <summary>
    /// The command chosen on the command line; Category0 is none, which opens the window.
    /// </summary>
    public enum LogCategory
    {
        Category0,
        Category1,
        Category2,
        Category3,
        Category4
    }

    /// <summary>
    /// The runtime log that VELTELIX processes write into, one line per entry.
    /// </summary>
    public static class Runtime
    {
        public static readonly string LogPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EO.Total", "Runtime.log");

        public static string GetLogs()
        {
            if (!File.Exists(LogPath))
                return string.Empty;
            using (var stream = new FileStream(LogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }

    /// <summary>
    /// Disposes tracked objects when the process exits.
    /// </summary>
    public class ResourceTracker
    {
        public enum TrackMode
        {
            OnExit
        }

        public static readonly ResourceTracker Current = new ResourceTracker();

        List<IDisposable> onExit = new List<IDisposable>();

        ResourceTracker()
        {
            AppDomain.CurrentDomain.ProcessExit += delegate
            {
                lock (onExit)
                    foreach (IDisposable resource in onExit)
                        resource.Dispose();
            };
        }

        public void Track(IDisposable resource, TrackMode mode)
        {
            lock (onExit)
                onExit.Add(resource);
        }
    }
}

namespace App.Internal
{
    public static class Logger
    {
        static readonly object sync = new object();

        /// <summary>
        /// Appends a line to the runtime log; without args the text is taken as it is.
        /// </summary>
        public static void Write(string format, params object[] args)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}{3}", DateTime.Now,
                System.Diagnostics.Process.GetCurrentProcess().Id,
                args.Length == 0 ? format : string.Format(format, args), Environment.NewLine);
            lock (sync)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(EO.Base.Runtime.LogPath));
                using (var stream = new FileStream(EO.Base.Runtime.LogPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                using (var writer = new StreamWriter(stream))
                    writer.Write(line);
            }
        }
    }

    /// <summary>
    /// Settings-file work goes through here, one piece at a time; exceptions reach the caller.
    /// </summary>
    internal static class SettingsLock
    {
        static readonly object sync = new object();

        public static void Run(VELTELIX.Base.Action action)
        {
            lock (sync)
                action();
        }
    }
}
