/*
 * Builds browsing field objects for a list of view field names. Each name is looked up
 * case-insensitively, first among imported custom schemas and then in BuiltInSearchFields. A name
 * with no schema still gets a field, built from the name alone with the default Text type.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Cytefen.Restful.Shenanigans.Browsing.Interfaces;
using Cytefen.Restful.Shenanigans.Browsing.Search.Operations;
using SystemTasks = System.Threading.Tasks;
using Cytefen.Restful.Shenanigans.Browsing.Search.Models;
using Cytefen.Restful.Shenanigans.Browsing.Search.Mapping;
using Cytefen.Restful.Shenanigans.Browsing.Objects;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Schema
{
	internal class SearchContextSchemaProvider
	{		

		/// <summary>
		/// Keys are lowercased names. The dictionary is empty until ImportCustomSearchFields runs.
		/// </summary>
		private Dictionary<string, SharePointSearchFieldSchema> _customFields = new Dictionary<string, SharePointSearchFieldSchema>();

		public void ImportCustomSearchFields(Dictionary<string, CustomSharePointSearchFieldSchema> fields)
		{
			// A new import replaces any earlier one rather than merging. Two names that differ
			// only in case map to one key and make ToDictionary throw ArgumentException.
			_customFields = fields.ToDictionary(
				k => k.Key.ToLower(),
				v => CustomSearchSchemaMapper.Map(v.Value));
		}

		[CanBeNull]
		private SharePointSearchFieldSchema GetFieldSchema(string fieldName)
		{
			var key = fieldName.ToLower();

			// A custom schema takes precedence over a built-in field with the same name.
			if (_customFields.ContainsKey(key))
			{
				return _customFields[key];
			}

			var builtInFields = BuiltInSearchFields.Fields;

			return builtInFields.ContainsKey(key) ? builtInFields[key] : null;
		}

		public Dictionary<string, IBrowsingField> GetSearchFieldsSchema(IEnumerable<string> viewFields, DistinctSearchValueProvider distinctSearchValueProvider)
		{
			var searchFields = new Dictionary<string, IBrowsingField>();

			foreach (var viewField in viewFields)
			{
				var schema = GetFieldSchema(viewField);

				var field = schema != null
					? new SharePointSearchField(schema, distinctSearchValueProvider)
					: new SharePointSearchField(viewField, distinctSearchValueProvider);

				// Keys keep the caller's original spelling. A repeated view field name makes Add
				// throw ArgumentException.
				searchFields.Add(viewField, field);
			}

			return searchFields;
		}
	}

}
