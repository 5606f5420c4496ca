/*
 * Plain IUserSuggestion; SearchUsers fills Name, LoginName and Email and leaves UserItem null.
 */
using System;

namespace Cytefen.Connect.DataProvider.Base
{
    public class UserSuggestion:IUserSuggestion
    {
        public string Name { get; set; }
        public string LoginName { get; set; }
        public string Email { get; set; }
        public Object UserItem { get; set; }
    }
}
