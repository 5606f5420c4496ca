/*
 * Holds one lookup field entry: the referenced item's numeric id, its display text, and a flag for
 * secret field values.
 */
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.List.FieldValues.LookupValues
{
    [PublicAPI]
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public class LookupItem
    {
        public int LookupId { get; set; }
        public string LookupValue { get; set; }
        public bool IsSecretFieldValue { get; set; }
    }
}
