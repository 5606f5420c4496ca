namespace Cytefen.Restful.Shenanigans.Information.Changes.Enums;

/// <summary>
/// Kind of object a change record refers to. The numbers follow the server's change object types,
/// so do not renumber them. Unknown is 0, so an unmapped or missing value falls to Unknown by
/// default.
/// </summary>
public enum ChangeObjectType
{
    /// <summary>
    /// Something that we do not understand yet
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// A SharePoint alert object. As an alert's information only contains the ID of the user, list, and item that are involved.
    /// This means that to get values like Title, property users will need to inspect the change as that is the only way to access those items.
    /// </summary>
    Alert = 1,

    /// <summary>
    /// A SharePoint content type object.
    /// </summary>
    ContentType = 2,

    /// <summary>
    /// A SharePoint field object.
    /// </summary>
    Field = 3,

    /// <summary>
    /// A SharePoint file object.
    /// </summary>
    File = 4,

    /// <summary>
    /// A SharePoint folder object.
    /// </summary>
    Folder = 5,

    /// <summary>
    /// A SharePoint group object, this means a SharePoint group that users can belong to.
    /// </summary>
    Group = 6,

    /// <summary>
    /// A SharePoint list item object, it can belong to either a library, or a list.
    /// </summary>
    Item = 7,

    /// <summary>
    /// A SharePoint list object, it can be either a library, or a list.
    /// </summary>
    List = 8,

    /// <summary>
    /// A SharePoint security policy object. This is an entirely SharePoint scoped policy that is not exposed anywhere in the web name space.
    /// </summary>
    SecurityPolicy = 9,

    /// <summary>
    /// A SharePoint site object, this refers to a site collection.
    /// </summary>
    Site = 10,

    /// <summary>
    /// A SharePoint  user object, this means a SharePoint user that is not in the Cytefen or any other user repository.
    /// </summary>
    User = 11,

    /// <summary>
    /// A SharePoint view object, note that this means a SharePoint view on a list. This does not mean a page view on a page.
    /// </summary>
    View = 12,

    /// <summary>
    /// A SharePoint web object, this refers to a SharePoint sub-site.
    /// </summary>
    Web = 13
}
