/*
 * Reads and writes object properties by name through reflection, caching a name-to-PropertyInfo
 * map for each runtime type the first time it is seen. Every public method resolves its property
 * through GetPropertyInfo, so lookup uses the exact, case-sensitive name after trimming.
 * ReadPropertyValuePath walks dotted paths by chaining ReadPropertyValue. Writes either assign the
 * value as given or first coerce it with ValueConverter to the property's declared type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reflection;
using JetBrains.Annotations;

namespace Cytefen.MagicMirror
{
	[PublicAPI]
	public class ReflectivePropertyAccessor
	{
		/// <summary>
		/// Keyed by the object's runtime type, so a derived instance gets its own map rather than
		/// sharing the declared type's map.
		/// </summary>
		[NotNull]
		private static readonly ConcurrentDictionary<Type, IReadOnlyDictionary<string, PropertyInfo>> PropertyInfoLookup = new ConcurrentDictionary<Type, IReadOnlyDictionary<string, PropertyInfo>>();

		[CanBeNull]
		public static object ReadPropertyValuePath([NotNull] object item, [NotNull]string propertyPath)
		{
			if (string.IsNullOrWhiteSpace(propertyPath))
				throw new Exception("Cannot call ReadPropertyValuePath without a valid Path.");

			// RemoveEmptyEntries drops empty segments, so "a..b" walks "a" then "b". Each segment
			// is trimmed later in GetPropertyInfo.
			var properyNameQueue = new Queue<string>(propertyPath.Split(new[] {'.'}, StringSplitOptions.RemoveEmptyEntries));
			object lastItemInQueue = item;
			while (properyNameQueue.Count > 0)
			{
				string propertyName = properyNameQueue.Dequeue();
				lastItemInQueue = ReadPropertyValue(lastItemInQueue, propertyName);

				// A null intermediate value ends the walk and returns null, so "Address.City" with
				// a null Address gives null. A missing property still throws from
				// ReadPropertyValue.
				if (lastItemInQueue == null)
					break;
			}

			return lastItemInQueue;
		}

		[CanBeNull]
		public static object ReadPropertyValue([NotNull] object item, [NotNull]string propertyName)
		{
			var property = GetPropertyInfo(item, propertyName);
			// A null item also lands on the throw, because GetPropertyInfo returns null for it.
			if (property?.CanRead == true) return property.GetValue(item);
			throw new Exception("Tried getting non-existing or write-only Property.");
		}

        /// <summary>
        /// Unlike ReadPropertyValue, this returns null for a missing or write-only property and for
        /// a getter that throws.
        /// </summary>
        public static object ReadPropertyValueOrNull([NotNull] object item, [NotNull]string propertyName)
        {
            var property = GetPropertyInfo(item, propertyName);
            if (property?.CanRead == true) {
                try {
                    return property.GetValue(item);
                }
                catch {
                    // ignored
                }
            }
            return null;
        }

        public static void SetPropertyValue([NotNull]object targetObject, [NotNull]string propertyName, [CanBeNull]object propertyValue)
		{
			var property = GetPropertyInfo(targetObject, propertyName);
			// No conversion happens here. A value not assignable to the property type fails inside
			// SetValue.
			if (property?.CanWrite == true) property.SetValue(targetObject, propertyValue);
			else throw new Exception("Tried setting non-existing or read-only Property.");
		}

		public static void SetPropertyValueWithCoercion([NotNull]object targetObject, [NotNull]string propertyName, [CanBeNull]object propertyValue)
		{
			var property = GetPropertyInfo(targetObject, propertyName);
			if (property?.CanWrite == true)
			{
			    // The coercion target is the property's declared type, not the runtime type of
			    // propertyValue.
			    var coercedValue = ValueConverter.ConvertValue(propertyValue, AssemblyIndexer.GetTypeDetails(property.PropertyType));
			    property.SetValue(targetObject, coercedValue);
			} else throw new Exception("Tried setting non-existing or read-only Property.");
		}

		[CanBeNull]
		private static PropertyInfo GetPropertyInfo([CanBeNull]object targetObject, [NotNull]string propertyName)
		{
			// A null name is treated as empty. A null target or a blank name returns null before
			// the cache is touched.
			propertyName = (propertyName ?? string.Empty).Trim();
			if (targetObject == null || string.IsNullOrWhiteSpace(propertyName)) return null;
			var type = targetObject.GetType();
			var proertyLookup = PropertyInfoLookup.GetOrAdd(type, _ =>
			{
				var dictionary = new Dictionary<string, PropertyInfo>();
				// Non-public properties are included, so private and protected instance properties
				// can be read and written by name.
				var propertyInfos = type.GetProperties(
					BindingFlags.Instance |
					BindingFlags.Public |
					BindingFlags.NonPublic |
					BindingFlags.FlattenHierarchy);
				foreach (var propertyInfo in propertyInfos)
				{
					// When the hierarchy exposes two properties of the same name (such as a hidden
					// base property or several indexers), a non-indexer from the most derived type wins.
					if (!dictionary.TryGetValue(propertyInfo.Name, out var existing) ||
						(propertyInfo.GetIndexParameters().Length == 0 &&
						 (existing.GetIndexParameters().Length > 0 ||
						  propertyInfo.DeclaringType.IsSubclassOf(existing.DeclaringType))))
						dictionary[propertyInfo.Name] = propertyInfo;
				}

				return dictionary;
			});

			// A missing name returns null; each caller decides whether that throws.
			if (proertyLookup.TryGetValue(propertyName, out var propInfo)) return propInfo;
			return null;
		}

		///  CURRENTLY UNUSED, but saving it for posterity in case we want to use this, or something similar for performance optimization:
		[SuppressMessage("ReSharper", "UnusedMember.Local")]
		private static Action<T, object> BuildUntypedSetter<T>([NotNull]PropertyInfo propertyInfo)
		{
			var targetType = propertyInfo.DeclaringType;
			var methodInfo = propertyInfo.GetSetMethod();
			var exTarget = Expression.Parameter(targetType, "t");
			var exValue = Expression.Parameter(typeof(object), "p");
			// The lambda's first parameter is typed from DeclaringType, so T must be that
			// declaring type for Expression.Lambda to accept it. Convert casts or unboxes the
			// object argument to the property type before the setter runs.
			var exBody = Expression.Call(exTarget, methodInfo, Expression.Convert(exValue, propertyInfo.PropertyType));
			var lambda = Expression.Lambda<Action<T, object>>(exBody, exTarget, exValue);
			var action = lambda.Compile();
			return action;
		}

		/// <summary>
		/// Builds an expression that creates a getter for the <paramref name="propertyInfo"/>.
		/// </summary>
		/// <typeparam name="T">Type of the object being targetted.</typeparam>
		/// <param name="propertyInfo">Information about the targetted property</param>
		/// <returns>Expression that allows for untyped access.</returns>
		[SuppressMessage("ReSharper", "UnusedMember.Local")]
		private static Func<T, object> BuildUntypedGetter<T>([NotNull]PropertyInfo propertyInfo)
		{
			var targetType = propertyInfo.DeclaringType;
			var methodInfo = propertyInfo.GetGetMethod();
			var returnType = methodInfo.ReturnType;

			var exTarget = Expression.Parameter(targetType, "t");
			var exBody = Expression.Call(exTarget, methodInfo);
			// Boxes value-type results so the delegate can return any property as object.
			var exBody2 = Expression.Convert(exBody, typeof(object));
			var lambda = Expression.Lambda<Func<T, object>>(exBody2, exTarget);

			var func = lambda.Compile();
			return func;
		}
	}
}
