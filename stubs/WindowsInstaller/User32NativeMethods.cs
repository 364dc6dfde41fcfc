// Stands in for user32.dll's window calls: there is no window manager here, so no window is
// minimized, restored or raised.
using System;

namespace Intuit.Dalvevik.Esd.Core.Specific.Installation
{
    public static class User32NativeMethods
    {
        public enum ShowWindowFlags { SW_HIDE = 0, SW_SHOWNORMAL = 1, SW_SHOWMINIMIZED = 2, SW_SHOWMAXIMIZED = 3, SW_SHOW = 5, SW_RESTORE = 9 }

        public static bool IsIconic(IntPtr hWnd) { return false; }

        public static bool ShowWindowAsync(IntPtr hWnd, ShowWindowFlags nCmdShow) { return false; }

        public static bool SetForegroundWindow(IntPtr hWnd) { return false; }
    }
}
