using System;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation
{
    /// <summary>
    /// The result of an attempt to resolve URL into a solutions and other information
    /// </summary>
    public interface ICytefenUrlInformationResult
    {
        /// <summary>
        /// The outcome of resolving a URL.
        /// </summary>
        [CanBeNull] Exception Exception { get; }

        [CanBeNull] ICytefenUrlInformation UrlInformation { get; }

        [CanBeNull] ICytefenSolution SolutionInformation { get; }

        /// <summary>
        /// When false, Exception can hold the reason and the information members can be null.
        /// </summary>
        bool ResolveResult { get; }

        /// <summary>
        /// The URL that was given to resolve.
        /// </summary>
        [NotNull] string UrlToResolve { get; }
    }
}
