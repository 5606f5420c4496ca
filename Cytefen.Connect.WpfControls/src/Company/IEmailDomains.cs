/*
 * Describes one email domain that belongs to a company, tied back to it by CompanyId and the
 * Company object; ICompany also keeps domains as plain strings in ListEmailDomains.
 */
using System;

namespace Cytefen.Connect.WpfControls.Company
{
    public interface IEmailDomains
    {
        ICompany Company { get; set; }
        int CompanyId { get; set; }
        string CreatedBy { get; set; }
        DateTimeOffset CreationDate { get; set; }
        string EmailDomain { get; set; }
        int Id { get; set; }
        bool IsActive { get; set; }
        bool IsDeleted { get; set; }
        DateTimeOffset ModificationDate { get; set; }
        string ModifiedBy { get; set; }
    }
}
