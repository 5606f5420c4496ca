/*
 * Resolves the email of the first user listed on the root of the item's location, whether the
 * item's data is file information or a handler item. It throws when no email is obtained.
 */
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Schema.Information;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Cytefen.Connect.Explorer.DataSource.Getters
{
    internal class CurrentUserGetter : BaseValueGetter
    {
        public CurrentUserGetter(XElement schema) : base(schema) { }

        public async override Task<object> GetValueAsync(IFieldValuesItem fieldValuesItem)
        {
            var userNames = new IUserInformation[] { };
            string userName = null;

            // Cases are tested in order, so data matching both interfaces takes the
            // file-information branch.
            switch (fieldValuesItem.HandlerItem.Data)
            {
                case IHandlerFileInformation fileInfo:
                    userNames = await fileInfo.FileLocation.Root.UserNames;
                    // Only the first user is used. An empty array fails at this index before the
                    // schema check below is reached.
                    userName = await userNames[0].Email;
                    break;
                case IHandlerItem handlerItem:
                    userNames = await handlerItem.Location.Root.UserNames;
                    userName = await userNames[0].Email;
                    break;
                default:
                    break;
            }

            // Reached with a null name when the data matches neither case, or with a blank email.
            if (string.IsNullOrWhiteSpace(userName))
            {
                throw new Exception($"Invalid CurrentUserGetter Schema {this.Schema}. Location or Root is empty.");
            }

            return userName;
        }
    }
}
