/*
 * Holds an optional XML settings element and parses list options from it on demand.
 */
using System.Xml.Linq;
using Cytefen.LocationData.SharePoint.Options;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint
{
    public class SharePointDataSourceOptions
    {
        public XElement SettingsElement
        {
            get => _settingsElement;
            set
            {
                _settingsElement = value;
            }
        }
        /// <summary>
        /// Parsed on the first read and cached afterwards, so setting SettingsElement after that
        /// first read does not change List.
        /// </summary>
        [NotNull]
        internal ListOptions List => _list ?? (_list = ListOptions.CreateFromXml(SettingsElement));

        private XElement _settingsElement;
        private ListOptions _list;
    }
}
