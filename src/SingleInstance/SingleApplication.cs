/*
 * Keeps to one running copy of the application by means of a named mutex. IsAlreadyRunning tries
 * to create and own the mutex and reports whether it already existed. Run(Form) then either starts
 * the form's message loop or finds the other copy's main window and brings it forward, while Run()
 * only reports the check.
 */
namespace SingleInstance
{
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;

    public class SingleApplication
    {
        private const int SW_RESTORE = 9;
        /// <summary>
        /// Holding the mutex in a static field keeps it alive, and its name claimed, for the life
        /// of the process.
        /// </summary>
        private static Mutex mutex;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int IsIconic(IntPtr hWnd);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IntPtr GetCurrentInstanceWindowHandle()
        {
            IntPtr hWnd = IntPtr.Zero;
            Process current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(current.ProcessName);

            foreach (Process process in processes)
            {
                // Another process counts as the same program only with the same name, the same
                // executable path and a nonzero main window handle; the first match wins.
                if (process.Id != current.Id &&
                    process.MainModule.FileName == current.MainModule.FileName &&
                    process.MainWindowHandle != IntPtr.Zero)
                {
                    hWnd = process.MainWindowHandle;
                    break;
                }
            }

            return hWnd;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SwitchToCurrentInstance()
        {
            IntPtr hWnd = GetCurrentInstanceWindowHandle();

            if (hWnd != IntPtr.Zero)
            {
                // A minimized window is restored before being brought to the foreground.
                if (IsIconic(hWnd) != 0)
                    ShowWindow(hWnd, SW_RESTORE);
                SetForegroundWindow(hWnd);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Run(Form frmMain)
        {
            if (IsAlreadyRunning())
            {
                SwitchToCurrentInstance();
                return false;
            }
            Application.Run(frmMain);

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Run()
        {
            if (IsAlreadyRunning()) return false;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsAlreadyRunning()
        {
            bool createdNew;
            mutex = new Mutex(true, "GlobalTZSingle", out createdNew);
            return !createdNew;
        }
    }
}
