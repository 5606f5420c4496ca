/*
 * Links one company to one phone number. It holds both the keys, PhoneNumberId and CompanyId, and
 * the PhoneNumbers and Company objects they refer to, plus its own audit fields.
 */
using System;

namespace Cytefen.Connect.WpfControls.Company
{
    public interface ICompanyPhoneNumbersMapping
    {
        ICompany Company { get; set; }
        int CompanyId { get; set; }
        string CreatedBy { get; set; }
        DateTimeOffset CreationDate { get; set; }
        int Id { get; set; }
        bool IsActive { get; set; }
        bool IsDeleted { get; set; }
        DateTimeOffset ModificationDate { get; set; }
        string ModifiedBy { get; set; }
        int PhoneNumberId { get; set; }
        IPhoneNumbers PhoneNumbers { get; set; }
    }
}
