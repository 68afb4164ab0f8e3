/*
 * Wraps the Win32 SetParent call from user32.dll, which makes one window the child of another and
 * returns the previous parent handle, or zero on failure.
 */
using System;
using System.Runtime.InteropServices;

namespace Albeno.Pos.SCO
{
    internal class MasterExternHandler
    {

        [DllImport("user32.dll")]
        static extern IntPtr SetParent(
              IntPtr hWndChild,
              IntPtr hWndNewParent
        );

        internal static IntPtr SetParentHandle(IntPtr hWndChild, IntPtr hWndNewParent)
        {
            return SetParent(hWndChild, hWndNewParent);
        }

    }
}
