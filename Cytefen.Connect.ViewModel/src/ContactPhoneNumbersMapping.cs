using System;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// Links a contact to one of its phone numbers (the contact sibling of CompanyPhoneNumbersMapping).
    /// </summary>
    public class ContactPhoneNumbersMapping
    {
        public int PhoneNumberId { get; set; }

        public virtual PhoneNumbers PhoneNumbers { get; set; }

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
