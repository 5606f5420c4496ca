/*
 * Plain search result for a contact with its company's name and uid, name parts, a primary email
 * and a list of emails that starts null.
 */
using System.Collections.Generic;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
	public class SearchContact
	{
		public int Id { get; set; }

		public string Uid { get; set; }

		public string CompanyName { get; set; }

		public string CompanyUid { get; set; }

		public string Name { get; set; }

		public string FirstName { get; set; }

		public string LastName { get; set; }

		public string PrimaryEmail { get; set; }

		public List<string> Email { get; set; }
	}
}
