/*
 * Links one company to one address record by id and by object reference, with active and deleted
 * flags and audit fields.
 */
using System;
using Cytefen.Connect.Common;
using Cytefen.Connect.WpfControls.Company;
using Newtonsoft.Json;


namespace Cytefen.Connect.ViewModel
{
    public class CompanyAddressesMapping : ICompanyAddressesMapping
    {
        public int AddressesId { get; set; }

        /// <summary>
        /// Json.NET cannot create an instance of an interface type on its own, so this property
        /// names a converter typed with the concrete Addresses class. Company below is handled the
        /// same way.
        /// </summary>
        [JsonConverter(typeof(ConcreteConverter<Addresses>))]
        public virtual IAddresses Addresses { get; set; }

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
