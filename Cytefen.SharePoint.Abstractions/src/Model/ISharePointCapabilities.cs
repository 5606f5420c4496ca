using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model
{
    /// <summary>
    /// The capabilities of a SharePoint server
    /// </summary>
    [PublicAPI]
    public interface ISharePointCapabilities
    {
        /// <summary>
        /// Whether the SharePoint server support using <c>GetBy(Resource)Path</c> instead of <c>GetBy(Resource)Id</c>
        /// </summary>
        bool SupportsResourcePaths { get; }

        /// <summary>
        /// Whether the SharePoint server support using <c>GetBy(Resource)Url</c> instead of <c>GetBy(Resource)Id</c>
        /// </summary>
        bool SupportsGettingByUrl { get; }
    }
}
