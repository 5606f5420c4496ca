namespace Cytefen.Model.Enums
{
    /// <summary>
    /// SharePoint's list item event receiver types, with SharePoint's numeric values. The attribute
    /// text in the settings XML must match a member name.
    /// </summary>
    public enum EventReceiverType
    {
        ItemAdding = 1,
        ItemUpdating = 2,
        ItemDeleting = 3,
        ItemAdded = 10001,
        ItemUpdated = 10002,
        ItemDeleted = 10003
    }
}
