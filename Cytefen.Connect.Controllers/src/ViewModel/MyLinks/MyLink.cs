/*
 * Holds one personal link as a set of attribute values plus its raw Location and Settings
 * elements. Url, LocationLookupField, PostFix and QueryXml are not stored but worked out from
 * those elements through LinkXml on every read.
 */
using System.Xml.Linq;
using Cytefen.Connect.ViewModel.CompanyLinks;
using Cytefen.Connect.WpfControls.Settings.MyLinks;

namespace Cytefen.Connect.ViewModel.MyLinks
{
    /// <summary>
    /// One of the user's own quick-access links; stored like a company link.
    /// </summary>
    public class MyLink : IMyLink
    {
        public MyLink(string title, string icon, XElement location, XElement settings, string type, IMyLinkList myLinkList, string id, string showSitesType,
                      string installationLanguage, string cytefenModule, string collectionName, string cytefenModuleName)
        {
            Title = title;
            Icon = icon;
            Location = location;
            Settings = settings;
            Type = type;
            MyLinkList = myLinkList;
            Id = id;
            ShowSitesType = showSitesType;
            InstallationLanguage = installationLanguage;
            CytefenModule = cytefenModule;
            CollectionName = collectionName;
            CytefenModuleName = cytefenModuleName;
        }

        /// <summary>
        /// The owning list, set at construction and not changeable afterwards.
        /// </summary>
        public IMyLinkList MyLinkList { get; }

        public XElement Location { get; set; }

        public XElement Settings { get; set; }

        public string Title { get; set; }

        public string Url
        {
            get => LinkXml.GetUrl(Location);
            // Replaces the whole Location with one holding only LocationUrl, so other location
            // values are dropped; setting null leaves an empty LocationUrl, which then reads back
            // as an empty string.
            set => Location = LinkXml.CreateLocation(value);
        }

        /// <summary>
        /// E.g. two FieldValue getters with Field Customer and Project give "Customer|Project"; the
        /// type match ignores case.
        /// </summary>
        public string LocationLookupField => LinkXml.JoinGetterAttributes(Settings, "FieldValue", "Field");

        public string PostFix => LinkXml.JoinGetterAttributes(Settings, "PostFix", "Value");

        public string Icon { get; set; }

        public string Type { get; set; }

        public string Id { get; set; }

        /// <summary>
        /// Falls back to sp_folder when Icon is null or empty.
        /// </summary>
        public string FolderIcon => string.IsNullOrEmpty(Icon) ? "sp_folder" : Icon;

        public string FolderIconBig { get; set; }

        public string LogLocationPath { get; set; }

        public string ShowSitesType { get; set; }

        public string QueryXml => LinkXml.GetQueryXml(Settings);

        public string InstallationLanguage { get; set; }

        public string CytefenModule { get; set; }

        public string CollectionName { get; set; }

        public string CytefenModuleName { get; set; }
    }
}
