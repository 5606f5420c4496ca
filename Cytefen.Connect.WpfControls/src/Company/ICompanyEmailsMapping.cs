/*
 * Links one company to one email record. It holds both the keys, EmailId and CompanyId, and the
 * Emails and Company objects, plus its own audit and state flags.
 */
using System;

namespace Cytefen.Connect.WpfControls.Company
{
    public interface ICompanyEmailsMapping
    {
        ICompany Company { get; set; }
        int CompanyId { get; set; }
        string CreatedBy { get; set; }
        DateTimeOffset CreationDate { get; set; }
        int EmailId { get; set; }
        IEmails Emails { get; set; }
        int Id { get; set; }
        bool IsActive { get; set; }
        bool IsDeleted { get; set; }
        DateTimeOffset ModificationDate { get; set; }
        string ModifiedBy { get; set; }
    }
}
