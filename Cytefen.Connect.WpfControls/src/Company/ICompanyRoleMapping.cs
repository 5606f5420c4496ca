/*
 * Links one company to one master role through RoleId and the MasterRole object, and also keeps
 * RoleName as its own string, so a role name is available here as well as through MasterRole.Role.
 */
namespace Cytefen.Connect.WpfControls.Company
{
    using System;

    public interface ICompanyRoleMapping
    {
        ICompany Company { get; set; }
        int CompanyId { get; set; }
        string CreatedBy { get; set; }
        DateTimeOffset CreationDate { get; set; }
        int Id { get; set; }
        bool IsActive { get; set; }
        bool IsDeleted { get; set; }
        IMasterRole MasterRole { get; set; }
        DateTimeOffset ModificationDate { get; set; }
        string ModifiedBy { get; set; }
        int RoleId { get; set; }
        string RoleName { get; set; }
    }
}
