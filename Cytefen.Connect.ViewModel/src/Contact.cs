using System;
using System.Collections.Generic;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// Represents a contact with various personal information and related properties.
    /// </summary>
    public class Contact
    {

        /// <summary>
        /// Gets or sets the collection of mappings between a contact and one or more companies.
        /// </summary>
        /// <remarks>Use this property to manage or retrieve all company associations for a given
        /// contact. Each mapping object typically contains details such as the contact's role or relationship within
        /// the company. Returns null if no company mappings have been set.</remarks>
        public List<CompanyContactMapping> CompanyContactMapping { get; set; }

        /// <summary>
        /// Gets or sets the collection of mappings between the current contact and their associated addresses.
        /// </summary>
        /// <remarks>Each element in the collection represents a link between a contact and one address.
        /// Setting this property to an empty list removes all address associations for the contact.</remarks>
        public List<ContactAddressesMapping> ContactAddressesMapping { get; set; }

        /// <summary>
        /// Gets or sets the collection of mappings between a contact and their associated email addresses.
        /// </summary>
        /// <remarks>Use this property to manage or retrieve all email address associations for a given
        /// contact. Each mapping object typically represents a relationship between a contact and one of their email
        /// addresses. Returns null if no email mappings have been set.</remarks>
        public List<ContactEmailsMapping> ContactEmailsMapping { get; set; }

        /// <summary>
        /// Gets or sets the collection of mappings between a contact and their associated phone numbers.
        /// </summary>
        /// <remarks>Use this property to manage or retrieve all phone numbers associated with a given
        /// contact. Each mapping object typically represents a relationship between a contact and one of their phone
        /// numbers. Returns null if no phone number mappings have been set.</remarks>
        public List<ContactPhoneNumbersMapping> ContactPhoneNumbersMapping { get; set; }

        /// <summary>
        /// Gets or sets the collection of mappings between a contact and their associated web addresses.
        /// </summary>
        /// <remarks>Use this property to manage or retrieve all web address associations for a given
        /// contact. Each mapping object typically represents a relationship between a contact and one of their web
        /// addresses. Returns null if no web address mappings have been set.</remarks>
        public List<ContactWebAddressesMapping> ContactWebAddressesMapping { get; set; }

        /// <summary>
        /// Gets or sets the collection of mappings between this contact and one or more jobs.
        /// </summary>
        /// <remarks>Use this property to manage or retrieve all job associations for a contact. Each
        /// mapping object represents a relationship between this contact and a specific job. If the contact is not
        /// associated with any jobs, the collection will be empty.</remarks>
        public List<ContactJobMapping> ContactJobMapping { get; set; }
        /// <summary>
        /// Gets or sets the unique identifier for the object.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Guid that represents contact
        /// </summary>
        public string ContactUid { get; set; }
        /// <summary>
        /// Gets or sets the first name of the contact.
        /// </summary>
        public string FirstName { get; set; }
        /// <summary>
        /// Gets or sets the last name associated with the object.
        /// </summary>
        public string LastName { get; set; }
        /// <summary>
        /// Gets or sets the middle name of the contact.
        /// </summary>
        public string MiddleName { get; set; }
        /// <summary>
        /// Gets or sets the full name of the person or entity.
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// Gets or sets the identifier representing the current status.
        /// </summary>
        public int StatusId { get; set; }
        /// <summary>
        /// Gets or sets the name that represents the current status.
        /// </summary>
        public string StatusName { get; set; }
        /// <summary>
        /// Gets or sets the job title associated with the object.
        /// </summary>
        public string JobTitle { get; set; }
        /// <summary>
        /// Gets or sets additional notes or comments associated with the object.
        /// </summary>
        public string Notes { get; set; }
        /// <summary>
        /// Gets or sets GdprInfo
        /// </summary>
        public string GdprInfo { get; set; }
        /// <summary>
        /// Gets or sets the value of the first custom text field.
        /// </summary>
        public string TextField1 { get; set; }
        /// <summary>
        /// Gets or sets the value of the second custom text field.
        /// </summary>
        public string TextField2 { get; set; }
        /// <summary>
        /// Gets or sets the value of the third custom text field.
        /// </summary>
        public string TextField3 { get; set; }
        /// <summary>
        /// Gets or sets the value of the fourth custom text field.
        /// </summary>
        public string TextField4 { get; set; }
        /// <summary>
        /// Gets or sets the value of the fifth custom text field.
        /// </summary>
        public string TextField5 { get; set; }
        /// <summary>
        /// Gets or sets the value of the first user-defined number field.
        /// </summary>
        public int NumberField1 { get; set; }
        /// <summary>
        /// Gets or sets the value of the second custom number field.
        /// </summary>
        public int NumberField2 { get; set; }
        /// <summary>
        /// Gets or sets the value stored in the third numeric field.
        /// </summary>
        public int NumberField3 { get; set; }
        /// <summary>
        /// Gets or sets the value of the fourth user-defined number field.
        /// </summary>
        public int NumberField4 { get; set; }
        /// <summary>
        /// Gets or sets the value of the fifth number field.
        /// </summary>
        public int NumberField5 { get; set; }
        /// <summary>
        /// Gets or sets the value of the first float field.
        /// </summary>
        public decimal FloatField1 { get; set; }
        /// <summary>
        /// Gets or sets the value of the second float field.
        /// </summary>
        public decimal FloatField2 { get; set; }
        /// <summary>
        /// Gets or sets the value of the third float field.
        /// </summary>
        public decimal FloatField3 { get; set; }
        /// <summary>
        /// Gets or sets the value of the fourth float field.
        /// </summary>
        public decimal FloatField4 { get; set; }
        /// <summary>
        /// Gets or sets the value of the fifth float field.
        /// </summary>
        public decimal FloatField5 { get; set; }
        /// <summary>
        /// Gets or sets the first date field.
        /// </summary>
        public DateTimeOffset DateField1 { get; set; } = DateTimeOffset.Now;

        /// <summary>
        /// Gets or sets the second date field.
        /// </summary>
        public DateTimeOffset DateField2 { get; set; } = DateTimeOffset.Now;

        /// <summary>
        /// Gets or sets the third date field.
        /// </summary>
        public DateTimeOffset DateField3 { get; set; } = DateTimeOffset.Now;

        /// <summary>
        /// Gets or sets the fourth date.
        /// </summary>
        public DateTimeOffset DateField4 { get; set; } = DateTimeOffset.Now;

        /// <summary>
        /// Gets or sets the fifth date field.
        /// </summary>
        public DateTimeOffset DateField5 { get; set; } = DateTimeOffset.Now;

        /// <summary>
        /// Gets or sets a value indicating whether the object is active.
        /// </summary>
        public bool IsActive { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the item is marked as deleted.
        /// </summary>
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Gets or sets the date and time when the object was created.
        /// </summary>
        public DateTimeOffset CreationDate { get; set; } = DateTimeOffset.Now;
        /// <summary>
        /// Gets or sets the identifier of the user who created the contact.
        /// </summary>
        public string CreatedBy { get; set; }
        /// <summary>
        /// Gets or sets the date and time of the last modification to the contact.
        /// </summary>
        public DateTimeOffset ModificationDate { get; set; } = DateTimeOffset.Now;
        /// <summary>
        /// Gets or sets the identifier of the user who last modified the contact.
        /// </summary>
        public string ModifiedBy { get; set; }
    }
}
