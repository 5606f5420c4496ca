using System.Collections.Generic;
using System.Linq;
using Cytefen.LocationData.SharePoint.Abstraction;
using Cytefen.LocationData.SharePoint.List.FieldValues.LookupValues;

namespace Cytefen.LocationData.SharePoint.List.FieldValues
{
    /// <summary>
    /// Person fields as a list of UserItem. Saved as the users' e-mail addresses, which the item
    /// update resolves to site users.
    /// </summary>
    internal class UserFieldValue : BaseListFieldValue
    {
        public UserFieldValue(ISharePointField field, SharePointBaseListItem item) : base(field, item)
        {
        }

        /// <summary>
        /// The users now held; read by the add-in's metadata controller.
        /// </summary>
        public IReadOnlyList<UserItem> UserItems => (CurrentValue as IEnumerable<UserItem>)?.ToList();

        protected override object ConvertRawValue(object rawValue, IReadOnlyDictionary<string, object> row)
            => JsonRowValues.ToList<UserItem>(rawValue);

        /// <summary>
        /// Takes UserItems, or e-mail addresses / login names.
        /// </summary>
        protected override object ConvertSetValue(object value)
        {
            switch (value)
            {
                case UserItem user:
                    return new List<UserItem> { user };
                case IEnumerable<UserItem> users:
                    return users.ToList();
                case string identifier:
                    return new List<UserItem> { new UserItem { Email = identifier } };
                case IEnumerable<string> identifiers:
                    return identifiers.Select(i => new UserItem { Email = i }).ToList();
                default:
                    return value;
            }
        }

        protected override object ToDisplayValue(object value)
            => value is IEnumerable<UserItem> users ? string.Join("; ", users.Select(u => u.Title ?? u.Email)) : value;

        protected override object ToWritableValue(object value)
        {
            if (!(value is IEnumerable<UserItem> users))
                return value;

            var identifiers = users.Select(u => u.Email).Where(e => !string.IsNullOrWhiteSpace(e)).ToList();
            if (Field.AllowMultipleValues)
                return identifiers;

            return identifiers.FirstOrDefault();
        }
    }
}
