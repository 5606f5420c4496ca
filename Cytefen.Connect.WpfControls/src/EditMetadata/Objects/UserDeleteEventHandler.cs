/*
 * Declares the handler type for user-deletion events, which the EditMetadata people picker uses
 * for OnUserDeleted.
 */
namespace Cytefen.Connect.WpfControls.EditMetadata.Objects
{
    public delegate void UserDeleteEventHandler(object sender, UserDeleteEventArgs e);
}
