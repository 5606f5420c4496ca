/*
 * Holds one taxonomy term value as a display label and a term identifier, both kept as strings.
 */
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.List.FieldValues.LookupValues
{
    [PublicAPI]
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public class TaxonomyItem
    {
        public string Label { get; set; }
        public string TermID { get; set; }
    }
}
