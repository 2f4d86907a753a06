// Stand-in for System.EnterpriseServices.Internal.Publish, compiled into gacutil.exe where the OS
// is not Windows: Mono leaves GacInstall/GacRemove unimplemented. It hands on to Mono's own
// gacutil program, found beside Mono's mscorlib, never the gacutil.exe in the working folder.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace System.EnterpriseServices.Internal
{
  public class Publish
  {
    public void GacInstall(string AssemblyPath)
    {
      RunMonoGacUtil("-i \"" + Path.GetFullPath(AssemblyPath) + "\"");
    }

    public void GacRemove(string AssemblyPath)
    {
      RunMonoGacUtil("-u \"" + AssemblyName.GetAssemblyName(AssemblyPath).FullName + "\"");
    }

    static void RunMonoGacUtil(string arguments)
    {
      ProcessStartInfo info = new ProcessStartInfo(Path.Combine(
        Path.GetDirectoryName(typeof(object).Assembly.Location), "gacutil.exe"), arguments);
      info.UseShellExecute = false;
      info.RedirectStandardOutput = true;
      using (Process process = Process.Start(info))
      {
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        // Mono's gacutil exits 0 even when it removes nothing, so its report is read too.
        if (process.ExitCode != 0 || output.IndexOf("Failure ") >= 0
          || output.IndexOf("Assemblies uninstalled = 0") >= 0)
          throw new InvalidOperationException(output);
      }
    }
  }
}
