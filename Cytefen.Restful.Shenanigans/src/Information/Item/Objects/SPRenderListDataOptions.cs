namespace Cytefen.Restful.Shenanigans.Information.Item.Objects
{
    /// <summary>
    /// SharePoint's RenderOptions flags of RenderListDataAsStream (SP.RenderListDataOptions).
    /// </summary>
    public enum SPRenderListDataOptions
    {
        /// <summary>
        /// Only the list data rows.
        /// </summary>
        RenderListDataOptionsNone = 0
    }
}
