// Stands in for kernel32.dll's console calls: there is no console window here, so no handle.
using System;

namespace Intuit.Dalvevik.Esd.Core.Specific.Installation
{
    public static class ConsoleInterop
    {
        public static IntPtr GetConsoleWindow() { return IntPtr.Zero; }
    }
}
