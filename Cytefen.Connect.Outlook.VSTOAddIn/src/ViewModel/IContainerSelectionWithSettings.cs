/*
 * Extends the container selection with a settable Favorite next to the container location.
 */
namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    interface IContainerSelectionWithSettings:IContainerSelection
    {
        Favorite Favorite { get; set; }
    }
}
