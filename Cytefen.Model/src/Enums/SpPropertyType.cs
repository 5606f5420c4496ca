/*
 * Three values: PropertyBag is 0 and the default, and Site is 2.
 */
namespace Cytefen.Model.Enums
{
    public enum SpPropertyType
    {
        PropertyBag,
        Web,
        Site
    }
}
