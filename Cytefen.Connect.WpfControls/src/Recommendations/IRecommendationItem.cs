using Cytefen.Connect.WpfControls.Common;
using System.Collections.Generic;

namespace Cytefen.Connect.WpfControls.Recommendations
{
    /// <summary>
    /// Interface for RecommendationItem
    /// </summary>
    public interface IRecommendationItem:IFolderItem
    {
      
        /// <summary>
        /// Gets or sets the path of the root folder.
        /// </summary>
        /// <value>Path.</value>
        string RootFolderPath { get; set; }

        /// <summary>
        /// Gets or sets the path of the logulocation.
        /// </summary>
        /// <value>Path.</value>
        string LoglocationPath { get; set; }

        /// <summary>
        /// Gets or sets the string of LocationPaths.
        /// </summary>
        /// <value>String of locations.</value>
        string LocationPathsString { get; set; }

        /// <summary>
        /// Gets or sets a value of disabled.
        /// </summary>
        /// <value>value of disabled.</value>
        bool IsDisabled { get; set; }

        /// <summary>
        /// Gets or sets the locations.
        /// </summary>
        /// <value>locations.</value>
        List<Cytefen.Connect.WpfControls.EditMetadata.Objects.ILocation> LocationPaths { get; set; }
    }
}
