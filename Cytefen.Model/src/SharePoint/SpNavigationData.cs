/*
 * Groups a site's three navigation trees and an AddLast flag. TopLinkBar and QuickLaunch start as
 * empty items, so they are non-null even when their elements are absent. SearchNavigation stays
 * null unless its element appears.
 */
using System.Xml.Serialization;

namespace Cytefen.Model.SharePoint
{
  public class SpNavigationData
  {
    [XmlAttribute("AddLast")]
    public bool AddLast { get; set; }

    private SpNavigationItem _topLinkBar = new SpNavigationItem();
    [XmlElement("TopLinkBar")]
    public SpNavigationItem TopLinkBar
    {
      get => _topLinkBar;
      set => _topLinkBar = value;
    }

    private SpNavigationItem _quickLaunch = new SpNavigationItem();
    [XmlElement("QuickLaunch")]
    public SpNavigationItem QuickLaunch
    {
      get => _quickLaunch;
      set => _quickLaunch = value;
    }

    [XmlElement("SearchNavigation")]
    public SpNavigationItem SearchNavigation { get; set; }
  }
}
