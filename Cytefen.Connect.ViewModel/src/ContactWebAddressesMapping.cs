using System;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// Links a contact to one of its web addresses (the contact sibling of CompanyWebAddressesMapping).
    /// </summary>
    public class ContactWebAddressesMapping
    {
        public int WebAddressId { get; set; }

        public virtual WebAddresses WebAddresses { get; set; }

        public int ContactId { get; set; }

        public virtual Contact Contact { get; set; }

        public int Id { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public string CreatedBy { get; set; }

        public DateTimeOffset CreationDate { get; set; } = DateTimeOffset.Now;

        public string ModifiedBy { get; set; }

        public DateTimeOffset ModificationDate { get; set; } = DateTimeOffset.Now;
    }
}
