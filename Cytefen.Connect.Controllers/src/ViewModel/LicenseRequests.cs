namespace Cytefen.Connect.ViewModel.Model
{
    /// <summary>
    /// Who asks the licence API for a licence check.
    /// </summary>
    public class CheckUserLicenseRequest
    {
        public string EmailId { get; set; }

        public string TenantId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string PhoneNumber { get; set; }
    }

    /// <summary>
    /// Body of the licence API call that records that the user accepted the terms.
    /// </summary>
    public class AcceptTermsRequest
    {
        /// <summary>
        /// Licence user id.
        /// </summary>
        public int Id { get; set; }
    }
}
