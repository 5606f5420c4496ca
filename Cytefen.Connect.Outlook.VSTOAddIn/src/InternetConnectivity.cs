/*
 * Reports whether the machine counts as online: a settings flag can skip the check and return
 * true, otherwise WinINet's connected-state call decides, and any exception yields false.
 */
using System.Runtime.InteropServices;
using Cytefen.Connect.Context;
using JetBrains.Annotations;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public static class InternetConnectivity
    {
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState( out int description, int reservedValue );

        public static bool CheckConnection()
        {
            try
            {
                if ( !CytefenConnectSettings.Instance.CheckInternetConnectivity )
                {
                    return true;
                }

                return IsConnectedToInternet();
            }
            catch
            {
                // This also covers failures reading the settings or calling wininet.dll.
                return false;
            }
        }

        private static bool IsConnectedToInternet()
        {
            // The connection flags are discarded, and the reserved argument must be 0.
            return InternetGetConnectedState( out var _, 0 );
        }
    }
}
