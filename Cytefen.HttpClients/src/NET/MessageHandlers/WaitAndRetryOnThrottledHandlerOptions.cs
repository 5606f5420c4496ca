using JetBrains.Annotations;

namespace Cytefen.HttpClients.NET.MessageHandlers
{
    [PublicAPI]
    public class WaitAndRetryOnThrottledHandlerOptions
    {
        /// <summary>
        /// When a response's RateLimit headers report this percentage of capacity or less left,
        /// later requests wait until the reported reset.
        /// </summary>
        public int RateLimitWhenPercentageCapacityLeft { get; set; }
    }
}
