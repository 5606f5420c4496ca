/*
 * Constants for the viewType argument of GetLocationViews; an empty string asks for all view
 * types.
 */
namespace Cytefen.LocationData.Abstraction.Schema
{
    public class ViewTypes
    {
        public const string ViewTypeEdit = "Edit";
        public const string ViewTypeDisplay = "Display";
    }
}
