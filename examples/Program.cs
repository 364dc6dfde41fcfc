/*
 * Dispatches on the first argument and passes the remaining ones to the chosen example. With no
 * argument or an unknown name it prints the usage to standard error and returns 1; after an
 * example finishes it returns 0.
 */
using System;
using System.Linq;

namespace Examples
{
    /// <summary>Runs one example by name: Examples.exe service [map.xml] | analytics [db-file]</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string[] rest = args.Skip(1).ToArray();
            switch (args.Length > 0 ? args[0] : "")
            {
                case "service": ServiceExample.Run(rest); break;
                case "analytics": AnalyticsExample.Run(rest); break;
                default:
                    Console.Error.WriteLine("usage: Examples.exe service [map.xml] | analytics [db-file]");
                    return 1;
            }
            return 0;
        }
    }
}
