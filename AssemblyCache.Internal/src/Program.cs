using System;
using System.Windows.Forms;

namespace AssemblyCache.Internal
{
    static class Program
    {
        /// <summary>
        /// No argument opens the window. /i or /u, optionally followed by file names, installs or
        /// removes those (none means every candidate) beside this program, without a window.
        /// </summary>
        [STAThread]
        static void Main(String[] args)
        {
            String option = args.Length > 0 ? args[0].ToLower() : null;
            if (option == "/i" || option == "/u")
            {
                String[] fileNames = null;
                if (args.Length > 1)
                {
                    fileNames = new String[args.Length - 1];
                    Array.Copy(args, 1, fileNames, 0, fileNames.Length);
                }
                GacInstaller installer = new GacInstaller(null, fileNames);
                if (installer.Initialize(null, null))
                    installer.SetAllChecked(option == "/i");
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new GacToolsForm());
        }
    }
}
