/*
 * Gives the process a console so console commands can print their output. TryAttachConsole
 * attaches to the parent process's console, or allocates a new one, when there is no console
 * window; if a console window already exists it shows that window instead. A ConsoleHost built
 * with hide true keeps the result, registers itself with ResourceTracker in OnExit mode, and frees
 * the console in Dispose only when it attached or allocated one.
 */
using EO.Base;
using System;
using System.Runtime.InteropServices;

namespace App.Internal
{
    internal class ConsoleHost : IDisposable
    {

        const int SW_HIDE = 0;
        const int SW_SHOW = 5;

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool AttachConsole(int dwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool AllocConsole();

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool FreeConsole();

        [DllImport("kernel32.dll")]
        static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Returns true when it attached or allocated a console. It returns false when an existing
        /// console window was only shown, so Dispose never frees a console this code did not
        /// create.
        /// </summary>
        public static bool TryAttachConsole()
        {
            IntPtr hWnd = GetConsoleWindow();
            bool noConsole = hWnd == IntPtr.Zero;
            bool hasConsole = false;
            if (noConsole)
            {
                // -1 is the Win32 ATTACH_PARENT_PROCESS value, which attaches to the console of
                // the launching process; if that fails, a new console is allocated.
                if (AttachConsole(-1))
                {
                    hasConsole = true;
                } else
                {
                    AllocConsole();
                    hasConsole = true;
                }
            } else
            {
                ShowWindow(hWnd, SW_SHOW);
                hasConsole = false;
            }
            return hasConsole;
        }

        // True only when this instance attached or allocated a console, which Dispose frees.
        bool attached;

        /// <summary>
        /// With hide false, no console is touched and attached stays false, so Dispose does
        /// nothing.
        /// </summary>
        public ConsoleHost(bool hide)
        {
            if (hide)
            {
                attached = TryAttachConsole();
                if (attached)
                    ResourceTracker.Current.Track(this, ResourceTracker.TrackMode.OnExit);
            }
        }

        public void Dispose()
        {
            if (attached)
                FreeConsole();
        }
    }
}
