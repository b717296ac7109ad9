using System;
using System.IO;
using CleanupFileUploadsNetFx;

namespace CleanupFileUploads
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: CleanupFileUploads.exe <web.config> <item>");
                return 1;
            }
            Console.WriteLine(ClandestineConfigItem.DecryptConnectionString(args[1], "appSettings", File.ReadAllText(args[0])));
            return 0;
        }
    }
}
