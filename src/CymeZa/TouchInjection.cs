/*
 * Win32 import for RegisterTouchWindow, which makes a window receive WM_TOUCH input.
 */
using System;
using System.Runtime.InteropServices;

namespace CymeZa
{
    public static class TouchInjection
    {
        [DllImport("user32.dll")]
        public static extern bool RegisterTouchWindow(IntPtr hwnd, uint ulFlags);
    }
}
