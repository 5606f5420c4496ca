using System;

namespace Cytefen.InParallel.Throttling;

/// <summary>
/// A retry decision: whether to try again, and how long to wait first.
/// </summary>
public class RetryInformation
{
    public RetryInformation(bool shouldRetry, TimeSpan delay)
    {
        ShouldRetry = shouldRetry;
        Delay = delay;
    }

    public bool ShouldRetry { get; }

    public TimeSpan Delay { get; }
}
