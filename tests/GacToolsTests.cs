/*
 * Tests the GAC installer from the command line and from its window, plus the ProgressDialog.
 * Whether an assembly is installed is always read back through the two command-line tools, never
 * from the installer itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AssemblyCache.Internal;
using Xunit;

namespace Tests
{
  public class GacToolsTests
  {
    /// <summary>
    /// Looks up the file's full name with GetAssVersion, then asks gacutil /l, which gives "true"
    /// or "false".
    /// </summary>
    static string InGac(string dll) =>
      Tool.Exe("gacutil.exe", "/l \"" + Tool.Exe("GetAssVersion.exe", "\"" + dll + "\"") + "\"").Trim();

    [Fact]
    public void CommandLineInstallsAndRemovesTheFilesBesideIt()
    {
      string dir = Tool.TempDir();
      // GacTools.exe is copied into the temporary directory because it acts on the files beside
      // it.
      File.Copy(Path.Combine(Tool.Out, "GacTools.exe"), Path.Combine(dir, "GacTools.exe"));
      string dll = Tool.StrongNamed(dir, "VELTELIX.Base.dll");
      Tool.Run(Path.Combine(dir, "GacTools.exe"), "/i", dir);
      Assert.Equal("true", InGac(dll));
      // Removing a file that is not in the directory leaves VELTELIX.Base installed.
      Tool.Run(Path.Combine(dir, "GacTools.exe"), "/u VELTELIX.Web.dll", dir);
      Assert.Equal("true", InGac(dll));
      // Both the switch and the file name ignore letter case.
      Tool.Run(Path.Combine(dir, "GacTools.exe"), "/U velteliX.base.dll", dir);
      Assert.Equal("false", InGac(dll));
    }

    [Fact]
    public void SettingAllWithoutAWindowReportsAFailingFileAndGoesOn()
    {
      string dir = Tool.TempDir();
      string dll = Tool.StrongNamed(dir, "VELTELIX.Pdf.dll");
      // Compiles an unsigned VELTELIX.Base.dll beside the signed Pdf one, so installing it fails.
      Tool.Run("mcs", "-t:library -out:VELTELIX.Base.dll a.cs", dir);
      using (var ui = new Ui())
      {
        var installer = new GacInstaller(dir, null);
        // Null controls are accepted, for use without a window.
        Assert.True(installer.Initialize(null, null));
        installer.SetAllChecked(true);
        // The failure is reported in a message box and the remaining file is still installed.
        Assert.Equal(new[] { "GAC Tools: Failed to add VELTELIX.Base.dll to the GAC." }, ui.Messages);
        Assert.Equal("true", InGac(dll));
        installer.SetAllChecked(false);
        Assert.Equal("false", InGac(dll));
      }
    }

    [Fact]
    public void WindowListsEachRuntimesFilesAndCommitsCheckedItems()
    {
      string dir = Tool.TempDir();
      string dll = Tool.StrongNamed(dir, "VELTELIX.Base.dll");
      File.Copy(dll, Path.Combine(dir, "VELTELIX.Wpf.dll"));
      // Other.dll, not named VELTELIX, appears in neither runtime's list.
      File.Copy(dll, Path.Combine(dir, "Other.dll"));
      using (var ui = new Ui())
      {
        var installer = new GacInstaller(dir, null);
        var runtimes = new ComboBox();
        var list = new CheckedListBox();
        Assert.True(installer.Initialize(runtimes, list));
        // 2.0 lists the files that are not WPF, 4.0 only the WPF one.
        Assert.Equal(new object[] { ".NET 2.0 Runtime (2.0, 3.0, 3.5)", ".NET 4.0 Runtime (4.0, 4.5)" }, runtimes.Items.Cast());
        Assert.Equal(new object[] { "VELTELIX.Base.dll" }, list.Items.Cast<object>().Select(i => i.ToString()));
        runtimes.SelectedIndex = 1;
        // After changing the selected runtime, BeginRefresh reloads the list for it.
        installer.BeginRefresh();
        Assert.Equal(new object[] { "VELTELIX.Wpf.dll" }, list.Items.Cast<object>().Select(i => i.ToString()));
        runtimes.SelectedIndex = 0;
        installer.BeginRefresh();
        // The list starts unchecked because the file is not yet in the GAC.
        Assert.False(list.GetItemChecked(0));

        list.SetItemChecked(0, true);
        installer.ApplyGacChanges(null);
        Assert.Equal("true", InGac(dll));
        installer.BeginRefresh();
        // After a refresh, the check mark follows the GAC state.
        Assert.True(list.GetItemChecked(0));

        // An unchanged item runs no tool: what was removed behind its back stays removed.
        Tool.Run("gacutil", "-u " + Path.GetFileNameWithoutExtension(dll), dir);
        // Applies with no change since the refresh, so nothing is reinstalled.
        installer.ApplyGacChanges(null);
        Assert.Equal("false", InGac(dll));
        // Each apply shows one message.
        Assert.Equal(2, ui.Messages.Count);
        Assert.Contains("GAC Tools: Successfully added/removed", ui.Messages[1]);
      }
    }

    [Fact]
    public void WindowCancelClosesIt()
    {
      using (new Ui())
      using (var form = new GacToolsForm())
      {
        form.Show();
        Ui.Find<Button>(form, "Cancel").PerformClick();
        // Cancel closes the form and disposes it.
        Assert.True(form.IsDisposed);
      }
    }

    [Fact]
    public void ProgressDialogReportsWhetherTheWorkFinished()
    {
      using (var ui = new Ui())
      {
        Assert.True(ProgressDialog.Execute(null, "T", "wait", delegate { }));
        // A thrown exception makes Execute return false and show its message with the title as
        // caption; the successful run shows nothing.
        Assert.False(ProgressDialog.Execute(null, "T", "wait", delegate { throw new IOException("disk full"); }));
        Assert.Equal(new[] { "T: disk full" }, ui.Messages);
      }
    }
  }

  static class Extensions
  {
    /// <summary>
    /// Copies the combo box items into an array so the assertion can compare them.
    /// </summary>
    public static object[] Cast(this ComboBox.ObjectCollection items)
    {
      var array = new object[items.Count];
      items.CopyTo(array, 0);
      return array;
    }
  }
}
