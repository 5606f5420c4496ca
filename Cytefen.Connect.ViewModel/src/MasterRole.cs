/*
 * Holds one company role of the master list, exposed to the WPF controls as IMasterRole. It
 * carries both an integer Id and an IdString, plus active, deleted and audit fields.
 */
using System;
using Cytefen.Connect.WpfControls.Company;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// A company role from the CRM master list.
    /// </summary>
    public class MasterRole : IMasterRole
    {
        public string Role { get; set; }

        public string IdString { get; set; }

        public int Id { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public string CreatedBy { get; set; }

        /// <summary>
        /// The creation and modification times start as the local time at which the object is
        /// constructed.
        /// </summary>
        public DateTimeOffset CreationDate { get; set; } = DateTimeOffset.Now;

        public string ModifiedBy { get; set; }

        public DateTimeOffset ModificationDate { get; set; } = DateTimeOffset.Now;
    }
}
