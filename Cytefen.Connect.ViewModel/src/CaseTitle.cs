/*
 * Pairs a full case title string with a flag marking whether it is a case number.
 */
namespace Cytefen.Connect.ViewModel
{
    public class CaseTitle
    {
        public bool IsCaseNumber { get; set; }
        public string CaseTitleFull { get; set; }
    }
}
