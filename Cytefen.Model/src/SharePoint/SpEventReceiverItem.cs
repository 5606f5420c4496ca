/*
 * XML-serializable event receiver registration. It names the receiver, its assembly and class or
 * URL, the event type it handles, the action and its sequence number.
 */
using System.Xml.Serialization;
using Cytefen.Model.Enums;

namespace Cytefen.Model.SharePoint
{
    public class SpEventReceiverItem : SpBaseItem
    {
        /// <summary>
        /// XmlSerializer runs this constructor before reading attributes, so these defaults hold
        /// whenever an attribute is absent. Sequence 1000, action Add.
        /// </summary>
        public SpEventReceiverItem()
        {
            SequenceNumber = 1000;
            Action = RecieverAction.Add;
        }

        [XmlAttribute("Action")]
        public RecieverAction Action { get; set; }

        [XmlAttribute("EventType")]
        public EventReceiverType EventType { get; set; }


        [XmlAttribute("ReceiverName")]
        public string ReceiverName { get; set; }

        [XmlAttribute("ReceiverAssembly")]
        public string ReceiverAssembly { get; set; }

        [XmlAttribute("ReceiverClass")]
        public string ReceiverClass { get; set; }

        [XmlAttribute("ReceiverUrl")]
        public string ReceiverUrl { get; set; }

        [XmlAttribute("SequenceNumber")]
        public int SequenceNumber { get; set; }
    }
}
