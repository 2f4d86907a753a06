/*
 * Drives DebugTools.exe and the test application from the command line, and checks the CommandLine
 * parser directly. Several tests start real processes and read their standard output line by line
 * to know when those processes are ready.
 */
using System;
using System.IO;
using System.IO.Compression;
using App.Internal;
using EO.Base;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
  public class DebugToolsCommandTests
  {
    [Fact]
    public void PrintServerIdGivesTheSameIdOnEveryRun()
    {
      string first = Tool.Exe("DebugTools.exe", "/printserverid");
      // The id is 32 lower-case hex digits on one line.
      Assert.Matches("^Server ID:[0-9a-f]{32}\r?\n$", first);
      // A second run with different letter case must print exactly the same text: the command name
      // ignores case, and the id stays the same between runs.
      Assert.Equal(first, Tool.Exe("DebugTools.exe", "/PrintServerId"));
    }

    [Fact]
    public void DumpLogsWritesWhatTheApplicationLogged()
    {
      string file = Path.Combine(Tool.TempDir(), "logs.txt");
      // The process id is the fourth word of the app's output, split on spaces and dots.
      string pid = Tool.Exe("VeltelixApp.exe", "run 0").Split(' ', '.')[3];
      // On success the command prints nothing and writes the log to the file.
      Assert.Equal("", Tool.Exe("DebugTools.exe", "/dumplogs file=\"" + file + "\""));
      Assert.Contains("[" + pid + "] VeltelixApp started", File.ReadAllText(file));
      Assert.StartsWith("System.Exception: file is required", Tool.Exe("DebugTools.exe", "/dumplogs"));
    }

    [Fact]
    public void CaptureDebugInfoPackagesTheRunningApplicationsData()
    {
      string file = Path.Combine(Tool.TempDir(), "capture.eoddf");
      // With no application running, capturing prints only this message.
      Assert.Equal("Can not find any process with EO components running.\n", Tool.Exe("DebugTools.exe", "/capturedebuginfo file=" + file));
      using (var app = Tool.Start(Path.Combine(Tool.Out, "VeltelixApp.exe"), "run 20"))
      {
        // Reading the first output line waits until the app has started, so the capture can find
        // it.
        app.StandardOutput.ReadLine();
        Assert.Equal("Debug information saved to '" + file + "'.\n", Tool.Exe("DebugTools.exe", "/capturedebuginfo file=" + file));
        using (var zip = ZipFile.OpenRead(file))
          Assert.Contains("Process: " + app.Id + " VeltelixApp", new StreamReader(zip.GetEntry("DebugData.txt").Open()).ReadToEnd());
        app.Kill();
      }
    }

    [Fact]
    public void RunMonitorPrintsTheSessionsMessagesUntilEnter()
    {
      Assert.StartsWith("System.Exception: SessionName is required", Tool.Exe("DebugTools.exe", "/runmonitor serverid=1"));
      using (var monitor = Tool.Start(Path.Combine(Tool.Out, "DebugTools.exe"), "/runmonitor SessionName=T1 serverid=M1"))
      {
        Assert.Equal("Remote Debug Monitor joined session 'T1'.", monitor.StandardOutput.ReadLine());
        Assert.Equal("Press enter to exit.", monitor.StandardOutput.ReadLine());
        // The message holds a literal backslash and a real newline, which the monitor prints as
        // two separate lines.
        Tool.Exe("VeltelixApp.exe", "send T1@M1 \"two\\lines\nhere\"");
        Assert.Matches(@"^VeltelixApp\(\d+\): two\\lines$", monitor.StandardOutput.ReadLine());
        Assert.Equal("here", monitor.StandardOutput.ReadLine());
        // An empty input line ends the monitor; the test then expects it to exit within five
        // seconds.
        monitor.StandardInput.WriteLine();
        Assert.True(monitor.WaitForExit(5000));
      }
    }

    [Fact]
    public void CommandLineTakesOneCommandThenNameValuePairs()
    {
      // Quotes are stripped in both layers and an unclosed quote is dropped; a later "flag=2"
      // replaces the bare "flag".
      var line = new CommandLine(new[] { "/DUMPLOGS", "file='\"a b\"'", "flag", "x=\"open", "flag=2" });
      Assert.Equal(LogCategory.Category3, line.Command);
      Assert.Equal("a b", line.Arguments["file"]);
      Assert.Equal("open", line.Arguments["x"]);
      Assert.Equal("2", line.Arguments["flag"]);
      // A slash-prefixed command is not also stored as an argument.
      Assert.Null(line.Arguments["/DUMPLOGS"]);
      Assert.Equal(LogCategory.Category0, new CommandLine(new[] { "showalert" }).Command);
      // A bare command word without a slash is also kept as an argument with an empty value.
      Assert.Equal("", new CommandLine(new[] { "showalert" }).Arguments["showalert"]);
      Assert.Equal("Invalid command", Assert.Throws<Exception>(() => new CommandLine(new[] { "/bogus" })).Message);
    }
  }
}
