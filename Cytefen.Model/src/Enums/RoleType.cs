namespace Cytefen.Model.Enums
{
    /// <summary>
    /// SharePoint's role types, with SharePoint's numeric values; None is 0, so an unset role reads as None.
    /// </summary>
    public enum RoleType
    {
        None = 0,
        Reader = 2,
        Contributor = 3,
        WebDesigner = 4,
        Administrator = 5,
        Editor = 6,
        Reviewer = 7,
        System = 0xFF
    }
}
