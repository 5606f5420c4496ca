using Cytefen.MagicMirror.AssemblyIndexerObjects;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Cytefen.MagicMirror
{
    /// <summary>
    /// Indexes types in assemblies loaded in the app domain.
    /// </summary>
    [PublicAPI]
    public static class AssemblyIndexer
    {
        /// <summary>
        /// Add an assembly to be indexed.
        /// If the assembly was already indexed, returns the existing details for that assembly.
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        [NotNull]
        [Pure]
        public static AssemblyDetails IndexAssembly([NotNull] Assembly assembly)
        {
            // Null is rejected here so that callers get ArgumentNullException rather than a
            // failure from inside the details cache.
            if (assembly == null) throw new ArgumentNullException(nameof(assembly));
            return AssemblyDetails.GetOrCreate(assembly);
        }

        /// <summary>
        /// Returns the class details for the type of the instance given.
        /// </summary>
        /// <param name="ofInstance"></param>
        /// <returns></returns>
        [NotNull]
        [Pure]
        public static TypeDetails GetTypeDetails(object ofInstance)
        {
            // The details come from the runtime type of the instance, not its declared type.
            if (ofInstance == null) throw new ArgumentNullException(nameof(ofInstance));
            return TypeDetails.GetOrAdd(ofInstance.GetType());
        }

        /// <summary>
        /// Returns the class details for the type of the instance given.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        [NotNull]
        [Pure]
        public static TypeDetails GetTypeDetails(Type type)
        {
            return TypeDetails.GetOrAdd(type);
        }

        /// <summary>
        /// Returns the class details for the type of the instance given.
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <returns></returns>
        [NotNull]
        [Pure]
        public static TypeDetails GetTypeDetails(TypeInfo typeInfo)
        {
            return TypeDetails.GetOrAdd(typeInfo);
        }

        /// <summary>
        /// Finds an unambiguous type by its name, if it can be found. 
        /// A type containing a ".", is considered to already specify its namespace and the last part is considered the type name.
        /// E.g. Cytefen.MagicMirror.AssemblyIndexer.GetTypes(string name) will be searched for as:
        /// NameSpace: Cytefen.MagicMirror
        /// Name: AssemblyIndexer
        /// 
        /// If there are multiple types by that name, no definitive match can be returned and an UnambiguousTypeException is thrown.
        /// </summary>
        /// <returns>Returns the matching type. If no match is found null is returned.</returns>
        [CanBeNull]
        [Pure]
        public static TypeDetails FindType(string typeNameWithOrWithoutNamespace, TypeDetails compatibleWith = null)
        {
            var types = FindTypes(typeNameWithOrWithoutNamespace, compatibleWith);
            if (types.Count > 1)
            {
                throw new UnambiguousTypeException(typeNameWithOrWithoutNamespace, types);
            }
            return types.FirstOrDefault();
        }

        /// <summary>
        /// Finds all unambiguous types by their name if they can be found. 
        /// A type containing a ".", is considered to already specify its namespace and the last part is considered the type name.
        /// E.g. Cytefen.MagicMirror.AssemblyIndexer.GetTypes(string name) will be searched for as:
        /// NameSpace: Cytefen.MagicMirror
        /// Name: AssemblyIndexer
        /// 
        /// When compatibleWith is specified, only types that are compatible with the type given are returned.
        /// </summary>
        /// <returns>Returns the List of matching types. If no match is found an empty list is returned.</returns>
        /// <exception cref="ReflectionTypeLoadException">The exception that is thrown when the Assembly.GetTypes method of an array of assemblies and catches
        /// a ReflectionTypeLoadException exception.</exception>
        [ItemNotNull]
        [NotNull]
        [Pure]
        public static IReadOnlyList<TypeDetails> FindTypes([NotNull] string typeNameWithOrWithoutNamespace, [CanBeNull] TypeDetails compatibleWith = null)
        {
            // An empty or whitespace-only name throws ArgumentNullException, not
            // ArgumentException.
            if (string.IsNullOrWhiteSpace(typeNameWithOrWithoutNamespace)) throw new ArgumentNullException(nameof(typeNameWithOrWithoutNamespace));

            // The first '<' starts the generic argument list. For "IEnumerable<INamedObject>" it
            // is at index 11, so the base name is "IEnumerable".
            int genericVariantIndex = typeNameWithOrWithoutNamespace.IndexOf(GenericVariantStartChar);
            IReadOnlyList<TypeDetails> foundTypes;
            if (genericVariantIndex > -1)
            {
                //Check for the closing tag because that means we want the generic version, like: FindType("IEnumerable<INamedObject>", compatibleWithTypeInfo)
                int genericVariantEndIndex = typeNameWithOrWithoutNamespace.LastIndexOf(GenericVariantEndChar);
                // The last '>' ends the argument list. In the same example it is at index 24, so
                // Substring(12, 24 - 11 - 1 = 12) yields "INamedObject".
                if (genericVariantEndIndex < 0) throw new InvalidTypeIdentifierException(typeNameWithOrWithoutNamespace,
                    "No matching GenericVariant closing tag.");

                string baseGenericTypeName = typeNameWithOrWithoutNamespace.Substring(0, genericVariantIndex);
                // Arguments are split on ',' and trimmed, and empty entries are dropped. "Pair< A
                // , B >" gives ["A", "B"].
                List<string> splitGenericTypeNames = typeNameWithOrWithoutNamespace
                    .Substring(genericVariantIndex + 1, genericVariantEndIndex - genericVariantIndex - 1)
                    .Split(GenericVariantSplitOnCharArray, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => v.Trim())
                    .ToList();

                // Only generic types whose name matches the base name are candidates, and
                // compatibleWith is applied to these open candidates.
                IReadOnlyList<TypeDetails> candidateTypes = FindGenericTypes(baseGenericTypeName, compatibleWith);
                var results = new List<TypeDetails>(candidateTypes.Count);
                foreach (var candidateType in candidateTypes)
                {
                    var candidateTypeGenericVars = candidateType.GenericTypeParameters;
                    // A candidate whose generic parameter count differs from the number of
                    // arguments given is skipped.
                    if (candidateTypeGenericVars.Count != splitGenericTypeNames.Count) continue;

                    // An IncompatibilityException drops only the current candidate. The remaining
                    // candidates are still tried.
                    try
                    {
                        var specificGenericTypes = new TypeDetails[candidateTypeGenericVars.Count];
                        for (int i = 0; i < candidateTypeGenericVars.Count; i++)
                        {
                            string particularGenericVarType = splitGenericTypeNames[i];
                            try
                            {
                                // Each argument is resolved recursively and must be compatible
                                // with the candidate's matching generic parameter. A missing or
                                // ambiguous argument stops the loop and leaves its slot null.
                                TypeDetails specificType = FindType(particularGenericVarType, candidateTypeGenericVars[i]);
                                if (specificType == null) break;
                                specificGenericTypes[i] = specificType;
                            }
                            catch (UnambiguousTypeException)
                            {
                                break;
                            }
                        }

                        // A candidate is closed over its arguments only when every slot was
                        // filled. One unresolved argument excludes it.
                        if (specificGenericTypes.All(p => p != null))
                        {
                            var genericVariant = candidateType.GetGenericVariant(specificGenericTypes);
                            results.Add(genericVariant);
                        }
                    }
                    catch (IncompatibilityException)
                    {
                        //If Incompatible don't add it to the list.
                    }
                }

                foundTypes = results;
            }
            else
            {
                // Without '<' the name is treated as a plain type name, optionally prefixed with
                // its namespace.
                var (typeName, nameSpace) = SplitTypeNameAndNameSpace(typeNameWithOrWithoutNamespace);
                foundTypes = FindNonGenericTypes(typeName, nameSpace ,compatibleWith);
            }
            
            return foundTypes;
        }

        /// <summary>
        /// Finds all unambiguous types by their name if they can be found. 
        /// A type containing a ".", is considered to already specify its namespace and the last part is considered the type name.
        /// E.g. Cytefen.MagicMirror.AssemblyIndexer.GetTypes(string name) will be searched for as:
        /// NameSpace: Cytefen.MagicMirror
        /// Name: AssemblyIndexer
        /// 
        /// When compatibleWith is specified, only types that are compatible with the type given are returned.
        /// </summary>
        /// <returns>Returns the List of matching types. If no match is found an empty list is returned.</returns>
        /// <exception cref="ReflectionTypeLoadException">The exception that is thrown when the Assembly.GetTypes method of an array of assemblies and catches
        /// a ReflectionTypeLoadException exception.</exception>
        [ItemNotNull]
        [NotNull]
        [Pure]
        public static IReadOnlyList<TypeDetails> FindNonGenericTypes([NotNull] string typeNameWithOrWithoutNamespace, [CanBeNull] TypeDetails compatibleWith = null)
        {
            if (string.IsNullOrWhiteSpace(typeNameWithOrWithoutNamespace)) throw new ArgumentNullException(nameof(typeNameWithOrWithoutNamespace));

            //Check for namespace
            var (typeName, nameSpace) = SplitTypeNameAndNameSpace(typeNameWithOrWithoutNamespace);

            return FindNonGenericTypes(typeName, nameSpace, compatibleWith);
        }

        /// <summary>
        /// Finds all types by their name and, when given, their namespace.
        /// The type name is matched ignoring case, the namespace is matched exactly.
        /// 
        /// When compatibleWith is specified, only types that are compatible with the type given are returned.
        /// </summary>
        /// <returns>Returns the List of matching types. If no match is found an empty list is returned.</returns>
        [ItemNotNull]
        [NotNull]
        [Pure]
        public static IReadOnlyList<TypeDetails> FindNonGenericTypes([NotNull] string typeName, [CanBeNull] string nameSpace, [CanBeNull] TypeDetails compatibleWith = null)
        {
            // Here the namespace is taken as given and is not split out of the type name.
            if (string.IsNullOrWhiteSpace(typeName)) throw new ArgumentNullException(nameof(typeName));

            // The type name is compared ignoring case. The namespace is compared ordinally and
            // case-sensitively. When no namespace is given, any namespace matches.
            return string.IsNullOrWhiteSpace(nameSpace)
                ? FindTypes(t => string.Equals(typeName, t?.Name, StringComparison.OrdinalIgnoreCase), compatibleWith)
                : FindTypes(
                    t => string.Equals(typeName, t?.Name, StringComparison.OrdinalIgnoreCase) && string.Equals(nameSpace, t?.NameSpace),
                    compatibleWith);
        }


        /// <summary>
        /// Finds all generic types.
        /// </summary>
        /// <returns>Returns the List of matching types. If no match is found an empty list is returned.</returns>
        /// <exception cref="ReflectionTypeLoadException">The exception that is thrown when the Assembly.GetTypes method of an array of assemblies and catches
        /// a ReflectionTypeLoadException exception.</exception>
        [ItemNotNull]
        [NotNull]
        [Pure]
        public static IReadOnlyList<TypeDetails> FindGenericTypes([NotNull] string typeNameWithOrWithoutNamespace, [CanBeNull] TypeDetails compatibleWith = null)
        {
            if (string.IsNullOrWhiteSpace(typeNameWithOrWithoutNamespace)) throw new ArgumentNullException(nameof(typeNameWithOrWithoutNamespace));

            //Check for namespace
            var (typeName, nameSpace) = SplitTypeNameAndNameSpace(typeNameWithOrWithoutNamespace);

            return FindGenericTypes(typeName, nameSpace, compatibleWith);
        }

        /// <summary>
        /// Finds all generic types.
        /// </summary>
        /// <returns>Returns the List of matching types. If no match is found an empty list is returned.</returns>
        /// <exception cref="ReflectionTypeLoadException">The exception that is thrown when the Assembly.GetTypes method of an array of assemblies and catches
        /// a ReflectionTypeLoadException exception.</exception>
        [ItemNotNull]
        [NotNull]
        [Pure]
        public static IReadOnlyList<TypeDetails> FindGenericTypes([NotNull] string typeName, [CanBeNull] string nameSpace, [CanBeNull] TypeDetails compatibleWith = null)
        {
            if (string.IsNullOrWhiteSpace(typeName)) throw new ArgumentNullException(nameof(typeName));

            // Same matching as FindNonGenericTypes, limited to types flagged as generic.
            return string.IsNullOrWhiteSpace(nameSpace)
                ? FindTypes(t => t.IsGeneric && string.Equals(typeName, t?.Name, StringComparison.OrdinalIgnoreCase), compatibleWith)
                : FindTypes(
                    t => t.IsGeneric && string.Equals(typeName, t?.Name, StringComparison.OrdinalIgnoreCase) && string.Equals(nameSpace, t?.NameSpace),
                    compatibleWith);
        }

        /// <summary>
        /// Finds all types matching a criteria in an array of assemblies and catches all ReflectionTypeLoadExceptions.
        /// Assemblies are tried to be loaded.
        /// </summary>
        /// <param name="criteria"></param>
        /// <returns>Returns the List of matching types. If no match is found an empty list is returned.</returns>
        /// <exception cref="ReflectionTypeLoadException">The exception that is thrown when the Assembly.GetTypes method of an array of assemblies and catches
        /// a ReflectionTypeLoadException exception.</exception>
        [ItemNotNull]
        [NotNull]
        [Pure]
        public static IReadOnlyList<TypeDetails> FindTypes([NotNull] Func<TypeDetails, bool> criteria, [CanBeNull] TypeDetails compatibleWith = null)
        {
            if (criteria == null) throw new ArgumentNullException(nameof(criteria));

            //Removing blacklisted assemblies.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(assembly => !IsBlacklisted(assembly)).ToList();
            var indexedAssemblies = new List<AssemblyDetails>(assemblies.Count);
            // Assemblies are read from the app domain on every call, so assemblies loaded since an
            // earlier call are included. Any assembly that fails to index is skipped silently, so
            // one bad assembly does not fail the whole search.
            foreach (var assembly in assemblies)
            {
                try
                {
                    var details = IndexAssembly(assembly);
                    indexedAssemblies.Add(details);
                }
                catch
                {
                }
            }

            // Interop types are always excluded, before the caller's criteria run.
            IEnumerable<TypeDetails> allTypes = indexedAssemblies.SelectMany(ai => ai?.FindTypes(t => !t.IsInterop && criteria(t)));
            // The compatibility filter runs after the name criteria, so it is only evaluated for
            // types that already match.
            if (compatibleWith != null) allTypes = allTypes.Where(t => t.IsCompatibleWith(compatibleWith));

            // The result is materialised here so that callers get a fixed list, not a query that
            // rescans on each enumeration.
            IReadOnlyList<TypeDetails> results = allTypes.ToList();

            return results;
        }

        /// <summary>
        /// Entries are prefixes of the assembly full name ("Name, Version=..."). The trailing comma
        /// in "testhost," matches only an assembly named exactly testhost, not names that merely
        /// begin with it.
        /// </summary>
        internal static string[] BlackListedDlls = {
            "Microsoft.VisualStudio.TraceDataCollector",
            "Microsoft.VisualStudio.ArchitectureTools.PEReader",
            "Microsoft.VisualStudio.TestPlatform.ObjectModel",
            "Microsoft.TestPlatform",
            "testhost," // Removing this prevents visual studio asking if you want to manage options each time you start a test run.
        };

        [NotNull]
        [Pure]
        internal static bool IsBlacklisted(Assembly ass)
        {
            // Because this is a prefix test, one entry also excludes every assembly whose name
            // begins with it.
            return BlackListedDlls.Any(bl => ass.FullName.StartsWith(bl));
        }

        private static readonly char[] GenericVariantSplitOnCharArray = {GenericSeparatorChar};
        private static (string typeName, string nameSpace) SplitTypeNameAndNameSpace(string typeNameWithOrWithoutNamespace)
        {
            if (string.IsNullOrWhiteSpace(typeNameWithOrWithoutNamespace)) throw new ArgumentNullException(nameof(typeNameWithOrWithoutNamespace));

            // Surrounding whitespace is trimmed before splitting, so " A.B " becomes namespace "A"
            // and name "B".
            typeNameWithOrWithoutNamespace = typeNameWithOrWithoutNamespace.Trim();

            //Check for namespace
            int lastDot = typeNameWithOrWithoutNamespace.LastIndexOf(NameSpaceSeparatorChar);
            // The last dot separates namespace from name. "Cytefen.MagicMirror.AssemblyIndexer"
            // gives name "AssemblyIndexer" and namespace "Cytefen.MagicMirror". A trailing dot,
            // as in "A.", gives an empty name, which the lookups reject with
            // ArgumentNullException.
            if (lastDot > -1)
            {
                //It has a namespace
                return (typeNameWithOrWithoutNamespace.Substring(lastDot + 1), typeNameWithOrWithoutNamespace.Substring(0, lastDot));
            }

            // With no dot the namespace is null, which the lookups treat as "any namespace".
            return (typeNameWithOrWithoutNamespace, null);
        }

        private const char NameSpaceSeparatorChar = '.';
        private const char GenericVariantStartChar = '<';
        private const char GenericVariantEndChar = '>';
        private const char GenericSeparatorChar = ',';

        /// <summary>
        /// Gets all loaded classes implementing an interface. The interface details can be retrieved with this same indexer.
        /// </summary>
        /// <returns>The List of all found classes.</returns>
        [ItemNotNull]
        [NotNull]
        public static IReadOnlyList<TypeDetails> FindAllClassesImplementingInterface(TypeDetails interfaceDetails)
        {
            if (interfaceDetails == null) throw new ArgumentNullException(nameof(interfaceDetails));
            // Only interface details are accepted. Classes and other types throw.
            if (!interfaceDetails.IsInterface)
                throw new UnsupportedOperationException("FindAllClassesImplementingInterface can only br run on interfaces. Name is not an interface.");

            Type interfaceType = interfaceDetails.Type;

            var returnList = new List<TypeDetails>();

            // Get all the types loaded in the AppDomain
            IEnumerable<Type> types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => !IsBlacklisted(assembly))
                .SelectMany(x => x.GetTypesSafely());

            try
            {
                // The type query is lazy, so each assembly's types are loaded inside this try as
                // enumeration proceeds.
                foreach (Type p in types)
                {
                    // Get the interfaces the types inherit from.
                    if (interfaceType.IsAssignableFrom(p))
                    {
                        // IsAssignableFrom also accepts the interface itself. Checking
                        // GetInterfaces removes it, because a type's own interface list never
                        // contains that type.
                        var interfaces = p.GetInterfaces();
                        if (interfaces.Contains(interfaceType)) returnList.Add(TypeDetails.GetOrAdd(p));
                    }
                }
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Only FileNotFoundException loader errors are carried over, as the missing
                // dependencies. The original exception is kept as the inner exception.
                throw new FailedToLoadTypeBecauseMissingDependenciesException(
                    ex.LoaderExceptions?.OfType<System.IO.FileNotFoundException>(),
                    "Could not find all implementing classes of interface: " + interfaceDetails.FullName, ex);
            }

            return returnList;
        }
    }
}
