/*
 * Describes one web address record with an IsCompany flag and audit fields. It is tied to a
 * company through ICompanyWebAddressesMapping rather than by a key of its own.
 */
using System;

namespace Cytefen.Connect.WpfControls.Company
{
    public interface IWebAddresses
    {
        string CreatedBy { get; set; }
        DateTimeOffset CreationDate { get; set; }
        int Id { get; set; }
        bool IsActive { get; set; }
        bool IsCompany { get; set; }
        bool IsDeleted { get; set; }
        DateTimeOffset ModificationDate { get; set; }
        string ModifiedBy { get; set; }
        string WebUrl { get; set; }
    }
}
