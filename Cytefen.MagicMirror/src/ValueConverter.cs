/*
 * Converts single values and sequences to types described by TypeDetails, and every single-value
 * conversion ends in TypeDetails.MakeValueCompatible. The sequence methods build a List closed
 * over the target item type through AssemblyIndexer and InstanceCreator, then add each converted
 * item by reflection. ConvertToCompatibleEnumerableType can turn such a sequence into a typed
 * array when the target is an array type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cytefen.MagicMirror.AssemblyIndexerObjects;
using JetBrains.Annotations;

namespace Cytefen.MagicMirror
{
	[PublicAPI]
	public static class ValueConverter
	{
		[CanBeNull]
		public static object ConvertValue([CanBeNull]object value, [NotNull]TypeDetails targetType)
		{
			if (targetType == null) throw new ArgumentNullException(nameof(targetType));

			var convertedValue = targetType.MakeValueCompatible(value);
			return convertedValue;
		}

		[CanBeNull]
		public static TOut ConvertValue<TOut>([CanBeNull] object value)
		{
			var outputType = TypeDetails.GetOrAdd(typeof(TOut));
			var convertedValue = ConvertValue(value, outputType);
			// A null result gives default(TOut), so converting null to int yields 0.
			if (convertedValue == null) return default;
			// A non-null result of another type throws, naming the source type and the target
			// type.
			if ((convertedValue is TOut convertedTypedValue)) return convertedTypedValue;
			throw new IncompatibilityException($"Unable to convert {value?.GetType().Name} to {outputType.TypeFullName}");
		}

		[NotNull]
		public static object ConvertToMostSuitableList([NotNull]IEnumerable<object> values)
		{
			if (values == null) throw new ArgumentNullException();
			var valueList = values.ToList();
			var eachTypeDetails = valueList.Select(AssemblyIndexer.GetTypeDetails);
			// Each value's runtime TypeDetails feeds FindCommonType, and the resulting list uses
			// that type: three ints give a List of int.
			var commonType = FindCommonType(eachTypeDetails);
			return ConvertEnumerable(valueList, commonType);
		}

		[NotNull]
		public static IReadOnlyList<TOut> ConvertEnumerable<TOut>([NotNull]IEnumerable<object> values)
		{
			if (values == null) throw new ArgumentNullException();
			var listOfConvertedTypes = values
				.Select(ConvertValue<TOut>)
				.ToList();

			return listOfConvertedTypes;
		}

		[NotNull]
		public static IEnumerable ConvertEnumerable([NotNull]IEnumerable<object> values, [NotNull]TypeDetails targetItemType)
		{
			if (values == null) throw new ArgumentNullException(nameof(values));
			if (targetItemType == null) throw new ArgumentNullException(nameof(targetItemType));

			var valueList = values.ToList();

			// Finds the open generic List through the indexer; GetGenericVariant closes it over
			// the item type, so string gives List<string>.
			var listType = AssemblyIndexer.FindType("System.Collections.Generic.List", null);
			var listGenericImplementationType = listType.GetGenericVariant(new[] {targetItemType});
			// The constructor is chosen by the ordinal parameter name "capacity", which
			// preallocates room for the item count.
			var list = InstanceCreator.CreateInstance(listGenericImplementationType, new Dictionary<string, object> {{"capacity", values.Count()}}, StringComparer.Ordinal);
			// Add is looked up on the closed list type and invoked once per item, after each item
			// is converted to the item type.
			var listAdd = list.GetType().GetMethod(nameof(IList.Add));

			foreach (var valueListItem in valueList)
			{
				var targetValueListItem = ConvertValue(valueListItem, targetItemType);
				listAdd.Invoke(list, new[] {targetValueListItem});
			}

			return (IEnumerable)list;
		}

		[NotNull]
		public static IEnumerable ConvertEnumerable([NotNull]IEnumerable values, [NotNull]TypeDetails targetItemType)
		{
			if (values == null) throw new ArgumentNullException(nameof(values));
			if (targetItemType == null) throw new ArgumentNullException(nameof(targetItemType));

			var listType = AssemblyIndexer.FindType("System.Collections.Generic.List", null);
			var listGenericImplementationType = listType.GetGenericVariant(new[] {targetItemType});
			// An empty argument set selects the parameterless constructor, since a non-generic
			// sequence offers no count.
			var list = InstanceCreator.CreateInstance(listGenericImplementationType, new Dictionary<string, object>(), StringComparer.Ordinal);
			var listAdd = list.GetType().GetMethod(nameof(IList.Add));

			foreach (var valueListItem in values)
			{
				var targetValueListItem = ConvertValue(valueListItem, targetItemType);
				listAdd.Invoke(list, new[] {targetValueListItem});
			}
            
			return (IEnumerable)list;
		}

		[NotNull]
		public static TypeDetails FindCommonType([NotNull]IEnumerable<TypeDetails> typeDetails)
		{
			if (typeDetails == null) throw new ArgumentNullException(nameof(typeDetails));

			// Groups by TypeDetails equality. Exactly one group means every item shares one type,
			// and that type is returned; zero groups (empty input) or several groups reach the
			// throw.
			var groupedItems = typeDetails.GroupBy(t => t).ToList();
			if (groupedItems.Count == 1) return groupedItems.First().Key;
			throw new NotImplementedException("FindCommonType doesn't know how to find common ancestors yet :/");
		}

		public static object ConvertToCompatibleEnumerableType(IEnumerable enumerable, [NotNull] TypeDetails targetEnumerableTypeDetails)
		{
			if (targetEnumerableTypeDetails == null) throw new ArgumentNullException(nameof(targetEnumerableTypeDetails));
			// Only array targets are converted; for any other target the input is returned
			// unchanged.
			if (TypeInformationTools.IsPureArray(targetEnumerableTypeDetails))
			{
				// Typed Array, need to use 'ToArray'
				var targetItemType = TypeInformationTools.DetermineEnumerableType(targetEnumerableTypeDetails) ??
				                     throw new UnsupportedOperationException($@"Could not determine ArrayType for making a pure Array of type: {targetEnumerableTypeDetails.TypeFullName}");
				var enumerableClassTypeDetails = AssemblyIndexer.GetTypeDetails(typeof(Enumerable));
				var toArrayMethod = enumerableClassTypeDetails.Type.GetMethod("ToArray");
				// Closes Enumerable.ToArray over the array's item type: a string[] target gives
				// ToArray<string>. The input must therefore be a sequence of that item type, such
				// as a list built by ConvertEnumerable.
				var genericToArrayMethod = toArrayMethod.MakeGenericMethod(targetItemType.Type);

				var compatibleObject = genericToArrayMethod.Invoke(null, new object[] {enumerable});

				return compatibleObject;
			}

			// Nothing to do:
			return enumerable;
		}
	}
}
