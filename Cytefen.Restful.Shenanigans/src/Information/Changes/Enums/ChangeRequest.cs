using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Changes.Enums
{
    /// <summary>
    /// Class representing change request.
    /// </summary>
    public class ChangeRequest
    {
        /// <summary>
        /// List of object types we are interested in
        /// </summary>
        [CanBeNull]
        public ChangeObjectType[] ObjectTypesFilterList { get; set; }

        /// <summary>
        /// List of change types we are interested in
        /// </summary>
        [CanBeNull]
        public ChangeRequestType[] ChangeTypeFilterList { get; set; }

        /// <summary>
        /// The start ("greater than") change token.
        /// </summary>
        public string ChangeTokenStart { get; set; }

        /// <summary>
        /// The end ("less than or equal") change token.
        /// </summary>
        public string ChangeTokenEnd { get; set; }
        
        /// <summary>
        /// Limits the number of returned changes. Can be null.
        /// </summary>
        [CanBeNull]
        public long? FetchLimit { get; set; } = null;

        /// <summary>
        /// Set to true to ignore a starting token that is not found in the change log instead of throwing an exception.
        /// </summary>
        public bool IgnoreStartTokenNotFoundError { get; set; }

        /// <summary>
        /// Whether the latest changes are returned first.
        /// </summary>
        public bool LatestFirst { get; set; } = false;

        /// <summary>
        /// The recursive-all option of the change query.
        /// </summary>
        public bool RecursiveAll { get; set; }

        /// <summary>
        /// Creates a copy of this ChangeRequest.
        /// </summary>
        /// <returns>The copy.</returns>
        public ChangeRequest Clone()
        {
            // The copy is shallow, so both copies share the same filter arrays and changing an
            // element in one affects the other.
            return (ChangeRequest) MemberwiseClone();
        }
    }
}
