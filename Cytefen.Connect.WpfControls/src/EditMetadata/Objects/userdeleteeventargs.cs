/*
 * Event arguments that pair the user being deleted with the people picker object passed alongside
 * it, for a user delete event.
 */
using Cytefen.Connect.DataProvider.Base;
using System;

namespace Cytefen.Connect.WpfControls.EditMetadata.Objects
{
    public class UserDeleteEventArgs : EventArgs
    {
        public UserDeleteEventArgs(IUser user, IPeoplePickerObject peoplePickerObject)
        {

            this.User = user;
            this.PeoplePickerObject = peoplePickerObject;
        }
        public IUser User { get; set; }

        public IPeoplePickerObject PeoplePickerObject { get; set; }
    }
}
