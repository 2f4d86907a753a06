/*
 * Entry point of the program. The command line is parsed into a command and a read-only name/value
 * map of arguments. When the command is Category0, the Windows Forms main window runs. Any other
 * command runs once inside a ConsoleHost, which is disposed afterwards. Parse errors are printed
 * to the console and shown in a message box, and then the program ends.
 */
using System;
using System.IO;
using System.Collections.Specialized;
using System.Windows.Forms;
using EO.Base;
using App.Internal;

namespace App.Internal
{
  // 命令行参数解析器
  internal class CommandLine
  {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    NameValueCollection _Args ;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    LogCategory _Command ;
	
    public CommandLine(string[] args)
    {
      int firstArgIndex = 0;
      // Only a first argument starting with "/" selects a command, matched case-insensitively. For
      // example, "/DumpLogs file=a.txt" gives Category3 and the arguments {file: "a.txt"}; an
      // unknown switch throws.
      bool hasArg = (args.Length >= 1);
      if (hasArg)
      {
        var arg1 = args[0].ToLower();
        bool isOption = arg1.StartsWith("/");
        if (isOption)
        {
          var actionName = arg1.Substring(1).ToLower();
          if (actionName == "printserverid")
            this.Command = LogCategory.Category1;
          else if (actionName == "capturedebuginfo")
            this.Command = LogCategory.Category2;
          else if (actionName == "dumplogs")
            this.Command = LogCategory.Category3;
          else if (actionName == "runmonitor" )
            this.Command = LogCategory.Category4;
          else
            throw new Exception("Invalid command");
          // The switch is skipped so it does not appear in the argument map. Without a switch,
          // every argument is mapped and Command keeps its default value.
          firstArgIndex = 1;
        }
      }

      this.Arguments = new ArgumentMap(args,firstArgIndex);
    }

    /// <summary>
    /// 执行动作
    /// </summary>
    public LogCategory Command
    {
      get { return _Command; }
      private set { _Command = value; }
    }

    /// <summary>
    /// 动作参数
    /// </summary>
    public NameValueCollection Arguments
    {
      get { return _Args; }
      private set { _Args = value; }
    }

    private class ArgumentMap : NameValueCollection
    {
      /// <summary>
      /// Each argument is split at its first '='. An argument without '=' becomes a key with an
      /// empty value, and a repeated key overwrites the earlier value.
      /// </summary>
      public ArgumentMap(string[] args, int firstArgIndex)
      {
        for (int i = firstArgIndex; i < args.Length; i++)
        {
          string pair = args[i];
          int splitIndex = pair.IndexOf("=");
          if (splitIndex < 0)
              base[pair] = string.Empty;
          else
          {
            string name = pair.Substring(0, splitIndex);
            // The value is trimmed, and then one layer of single quotes and one layer of double
            // quotes are removed, so "file='a b'" yields "a b". The name is not trimmed.
            string value = pair.Substring(splitIndex + 1).Trim();
            value = TrimQuote(value, true);
            value = TrimQuote(value, false);
            base[name] = value;
          }
        }

        // The map is sealed after construction, so callers of Arguments cannot change it.
        IsReadOnly = true;
      }

      /// <summary>
      /// Acts only when the value has at least two characters and starts with the quote character,
      /// single when unquote is true and double otherwise. Both ends are removed when the value
      /// also ends with that character, otherwise only the first one: "\"abc" becomes "abc".
      /// </summary>
      private static string TrimQuote(string value, bool unquote)
      {
        char ch = unquote ? '\'' : '"';
        if (value.Length >= 2)
        {
          if (value[0] != ch)
              return value; 

          if (value[value.Length - 1] == ch)
              return value.Substring(1, value.Length - 2);
          return value.Substring(1);
        }
        return value;
      }
    }
  }

}

namespace App.Internal
{
  static partial class Launcher
  {
    /// <summary>
    /// 命令行参数
    /// </summary>
    public static CommandLine CommandLine { get; private set; }

    // 主入口
    [STAThread]
    static void Main(string[] args)
    {
      try
      {
        CommandLine = new CommandLine(args);
      }   
      catch (Exception ex)
      {
        string message = ex.ToString();
        Console.WriteLine(message);
        MessageBox.Show(message);
        return;
      }

      // Category0 runs the GUI; Module.Initialize must run before the main form is created.
      if (CommandLine.Command == LogCategory.Category0)
      {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);

        try
        {
          Module.Initialize();
          Application.Run(new MainForm());
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.ToString());
        }
      }
      else
      {
        // Console commands need a visible console for their output; the finally block frees any
        // console that was attached or allocated here.
        ConsoleHost consoleHost = new ConsoleHost(true);
        try
        {
          switch (CommandLine.Command)
          {
          case LogCategory.Category1 :
            Console.WriteLine("Server ID:" + AppInfo.GetOrCreateId());
            break;

          case LogCategory.Category2:
            CaptureDebugInfo(CommandLine.Arguments);
            break;

          case LogCategory.Category4:
            RunMonitor(CommandLine.Arguments);
            break;

          case LogCategory.Category3:
            DumpLogs(CommandLine.Arguments);
            break;
          }
        }
        catch (Exception ex)
        {
          // Command failures, such as a missing SessionName, are only printed to the console.
          Console.WriteLine(ex.ToString());
        }
        finally
        {
          if (consoleHost!=null)
              consoleHost.Dispose();
        }
      }
    }

    // 采集调试信息
    static void CaptureDebugInfo(System.Collections.Specialized.NameValueCollection args)
    {
      string fileName = GetArgument(args, "file");
      // Null means no running process with the components was found, and nothing is saved in that
      // case.
      string debugInfo = DebugChannelBase.GetDebugData();

      if (debugInfo == null)
      {
        Console.WriteLine("Can not find any process with EO components running.");
        return;
      }

      Module.Initialize();
      DebugDataFile.Package.AddSnapshot(new DebugDataFile.DebugData(debugInfo)).SaveAs(fileName);
      Console.WriteLine(string.Format("Debug information saved to '{0}'.", fileName));
    }

    // 运行监视器
    static void RunMonitor(System.Collections.Specialized.NameValueCollection args)
    {
      string serverId = null, sessionName = null;
      // Keys are compared in lower case and unrecognised keys are ignored; only sessionname is
      // required.
      foreach (string key in args.Keys)
      {
        string value = args[key];
        string argName = key.ToLower();
        switch (argName)
        {
          case "sessionname":
            sessionName = value;
            break;
          case "serverid":
            serverId = value;
            break;
        }
      }

      if (string.IsNullOrEmpty(sessionName))
        throw new Exception("SessionName is required");

      Module.ShowConsoleWindow(false, sessionName, serverId);
      Console.WriteLine("Press enter to exit.");
      // Blocks here to keep the process alive until Enter is pressed.
      Console.ReadLine();
    }

    // 导出日志
    static void DumpLogs(System.Collections.Specialized.NameValueCollection args)
    {
      string fileName = GetArgument(args, "file");

      // The log text replaces any existing content of the target file.
      string log = Runtime.GetLogs();
      File.WriteAllText(fileName, log);
    }

  }
}
