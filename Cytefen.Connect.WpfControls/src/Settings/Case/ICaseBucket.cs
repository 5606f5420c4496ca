/*
 * Describes a case bucket by id and title, with its case container and raw XML for file container
 * and post actions.
 */
using System.Xml.Linq;

namespace Cytefen.Connect.WpfControls.Settings.Case
{
    public interface ICaseBucket
{
    string Id { get;set; }
    string Title { get;set; }
    bool ExtractAttachments { get;set; }
    ICaseContainer CaseContainer { get;set; }
    XElement FileContainer { get;set; }
    XElement PostActions { get; set; }
    string ProjectFieldName { get; set; }

    }
}
