using System;
using System.Threading;

namespace Cytefen.HttpClients
{
    /// <summary>
    /// A CancellationTokenSource that cancels itself when the timeout has passed.
    /// </summary>
    internal class TimeoutCancellationTokenSource : CancellationTokenSource
    {
        public TimeoutCancellationTokenSource(TimeSpan timeout) : base(timeout)
        {
        }
    }
}
