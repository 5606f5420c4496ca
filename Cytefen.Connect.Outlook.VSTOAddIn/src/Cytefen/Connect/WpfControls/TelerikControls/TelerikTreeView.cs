using Telerik.Windows.Controls;

namespace Cytefen.Connect.WpfControls.TelerikControls
{
    /// <summary>
    /// The open-folder tree: a <see cref="RadTreeView"/> that tells whether the keyboard focus is inside it,
    /// so a selection made by the user (keys) can be told from one set by code.
    /// </summary>
    public class TelerikTreeView : RadTreeView
    {
        public bool IsTreeViewFocused => IsKeyboardFocusWithin;
    }
}
