// Stand-in for the product's web services: the console program's start.
using System;
using System.Linq;

namespace CytefenServices
{
    public static class Program
    {
        /// <summary>
        /// mono CytefenServices.exe STATE_FOLDER [PREFIX ...]: serves the state kept in STATE_FOLDER on the given
        /// address prefixes (default the four service addresses of App.config, http://127.0.0.1:5901/ to
        /// http://127.0.0.1:5904/) until Enter is pressed.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: CytefenServices.exe STATE_FOLDER [PREFIX ...]");
                Environment.Exit(2);
            }

            var prefixes = args.Length > 1
                ? args.Skip(1).ToArray()
                : new[] { "http://127.0.0.1:5901/", "http://127.0.0.1:5902/", "http://127.0.0.1:5903/", "http://127.0.0.1:5904/" };
            using (var server = new CytefenServicesServer(args[0], prefixes))
            {
                server.Start();
                Console.WriteLine($"Cytefen services stand-in serving {args[0]} at {string.Join(" ", prefixes)}; Enter stops it.");
                Console.ReadLine();
            }
        }
    }
}
