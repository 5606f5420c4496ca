/*
 * Describes one role in a master list, with an int Id, a separate string IdString, the Role name
 * and audit fields; ICompanyRoleMapping refers to it by RoleId.
 */
namespace Cytefen.Connect.WpfControls.Company
{
    using System;

    public interface IMasterRole
    {
        string CreatedBy { get; set; }

        DateTimeOffset CreationDate { get; set; }

        int Id { get; set; }

        string IdString { get; set; }

        bool IsActive { get; set; }

        bool IsDeleted { get; set; }

        DateTimeOffset ModificationDate { get; set; }

        string ModifiedBy { get; set; }

        string Role { get; set; }
    }
}
