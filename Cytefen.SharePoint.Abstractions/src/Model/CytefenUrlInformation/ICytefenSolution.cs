using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation
{
    /// <summary>
    /// A solution (which could be a project, contract etc.)
    /// </summary>
    public interface ICytefenSolution
    {
        /// <summary>
        /// The type of solution
        /// </summary>
        CytefenSolutionType SolutionType { get; }

        /// <summary>
        /// The title of the solution
        /// </summary>
        string Title { get; }

        /// <summary>
        /// The full URL of the (SharePoint Context of the) site of the solution
        /// </summary>
        [NotNull] string SiteUrl { get; }

        /// <summary>
        /// The full URL of the (SharePoint Context of the) web of the solution
        /// </summary>
        [NotNull] string WebUrl { get; }
    }
}
