namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// One row of the contact list (api/contact/getContactListing): a contact or a company.
    /// </summary>
    public class ContactListing
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsCompany { get; set; }
        public string IconPath { get; set; }

        /// <summary>
        /// Where the next page of contacts (or companies) starts; the API sends it on the rows.
        /// </summary>
        public string ContinuationToken { get; set; }
    }
}
