/*
 * Plain data object implementing IAddresses for one postal address record, with flags and audit
 * fields. It holds values only and runs no logic.
 */
using System;
using Cytefen.Connect.WpfControls.Company;

namespace Cytefen.Connect.ViewModel
{
    public class Addresses : IAddresses
    {

        public string Address { get; set; }

        public string PostalCode { get; set; }

        public string City { get; set; }

        public string StateProvince { get; set; }

        public string CountryRegion { get; set; }

        public bool IsCompany { get; set; }

        public int Id { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public string CreatedBy { get; set; }
        /// <summary>
        /// Both dates default to local time at construction. Json.NET overwrites them when the
        /// incoming data carries a value.
        /// </summary>
        public DateTimeOffset CreationDate { get; set; } = DateTimeOffset.Now;

        public string ModifiedBy { get; set; }
        public DateTimeOffset ModificationDate { get; set; } = DateTimeOffset.Now;
    }
}
