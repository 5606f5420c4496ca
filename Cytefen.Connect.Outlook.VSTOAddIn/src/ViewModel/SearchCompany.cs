/*
 * Plain search result for a company: int id, string uid, name and two dynamic text fields.
 */
namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
	public class SearchCompany
	{
		public int Id { get; set; }

		public string Uid { get; set; }

		public string CompanyName { get; set; }

		public string DynamicField1 { get; set; }

		public string DynamicField2 { get; set; }
	}
}
