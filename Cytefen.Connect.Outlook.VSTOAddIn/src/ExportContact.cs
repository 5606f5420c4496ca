using System.Collections.Generic;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// The contacts export the web API returns (JSON): the contacts and companies with their address and
    /// e-mail mappings, which ContactContainer.GenerateCsv writes out as CSV.
    /// </summary>
    public class ExportContact
    {
        public List<Contact> ListContact { get; set; } = new List<Contact>();

        public List<Company> ListCompany { get; set; } = new List<Company>();
    }
}
