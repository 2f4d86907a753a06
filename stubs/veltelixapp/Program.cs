// Stand-in for an application built with VELTELIX components: it uses the debug side as such an
// application does. Usage:
//   VeltelixApp run [SECONDS]     answers debug-capture requests with its own data and writes
//                                 runtime log lines, until stopped (or for SECONDS)
//   VeltelixApp send SESSION TEXT sends TEXT to the remote debug monitor session SESSION
//                                 (SESSION@SERVERID for a monitor joined with a server id)
//   VeltelixApp alert             asks the monitor for an alert and prints the answer
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using App.Internal;

static class Program
{
    static readonly Process Self = Process.GetCurrentProcess();

    static void Main(string[] args)
    {
        switch (args[0])
        {
            case "run":
                var channel = new DataChannel();
                channel.Start();
                Logger.Write("VeltelixApp started");
                Console.WriteLine("Running as process {0}.", Self.Id);
                Thread.Sleep(args.Length > 1 ? int.Parse(args[1]) * 1000 : Timeout.Infinite);
                channel.Stop();
                Logger.Write("VeltelixApp stopped");
                break;
            case "send":
                string text = string.Join(" ", args.Skip(2)).Replace("\\", "\\\\").Replace("\n", "\\n");
                Request(args[1], Self.Id + "\t" + Self.ProcessName + "\t" + text);
                Logger.Write("VeltelixApp sent to {0}: {1}", args[1], text);
                break;
            case "alert":
                Console.WriteLine("Alert answered: " + Request(AppInfo.GetAlertChannelName(), "Show\t" + Self.Id + "\t" + Self.ProcessName));
                break;
        }
    }

    static string Request(string pipe, string line)
    {
        using (var client = new NamedPipeClientStream(".", pipe, PipeDirection.InOut))
        {
            client.Connect(5000);
            new StreamWriter(client) { AutoFlush = true }.WriteLine(line);
            return line.StartsWith("Show") ? new StreamReader(client).ReadLine() : null;
        }
    }

    class DataChannel : DebugChannelBase
    {
        public DataChannel() : base(DebugDataPipe) { }

        protected override void OnMessage(string message, TextWriter reply)
        {
            Logger.Write("VeltelixApp debug data requested");
            string data = string.Format("Process: {0} {1}\nStarted: {2:u}\nComponents: {3}\n", Self.Id, Self.ProcessName,
                Self.StartTime, string.Join(", ", AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name)));
            reply.WriteLine(Convert.ToBase64String(Encoding.UTF8.GetBytes(data)));
        }
    }
}
