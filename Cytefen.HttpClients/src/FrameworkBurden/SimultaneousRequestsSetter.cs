using System.Net;

namespace Cytefen.HttpClients.FrameworkBurden
{
    /// <summary>
    /// .NET Framework allows only 2 connections per host by default (ServicePointManager), which would
    /// hold back the parallel requests the throttler lets through.
    /// </summary>
    public static class SimultaneousRequestsSetter
    {
        private static readonly object Lock = new object();

        /// <summary>
        /// Raises the per-host connection limit to at least the given number; never lowers it.
        /// </summary>
        public static void EnsureMaximumSimultaneousRequests(int maximumSimultaneousRequests)
        {
            lock (Lock)
            {
                if (ServicePointManager.DefaultConnectionLimit < maximumSimultaneousRequests)
                {
                    ServicePointManager.DefaultConnectionLimit = maximumSimultaneousRequests;
                }
            }
        }
    }
}
