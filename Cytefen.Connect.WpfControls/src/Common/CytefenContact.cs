/*
 * Plain data holder for a contact's identifier and name, and its company's name and identifier.
 */
namespace Cytefen.Connect.WpfControls.Common
{
    public class CytefenContact : ICytefenContact
    {
        public string Uid { get; set; }

        public string Name { get; set; }

        public string CompanyName { get; set; }

        public string CompanyUid { get; set; }
    }
}
