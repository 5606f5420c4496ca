/*
 * Lookup choice that also carries SortOrder beyond the interface members.
 */
namespace Cytefen.Connect.DataProvider.Base
{
    public class LookupChoice:ILookupChoice
    {
        public string Id { get; set; }
        public string DisplayValue { get; set; }
        public int SortOrder { get; set; }
    }
}
