/*
 * Declares executor contracts that take an async action receiving a cancellation token and return
 * a task, either untyped or carrying a result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Cytefen.InParallel.Queueing;

[PublicAPI]
public interface INextActionExecutor
{
    Task SetNextAction([NotNull] Func<CancellationToken, Task> action);
}

[PublicAPI]
public interface INextActionExecutor<T>
{
    Task<T> SetNextAction([NotNull] Func<CancellationToken, Task<T>> action);
}
