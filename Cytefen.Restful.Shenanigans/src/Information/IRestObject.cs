namespace Cytefen.Restful.Shenanigans.Information;

/// <summary>
/// An interface that the sub objects constructed from XML expose.
/// </summary>
public interface IRestObject
{
    /// <summary>
    /// Gets the URL that represents the object.
    /// </summary>
    string ObjectRestUrl { get; }
}
