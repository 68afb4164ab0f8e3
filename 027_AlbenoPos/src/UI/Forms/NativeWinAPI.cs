/*
 * Declares the user32 calls that read and write a window's long values, with the extended-style
 * index and the composited extended-style flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Albeno.Pos.UI.Forms
{
     internal static class NativeWinAPI
     {
        [DllImport("user32")]
        internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32")]
        internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        internal static readonly int GWL_EXSTYLE = -20;
        internal static readonly int WS_EX_COMPOSITED = 0x02000000;
    }
}
