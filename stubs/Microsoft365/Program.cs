// Stand-in for Microsoft 365 (Microsoft Graph and SharePoint Online): the console program's start.
using System;

namespace Microsoft365
{
    public static class Program
    {
        /// <summary>
        /// mono Microsoft365.exe TENANT_FOLDER [BASE_URL]: serves the tenant kept in TENANT_FOLDER at BASE_URL
        /// (default http://127.0.0.1:5710/) until Enter is pressed.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Microsoft365.exe TENANT_FOLDER [BASE_URL]");
                Environment.Exit(2);
            }

            using (var server = new Microsoft365Server(args[0], args.Length > 1 ? args[1] : "http://127.0.0.1:5710/"))
            {
                server.Start();
                Console.WriteLine($"Microsoft 365 stand-in serving {args[0]} at {server.BaseUrl}; Enter stops it.");
                Console.ReadLine();
            }
        }
    }
}
