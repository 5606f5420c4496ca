/*
 * Links one company to one phone number record, holding both the ids and the interface-typed
 * objects along with flags and audit fields.
 */
using Cytefen.Connect.Common;
using Cytefen.Connect.WpfControls.Company;
using Newtonsoft.Json;
using System;


namespace Cytefen.Connect.ViewModel
{
    public class CompanyPhoneNumbersMapping : ICompanyPhoneNumbersMapping
    {
        public int PhoneNumberId { get; set; }

        /// <summary>
        /// The converter attribute names PhoneNumbers as the concrete class, because Json.NET
        /// cannot construct an IPhoneNumbers itself. PhoneNumberId is not kept in sync with this
        /// object.
        /// </summary>
        [JsonConverter(typeof(ConcreteConverter<PhoneNumbers>))]
        public virtual IPhoneNumbers PhoneNumbers { get; set; }

        public int CompanyId { get; set; }

        [JsonConverter(typeof(ConcreteConverter<Company>))]
        public virtual ICompany Company { get; set; }

        public int Id { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public string CreatedBy { get; set; }
        public DateTimeOffset CreationDate { get; set; } = DateTimeOffset.Now;

        public string ModifiedBy { get; set; }
        public DateTimeOffset ModificationDate { get; set; } = DateTimeOffset.Now;
    }
}
