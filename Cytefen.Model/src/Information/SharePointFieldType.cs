/*
 * Maps SharePoint field kinds to fixed integer values; members are listed alphabetically rather
 * than by value, so only the explicit numbers define them.
 */
using JetBrains.Annotations;

namespace Cytefen.Model.Information
{
	/// <summary>
	/// Describes the types of SharePoint Fields
	/// </summary>
	[PublicAPI]
	public enum SharePointFieldType
	{

		AllDayEvent = 29,

		Attachments = 19,

		Boolean = 8,

		Calculated = 17,

		Choice = 6,

		Computed = 12,

		ContentTypeId = 25,

		Counter = 5,

		CrossProjectLink = 22,

		Currency = 10,

		DateTime = 4,

		Error = 24,

		File = 18,

		Geolocation = 31,

		GridChoice = 16,

		Guid = 14,

		Integer = 1,

		/// <summary>
		/// Because it is zero, Invalid is the enum's default, so an unassigned value reads as
		/// Invalid.
		/// </summary>
		Invalid = 0,

		Location = 33,

		Lookup = 7,

		/// <summary>
		/// Its value, 34, equals the number of other members, which fill 0 through 33 with no gaps.
		/// </summary>
		MaxItems = 34,

		ModStat = 23,

		MultiChoice = 15,

		Note = 3,

		Number = 9,

		OutcomeChoice = 32,

		PageSeparator = 26,

		Recurrence = 21,

		Text = 2,

		ThreadIndex = 27,

		Threading = 13,

		URL = 11,

		User = 20,

		WorkflowEventType = 30,

		WorkflowStatus = 28,

	}

}
