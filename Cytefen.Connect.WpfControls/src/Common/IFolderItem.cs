namespace Cytefen.Connect.WpfControls.Common
{
    using System.Windows.Media;

    /// <summary>
    /// A folder suggestion tile: its root folder label and the brushes that mark it selected.
    /// </summary>
    public interface IFolderItem
    {
        string RootFolderDisplayName { get; set; }

        string RootFolderInitials { get; set; }

        SolidColorBrush RootFolderInitialsBackground { get; set; }

        SolidColorBrush RecommendationItemBorder { get; set; }

        SolidColorBrush Background { get; set; }
    }
}
