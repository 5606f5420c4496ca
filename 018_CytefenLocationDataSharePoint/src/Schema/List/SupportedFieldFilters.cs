namespace Cytefen.LocationData.SharePoint.Schema.List
{
	/// <summary>
	/// Has no members.
	/// </summary>
	internal class SupportedFieldFilters
	{
	}
}
