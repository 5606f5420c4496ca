/*
 * Adds file information to a failable result; the value may be null.
 */
using Cytefen.Restful.Shenanigans.Information.File;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information;

public interface IFileResult : IFailableResult
{
    [CanBeNull]
    FileInformation FileInformation { get; }
}
