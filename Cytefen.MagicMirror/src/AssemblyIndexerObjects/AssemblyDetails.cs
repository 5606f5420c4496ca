/*
 * Wraps one reflected assembly and keeps a single shared wrapper per assembly in a process-wide
 * concurrent cache, so GetOrCreate is the only way to get an instance. The wrapper's type list is
 * built only when Types is first read: AssemblyTools.GetTypesSafely supplies the types, and each
 * one passes through TypeDetails.GetOrAdd. Both FindTypes overloads filter that list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;

namespace Cytefen.MagicMirror.AssemblyIndexerObjects
{
	public class AssemblyDetails
	{
		[NotNull]
		private static readonly ConcurrentDictionary<Assembly, AssemblyDetails> AssemblyDetailsCache = new ConcurrentDictionary<Assembly, AssemblyDetails>();

		[ItemNotNull]
		[NotNull]
		private readonly Lazy<IReadOnlyList<TypeDetails>> _lazyTypes;

		[NotNull]
		[Pure]
		public static AssemblyDetails GetOrCreate([NotNull]Assembly assembly)
		{
			if (assembly == null) throw new ArgumentNullException(nameof(assembly));

			// Under contention GetOrAdd may run the factory more than once, but only one stored
			// value is returned, so every caller for the same assembly gets the same instance.
			var assemblyDetails = AssemblyDetailsCache.GetOrAdd(assembly, assemblyKey => new AssemblyDetails(assemblyKey));
			return assemblyDetails;
		}

		private AssemblyDetails([NotNull]Assembly assembly)
		{
			Assembly = assembly ?? throw new ArgumentNullException(nameof(assembly));
			Name = Assembly.GetName().Name;
			FullName = Assembly.FullName;

			// The default Lazy mode runs this builder once, on the first read of Types, and every
			// later read reuses that list.
			_lazyTypes = new Lazy<IReadOnlyList<TypeDetails>>(() =>
			{
				var types = AssemblyTools.GetTypesSafely(Assembly);
				var typeDetails = new List<TypeDetails>(types.Count);
				foreach (var type in types)
				{
					try
					{
						var t = TypeDetails.GetOrAdd(type);
						typeDetails.Add(t);
					}
					catch
					{
						// A type whose TypeDetails cannot be built is left out, so one bad type
						// does not fail the whole list.
						continue;
					}
				}

				return typeDetails;
			});
		}

		[NotNull]
		public Assembly Assembly { get; }

		[NotNull]
		public string Name { get; }

		[NotNull]
		public string FullName { get; }

		[ItemNotNull]
		[NotNull]
		public IReadOnlyList<TypeDetails> Types => _lazyTypes.Value;

		[ItemNotNull]
		[NotNull]
		public IReadOnlyList<TypeDetails> FindTypes(string typeName, StringComparison stringComparison)
		{
			// A blank or whitespace name returns an empty array without a scan; any other name is
			// trimmed, so " Foo " matches a type named "Foo".
			if (string.IsNullOrWhiteSpace(typeName)) return Array.Empty<TypeDetails>();
			typeName = typeName.Trim();

			return FindTypes(t => string.Equals(t?.Name, typeName, stringComparison));
		}

		[ItemNotNull]
		[NotNull]
		public IReadOnlyList<TypeDetails> FindTypes([NotNull]Func<TypeDetails, bool> criteria)
		{
			if (criteria == null) throw new ArgumentNullException(nameof(criteria));

			// ToList makes a new list on each call, so callers get a snapshot they can keep.
			return Types.Where(criteria).ToList();
		}
	}
}
