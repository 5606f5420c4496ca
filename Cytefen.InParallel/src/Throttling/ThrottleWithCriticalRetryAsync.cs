using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Diagnostics;
using JetBrains.Annotations;

namespace Cytefen.InParallel.Throttling;

/// <summary>
/// Runs at most maximumParallelism calls of the main function at once. After each call the
/// retry function decides whether the input is tried again; a retry is critical: its delay pauses
/// every call of this throttler, not only the one retried, so a throttled server gets its rest.
/// Try numbers start at 1.
/// </summary>
[PublicAPI]
public class ThrottleWithCriticalRetryAsync<TInput, TResult>
{
    [NotNull] private readonly SemaphoreSlim _parallelism;
    [NotNull] private readonly Func<TInput, Task<TResult>> _throttlerMainFunction;
    [NotNull] private readonly Func<TInput, TResult, int, Task<RetryInformation>> _throttlerShouldRetryFunction;
    private readonly Func<TInput, Exception, int, Task<RetryInformation>>? _shouldRetryOnExceptionFunction;

    [NotNull] private readonly object _pauseLock = new();
    private DateTime _pausedUntilUtc = DateTime.MinValue;

    public ThrottleWithCriticalRetryAsync(
        int maximumParallelism,
        [NotNull] Func<TInput, Task<TResult>> throttlerMainFunction,
        [NotNull] Func<TInput, TResult, int, Task<RetryInformation>> throttlerShouldRetryFunction,
        Func<TInput, Exception, int, Task<RetryInformation>>? shouldRetryOnExceptionFunction = null)
    {
        Guard.IsGreaterThan(maximumParallelism, 0, nameof(maximumParallelism));
        Guard.IsNotNull(throttlerMainFunction, nameof(throttlerMainFunction));
        Guard.IsNotNull(throttlerShouldRetryFunction, nameof(throttlerShouldRetryFunction));

        _parallelism = new SemaphoreSlim(maximumParallelism, maximumParallelism);
        _throttlerMainFunction = throttlerMainFunction;
        _throttlerShouldRetryFunction = throttlerShouldRetryFunction;
        _shouldRetryOnExceptionFunction = shouldRetryOnExceptionFunction;
    }

    /// <summary>
    /// Runs the main function for input until the retry functions say no more; an exception no
    /// retry function asks to retry is rethrown as it is.
    /// </summary>
    public async Task<TResult> ExecuteAsync(TInput input)
    {
        for (var tryNumber = 1; ; tryNumber++)
        {
            RetryInformation retryInformation;
            TResult result = default!;

            await _parallelism.WaitAsync().ConfigureAwait(false);
            try
            {
                await WaitWhilePausedAsync().ConfigureAwait(false);
                try
                {
                    result = await _throttlerMainFunction(input).ConfigureAwait(false);
                }
                catch (Exception exception) when (_shouldRetryOnExceptionFunction != null)
                {
                    retryInformation = await _shouldRetryOnExceptionFunction(input, exception, tryNumber).ConfigureAwait(false);
                    if (retryInformation?.ShouldRetry != true)
                    {
                        throw;
                    }
                    PauseFor(retryInformation.Delay);
                    continue;
                }

                retryInformation = await _throttlerShouldRetryFunction(input, result, tryNumber).ConfigureAwait(false);
            }
            finally
            {
                _parallelism.Release();
            }

            if (retryInformation?.ShouldRetry != true)
            {
                return result;
            }
            PauseFor(retryInformation.Delay);
        }
    }

    private void PauseFor(TimeSpan delay)
    {
        var until = DateTime.UtcNow + delay;
        lock (_pauseLock)
        {
            if (until > _pausedUntilUtc)
            {
                _pausedUntilUtc = until;
            }
        }
    }

    private async Task WaitWhilePausedAsync()
    {
        while (true)
        {
            TimeSpan remaining;
            lock (_pauseLock)
            {
                remaining = _pausedUntilUtc - DateTime.UtcNow;
            }
            if (remaining <= TimeSpan.Zero)
            {
                return;
            }
            await Task.Delay(remaining).ConfigureAwait(false);
        }
    }
}
