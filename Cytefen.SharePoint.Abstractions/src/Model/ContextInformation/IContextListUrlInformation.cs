namespace Cytefen.SharePoint.Abstractions.Model.ContextInformation
{
    /// <summary>
    /// Information about a SharePoint context (at the list level) 
    /// </summary>
    public interface IContextListUrlInformation
    {
        /// <summary>
        /// The full URL of the list.
        /// </summary>
        string ListFullUrl { get; }
    }
}
