using System;
using System.Reflection;
using System.EnterpriseServices.Internal;

namespace VELTELIX
{
  class Program
  {
    static void Main(string[] args)
    {
      // Starts true, so an option other than /i, /u or /l prints "true".
      bool ret = true;
      // Expects args[0] as the option and args[1] as the file or assembly name; a missing name
      // makes the option fail, and no option at all counts as another option.
      string name = args.Length > 1 ? args[1] : null;
      switch(args.Length > 0 ? args[0].ToLower() : null)
      {
        case "/i":
          ret = GACInstall(name, true);
          break;
        case "/u":
          ret = GACInstall(name, false);
          break;
        case "/l":
          ret = IsInGAC(name);
          break;
      }


      if (ret)
        Console.WriteLine("true");
      else
       Console.WriteLine("false");
    }

    static bool GACInstall(string fileName, bool install)
    {
      try
      {
        Publish pub = new Publish();

        if (install)
          pub.GacInstall(fileName);
        else
          pub.GacRemove(fileName);

        // Any exception from Publish makes the result false.
        return true;
      }
      catch (Exception ex)
      { }

      return false;
    }

    static bool IsInGAC(string assemblyName)
    {
      try
      {
        // Takes an assembly display name. If it cannot be found or loaded, the result is false.
        System.Reflection.Assembly asm = System.Reflection.Assembly.ReflectionOnlyLoad(assemblyName);

        return asm.GlobalAssemblyCache;
      }
      catch (Exception ex)
      {
      }

      return false;
    }
  }
}
