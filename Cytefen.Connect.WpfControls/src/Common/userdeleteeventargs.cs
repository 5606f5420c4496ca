/*
 * Carries the user being removed and the people picker object passed with it, as arguments for a
 * user delete event.
 */
using Cytefen.Connect.DataProvider.Base;
using System;

namespace Cytefen.Connect.WpfControls.Common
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
