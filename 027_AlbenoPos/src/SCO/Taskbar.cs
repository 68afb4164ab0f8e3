using System;
using System.Runtime.InteropServices;

namespace Albeno.Pos.SCO
{
    /// <summary>
    /// Hides and shows the desktop's task bar (the Shell_TrayWnd window) so that the till's window is all the cashier
    /// sees (Program: Setup "pos.taskbar"). Where the desktop has no task bar, FindWindow finds none and both calls
    /// do nothing.
    /// </summary>
    internal static class Taskbar
    {
        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;

        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public static void Hide()
        {
            Show(SW_HIDE);
        }

        public static void Show()
        {
            Show(SW_SHOW);
        }

        private static void Show(int command)
        {
            IntPtr taskbar = FindWindow("Shell_TrayWnd", null);
            if (taskbar != IntPtr.Zero)
            {
                ShowWindow(taskbar, command);
            }
        }
    }
}
