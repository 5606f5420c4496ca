using System;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information;

/// <summary>
/// Common shape for operation results. Read ErrorMessage and Exception only when Success is false,
/// and even then both may be null.
/// </summary>
public interface IFailableResult
{
    /// <summary>
    /// Returns true if operation completed successfully.
    /// </summary>
    bool Success { get; }

    /// <summary>
    /// Provides and error if <see cref="Success"/> is false.
    /// </summary>
    [CanBeNull]
    string ErrorMessage { get; }

    /// <summary>
    /// Provides and error if <see cref="Success"/> is false.
    /// </summary>
    [CanBeNull]
    Exception Exception { get; }
}
