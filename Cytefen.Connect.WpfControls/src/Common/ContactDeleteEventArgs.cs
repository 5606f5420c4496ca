/*
 * Carries the contact being deleted together with the contact search object it belongs to, as
 * arguments for a delete event.
 */
using System;

namespace Cytefen.Connect.WpfControls.Common
{
    public class ContactDeleteEventArgs : EventArgs
    {
        public ContactDeleteEventArgs(ICytefenContact contact, IContactSearchObject contactSearchObject)
        {
            Contact = contact;
            ContactSearchObject = contactSearchObject;
        }

        public ICytefenContact Contact { get; set; }

        public IContactSearchObject ContactSearchObject { get; set; }
    }
}
