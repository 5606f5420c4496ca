using System.Collections.Generic;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model.ContextInformation
{
    /// <summary>
    /// Information about the SharePoint version of the context 
    /// </summary>
    public interface IVersionContextInformation
    {
        /// <summary>
        /// The version of the SharePoint context as returned from the "/_api/contextinfo" endpoint 
        /// </summary>
        [NotNull] string LibraryVersion { get; }

        /// <summary>
        /// See docs at the "SupportedSchemaVersions" member in the "GetContextWebInformation" at https://docs.microsoft.com/en-us/previous-versions/office/sharepoint-csom/jj245835(v=office.15)#GetMembers
        /// On SharePoint version 2013 this member does not exist at all in the REST API, so this will be an empty collection
        /// </summary>
        [NotNull, ItemNotNull] IReadOnlyList<string> SupportedSchemaVersions { get; }
    }
}
