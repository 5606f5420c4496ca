using JetBrains.Annotations;

namespace Cytefen.Model.Information
{
	/// <summary>
	/// Describes a timezone in SharePoint
	/// </summary>
	[PublicAPI]
	public interface ITimeZone
	{

		/// <summary>
		/// Gets the identifier of the time zone.
		/// </summary>
		int Id { get; }

		/// <summary>
		/// Gets the description of the time zone.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// Gets the difference in minutes between Coordinated Universal Time (UTC) 
		///  and the local time zone when Daylight Saving Time (DST) is not in effect.
		/// </summary>
		int Bias { get; }

		/// <summary>
		/// Gets the offset to the bias, in minutes, for daylight saving time.
		/// </summary>
		int DaylightBias { get; }

		/// <summary>
		/// Gets the offset to the bias, in minutes, for standard time.
		/// </summary>
		int StandardBias { get; }

	}

}
