using System;
using Cytefen.Connect.WpfControls.Company;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// An e-mail address of a company or contact, as the CRM API stores it.
    /// </summary>
    public class Emails : IEmails
    {
        public string Email { get; set; }

        public bool IsPrimary { get; set; }

        public int Id { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public string CreatedBy { get; set; }

        public DateTimeOffset CreationDate { get; set; } = DateTimeOffset.Now;

        public string ModifiedBy { get; set; }

        public DateTimeOffset ModificationDate { get; set; } = DateTimeOffset.Now;
    }
}
