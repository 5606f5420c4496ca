using System;
using System.Collections.Concurrent;
using System.Linq;
using Cytefen.MagicMirror.AssemblyIndexerObjects;
using JetBrains.Annotations;

namespace Cytefen.MagicMirror
{
	/// <summary>
	/// Caches the item type found for each enumerable type.
	/// </summary>
	public static class TypeInformationTools
	{
		[NotNull]
		private static readonly ConcurrentDictionary<TypeDetails, TypeDetails> EnumerableTypeCache = new ConcurrentDictionary<TypeDetails, TypeDetails>();

		private static Type GenericIEnumerableInterfaceType { get; } = typeof(System.Collections.Generic.IEnumerable<>);

		public static TypeDetails DetermineEnumerableType(object possibleEnumerable)
		{
			if (possibleEnumerable == null) return null;
			var possibleEnumerableType = possibleEnumerable.GetType();
			var possibleEnumerableTypeDetails = AssemblyIndexer.GetTypeDetails(possibleEnumerableType);

			return DetermineEnumerableType(possibleEnumerableTypeDetails);
		}

		/// <summary>
		///     Determines the ArrayType (string, for example), of an Enumerable object, such as a simple array (string[]),
		///     List&gt;string&lt;, or HashSet&gt;string&lt;
		/// </summary>
		/// <param name="possibleEnumerableTypeDetails">The possible Enumerable type to query.</param>
		/// <returns>
		///     The inner type of the Enumerable being queried; or Null if the object is null or not an enumerable type. (For
		///     example, NULL would be returned from calling this method on a string object).
		/// </returns>
		public static TypeDetails DetermineEnumerableType(TypeDetails possibleEnumerableTypeDetails)
		{
			if (possibleEnumerableTypeDetails == null) return null;

			var cachedItemType = EnumerableTypeCache.GetOrAdd(possibleEnumerableTypeDetails, _ =>
			{
				var possibleEnumerableType = possibleEnumerableTypeDetails.Type;

				// IEnumerable<T> itself exposes no IEnumerable<> among its interfaces, so it is
				// checked first.
				if (possibleEnumerableType.IsGenericType && possibleEnumerableType.GetGenericTypeDefinition() == GenericIEnumerableInterfaceType)
				{
					var enumerableItemType = possibleEnumerableType.GetGenericArguments().First();
					var enumerableItemTypeDetails = AssemblyIndexer.GetTypeDetails(enumerableItemType);
					return enumerableItemTypeDetails;
				}

				// The first generic IEnumerable<> wins; a type implementing several, such as
				// IEnumerable<int> and IEnumerable<string>, gets whichever comes first.
				var interfaceType = possibleEnumerableType.GetInterfaces()
					.FirstOrDefault(t => t.IsGenericType && (t.GetGenericTypeDefinition() == GenericIEnumerableInterfaceType));

				if (interfaceType != null)
				{
					var enumerableItemType = interfaceType.GetGenericArguments().First();
					var enumerableItemTypeDetails = AssemblyIndexer.GetTypeDetails(enumerableItemType);
					return enumerableItemTypeDetails;
				}

				// Null is cached as well, so non-enumerable types are not inspected again.
				return null;
			});

			return cachedItemType;
		}

		public static bool IsPureArray(TypeDetails typeDetails)
		{
			if (typeDetails == null) return false;
			var type = typeDetails.Type;
			return type.IsArray;
		}
	}
}
