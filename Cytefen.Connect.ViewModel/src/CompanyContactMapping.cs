/*
 * Links a company, a contact and a job title by id and by reference to concrete Company, Contact
 * and MasterJobTitle objects, with flags and audit fields.
 */
using System;

namespace Cytefen.Connect.ViewModel
{
    public class CompanyContactMapping
    {
        public int CompanyId { get; set; }

        public virtual Company Company { get; set; }

        public int ContactId { get; set; }

        public virtual Contact Contact { get; set; }

        /// <summary>
        /// JobTitleId and MasterJobTitle are separate properties, and setting one does not update
        /// the other.
        /// </summary>
        public int JobTitleId { get; set; }

        public virtual MasterJobTitle MasterJobTitle { get; set; }

        public int Id { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public string CreatedBy { get; set; }
        public DateTimeOffset CreationDate { get; set; } = DateTimeOffset.Now;

        public string ModifiedBy { get; set; }
        public DateTimeOffset ModificationDate { get; set; } = DateTimeOffset.Now;
    }
}
