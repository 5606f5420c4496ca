/*
 * Describes one email address record with an IsPrimary flag and audit fields. It holds no company
 * key and is tied to a company through ICompanyEmailsMapping.
 */
using System;

namespace Cytefen.Connect.WpfControls.Company
{
    public interface IEmails
    {
        string CreatedBy { get; set; }
        DateTimeOffset CreationDate { get; set; }
        string Email { get; set; }
        int Id { get; set; }
        bool IsActive { get; set; }
        bool IsDeleted { get; set; }
        bool IsPrimary { get; set; }
        DateTimeOffset ModificationDate { get; set; }
        string ModifiedBy { get; set; }
    }
}
