using Cytefen.Restful.Shenanigans.Information.Item;

namespace Cytefen.Restful.Shenanigans.Information;

/// <summary>
/// An interface that if has an result that can contain item information.
/// </summary>
public interface IItemResult : IFailableResult
{
    /// <summary>
    /// Not annotated for nullability, so callers should check Success before using it.
    /// </summary>
    ItemInformation ItemInformation { get; }
}
