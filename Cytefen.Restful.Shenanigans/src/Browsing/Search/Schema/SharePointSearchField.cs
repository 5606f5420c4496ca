/*
 * Presents one search field to the browsing layer, either backed by a schema or known only by
 * name. The schema's Queryable flag decides whether filter operators are offered at all. Its
 * Refinable flag decides whether distinct values are fetched, and its type string picks the
 * operator set. A name-only field acts as a queryable, refinable, non-sortable text field.
 */
namespace Cytefen.Restful.Shenanigans.Browsing.Search.Schema
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using Cytefen.Restful.Shenanigans.Browsing.Interfaces;
	using Cytefen.Restful.Shenanigans.Browsing.Objects;
	using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
	using Cytefen.Restful.Shenanigans.Browsing.Search.Operations;

	using SystemTasks = System.Threading.Tasks;

	internal class SharePointSearchField : IBrowsingField
	{
		private readonly SharePointSearchFieldSchema _sharePointSearchFieldSchema;

		private readonly DistinctSearchValueProvider _distinctValueProvider;

		/// <summary>
		/// Stays Text for name-only fields; the schema constructor overwrites it.
		/// </summary>
		public string TypeAsString { get; } = "Text";

		public SharePointSearchField(string fieldName, DistinctSearchValueProvider? distinctValueProvider = null)
		{
			_distinctValueProvider = distinctValueProvider;
			Title = fieldName;
			InternalName = fieldName;
		}

		public SharePointSearchField(SharePointSearchFieldSchema sharePointSearchFieldSchema, DistinctSearchValueProvider? distinctValueProvider = null)
		{
			_sharePointSearchFieldSchema = sharePointSearchFieldSchema;
			_distinctValueProvider = distinctValueProvider;

			// Title repeats the schema's internal name, so no separate display name exists.
			Title = sharePointSearchFieldSchema.InternalName;
			InternalName = sharePointSearchFieldSchema.InternalName;
			TypeAsString = sharePointSearchFieldSchema.TypeAsString;
			Sortable = sharePointSearchFieldSchema.Sortable;
		}

		public string Title { get; }

		public string InternalName { get; }

		public bool Sortable { get; }

		public SystemTasks.Task<IReadOnlyList<DistinctValue>> GetDistinctValuesAsync(CancellationToken? cancellationToken = null)
		{
			// Returns an empty list without calling the provider when no provider was given, or
			// when a schema exists and is not refinable. A name-only field with a provider always
			// queries it.
			if (_distinctValueProvider == null || (_sharePointSearchFieldSchema != null && !_sharePointSearchFieldSchema.Refinable))
			{
				return SystemTasks.Task.FromResult<IReadOnlyList<DistinctValue>>(new List<DistinctValue>());
			}

			return _distinctValueProvider.GetValuesAsync(InternalName, cancellationToken);
		}

		public IReadOnlyList<FilterOperator> SupportedFilterOperators
		{
			get
			{
				// A name-only field has no schema, so it always gets the Text operators.
				if (_sharePointSearchFieldSchema != null && !_sharePointSearchFieldSchema.Queryable)
				{
					return new List<FilterOperator>();
				}

				// A type unknown to GetByType yields an empty list, just like a non-queryable
				// field.
				return SupportedSearchFieldFilterOperators.GetByType(TypeAsString);
			}
		}
	}
}
