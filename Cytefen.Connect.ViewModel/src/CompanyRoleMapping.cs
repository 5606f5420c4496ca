/*
 * Links a company to a role, holding CompanyId, RoleId, a RoleName string and the IMasterRole
 * object, with flags and audit fields.
 */
using Cytefen.Connect.Common;
using Cytefen.Connect.WpfControls.Company;
using Newtonsoft.Json;
using System;

namespace Cytefen.Connect.ViewModel
{
    public class CompanyRoleMapping : ICompanyRoleMapping
    {
        public ICompany Company { get; set; }

        public int CompanyId { get; set; }
        /// <summary>
        /// Names MasterRole as the concrete class Json.NET should build for this interface-typed
        /// property.
        /// </summary>
        [JsonConverter(typeof(ConcreteConverter<MasterRole>))]
        public  virtual IMasterRole MasterRole { get; set; }

        public int RoleId { get; set; }
        /// <summary>
        /// RoleName is a separate string. Nothing here derives it from MasterRole or RoleId.
        /// </summary>
        public string RoleName { get; set; }

        public int Id { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public string CreatedBy { get; set; }
        public DateTimeOffset CreationDate { get; set; } = DateTimeOffset.Now;

        public string ModifiedBy { get; set; }
        public DateTimeOffset ModificationDate { get; set; } = DateTimeOffset.Now;
    }
}
