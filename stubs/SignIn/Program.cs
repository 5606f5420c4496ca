// Stand-in for Azure AD sign-in: the console program's start.
using System;
using Cytefen.Connect.Azure.Base;

namespace SignIn
{
    public static class Program
    {
        /// <summary>
        /// mono SignIn.exe USER_PRINCIPAL_NAME SHAREPOINT_ROOT_URL [CACHE_FILE]: signs the user in to the tenant whose
        /// SharePoint root is SHAREPOINT_ROOT_URL by writing its token cache into CACHE_FILE (default: the file the
        /// program reads, Configuration.CytefenTokenCachePathAndFileName).
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SignIn.exe USER_PRINCIPAL_NAME SHAREPOINT_ROOT_URL [CACHE_FILE]");
                Environment.Exit(2);
            }

            var cacheFile = args.Length > 2 ? args[2] : Configuration.CytefenTokenCachePathAndFileName;
            SignedInUser.WriteCache(args[0], args[1], cacheFile);
            Console.WriteLine($"{args[0]} signed in; token cache written to {cacheFile}");
        }
    }
}
