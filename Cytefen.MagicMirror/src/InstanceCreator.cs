/*
 * Builds objects by reflection from a name-to-value dictionary whose keys name constructor
 * parameters or properties, matched with a supplied StringComparer that defaults to ordinal
 * ignore-case. CreateInstance asks FindBestConstructorMatch for a constructor, which filters
 * constructors by required parameter names (cached per type, comparer and name set), ranks them by
 * how many parameters the values satisfy, and keeps those whose leftover values fit settable
 * properties. CoerceArguments then turns matching values into a position-ordered argument array
 * and returns the rest, which are assigned to properties after the constructor runs. Failures are
 * wrapped in the library's own exception types, while those types pass through unchanged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using Cytefen.MagicMirror.AssemblyIndexerObjects;
using Cytefen.MagicMirror.InstanceCreatorObjects;

namespace Cytefen.MagicMirror
{
    using TupleOfParamatersAndValues = Tuple<ParameterDetails, object>; 

    /// <summary>
    /// Attempts to create instances of types, given the values of properties. Will also try to match values with constructor arguments - see: <see cref="CreateInstance{T}(Cytefen.MagicMirror.AssemblyIndexerObjects.TypeDetails,System.Collections.Generic.IDictionary{string,object},System.StringComparer)"/> 
    /// </summary>
    [PublicAPI]
    public static class InstanceCreator
    {
        /// <summary>
        /// Attempts to create an instance of type: <paramref name="typeDetails"/>, given the values provided by <paramref name="values"/>. Will also provide values satisfied by constructor arguments
        /// </summary>
        /// <param name="typeDetails">The type that we should create an instance of</param>
        /// <exception cref="CouldNotCreateInstanceException">if unsuccessful</exception>
        [NotNull, Pure]
        public static T CreateInstance<T>(TypeDetails typeDetails, IDictionary<string,object> values, StringComparer stringComparer)
        {
            // Every failure below leaves as a CouldNotCreateInstanceException: ones raised here
            // pass through the first catch, and anything else, including the ArgumentNullException
            // for a null type, is wrapped by the second.
            try
            {
                if (typeDetails == null) throw new ArgumentNullException(nameof(typeDetails));
                // A generic type whose GenericTypeParameters list is non-empty is rejected before
                // any constructor search.
                if (typeDetails.IsGeneric && typeDetails.GenericTypeParameters.Count > 0)
                {
                    throw new CouldNotCreateInstanceException(typeDetails, "Cannot create instance of Generic-type: " + typeDetails.TypeFullName + ". Does not have all generic-parameters specified.");
                }
                
                // A null comparer becomes ordinal ignore-case, so keys "Name" and "name" match the
                // same parameter unless the caller passes a stricter comparer.
                stringComparer = stringComparer ?? StringComparer.OrdinalIgnoreCase; 
                values = values ?? new Dictionary<string, object>(stringComparer);
                // Rebuilding the dictionary with the chosen comparer makes later lookups such as
                // TryGetValue follow that comparer even when the caller's dictionary used another;
                // keys that collide under it make the rebuild throw, which the general catch
                // wraps.
                values = EnsureDictionaryHasCorrectStringComparer(values, stringComparer);
                
                // A null result means no constructor both has all its required parameters named in
                // the values and leaves the other values to settable properties.
                var constructorToUse = FindBestConstructorMatch(typeDetails, values, stringComparer);
                if (constructorToUse == null)
                {
                    throw new CouldNotCreateInstanceException(typeDetails, $"Could not find suitable constructor to satisfy the values provided ({string.Join(", ", values?.Keys ?? Enumerable.Empty<string>())})");
                } 

                // The first part is the argument array ordered by parameter position; the second
                // holds every value whose key matched no parameter of this constructor.
                var (constructorArgumentValueArray, remainingValuesForSetting) = CoerceArguments(constructorToUse, values, stringComparer);

                // The leftover keys are the same set already checked while choosing the
                // constructor; this fails when a leftover key names no property with CanSet.
                var hasValuesAsSettableProperties = HasValuesAsSettableProperties(typeDetails, remainingValuesForSetting, stringComparer);
                if (!hasValuesAsSettableProperties) throw new CouldNotCreateInstanceException(typeDetails, "Does not have the combination of \"best\" constructor and settable properties to satisfy the values provided");

                var constructorInfo = constructorToUse.ConstructorInfo;
                // An exception thrown inside the constructor reaches the general catch, wrapped by
                // reflection, and is wrapped again as a CouldNotCreateInstanceException.
                var instance = constructorInfo.Invoke(constructorArgumentValueArray);
                // The pattern test rejects a created object that is not assignable to T;
                // properties are set only after it passes.
                if (instance is T result)
                {
                    SetPropertyValues(typeDetails, result, remainingValuesForSetting, stringComparer);
                    return result;
                }

                throw new CouldNotCreateInstanceException(typeDetails, "Activator.CreateInstance did not return expected type: T or null");
            }
            catch (CouldNotCreateInstanceException)
            {
                // Specific failures are rethrown unchanged so their message is not replaced by the
                // generic "Unexpected Exception" wrapper.
                throw;
            }
            catch (Exception e)
            {
                throw new CouldNotCreateInstanceException(typeDetails, "Unexpected Exception", e);
            }
        }

        /// <summary>
        /// Attempts to create an instance of type: <paramref name="typeDetails"/>, given the values provided by <paramref name="values"/>. Will also provide values satisfied by constructor arguments
        /// </summary>
        /// <param name="typeDetails">the type that we should create an instance of</param>
        /// <param name="values">the values to use to find the "best" constructor for type: <paramref name="typeDetails"/></param>
        /// <exception cref="CouldNotCreateInstanceException">if unsuccessful</exception>
        [NotNull, Pure]
        public static object CreateInstance(TypeDetails typeDetails, IDictionary<string, object> values, StringComparer stringComparer) => CreateInstance<object>(typeDetails, values, stringComparer);

        /// <summary>
        /// Assigns each value to the settable property whose name matches its key under the
        /// comparer, stopping at the first unknown key with a PropertyNotFoundException;
        /// assignments made before that point are not undone. Other failures, such as a value of
        /// the wrong type for its property, become a SetPropertyValuesException.
        /// </summary>
        internal static void SetPropertyValues(TypeDetails typeDetails, object targetObject, IDictionary<string,object> values, StringComparer stringComparer)
        {
            try
            {
                var typeDetailsProperties = typeDetails.Properties;
                // ToDictionary throws if two settable properties have names equal under the
                // comparer, for example "Id" and "ID" with ignore-case; that surfaces as a
                // SetPropertyValuesException.
                var typeDetailsPropertiesDictionary = typeDetailsProperties.Where(p => p.CanSet).ToDictionary(p => p.Name, stringComparer); 

                // A null values dictionary gives an empty queue, so nothing is set and no error is
                // raised.
                var queue = new Queue<KeyValuePair<string, object>>(values ?? Enumerable.Empty<KeyValuePair<string,object>>());

                while (queue.Count > 0)
                {
                    var head = queue.Dequeue();
                    var key = head.Key;
                    if (!typeDetailsPropertiesDictionary.TryGetValue(key, out var propertyDetails)) throw new PropertyNotFoundException(typeDetails, key);
                    var value = head.Value;
                    var targetPropertyInfo = propertyDetails.PropertyInfo;
                    
                    // Values are assigned as given, with no coercion, unlike constructor
                    // arguments, which go through CoerceValueToType.
                    targetPropertyInfo.SetValue(targetObject, value); 
                }
            }
            catch (PropertyNotFoundException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new SetPropertyValuesException("Unexpected exception", e);
            }
        }

        /// <summary>
        /// Sets properties on an existing object, taking its type details from the object's runtime
        /// type; a null target fails in GetType and is wrapped as a SetPropertyValuesException.
        /// </summary>
        public static void SetPropertyValues(object targetObject, IDictionary<string,object> values, StringComparer stringComparer)
        {
            try
            {
                var typeInfo = targetObject.GetType().GetTypeInfo();
                var typeDetails = TypeDetails.GetOrAdd(typeInfo);
                SetPropertyValues(typeDetails, targetObject, values, stringComparer);
            }
            catch (SetPropertyValuesException)
            {
                // Both specific exception types from the inner call pass through; only other
                // failures are wrapped here.
                throw;
            }
            catch (PropertyNotFoundException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new SetPropertyValuesException("Unexpected exception", e);
            }
        }
        
        /// <summary>
        /// Do all the values in the <paramref name="values"/> dictionary (that don't refer to constructor-arguments) correspond to Publicly settable properties
        /// </summary>
        [Pure]
        public static bool HasValuesAsSettableProperties(TypeDetails typeDetails, IDictionary<string, object> values, StringComparer stringComparer)
        {
            if (typeDetails == null) throw new ArgumentNullException();
            // With no values there is nothing to assign, so any type passes.
            if (values == null || !values.Any()) return true;
            var settablePropertyNames = new HashSet<string>(
                from p in typeDetails.Properties
                where p.CanSet
                select p.Name,
                stringComparer);

            // Every key must name a settable property; for example keys {Name, Age} with only Name
            // settable give false.
            return values.Keys.All(settablePropertyNames.Contains);
        }
        
        /// <summary>
        /// Returns the constructors whose non-optional parameter names all appear among the given
        /// names, looking only at names and not at value types. Results are stored in
        /// FindBestConstructorMatchesCache, so a repeat call with the same type, comparer and name
        /// set returns the stored list.
        /// </summary>
        [NotNull, ItemNotNull, Pure]
        public static IReadOnlyList<ConstructorDetails> FindEligibleConstructorMatches(TypeDetails typeDetails, IEnumerable<string> parameterAndPropertyNames, StringComparer stringComparer)
        {
            if (typeDetails == null) throw new ArgumentNullException(nameof(typeDetails));
            parameterAndPropertyNames = parameterAndPropertyNames ?? Array.Empty<string>();
            
            // Names equal under the comparer collapse here, so the count used below is of distinct
            // names.
            var parameterAndPropertyNamesHashSet = new HashSet<string>(parameterAndPropertyNames, stringComparer);

            // The cache key sorts the deduplicated names and joins them with the type's full name,
            // so the same set of names in any order maps to one entry. For example, names "b", "A"
            // on type X give "X|A|b" after the comparer part. Names are sorted with the default
            // ordering, not the comparer, so the key still depends on the casing of the names given.
            var cacheKey = $"{stringComparer?.GetType().FullName}:{stringComparer?.GetHashCode()}|{typeDetails.TypeFullName}|{string.Join("|", from p in parameterAndPropertyNamesHashSet orderby p select p)}";

            // Entries are never removed, so every distinct type and name set adds an entry for the
            // life of the process. The key also identifies the comparer, so results are kept apart
            // for calls that pass different comparers.
            var hasFoundConstructorList = FindBestConstructorMatchesCache.GetOrAdd(cacheKey, _ =>
            {
                // Constructors needing more required parameters than there are distinct names
                // cannot match; for example two names rule out a constructor with three required
                // parameters.
                var valuesCount = parameterAndPropertyNamesHashSet.Count;
                var constructors = typeDetails.Constructors;
                var eligibleConstructors =
                    (from constructor in constructors
                        where constructor.Parameters.Count(p => !p.IsOptional) <= valuesCount
                        select constructor).OrderByDescending(c => c.Parameters.Count).ToList();
                
                // When no constructor passes the count test, the empty array is what gets cached
                // for this key.
                if (!eligibleConstructors.Any()) return Array.Empty<ConstructorDetails>();

                // A constructor is kept when all its non-optional parameter names are in the set,
                // so one with no required parameters passes this test.
                var exactMatches = (from constructor in constructors
                    where constructor.Parameters.Where(p => !p.IsOptional).All(p => parameterAndPropertyNamesHashSet.Contains(p.Name))
                    select constructor).ToList();
                return exactMatches;
            });

            // Neither branch of the factory returns null, so this throw is not reached by the
            // lists built above.
            return hasFoundConstructorList ?? throw new InvalidOperationException();
        }

        /// <summary>
        /// Provides a list of the constructors that satisfy the most amount of provided paramaters
        /// </summary>
        [Pure, NotNull, ItemNotNull]
        public static IReadOnlyList<ConstructorDetails> FindBestConstructorMatches(TypeDetails typeDetails, IDictionary<string, object> values, StringComparer stringComparer)
        {
            if (typeDetails == null) throw new ArgumentNullException(nameof(typeDetails));
            stringComparer = stringComparer ?? StringComparer.OrdinalIgnoreCase; 
            values = values ?? new Dictionary<string, object>(stringComparer); 
            values = EnsureDictionaryHasCorrectStringComparer(values, stringComparer);
            // Only the keys reach the name filter, so calls whose values differ but whose keys
            // match share one cache entry.
            var exactMatches = FindEligibleConstructorMatches(typeDetails, values.Keys, stringComparer);

            // Constructors scored -1 are dropped; the rest are sorted by score, highest first,
            // with public constructors ahead of non-public ones at equal scores. For example,
            // values {a, b} against constructors (a) and (a, b) give scores 1 and 2, so (a, b)
            // comes first.
            var mostSatisfiedParamters = (from tuple in
                                    (from eligibleConstructor in exactMatches
                                        let countOfSatisfiedParameters =
                                            DetermineNumberOfSatisfiedParameters(eligibleConstructor, values, stringComparer)
                                        select new Tuple<ConstructorDetails, int>(eligibleConstructor, countOfSatisfiedParameters))
                                where tuple.Item2 > -1                          
                                orderby tuple.Item2 descending, tuple.Item1?.IsPublic ?? false descending      
                                select tuple).ToList();

            // Scores are dropped after ranking; only the ordered constructors are returned.
            var filtered = mostSatisfiedParamters.Select(c => c.Item1).ToList();

            return filtered;
        }

        /// <summary>
        /// Take the constructors discovered by <see cref="FindBestConstructorMatches"/>, and discount any constructors that require properties/values that we can't satisfy
        /// </summary>
        private static bool CanWeSatisfyValuesWithPropertiesUsingThisConstructor([NotNull] TypeDetails typeDetails, [NotNull] ConstructorDetails constructor, [NotNull] IDictionary<string, object> values, [NotNull] StringComparer stringComparer)
        {
            // Optional parameter names are included, so a value for an optional parameter counts
            // as taken by the constructor.
            var parameterKeys = new HashSet<string>(constructor.Parameters.Select(p => p.Name), stringComparer);

            var notSatisfiedByConstructor = values.Keys.Where(k => !parameterKeys.Contains(k)).ToList();

            // Every value goes to the constructor, so no properties are needed.
            if (!notSatisfiedByConstructor.Any()) return true;

            // This check counts only settable properties, matching the later check in
            // CreateInstance that the leftover values map to settable properties.
            var availableProperties =
                new HashSet<string>(typeDetails.Properties.Where(p => p.CanSet).Select(p => p.Name), stringComparer);

            return notSatisfiedByConstructor.All(k => availableProperties.Contains(k));
        }
        
        /// <summary>
        /// Returns the first ranked constructor whose leftover values all map to settable
        /// properties, or null when none qualifies.
        /// </summary>
        [Pure]
        public static ConstructorDetails FindBestConstructorMatch(TypeDetails typeDetails, IDictionary<string, object> values, StringComparer stringComparer)
        {
            if (typeDetails == null) throw new ArgumentNullException(nameof(typeDetails));
            var bestConstructorMatches = FindBestConstructorMatches(typeDetails, values, stringComparer);

            var viable =
                from constructorDetails in bestConstructorMatches
                where values == null || CanWeSatisfyValuesWithPropertiesUsingThisConstructor(typeDetails, constructorDetails, values, stringComparer)
                select constructorDetails;

            var firstOrDefault = viable.FirstOrDefault();
            return firstOrDefault;
        }

        /// <summary>
        /// Scores a constructor by counting parameters the values can fill, returning -1 as soon as
        /// a required one cannot be filled. A missing optional parameter adds nothing; a null value
        /// counts when the parameter type is nullable or has a default; a non-null value counts
        /// when its type is compatible directly, as a compatible enumerable, or as a single item of
        /// the parameter's enumerable type. For (string name, int age = 0) with {name: "x"} the
        /// score is 1.
        /// </summary>
        private static int DetermineNumberOfSatisfiedParameters([NotNull] ConstructorDetails constructorDetails, [NotNull] IDictionary<string, object> values, [NotNull] StringComparer stringComparer)
        {
            var countOfSatisfiedParameters = 0; 

            var parameters = constructorDetails.Parameters;

            foreach (var parameter in parameters)
            {
                var parameterName = parameter.Name;

                if (!values.TryGetValue(parameterName, out var value))
                {
                    if (!parameter.IsOptional)
                    {
                        // One unfillable required parameter disqualifies the constructor, whatever
                        // the others score.
                        countOfSatisfiedParameters = -1;
                        break;
                    }
                }
                else
                {
                    var typeDetailsOfParameter = parameter.TypeDetails;
                    if (value == null)
                    {
                        if (typeDetailsOfParameter.IsNullable) {
                            countOfSatisfiedParameters++;
                        } else if (parameter.HasDefaultValue)
                        {
                            // we could just ignore this value, because the parameter has a default value that it can use.
                            // SEE: https://stackoverflow.com/questions/2619336/reflection-getparameters-and-default-values
                            countOfSatisfiedParameters++;
                        }
                        else
                        {
                            countOfSatisfiedParameters = -1;
                            break;
                        }
                    }
                    else
                    {
                        // Compatibility is judged on the value's runtime type, looked up through
                        // AssemblyIndexer.
                        var valueTypeDetails = AssemblyIndexer.GetTypeDetails(value.GetType());

                        if (valueTypeDetails.IsCompatibleWith(typeDetailsOfParameter))
                        {
                            countOfSatisfiedParameters++;
                        }
                        else
                        {
                            // When the parameter's type yields an enumerable description, the
                            // value may still fit as a compatible collection or as a single item.
                            var enumerableTypeInfoOfParameter = TypeInformationTools.DetermineEnumerableType(typeDetailsOfParameter);

                            if (enumerableTypeInfoOfParameter != null)
                            {
                                var enumerableTypeInfoOfValue = TypeInformationTools.DetermineEnumerableType(valueTypeDetails);

                                if (enumerableTypeInfoOfValue != null && enumerableTypeInfoOfValue.IsCompatibleWith(enumerableTypeInfoOfParameter))
                                {
                                    countOfSatisfiedParameters++;
                                }
                                else
                                {
                                    if (valueTypeDetails.IsCompatibleWith(enumerableTypeInfoOfParameter))
                                    {
                                        // can be coerced into a single-item list 
                                        countOfSatisfiedParameters++;
                                    }
                                    else if (!parameter.IsOptional)
                                    {
                                        countOfSatisfiedParameters = -1;
                                        break; // incompatible values with a parameters of a constructor that we are filling in
                                    }
                                }
                            }
                            else
                            {
                                // this is definitely a falure case 
                                if (!parameter.IsOptional)
                                {
                                    // A required parameter whose value fits neither directly nor
                                    // as an enumerable disqualifies the constructor; an optional
                                    // one in this branch still adds one to the score.
                                    countOfSatisfiedParameters = -1;
                                    break;
                                }
                                else
                                {
                                    countOfSatisfiedParameters++;
                                }
                            }
                        }
                    }
                }
                
            }
            return countOfSatisfiedParameters;
        }

        /// <summary>
        /// Maps the key built in FindEligibleConstructorMatches to the name-eligible constructors;
        /// ConcurrentDictionary lets concurrent callers share it, though GetOrAdd may run a factory
        /// more than once for the same key.
        /// </summary>
        [NotNull]
        private static readonly ConcurrentDictionary<string, IReadOnlyList<ConstructorDetails>> FindBestConstructorMatchesCache = new ConcurrentDictionary<string, IReadOnlyList<ConstructorDetails>>();

        /// <summary>
        /// True when every non-optional parameter name is in the set; the set's own comparer
        /// decides how names match.
        /// </summary>
        private static bool CanValuesSatisfiedConstructor([NotNull] ConstructorDetails constructor, [NotNull] HashSet<string> parameterAndPropertyNames)
        {
            var requiredParameters = constructor.Parameters.Where(a => !a.IsOptional).Select(a => a.Name);
            return requiredParameters.All(parameterAndPropertyNames.Contains);
        }

        public static bool CanValuesSatisfiedConstructor(ConstructorDetails constructor, IEnumerable<string> parameterAndPropertyNames, StringComparer stringComparer)
        {
            if (constructor == null) throw new ArgumentNullException();

            // A null name list counts as empty, so only constructors without required parameters
            // pass; a null comparer leaves HashSet with default case-sensitive string equality
            // rather than ignore-case.
            var hashSetOfKeys = new HashSet<string>(parameterAndPropertyNames ?? Array.Empty<string>(), stringComparer);
            return CanValuesSatisfiedConstructor(constructor, hashSetOfKeys);
        }

        public static bool CanValuesSatisfiedConstructor(ConstructorDetails constructor, IDictionary<string, object> values, StringComparer stringComparer)
        {
            if (constructor == null) throw new ArgumentNullException();
            var hashSetOfKeys = new HashSet<string>(values?.Keys ?? Array.Empty<string>(), stringComparer);
            return CanValuesSatisfiedConstructor(constructor, hashSetOfKeys);
        }

        [Pure]
        public static (object[] constructorValues, IDictionary<string, object> remainingValuesForSetting) CoerceArguments(ConstructorDetails constructorDetails, IDictionary<string,object> values, StringComparer stringComparer)
        {
            if (constructorDetails == null) throw new ArgumentNullException(nameof(constructorDetails));

            // This check runs before the comparer defaults to ignore-case, so with a null comparer
            // it matches names case-sensitively.
            if (!CanValuesSatisfiedConstructor(constructorDetails, values, stringComparer)) throw new CoerceArgumentsException(constructorDetails, "Provided values do not satisfy given constructor"); 
            
            stringComparer = stringComparer ?? StringComparer.OrdinalIgnoreCase;
            values = values ?? new Dictionary<string, object>(stringComparer);
            values = EnsureDictionaryHasCorrectStringComparer(values, stringComparer);
            
            var output = new List<TupleOfParamatersAndValues>();
            // Each parameter receives either its coerced value or its declared default; a missing
            // required parameter, or an optional one without a default, throws.
            foreach (var parameter in constructorDetails.Parameters)
            {
                var parameterName = parameter.Name;

                if (values.TryGetValue(parameterName, out var value))
                {
                    var typeDetails = parameter.TypeDetails;
                    // Conversion is left to the parameter's TypeDetails; an
                    // IncompatibilityException from it propagates unchanged.
                    var coercedValue = CoerceValueToType(value, typeDetails);
                    output.Add(new TupleOfParamatersAndValues(parameter, coercedValue));
                }
                else
                {
                    if (!parameter.IsOptional) throw new CoerceArgumentsException(constructorDetails, "No value provided for argument: " + parameter.Name + ". Should have been caught by the test further up"); 
                    // this is okay! the constructor has a default value for the parameter 
                    if (!parameter.HasDefaultValue) throw new CoerceArgumentsException(constructorDetails, "No value provided for argument: " + parameter.Name + ". Should have been caught by the test further up. It is Optional, but has no default value..."); 
                    output.Add(new TupleOfParamatersAndValues(parameter, parameter.DefaultValue));
                }
            }

            // The array is filled by Position rather than list order, so each argument lands at
            // the index Invoke expects; for (string a, int b) the value for b goes to index 1.
            var orderedOutput = new object[output.Count];
            
            foreach (var eachOutputItem in output)
            {
                var parameter = eachOutputItem.Item1;
                var value = eachOutputItem.Item2;
                orderedOutput[parameter.Position] = value;
            }

            // Every parameter name, including ones filled by defaults, is removed from the
            // leftovers, so no value feeds both a parameter and a property.
            var hashSetOfValuesUsedAsArguments = new HashSet<string>(output.Select(p => p.Item1.Name), stringComparer);

            // The leftover dictionary uses the same comparer, so the later property lookup matches
            // keys the same way.
            var remainingValuesForSetting = new Dictionary<string, object>(stringComparer);

            foreach (var eachValue in values)
            {
                if (!hashSetOfValuesUsedAsArguments.Contains(eachValue.Key)) remainingValuesForSetting[eachValue.Key] = eachValue.Value;
            }
            
            return (orderedOutput, remainingValuesForSetting); 
        }

        public static object CoerceValueToType(object value, TypeDetails targetTypeDetails)
        {
            try
            {
                // A null target type is reported as a CoerceValueTypeException by the general
                // catch.
                if (targetTypeDetails == null) throw new ArgumentNullException(nameof(targetTypeDetails));

                return targetTypeDetails.MakeValueCompatible(value);
            }
            catch (IncompatibilityException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CoerceValueTypeException(targetTypeDetails, value, "Unexpected Exception", e);
            }
        }

        [NotNull]
        private static IDictionary<string, object> EnsureDictionaryHasCorrectStringComparer([NotNull] IDictionary<string, object> values, [NotNull] StringComparer stringComparer)
        {
            // The dictionary is reused only when it is a Dictionary whose comparer is the same
            // StringComparer instance (reference equality); any other IDictionary, or a different
            // comparer, is copied.
            if (values is Dictionary<string, object> dictionary && dictionary.Comparer == stringComparer)
                return values;

            var output = new Dictionary<string, object>(stringComparer);

            foreach (var eachKvp in values)
            {
                // Add throws on keys that become duplicates under the new comparer, for example
                // "id" and "Id" under ignore-case.
                output.Add(eachKvp.Key, eachKvp.Value);
            }

            return output;
        }
    }
}
