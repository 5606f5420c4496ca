/*
 * Holds one job title of the master list with its key, active and deleted flags and audit fields.
 * ContactJobMapping points to it through JobTitleId.
 */
using System;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// A job title from the CRM master list.
    /// </summary>
    public class MasterJobTitle
    {
        public string JobTitle { get; set; }

        public int Id { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public string CreatedBy { get; set; }

        public DateTimeOffset CreationDate { get; set; } = DateTimeOffset.Now;

        public string ModifiedBy { get; set; }

        public DateTimeOffset ModificationDate { get; set; } = DateTimeOffset.Now;
    }
}
