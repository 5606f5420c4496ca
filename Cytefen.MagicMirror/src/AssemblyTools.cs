/*
 * Finds the on-disk folders of the executing and entry assemblies by turning each one's code base
 * URI into a local file path. It also lists an assembly's types while skipping any that fail to
 * load, which AssemblyIndexer uses when searching for interface implementations.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Cytefen.MagicMirror
{
    /// <summary>
    /// Tools for interrogating Assemblies
    /// </summary>
    [PublicAPI]
    public static class AssemblyTools
    {
        /// <summary>
        /// Get the executing assemblies' directory safely.
        /// http://stackoverflow.com/questions/52797/how-do-i-get-the-path-of-the-assembly-the-code-is-running-in
        /// </summary>
        /// <returns></returns>
        [NotNull]
        [Pure]
        public static DirectoryInfo GetExecutingAssemblyDirectory()
        {
            string codeBase = Assembly.GetExecutingAssembly().CodeBase;
            // UriBuilder parses the code base URI; the unescape on the next line turns escapes
            // such as "%20" back into plain characters.
            var uri = new UriBuilder(codeBase);
            // The returned path keeps its case as on disk.
            string path = Uri.UnescapeDataString(uri.Uri.LocalPath);
            var info = new FileInfo(path);
            return info.Directory;
        }

        [CanBeNull]
        [Pure]
        public static DirectoryInfo GetEntryAssemblyDirectory()
        {
            var assembly = Assembly.GetEntryAssembly();
            // GetEntryAssembly can return null, and this method then returns null instead of
            // throwing.
            if (assembly == null) return null;
            string codeBase = assembly.CodeBase;
            var uri = new UriBuilder(codeBase);
            string path = Uri.UnescapeDataString(uri.Uri.LocalPath);
            var info = new FileInfo(path);
            return info.Directory;
        }

        /// <summary>
        /// Gets all types of the assembly that can be loaded.
        /// Types that fail to load are skipped.
        /// </summary>
        [ItemNotNull]
        [NotNull]
        public static IReadOnlyList<Type> GetTypesSafely([NotNull] this Assembly assembly)
        {
            if (assembly == null) throw new ArgumentNullException(nameof(assembly));
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // The exception's Types array holds the types that did load, with null in place of
                // each one that failed; only the non-null entries are kept, and a missing array
                // gives an empty result.
                types = ex.Types?.Where(x => x != null).ToArray() ?? Array.Empty<Type>();
            }

            var toReturn = new List<Type>(types.Length);
            foreach (var t in types)
            {
                if (t != null)
                {
                    try
                    {
                        // Reading Namespace can throw for a type that cannot be fully resolved;
                        // the empty catch then drops that type.
                        var discard = t.Namespace;
                        toReturn.Add(t);
                    }
                    catch
                    {
                    }
                }
            }

            return toReturn;
        }
    }
}
