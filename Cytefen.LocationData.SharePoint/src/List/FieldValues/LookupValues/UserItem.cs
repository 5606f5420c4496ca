/*
 * Holds a user field value as plain strings: id, display title, email, and the Sip, job title,
 * department and picture values; the id is a string, not a number.
 */
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.List.FieldValues.LookupValues
{
    [PublicAPI]
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public class UserItem
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Email { get; set; }
        public string Sip { get; set; }
        public string JobTitle { get; set; }
        public string Department { get; set; }
        public string Picture { get; set; }
    }
}
