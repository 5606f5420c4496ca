namespace Cytefen.Restful.Shenanigans.Information.Metadata.Values
{
	/// <summary>
	/// A Sharepoint User Id value: contains Name identifier for a user
	/// </summary>
	public class UserIdInfo
	{
		/// <summary>
		/// User name identifier
		/// </summary>
		public string NameId { get; private set; }

		/// <summary>
		/// User name identifier issuer
		/// </summary>
		public string NameIdIssuer { get; private set; }

		/// <summary>
		/// Create a new Sharepoint User Id
		/// </summary>
		/// <param name="nameId">User name identifier</param>
		/// <param name="nameIdIssuer">User name identifier issuer</param>
		public UserIdInfo(string nameId, string nameIdIssuer)
		{
			// Both values are stored without checks and may be null.
			NameId = nameId;
			NameIdIssuer = nameIdIssuer;
		}
	}
}
