using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
  // Runs the suite's programs from out/ as a user does, and makes strong-named assemblies.
  static class Tool
  {
    public static readonly string Out = Path.GetFullPath(Path.Combine(
      Path.GetDirectoryName(new Uri(typeof(Tool).Assembly.CodeBase).LocalPath), "../../../../out"));

    // The runtime record that GacInstaller reads, for this process and the programs it starts.
    static Tool() =>
      Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Out, "../stubs/registry"));

    // The process ends when it is disposed, also when a test fails.
    public static Process Start(string file, string arguments, string workDir = null)
    {
      var process = new Ended { StartInfo = new ProcessStartInfo(file, arguments)
      {
        UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true,
        WorkingDirectory = workDir ?? Out,
      } };
      process.Start();
      return process;
    }

    sealed class Ended : Process
    {
      protected override void Dispose(bool disposing)
      {
        try { if (!HasExited) Kill(); } catch (SystemException) { }
        base.Dispose(disposing);
      }
    }

    public static string Run(string file, string arguments, string workDir = null, string input = null)
    {
      using (var p = Start(file, arguments, workDir))
      {
        if (input != null) p.StandardInput.Write(input);
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output;
      }
    }

    public static string Exe(string name, string arguments, string input = null) =>
      Run(Path.Combine(Out, name), arguments, null, input);

    public static string TempDir()
    {
      string dir = Path.Combine(Path.GetTempPath(), "vt" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      return dir;
    }

    // A strong-named library with a unique version, so tests never meet each other in the GAC.
    public static string StrongNamed(string dir, string fileName)
    {
      string version = "9.9." + new Random().Next(1, 60000) + ".0";
      File.WriteAllText(Path.Combine(dir, "a.cs"),
        "[assembly: System.Reflection.AssemblyVersion(\"" + version + "\")] public class A {}");
      Run("sn", "-q -k k.snk", dir);
      Run("mcs", "-t:library -keyfile:k.snk -out:" + fileName + " a.cs", dir);
      return Path.Combine(dir, fileName);
    }
  }
}
