/*
 * Links one company to one address. It holds both the keys, AddressesId and CompanyId, and the
 * linked Addresses and Company objects, and nothing here makes the two agree.
 */
using System;

namespace Cytefen.Connect.WpfControls.Company
{
    public interface ICompanyAddressesMapping
    {
        IAddresses Addresses { get; set; }
        int AddressesId { get; set; }
        ICompany Company { get; set; }
        int CompanyId { get; set; }
        string CreatedBy { get; set; }
        DateTimeOffset CreationDate { get; set; }
        int Id { get; set; }
        bool IsActive { get; set; }
        bool IsDeleted { get; set; }
        DateTimeOffset ModificationDate { get; set; }
        string ModifiedBy { get; set; }
    }
}
