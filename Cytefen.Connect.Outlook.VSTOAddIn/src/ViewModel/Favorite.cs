using System.Xml.Linq;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class Favorite
    {
        private readonly FavoriteList _list;

        /// <summary>
        /// The list is kept so Remove can take this entry out of it; that also rewrites the
        /// favourites file.
        /// </summary>
        public Favorite(string title, string icon, XElement location, XElement settings, string type, FavoriteList list, string showSites)
        {
            _list = list;
            Location = location;
            Settings = settings;
            Title = title;
            Icon = icon;
            Type = type;
            ShowSites = showSites;
        }

        /// <summary>
        /// An empty favourite: a location opened without a saved query.
        /// </summary>
        public Favorite()
        {
        }

        /// <summary>
        /// A SharePoint link (CompanyLinkUiTypes.SharePoint) only names a location; its settings
        /// hold no saved query.
        /// </summary>
        public bool IsSharePointFavorite => Type == Cytefen.Connect.WpfControls.Settings.CompanyLinks.CompanyLinkUiTypes.SharePoint;

        public XElement Location { get; }
        public XElement Settings { get; }
        public string Title { get; }
        public string Icon { get; }
        public string Type { get; }

        /// <summary>
        /// Only ShowSites can change after construction, and such a change reaches the file only on
        /// the next Add or Remove.
        /// </summary>
        public string ShowSites { get; set; }

        public void Remove()
        {
            _list.Remove(this);
        }
    }
}
