using System.Collections.Generic;

namespace Cytefen.Model.Information
{
    using JetBrains.Annotations;
    
   
    /// <summary>
    /// Every member has a setter, so implementations are mutable holders. Nothing here refreshes
    /// FormDigestValue once its timeout passes.
    /// </summary>
    [PublicAPI]
    public interface IContextInformation
    {
        /// <summary>
        /// In seconds.
        /// </summary>
        int FormDigestTimeoutSeconds { get; set; }

        /// <summary>
        /// Temporary security validation value.
        /// </summary>
        string FormDigestValue { get; set; }

        /// <summary>
        /// The web parts library version.
        /// </summary>
        string LibraryVersion { get; set; }

        /// <summary>
        /// The root web of the site collection.
        /// </summary>
        string SiteFullUrl { get; set; }

        /// <summary>
        /// The list type is read-only, but the setter can still replace the whole list.
        /// </summary>
        IReadOnlyList<string> SupportedSchemaVersions { get; set; }

        /// <summary>
        /// The URL for the deployment target. The URL can represent either a root web or a subweb.
        /// </summary>
        string WebFullUrl { get; set; }
    }
}
