// Stands in for msiexec.exe, the Windows Installer's service host: /regserver and /unregserver
// (register or unregister the service) succeed; any other command line is refused with 1639
// (ERROR_INVALID_COMMAND_LINE; a Unix exit status keeps its low byte, 103). Packages are installed
// through MsiInterop instead.
using System;

static class Program
{
    static int Main(string[] args)
    {
        string command = args.Length == 1 ? args[0].TrimStart('/', '-').ToLowerInvariant() : "";
        if (command == "regserver" || command == "unregserver")
            return 0;
        Console.Error.WriteLine("msiexec: only /regserver and /unregserver are supported here");
        return 1639;
    }
}
