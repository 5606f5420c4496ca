/*
 * Keeps the user's favourites in memory and persists them as XML in "favorites.xml". Load reads
 * the file into the list. Add and Remove change the list and then rewrite the whole file through
 * Save, so the in-memory list is what gets written. Each Favorite holds a reference back to this
 * list, so that Favorite.Remove goes through Remove here and saves. Enumeration returns favourites
 * in the order they were loaded or added.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Cytefen.Connect.Controllers.UtilityFunctions;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class FavoriteList : IEnumerable<Favorite>
    {
        /// <summary>
        /// A relative path, so the file is resolved against the process's current directory.
        /// </summary>
        private const string FileName = "favorites.xml";

        /// <summary>
        /// Element names shared by Load and Save, so both use the same format. ShowSites is stored
        /// under the element name "ShowSitesType".
        /// </summary>
        private static class FavoriteNames
        {
            public static readonly XName Favorite = "Favorite";
            public static readonly XName Location = "Location";
            public static readonly XName Favorites = "Favorites";
            public static readonly XName Title = "Title";
            public static readonly XName Settings = "Settings";
            public static readonly XName Type = "Type";
            public static readonly XName ShowSites = "ShowSitesType";
            public static readonly XName Icon = "Icon";
        }

        private readonly List<Favorite> _favoriteList = new List<Favorite>();


        /// <summary>
        /// Entries are appended to whatever the list already holds. If the file does not exist, the
        /// list is left as it is.
        /// </summary>
        public void Load()
        {
            if (!File.Exists(FileName))
            {
                return;
            }

            using (var reader = XmlReader.Create(FileName))
            {
                // Only direct Favorite children of the root are read, and the root's own name is
                // not checked.
                var xml = XElement.Load(reader).Elements(FavoriteNames.Favorite);
                foreach (var element in xml)
                {
                    var title = element.Element(FavoriteNames.Title)?.Value;
                    var icon = element.Element(FavoriteNames.Icon)?.Value;
                    var type = element.Element(FavoriteNames.Type)?.Value;
                    var settings = element.Element(FavoriteNames.Settings);
                    var location = element.Element(FavoriteNames.Location);
                    var showSites = element.Element(FavoriteNames.ShowSites)?.Value;
                    // An entry without a title or without a Location element is skipped. Icon,
                    // type, settings and showSites may each be null.
                    if (!string.IsNullOrEmpty(title) && (location != null))
                    {
                        _favoriteList.Add(new Favorite(title, icon, location, settings, type, this, showSites));
                    }
                }
            }
        }


        public Favorite Add(string title, string icon, XElement xmlContent)
        {
            // xmlContent is stored as the Location element exactly as given, so Load only finds it
            // again if the element is named "Location". Type, Settings and ShowSites are null, so
            // Save leaves them out.
            var newFavorite = new Favorite(title, icon, xmlContent, null, null, this, null);
            _favoriteList.Add(newFavorite);
            Save();
            return newFavorite;
        }

        public void Remove(Favorite favorite)
        {
            // List.Remove removes the first entry equal to the argument, or nothing if it is
            // absent; the file is rewritten in either case.
            _favoriteList.Remove(favorite);
            Save();
        }
        
        private void Save()
        {
            var fileContent = new XElement(FavoriteNames.Favorites);
            foreach (var favorite in _favoriteList)
            {
                // Title and Icon are always written, as empty elements when null. Location and
                // Settings elements loaded from the file already have a parent, so LINQ to XML
                // adds copies of them here.
                var element = new XElement(
                    FavoriteNames.Favorite,
                    new XElement(FavoriteNames.Title, favorite.Title),
                    new XElement(FavoriteNames.Icon, favorite.Icon),
                    favorite.Location);
                if (favorite.Type != null)
                {
                    element.Add(new XElement(FavoriteNames.Type, favorite.Type));
                }
                if (favorite.Settings != null)
                {
                    element.Add(favorite.Settings);
                }
                if (favorite.ShowSites != null)
                {
                    element.Add(new XElement(FavoriteNames.ShowSites, favorite.ShowSites));
                }
                fileContent.Add(element);
            }
            // The whole file is replaced with the serialized list on every Add and Remove.
            LocalFileAccessor.WriteTextFileIgnoreExceptions(FileName, fileContent.ToString());
        }

        public IEnumerator<Favorite> GetEnumerator()
        {
            return _favoriteList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _favoriteList.GetEnumerator();
        }
    }
}
