/*
 * Carries a source file name and a raw, unparsed scope string for search configuration, both read
 * from XML attributes.
 */
using System.Xml.Serialization;

namespace Cytefen.Model.SharePoint
{
  public class SpSearchConfigurationItem : SpBaseItem
  {
    [XmlAttribute("SourceFileName")]
    public string SourceFileName { get; set; }

    [XmlAttribute("ConfigScope")]
    public string ConfigScopeAsString { get; set; }

  }
}
