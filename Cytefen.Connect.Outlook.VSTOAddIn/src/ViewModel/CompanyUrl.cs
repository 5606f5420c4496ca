/*
 * Plain pair of a title and a URL string, with no change notification.
 */
namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
	public class CompanyUrl
	{
		public string Title { get; set; }
		public string Url { get; set; }
	}
}
