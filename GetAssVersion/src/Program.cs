using System;
using System.Reflection;

namespace GetAssVersion
{
    class Program
    {
        static void Main(string[] args)
        {
            string version = null;

            try
            {
                // FullName gives the assembly's name, version, culture and public key token, read
                // from metadata without running the assembly's code.
                version = Assembly.ReflectionOnlyLoadFrom(args[0]).GetName().FullName;
            }
            catch
            {
                // Any failure, including a missing argument or a file that is not an assembly,
                // prints "--" instead.
                version = "--";
            }

            // Write adds no newline.
            Console.Out.Write(version);
        }
    }
}
