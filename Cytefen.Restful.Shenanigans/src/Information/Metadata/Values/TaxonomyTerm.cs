using System;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Values
{
	public class TaxonomyTerm
	{
		/// <summary>
		/// Construct a taxonomy term
		/// </summary>
		/// <param name="id">The GUID for the given termID</param>
		/// <param name="label">The label of the term</param>
		/// <param name="wssId">The lookup table value for the given label</param>
		public TaxonomyTerm(Guid id, string label, int wssId)
		{
			// The values are stored without checks, so an empty Guid or a null label are kept as
			// they are.
			TermId = id;
			WssId = wssId;
			Label = label;
		}

		public string Label { get; }
		public Guid TermId { get; }
		public int WssId { get; }
	}
}
