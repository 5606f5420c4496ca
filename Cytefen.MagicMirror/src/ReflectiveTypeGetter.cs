/*
 * Finds types by full name among loaded assemblies and can load an assembly by its short name when
 * a type is not found yet. For each assembly short name it caches a map from full name to type. A
 * static constructor subscribes to AssemblyLoad, so each newly loaded assembly evicts any map
 * cached under its short name; a map cached as empty before the load is then rebuilt.
 * TryGetTypeAndLoadIfNecessary chains a lookup, a load and a second lookup.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;

namespace Cytefen.MagicMirror
{
	[PublicAPI]
	public class ReflectiveTypeGetter
	{
		static ReflectiveTypeGetter()
		{
			AssemblyTypeLookup = new ConcurrentDictionary<string, IReadOnlyDictionary<string, Type>>();
			// This subscription happens before any cache entry can exist, because the static
			// constructor runs before first use.
			AppDomain.CurrentDomain.AssemblyLoad += CurrentDomainOnAssemblyLoad;
		}

		[NotNull]
		private static ConcurrentDictionary<string, IReadOnlyDictionary<string, Type>> AssemblyTypeLookup { get; }

		private static void CurrentDomainOnAssemblyLoad(object sender, AssemblyLoadEventArgs args)
		{
			// Eviction goes by short name, so assemblies that share a short name also share one
			// cache entry.
			var assemblyShortName = args?.LoadedAssembly?.GetName().Name;
			if (!string.IsNullOrWhiteSpace(assemblyShortName))
				AssemblyTypeLookup.TryRemove(assemblyShortName, out _);
		}

		[CanBeNull]
		public static Type GetLoadedType([NotNull]string className)
		{
			if (string.IsNullOrWhiteSpace(className)) throw new ArgumentNullException(nameof(className));

			// Assemblies are searched in GetAssemblies order, skipping those AssemblyIndexer
			// blacklists. The first match is returned.
			var allAssemblies = AppDomain.CurrentDomain
				.GetAssemblies()
				.Where(assembly => !AssemblyIndexer.IsBlacklisted(assembly));

			foreach (var assembly in allAssemblies)
			{
				var assemblyShortName = assembly.GetName().Name;
				// className is compared against Type.FullName, so it needs its namespace:
				// "System.String" matches, "String" does not.
				var type = GetLoadedType(assemblyShortName, className);
				if (type != null) return type;
			}

			return null;
		}

		[CanBeNull]
		public static Type GetLoadedType([NotNull]string assemblyShortName, [NotNull]string className)
		{
			if (string.IsNullOrWhiteSpace(assemblyShortName)) throw new ArgumentNullException(nameof(assemblyShortName));
			if (string.IsNullOrWhiteSpace(className)) throw new ArgumentNullException(nameof(className));

			var allTypesBelongingToAssembly = AssemblyTypeLookup.GetOrAdd(assemblyShortName, _ =>
			{
				// When several loaded assemblies share this short name, only the first is indexed.
				var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(p => p.GetName().Name == assemblyShortName);
				// An unknown assembly caches an empty map. It stays cached until an assembly with
				// that short name loads and the handler evicts it.
				if (assembly == null) return new Dictionary<string, Type>();

				var types = AssemblyTools.GetTypesSafely(assembly);
				var dictionaryOfTypes = types.ToDictionary(t => t.FullName);
				return dictionaryOfTypes;
			});

			if (allTypesBelongingToAssembly.TryGetValue(className, out var type)) return type;
			return null;
		}

		[NotNull]
		public static Type TryGetTypeAndLoadIfNecessary([NotNull]string assemblyShortName, [NotNull]string className)
		{
			if (string.IsNullOrWhiteSpace(assemblyShortName)) throw new ArgumentNullException(nameof(assemblyShortName));
			if (string.IsNullOrWhiteSpace(className)) throw new ArgumentNullException(nameof(className));

			var type = GetLoadedType(assemblyShortName, className);
			if (type != null) return type;

			// Loading raises AssemblyLoad, which removes the empty map cached by the first lookup,
			// so the lookup below rebuilds it from the new assembly.
			LoadAssembly(assemblyShortName);

			type = GetLoadedType(assemblyShortName, className);
			// Still missing after the load throws instead of returning null, which matches the
			// NotNull contract.
			if (type == null) throw new Exception($@"Could not find Class: {className} in Assembly: {assemblyShortName}");

			return type;
		}

		[NotNull]
		private static Assembly LoadAssembly([NotNull]string assemblyShortName)
		{
			if (string.IsNullOrWhiteSpace(assemblyShortName)) throw new ArgumentNullException(nameof(assemblyShortName));

			var assembly = Assembly.LoadWithPartialName(assemblyShortName);
			// LoadWithPartialName returns null when nothing is found; that case becomes a
			// FileNotFoundException.
			if (assembly == null) throw new FileNotFoundException($@"Could not find Assembly: {assemblyShortName}.");

			return assembly;
		}
	}
}
