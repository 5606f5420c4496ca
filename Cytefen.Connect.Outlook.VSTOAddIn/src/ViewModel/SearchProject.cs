/*
 * Plain search result holding a project's int id and name.
 */
namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
	public class SearchProject
	{
		public int Id { get; set; }

		public string Name { get; set; }
   }
}
