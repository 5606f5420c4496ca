/*
 * Carries a source file name and a raw, unparsed scope string, both read from XML attributes on a
 * base item.
 */
using System.Xml.Serialization;

namespace Cytefen.Model.SharePoint
{
  public class SpManagedMetadataPropertyItem : SpBaseItem
  {
    [XmlAttribute("SourceFileName")]
    public string SourceFileName { get; set; }

    [XmlAttribute("ConfigScope")]
    public string ConfigScopeAsString { get; set; }

  }
}
