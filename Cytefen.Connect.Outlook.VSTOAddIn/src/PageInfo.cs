/*
 * Holds a continuation token and a link to the previous page.
 */
namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public class PageInfo
    {
        public string ContinuationToken { get; set; }

        public PageInfo PreviousPage { get; set; }
    }
}
