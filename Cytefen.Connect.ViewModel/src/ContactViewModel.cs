using System;
using System.Collections.Generic;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// Represents a contact record, including personal details and associated communication and job information.
    /// </summary>
    public class ContactViewModel
    {
        /// <summary>
        /// Gets or sets the list of addresses associated with the entity.
        /// </summary>
        public List<Addresses> ListAddresses { get; set; }

        /// <summary>
        /// Gets or sets the list of email addresses associated with the entity.
        /// </summary>
        public List<Emails> ListEmails { get; set; }

        /// <summary>
        /// Gets or sets the collection of phone number objects associated with an entity.
        /// </summary>
        public List<PhoneNumbers> ListPhoneNumbers { get; set; }

        /// <summary>
        /// Gets or sets the list of web addresses associated with the entity.
        /// </summary>
        public List<WebAddresses> ListWebAddresses { get; set; }

        /// <summary>
        /// Gets or sets the collection of job mappings associated with the contact.
        /// </summary>
        public List<ContactJobMapping> JobMappingObject { get; set; }

        /// <summary>
        /// Gets or sets the list of job title identifiers associated with the contact.
        /// </summary>
        public List<int> ListJobTitleId { get; set; }

        /// <summary>
        /// Gets or sets the collection of mappings between a contact and the companies they are associated with.
        /// </summary>
        /// <remarks>Use this property to retrieve or update the relationships between a contact and one
        /// or more companies. Each mapping object typically represents a link between a specific contact and a company,
        /// and may include additional information about that relationship.</remarks>
        public List<CompanyContactMapping> CompanyContactMappingObject { get; set; }

        /// <summary>
        /// Gets or sets the list of company identifiers associated with the contact.
        /// </summary>
        public List<int> ListCompanyIds { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier for the item.
        /// </summary>
        public int Id { get; set; }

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
        /// Gets or sets the identifier representing the current status.
        /// </summary>
        public string StatusId { get; set; }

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
        /// Get and set ContactGUID
        /// </summary>
        public string ContactUid { get; set; }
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
        /// Get or set the value of ExcludedDomainNames.
        /// </summary>
        public List<string> ExcludedDomainNames { get; set; }
        /// <summary>
        /// Gets or sets the Sharepoint first name of the contact.
        /// </summary>
        public string SharePointFirstName { get; set; }

        /// <summary>
        /// Gets or sets the Share Point last name associated with the object.
        /// </summary>
        public string SharePointLastName { get; set; }

        /// <summary>
        /// Gets or sets the Share Point mobile number  associated with the object.
        /// </summary>
        public string SharePointMobileNumber { get; set; }
        /// <summary>
        /// Gets or sets the Share Point email address.
        /// </summary>
        public string SharePointEmailAddress { get; set; }
        /// <summary>
        /// Gets or sets the identifier representing the Share Point current status.
        /// </summary>
        public int SharePointStatusId { get; set; }

    }

}
