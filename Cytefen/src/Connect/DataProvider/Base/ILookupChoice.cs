/*
 * An entry of a lookup field: an identifier and its shown text.
 */
namespace Cytefen.Connect.DataProvider.Base
{
    public interface ILookupChoice
    {
        string Id { get; set; }

        string DisplayValue { get; set; }
    }
}
