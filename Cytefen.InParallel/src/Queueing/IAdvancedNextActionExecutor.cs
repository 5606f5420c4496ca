/*
 * Declares executors that accept an async action taking a cancellation token, with an optional
 * request to cancel current actions, and return a task for its completion or its result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Cytefen.InParallel.Queueing;

[PublicAPI]
public interface IAdvancedNextActionExecutor
{
    Task SetNextAction(
        [NotNull] Func<CancellationToken, Task> action,
        bool cancelCurrentActions = false);
}

[PublicAPI]
public interface IAdvancedNextActionExecutor<T>
{
    Task<T> SetNextAction(
        [NotNull] Func<CancellationToken, Task<T>> action,
        bool cancelCurrentActions = false);
}
