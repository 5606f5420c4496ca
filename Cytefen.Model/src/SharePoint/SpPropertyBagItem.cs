/*
 * Models one key/value property whose value can come from either a Value attribute or the
 * element's text, with an update action parsed leniently on each read.
 */
using System.Xml.Serialization;
using Cytefen.Model.Enums;

namespace Cytefen.Model.SharePoint
{
  public class SpPropertyBagItem : SpBaseItem
  {
    [XmlAttribute("Key")]
    public string Key { get; set; }

    [XmlAttribute("Value")]
    public string AttributeValue { get; set; }

    [XmlText]
    public string ContentValue { get; set; }

    /// <summary>
    /// Non-empty element text wins: &lt;X Value="a"&gt;b&lt;/X&gt; gives "b", while &lt;X
    /// Value="a"/&gt; gives "a". Because it has no setter, this property is not serialized.
    /// </summary>
    public string Value => string.IsNullOrEmpty(ContentValue) ? AttributeValue : ContentValue;

    [XmlAttribute("Type")]
    public SpPropertyType PropertyType { get; set; }

    public enum PropertyBagUpdateAction
    {
      Add,
      Update,
      Remove
    }

    [XmlAttribute("UpdateAction")]
    public string UpdateActionAsString { get; set; }

    [XmlIgnore]
    public PropertyBagUpdateAction UpdateAction
    {
      get
      {
        // Missing, empty or unparseable text all give Add; parsing is case-sensitive, so "remove"
        // falls back to Add while "Remove" gives Remove.
        if (string.IsNullOrEmpty(UpdateActionAsString)) return PropertyBagUpdateAction.Add;
        try
        {
          PropertyBagUpdateAction result = (PropertyBagUpdateAction) System.Enum.Parse(typeof(PropertyBagUpdateAction), UpdateActionAsString);
          return result;
        }
        catch (System.Exception)
        {
          return PropertyBagUpdateAction.Add;
        }
      }
    }
  }
}
