using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    /// <summary>
    /// The QuickAccess setting: which quick access tabs are shown, and in which order.
    /// </summary>
    public class QuickAccessOptions
    {
        [XmlElement("QuickAccessOption")]
        public List<QuickAccessOption> QuickAccessOption { get; set; } = new List<QuickAccessOption>();
    }

    public class QuickAccessOption
    {
        public string Name { get; set; }

        public bool IsSelected { get; set; }

        public int Order { get; set; }
    }
}
