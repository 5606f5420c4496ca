/*
 * Plain record of a status entry with numeric and string ids, flags and audit fields; both dates
 * default to the local time at construction unless overwritten.
 */
using System;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class MasterStatus
    {
        public string Status { get; set; }
        public int Id { get; set; }
        public string IdString { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public DateTimeOffset CreationDate { get; set; } = DateTimeOffset.Now;
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public DateTimeOffset ModificationDate { get; set; } = DateTimeOffset.Now;
    }
}
