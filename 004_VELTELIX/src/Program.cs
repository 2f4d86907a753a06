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
      // Expects args[0] as the option and args[1] as the file or assembly name.
      switch(args[0].ToLower())
      {
        case "/i":
          ret = GACInstall(args[1], true);
          break;
        case "/u":
          ret = GACInstall(args[1], false);
          break;
        case "/l":
          ret = IsInGAC(args[1]);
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
