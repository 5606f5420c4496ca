/*
 * Describes one phone number record with IsPrimary and IsCompany flags and audit fields. It holds
 * no company key and is tied to a company through ICompanyPhoneNumbersMapping.
 */
using System;

namespace Cytefen.Connect.WpfControls.Company
{
    public interface IPhoneNumbers
    {
        string CreatedBy { get; set; }
        DateTimeOffset CreationDate { get; set; }
        int Id { get; set; }
        bool IsActive { get; set; }
        bool IsCompany { get; set; }
        bool IsDeleted { get; set; }
        bool IsPrimary { get; set; }
        DateTimeOffset ModificationDate { get; set; }
        string ModifiedBy { get; set; }
        string PhoneNumber { get; set; }
    }
}
