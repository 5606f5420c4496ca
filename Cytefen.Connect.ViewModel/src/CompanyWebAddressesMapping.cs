/*
 * Links one company to one web address record, holding both the ids and the interface-typed
 * objects along with flags and audit fields.
 */
using Cytefen.Connect.Common;
using Cytefen.Connect.WpfControls.Company;
using Newtonsoft.Json;
using System;

namespace Cytefen.Connect.ViewModel
{
    public class CompanyWebAddressesMapping : ICompanyWebAddressesMapping
    {
        public int WebAddressId { get; set; }

        /// <summary>
        /// The converter attribute names WebAddresses as the concrete class, because Json.NET
        /// cannot construct an IWebAddresses itself. WebAddressId is stored separately.
        /// </summary>
        [JsonConverter(typeof(ConcreteConverter<WebAddresses>))]
        public virtual IWebAddresses WebAddresses { get; set; }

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
