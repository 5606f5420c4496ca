/*
 * Plain implementation of IUser; GetUserByLoginName fills every member but UserItem.
 */
using System;

namespace Cytefen.Connect.DataProvider.Base
{
    public class User : IUser
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string LoginName { get; set; }

        public string Email { get; set; }

        public Object UserItem { get; set; }
    }
}
