namespace Cytefen.Restful.Shenanigans.Information.Metadata.Values
{
	public class UrlValue
	{
		/// <summary>
		/// Construct a url value
		/// </summary>
		/// <param name="url">The url to associated with this instance</param>
		/// <param name="description">The description to associated with this instance</param>
		public UrlValue(string url = null, string description = null)
		{
			Url = url;
			Description = description;
		}

		public string Url { get; set; }
		public string Description { get; set; }

		/// <inheritdoc/>
		public override string ToString()
		{
			// A null Url prints as empty. A blank description is left out, so ("a", "b") prints
			// "a, b" and ("a", " ") prints "a".
			var returnValue = Url ?? string.Empty;
			var description = Description;
			if (!string.IsNullOrWhiteSpace(description)) returnValue += ", " + description;

			return returnValue;
		}
	}
}
