using System;
using Cytefen.Connect.WpfControls.Company;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// A web address of a company or contact, as the CRM API stores it.
    /// </summary>
    public class WebAddresses : IWebAddresses
    {
        public string WebUrl { get; set; }

        public bool IsCompany { get; set; }

        public int Id { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public string CreatedBy { get; set; }

        public DateTimeOffset CreationDate { get; set; } = DateTimeOffset.Now;

        public string ModifiedBy { get; set; }

        public DateTimeOffset ModificationDate { get; set; } = DateTimeOffset.Now;
    }
}
