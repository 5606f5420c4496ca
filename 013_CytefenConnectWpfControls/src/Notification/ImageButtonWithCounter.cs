namespace Cytefen.Connect.WpfControls.Notification
{
    /// <summary>
    /// The image button of the notification and history pages in the side bar and bottom bar.
    /// </summary>
    public class ImageButtonWithCounter : ImageButton.ImageButton
    {
    }
}
