namespace Cytefen.LocationData.SharePoint.Abstraction
{
    /// <summary>
    /// Marks the SharePoint handlers whose field and view schema come from the SharePoint schema
    /// provider.
    /// </summary>
    internal interface ISharePointSchemaProvider
    {
    }
}
