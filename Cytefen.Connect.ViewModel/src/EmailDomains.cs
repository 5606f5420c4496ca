using System;
using Cytefen.Connect.Common;
using Cytefen.Connect.WpfControls.Company;
using Newtonsoft.Json;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// An e-mail domain of a company (its mails are matched to the company by this domain), as the
    /// CRM API stores it.
    /// </summary>
    public class EmailDomains : IEmailDomains
    {
        public string EmailDomain { get; set; }

        public int CompanyId { get; set; }

        [JsonConverter(typeof(ConcreteConverter<Company>))]
        public virtual ICompany Company { get; set; }

        public int Id { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public string CreatedBy { get; set; }

        public DateTimeOffset CreationDate { get; set; } = DateTimeOffset.Now;

        public string ModifiedBy { get; set; }

        public DateTimeOffset ModificationDate { get; set; } = DateTimeOffset.Now;
    }
}
