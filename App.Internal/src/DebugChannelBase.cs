using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace App.Internal
{
    /// <summary>
    /// A named pipe that VELTELIX processes connect to, one line of text per message. Each line
    /// that arrives goes to OnMessage, which by default hands it to PostMessage.
    /// </summary>
    public class DebugChannelBase
    {
        /// <summary>The pipe on which a running VELTELIX process answers with its debug data.</summary>
        public const string DebugDataPipe = "VELTELIX.DebugData";

        readonly string name;
        volatile bool running;
        Thread thread;

        public DebugChannelBase(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// The debug data of a running process with VELTELIX components; null when none runs.
        /// </summary>
        public static string GetDebugData()
        {
            using (var client = new NamedPipeClientStream(".", DebugDataPipe, PipeDirection.InOut))
            {
                try
                {
                    client.Connect(1000);
                }
                catch (TimeoutException)
                {
                    return null;
                }
                var writer = new StreamWriter(client) { AutoFlush = true };
                writer.WriteLine("GetDebugData");
                string data = new StreamReader(client).ReadLine();
                return data == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(data));
            }
        }

        public virtual void PostMessage(string message)
        {
        }

        protected virtual void OnMessage(string message, TextWriter reply)
        {
            PostMessage(message);
        }

        public void Start()
        {
            running = true;
            thread = new Thread(Listen) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            if (!running)
                return;
            running = false;
            // A connection of our own wakes the listener so that it sees it should stop.
            try
            {
                using (var client = new NamedPipeClientStream(".", name, PipeDirection.InOut))
                    client.Connect(1000);
            }
            catch (TimeoutException)
            {
            }
            thread.Join();
        }

        void Listen()
        {
            while (running)
            {
                var server = new NamedPipeServerStream(name, PipeDirection.InOut,
                    NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte);
                server.WaitForConnection();
                if (!running)
                {
                    server.Dispose();
                    break;
                }
                new Thread(Read) { IsBackground = true }.Start(server);
            }
        }

        void Read(object state)
        {
            using (var server = (NamedPipeServerStream)state)
            {
                var reader = new StreamReader(server);
                var reply = new StreamWriter(server) { AutoFlush = true };
                try
                {
                    for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                        OnMessage(line, reply);
                }
                catch (IOException)
                {
                }
            }
        }
    }

    /// <summary>
    /// A request/reply channel: each line that arrives is a request, answered through its
    /// subscription. It listens from the moment it is made.
    /// </summary>
    public class EventHub<T> : DebugChannelBase where T : struct
    {
        public EventHub(string name) : base(name)
        {
            Start();
        }

        protected override void OnMessage(string message, TextWriter reply)
        {
            OnRequest(new Subscriptions<T, object>.Requester(reply), new DispatchBase<T>.Request(message));
        }

        protected virtual void OnRequest(Subscriptions<T, object>.Requester subscription, DispatchBase<T>.Request msg)
        {
        }
    }

    public static class Subscriptions<T, TState> where T : struct
    {
        /// <summary>The requester's side of one request, which a reply goes back to.</summary>
        public class Requester
        {
            readonly TextWriter reply;

            public Requester(TextWriter reply)
            {
                this.reply = reply;
            }

            public void Send(DispatchBase<T>.Response message)
            {
                reply.WriteLine(message.Kind);
            }
        }
    }

    public static class DispatchBase<T> where T : struct
    {
        /// <summary>A request: "Kind&lt;TAB&gt;process id&lt;TAB&gt;application name".</summary>
        public class Request
        {
            readonly string[] fields;

            public Request(string message)
            {
                fields = message.Split('\t');
                Kind = (T)Enum.Parse(typeof(T), fields[0]);
            }

            public T Kind { get; private set; }

            public int GetProcessId()
            {
                return int.Parse(fields[1]);
            }

            public string GetAppName()
            {
                return fields[2];
            }
        }

        /// <summary>A reply of the given kind.</summary>
        public class Response
        {
            public Response(T kind)
            {
                Kind = kind;
            }

            public T Kind { get; private set; }
        }
    }

    /// <summary>
    /// Reads a monitor message: "process id&lt;TAB&gt;application name&lt;TAB&gt;text", where the
    /// text has its line breaks written as \n and its backslashes as \\.
    /// </summary>
    public static class ValueReader<T>
    {
        public static string Read(string message)
        {
            string[] fields = message.Split(new[] { '\t' }, 3);
            if (fields.Length < 3)
                return message;
            var text = new StringBuilder();
            for (int i = 0; i < fields[2].Length; i++)
            {
                char ch = fields[2][i];
                if (ch == '\\' && i + 1 < fields[2].Length)
                    ch = fields[2][++i] == 'n' ? '\n' : fields[2][i];
                text.Append(ch);
            }
            return string.Format("{0}({1}): {2}", fields[1], fields[0], text);
        }
    }

    /// <summary>The source a monitor message is read from.</summary>
    public class ValueSource<T>
    {
    }

    /// <summary>A monitor message.</summary>
    public struct MonitorMessage
    {
    }

    /// <summary>An alert request, as the monitor logs it.</summary>
    public class AlertInfo
    {
        public int ProcessId;
        public string AppName;

        public override string ToString()
        {
            return string.Format("Alert from {0} (PID {1})", AppName, ProcessId);
        }
    }

    /// <summary>The named event that marks a running remote debug monitor.</summary>
    public class NativeHandleBase
    {
        protected static IntPtr eventHandle;
        protected static string eventName = "VELTELIX.RemoteDebugMonitor";
    }

    public static class NativeHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct NativeInfo
        {
            public int nLength;
            public IntPtr lpSecurityDescriptor;
            public bool bInheritHandle;
        }

        public static void Initialize(ref NativeInfo info)
        {
            info.nLength = Marshal.SizeOf(typeof(NativeInfo));
        }
    }

    public static class NativeWait
    {
        [DllImport("kernel32.dll", EntryPoint = "CreateEventW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr CreateEvent(ref NativeHelper.NativeInfo info, bool manualReset, bool initialState, string name);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr handle);
    }
}
