/*
 * Holds one distinct value of a field, with its identifier and an optional occurrence count.
 */
namespace Cytefen.Restful.Shenanigans.Browsing.Objects
{
    public class DistinctValue
    {
        public string Id { get; internal set; }
        public string Value { get; internal set; }
        public int? Count { get; internal set; }
    }
}
