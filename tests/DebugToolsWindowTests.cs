/*
 * Opens the Debug Tools main window in process and drives its menu items, with the test
 * application started as a child process. Ui records message boxes and lets each test answer the
 * dialogs the window opens. The helpers here are shared with the test and contact tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Internal;
using Xunit;

namespace Tests
{
  public class DebugToolsWindowTests
  {
    internal static MainForm Open(params string[] args)
    {
      // Sets the static CommandLine property through reflection before the form is built, so the
      // new MainForm sees these arguments.
      typeof(Launcher).GetProperty("CommandLine").SetValue(null, new CommandLine(args));
      var form = new MainForm();
      form.Show();
      return form;
    }

    /// <summary>
    /// Item 1 of the main menu is Tools; its entries are reached by position: 0 monitor, 1 capture,
    /// 2 logs, 3 Run Test, 4 Contact Us.
    /// </summary>
    internal static ToolStripMenuItem Tools(MainForm form, int index) =>
      (ToolStripMenuItem)((ToolStripMenuItem)form.MainMenuStrip.Items[1]).DropDownItems[index];

    /// <summary>
    /// Reads the window's log text box.
    /// </summary>
    static string Log(MainForm form) => Ui.Find<TextBox>(form).Text;

    static Process App(string arguments)
    {
      Process app = Tool.Start(Path.Combine(Tool.Out, "VeltelixApp.exe"), arguments);
      // For "run" commands, waits for the first output line so the app is up before the test goes
      // on.
      if (arguments.StartsWith("run")) app.StandardOutput.ReadLine();
      return app;
    }

    [Fact]
    public void WindowLogsItsVersionAndAboutShowsIt()
    {
      using (var ui = new Ui())
      using (MainForm form = Open())
      {
        // The log's first and only line is the product name and version.
        Ui.Until(() => Log(form) == "EO Debug Tools 1.0.0.0\r\n");
        // Main menu item 2 is About, which shows that same version in a message box.
        form.MainMenuStrip.Items[2].PerformClick();
        Assert.Equal(new[] { "EO Debug Tools: EO Debug Tools 1.0.0.0" }, ui.Messages);
      }
    }

    [Fact]
    public void RemoteDebugMonitorLogsMessagesAndAnswersAlerts()
    {
      string alert = null;
      using (var ui = new Ui(dialog =>
      {
        if (dialog is SessionNameForm)
          Ui.Later(dialog, delegate
          {
            // Clicking OK with an empty name shows "Session name is required"; the spaced " S1 "
            // entered next is accepted as session S1.
            Ui.Find<Button>(dialog, "OK").PerformClick();
            Ui.Find<TextBox>(dialog).Text = " S1 ";
            Ui.Find<Button>(dialog, "OK").PerformClick();
          });
        if (dialog is CountdownAlertForm)
        {
          alert = dialog.Text + " " + Ui.Find<Label>(dialog).Text;
          // Clicking OK on the alert answers it, which the app reports as "Show".
          Ui.Later(dialog, Ui.Find<Button>(dialog, "OK").PerformClick);
        }
      }))
      using (MainForm form = Open("showalert"))
      {
        Tools(form, 0).PerformClick();
        Assert.Equal(new[] { "Session Name: Session name is required." }, ui.Messages);
        Tool.Exe("VeltelixApp.exe", "send S1 hello");
        Ui.Until(() => Log(form).Contains("Remote Debug Monitor - VeltelixApp("));
        Assert.EndsWith("): hello\r\n", Log(form));
        using (Process app = App("alert"))
        {
          Ui.Until(() => app.HasExited, 40);
          Assert.Equal("Alert answered: Show", app.StandardOutput.ReadToEnd().Trim());
        }
        // The caption starts with the alert's prefix and process id; the label asks about the app
        // and counts down 30 seconds.
        Assert.Equal("RDM Alert(PID = ", alert.Substring(0, 16));
        Assert.EndsWith(") VeltelixApp (automatically close in 30 seconds)?", alert);

        // A second click stops the monitor, so the item offers to start it again and a send to S1
        // now fails with a non-zero exit code.
        Tools(form, 0).PerformClick();
        var tools = (ToolStripMenuItem)form.MainMenuStrip.Items[1];
        tools.ShowDropDown();
        tools.HideDropDown();
        Assert.Equal("Start &Remote Debug Monitor", Tools(form, 0).Text);
        Assert.NotEqual(0, Tool.Start(Path.Combine(Tool.Out, "VeltelixApp.exe"), "send S1 gone").ExitCodeAfter());
      }
    }

    [Fact]
    public void CaptureDebugInformationSavesTheApplicationsDataOrSaysNoneRuns()
    {
      string file = Path.Combine(Tool.TempDir(), "capture.eoddf");
      using (var ui = new Ui(dialog => Ui.SaveAs(dialog, file)))
      using (MainForm form = Open())
      {
        // Clicked before any app runs, so the first message says no process was found.
        Tools(form, 1).PerformClick();
        using (Process app = App("run 30"))
        {
          // With the app running, the save dialog gets the file path and the capture starts with
          // that process's id.
          Tools(form, 1).PerformClick();
          app.Kill();
          using (var zip = ZipFile.OpenRead(file))
            Assert.StartsWith("Process: " + app.Id + " VeltelixApp", new StreamReader(zip.GetEntry("DebugData.txt").Open()).ReadToEnd());
        }
        Assert.Equal("EO Debug Tools: Can not find any process with EO components running.", ui.Messages[0]);
        Assert.Equal("EO Debug Tools: Debug information saved to file: " + file + ". Do you want to send this file to Contoso Software?", ui.Messages[1]);
      }
    }

    [Fact]
    public void CollectLogsShowsAndSavesTheRuntimeLog()
    {
      string file = Path.Combine(Tool.TempDir(), "runtime.log"), shown = null;
      // A unique marker is written to the runtime log so the viewer's text can be recognised.
      string mark = "mark " + Guid.NewGuid();
      Logger.Write(mark);
      using (var ui = new Ui(dialog =>
      {
        if (dialog is LogViewerForm)
        {
          shown = Ui.Find<TextBox>(dialog).Text;
          // Save... opens a save dialog, which the else branch answers with the file path, before
          // the viewer closes.
          Ui.Later(dialog, delegate { Ui.Find<Button>(dialog, "Save...").PerformClick(); dialog.Close(); });
        }
        else Ui.SaveAs(dialog, file);
      }))
      using (MainForm form = Open())
      {
        Tools(form, 2).PerformClick();
        Assert.Contains(mark, shown);
        Assert.Equal(shown, File.ReadAllText(file));
        Assert.StartsWith("EO Debug Tools: Logs saved to file: " + file, ui.Messages.Single());
      }
    }
  }

  static class ProcessExtensions
  {
    /// <summary>
    /// Blocks until the process ends, with no time limit, then returns its exit code.
    /// </summary>
    public static int ExitCodeAfter(this Process process)
    {
      process.WaitForExit();
      return process.ExitCode;
    }
  }
}
