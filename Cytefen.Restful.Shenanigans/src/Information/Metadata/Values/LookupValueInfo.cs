namespace Cytefen.Restful.Shenanigans.Information.Metadata.Values
{
	/// <summary>
	/// A Sharepoint Lookup value: basically a wrap around a LookupId and the value that id points to
	/// </summary>
	public class LookupValueInfo
	{
		/// <summary>
		/// Create a new Sharepoint Lookup Value
		/// </summary>
		/// <param name="lookupId">The value's id number, pointing to an item in the lookup list</param>
		/// <param name="lookupValue">The Sharepoint value that corresponds to the value's id</param>
		public LookupValueInfo(int lookupId, string lookupValue)
		{
			// Any id and any value are stored as given, including a null value.
			LookupId = lookupId;
			LookupValue = lookupValue;
		}

		/// <summary>
		/// The value's id number, pointing to an item in the lookup list
		/// </summary>
		public int LookupId { get; private set; }

		/// <summary>
		/// The Sharepoint value that corresponds to the value's id
		/// </summary>
		public string LookupValue { get; private set; }
	}
}
