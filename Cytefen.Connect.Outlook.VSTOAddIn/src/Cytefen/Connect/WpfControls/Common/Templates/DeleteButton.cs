using System.Windows.Controls;

namespace Cytefen.Connect.WpfControls.Common.Templates
{
    /// <summary>
    /// The button that removes a chosen user from a people picker (the sender CreateCaseModal's
    /// PeoplePicker_OnUserDeleted names).
    /// </summary>
    public class DeleteButton : Button
    {
    }
}
