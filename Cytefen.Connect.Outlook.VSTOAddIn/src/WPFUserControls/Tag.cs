/*
 * Plain data holder pairing an item string with a company id and a company mapping id.
 */
namespace Cytefen.Connect.Outlook.VSTOAddIn.WPFUserControls
{
	public class Tag
	{
		public string Item { get; set; }
		public string CompanyId { get; set; }
		public string CompanyMappingId { get; set; }

	}
}
