/*
 * Links one company to one web address record. It holds the keys WebAddressId and CompanyId, the
 * WebAddresses and Company objects, audit fields, and IsActive and IsDeleted flags.
 */
using System;

namespace Cytefen.Connect.WpfControls.Company
{
    public interface ICompanyWebAddressesMapping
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
        IWebAddresses WebAddresses { get; set; }
        int WebAddressId { get; set; }
    }
}
