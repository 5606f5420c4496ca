/*
 * Groups a case container's default view, case value field, location XML and polling settings.
 */
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Cytefen.Connect.WpfControls.Settings.Case
{
    public interface ICaseContainer
{
IViewSettings DefaultView { get;set;
}
string CaseValueField { get;set; }
XElement Location { get; set; }
IPollCase PollCase { get; set; }
}
}
