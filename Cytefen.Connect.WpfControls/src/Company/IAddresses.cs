/*
 * Describes one postal address record with its location parts, flags and audit fields. It carries
 * no company key of its own and is tied to a company through ICompanyAddressesMapping.
 */
using System;

namespace Cytefen.Connect.WpfControls.Company
{
    public interface IAddresses
    {
        string Address { get; set; }
        string City { get; set; }
        string CountryRegion { get; set; }
        string CreatedBy { get; set; }
        DateTimeOffset CreationDate { get; set; }
        /// <summary>
        /// Id is an int, matching the int AddressesId that a company-address mapping stores.
        /// </summary>
        int Id { get; set; }
        bool IsActive { get; set; }
        bool IsCompany { get; set; }
        bool IsDeleted { get; set; }
        DateTimeOffset ModificationDate { get; set; }
        string ModifiedBy { get; set; }
        string PostalCode { get; set; }
        string StateProvince { get; set; }
    }
}
