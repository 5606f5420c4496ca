/*
 * XML-serializable feature entry with order, scope, force, sandbox and removal settings.
 */
using System.Xml.Serialization;

namespace Cytefen.Model.SharePoint
{
    public class SpFeatureItem : SpBaseItem
    {
        [XmlAttribute("Order")]
        public int Order { get; set; }

        [XmlAttribute("AfterContent")]
        public bool AfterContent { get; set; }

        [XmlAttribute("Force")]
        public bool Force { get; set; }

        [XmlAttribute("Scope")]
        public string Scope { get; set; }

        /// <summary>
        /// Starts true, so a feature counts as sandboxed unless the attribute says false.
        /// </summary>
        private bool _sandBoxed = true;

        [XmlAttribute("SandBoxed")]
        public bool SandBoxed
        {
            get { return _sandBoxed;}
            set { _sandBoxed = value;}
        }
        /// <summary>
        /// Starts false, so Remove is true only when the attribute sets it.
        /// </summary>
        private bool _remove = false;

        [XmlAttribute("Remove")]
        public bool Remove
        {
            get { return _remove; }
            set { _remove = value; }
        }
    }
}
