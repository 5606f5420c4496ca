using System.Xml.Linq;
using Cytefen.Connect.WpfControls.Settings.CompanyLinks;

namespace Cytefen.Connect.ViewModel.CompanyLinks
{
    /// <summary>
    /// One company link: a SharePoint location (or a link list resolved through getters) that an
    /// admin offers every user in quick access.
    /// </summary>
    public class CompanyLink : ICompanyLink
    {
        public CompanyLink(string title, string icon, XElement location, XElement settings, string type, ICompanyLinkList companyLinkList, string id, string showSitesType,
                           string installationLanguage, string cytefenModule, string collectionName, string cytefenModuleName)
        {
            Title = title;
            Icon = icon;
            Location = location;
            Settings = settings;
            Type = type;
            CompanyLinkList = companyLinkList;
            Id = id;
            ShowSitesType = showSitesType;
            InstallationLanguage = installationLanguage;
            CytefenModule = cytefenModule;
            CollectionName = collectionName;
            CytefenModuleName = cytefenModuleName;
        }

        public ICompanyLinkList CompanyLinkList { get; }

        public XElement Location { get; set; }

        public XElement Settings { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// The location's absolute URL; setting it replaces the location by one holding only that
        /// URL.
        /// </summary>
        public string Url
        {
            get => LinkXml.GetUrl(Location);
            set => Location = LinkXml.CreateLocation(value);
        }

        /// <summary>
        /// The list fields a link list's location is built from, "|"-separated.
        /// </summary>
        public string LocationLookupField => LinkXml.JoinGetterAttributes(Settings, "FieldValue", "Field");

        /// <summary>
        /// The postfixes appended to those fields, "|"-separated in the same order.
        /// </summary>
        public string PostFix => LinkXml.JoinGetterAttributes(Settings, "PostFix", "Value");

        public string Icon { get; set; }

        public string Type { get; set; }

        public string Id { get; set; }

        public string FolderIcon => string.IsNullOrEmpty(Icon) ? "sp_folder" : Icon;

        public string FolderIconBig { get; set; }

        public void Remove()
        {
            CompanyLinkList?.Remove(this);
        }

        public string LogLocationPath { get; set; }

        public string ShowSitesType { get; set; }

        public string QueryXml => LinkXml.GetQueryXml(Settings);

        public string Title2 { get; set; }

        public string CollectionName { get; set; }

        public string CytefenModuleName { get; set; }

        /// <summary>
        /// "true" for a link created as a Cytefen module.
        /// </summary>
        public string CytefenModule { get; set; }

        public string InstallationLanguage { get; set; }
    }
}
