/*
 * Runs the GetAssVersion.exe and gacutil.exe tools as separate processes and checks their printed
 * output, using a freshly made strong-named assembly.
 */
using System.IO;
using Xunit;

namespace Tests
{
  public class CommandLineToolTests
  {
    [Fact]
    public void GetAssVersionPrintsFullNameOrDashes()
    {
      string dll = Tool.StrongNamed(Tool.TempDir(), "VELTELIX.Base.dll");
      // For an assembly the tool prints its full name, starting with the simple name and version.
      Assert.StartsWith("VELTELIX.Base, Version=9.9.", Tool.Exe("GetAssVersion.exe", "\"" + dll + "\""));
      string text = Path.Combine(Path.GetDirectoryName(dll), "a.cs");
      // The a.cs file beside the dll is not an assembly, and like a missing argument it prints
      // "--".
      Assert.Equal("--", Tool.Exe("GetAssVersion.exe", "\"" + text + "\""));
      Assert.Equal("--", Tool.Exe("GetAssVersion.exe", ""));
    }

    [Fact]
    public void GacUtilInstallsListsAndRemoves()
    {
      string dll = Tool.StrongNamed(Tool.TempDir(), "VELTELIX.Pdf.dll");
      // The full name from GetAssVersion is quoted because it holds spaces and commas, so gacutil
      // can look it up with /l.
      string name = "\"" + Tool.Exe("GetAssVersion.exe", "\"" + dll + "\"") + "\"";
      // gacutil prints "true" or "false"; the order checks that /l is false before install, true
      // after /i, and false again after /u.
      Assert.Equal("false", Tool.Exe("gacutil.exe", "/l " + name).Trim());
      Assert.Equal("true", Tool.Exe("gacutil.exe", "/i \"" + dll + "\"").Trim());
      Assert.Equal("true", Tool.Exe("gacutil.exe", "/l " + name).Trim());
      Assert.Equal("true", Tool.Exe("gacutil.exe", "/u \"" + dll + "\"").Trim());
      Assert.Equal("false", Tool.Exe("gacutil.exe", "/l " + name).Trim());
      // Removing what is not there, or installing an unsigned file, fails.
      Assert.Equal("false", Tool.Exe("gacutil.exe", "/u \"" + dll + "\"").Trim());
      Assert.Equal("false", Tool.Exe("gacutil.exe", "/i \"" + Path.Combine(Path.GetDirectoryName(dll), "a.cs") + "\"").Trim());
    }
  }
}
