namespace Cytefen.Restful.Shenanigans.Information.Metadata.Values
{
	/// <summary>
	/// A Sharepoint User value: contains LookupId and LookupValue and Email
	/// </summary>
	public class UserValue : LookupValueInfo
	{
		/// <summary>
		/// Create a new Sharepoint Lookup User Value
		/// </summary>
		/// <param name="lookupId">The value's id number, pointing to an item in the lookup list</param>
		/// <param name="lookupValue">The Sharepoint value that corresponds to the value's id</param>
		/// <param name="email">User's email</param>
		public UserValue(int lookupId, string lookupValue, string email) : base(lookupId, lookupValue)
		{
			// The email is stored as given and may be null.
			Email = email;
		}

		public string Email { get; private set; }
	}
}
