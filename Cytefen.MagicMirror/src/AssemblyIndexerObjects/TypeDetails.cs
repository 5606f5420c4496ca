/*
 * Keeps one TypeDetails per TypeInfo in a static concurrent cache and exposes reflected facts
 * about the type: its names, its flags, and lazily built constructors, properties, converter and
 * generic parameters. IsCompatibleWith decides whether a value of this type could be used where
 * another type is expected. MakeValueCompatible does the actual conversion, trying in turn
 * identity, assignability, IConvertible, TypeConverter and finally collection reshaping through
 * TypeInformationTools and ValueConverter. GetGenericVariant closes a generic definition over
 * given type arguments and remembers the result per instance. The constructor is private, so
 * instances come only from GetOrAdd.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading;
using JetBrains.Annotations;

namespace Cytefen.MagicMirror.AssemblyIndexerObjects
{
    public class TypeDetails
    {
        [NotNull]
        [Pure]
        internal static TypeDetails GetOrAdd(Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            return GetOrAdd(type.GetTypeInfo());
        }
        
        [NotNull]
        [Pure]
        internal static TypeDetails GetOrAdd(TypeInfo typeInfo)
        {
            if (typeInfo == null) throw new ArgumentNullException(nameof(typeInfo));
            // ConcurrentDictionary.GetOrAdd may run the factory more than once under contention,
            // but it stores and returns a single value per key, so all callers share one instance
            // per TypeInfo.
            return TypeDetailsCache.GetOrAdd(typeInfo, (typeInfoKey) => new TypeDetails(typeInfoKey));
        }
        
        [NotNull]
        private static readonly ConcurrentDictionary<TypeInfo, TypeDetails> TypeDetailsCache = new ConcurrentDictionary<TypeInfo, TypeDetails>();
        
        /// <summary>
        /// Keyed by the "|"-joined full names of the type arguments, for example
        /// "System.Int32|System.String" for two arguments.
        /// </summary>
        private readonly ConcurrentDictionary<string, TypeDetails> _genericVariantsCache = new ConcurrentDictionary<string, TypeDetails>();

        [ItemNotNull]
        [NotNull]
        private readonly Lazy<IReadOnlyList<ConstructorDetails>> _constructorsLazy;

        [ItemNotNull]
        [NotNull]
        private readonly Lazy<IReadOnlyList<PropertyDetails>> _propertiesLazy;

        [NotNull]
        private readonly Lazy<bool> _isNullableLazy;

        [NotNull]
        private readonly Lazy<bool> _isConvertibleLazy;

        [ItemNotNull]
        [NotNull]
        private readonly Lazy<TypeConverter> _typeConverterLazy;


        [ItemNotNull]
        [NotNull]
        private readonly Lazy<IReadOnlyList<TypeDetails>> _genericTypeParametersLazy;
        
        /// <summary>
        /// Cheap facts are read right away. Member lists, nullability, convertibility, the
        /// TypeConverter and generic parameters are held in Lazy fields, so building one entry does
        /// not recursively index every related type.
        /// </summary>
        private TypeDetails([NotNull] TypeInfo typeInfo)
        {
            TypeInfo = typeInfo ?? throw new ArgumentNullException(nameof(typeInfo));
            Type = typeInfo.AsType();
            // The name is cut at the backtick, so List`1 becomes List, and FullName becomes
            // System.Collections.Generic.List. TypeFullName keeps the runtime name, including the
            // arity and any type arguments.
            Name = RemoveGenericPartOfTypeName(typeInfo.Name);
            NameSpace = typeInfo.Namespace;
            FullName = NameSpace + "." + Name;
            TypeFullName = typeInfo.FullName;
            AssemblyName = typeInfo.Assembly.GetName().Name;
            IsGeneric = typeInfo.IsGenericType;
            // Type.FullName is null for generic type parameters; in that case IsInterop is false.
            IsInterop = TypeFullName?.StartsWith("Interop+") ?? false;
            IsInterface = typeInfo.IsInterface;
            IsEnum = typeInfo.IsEnum;
            ContainsGenericParameters = typeInfo.ContainsGenericParameters;
            _constructorsLazy = new Lazy<IReadOnlyList<ConstructorDetails>>(() => typeInfo.DeclaredConstructors.Select(c => ConstructorDetails.Create(this, c)).ToList());
            _propertiesLazy = new Lazy<IReadOnlyList<PropertyDetails>>(() => typeInfo.DeclaredProperties.Select(p => PropertyDetails.Create(this, p)).ToList());
            // System.String is listed because it is a reference type that accepts null, and
            // Nullable.GetUnderlyingType covers Nullable<T>. Other reference types are not counted
            // as nullable by this check.
            _isNullableLazy = new Lazy<bool>(() => TypesThatAreNullableButDoNotWantToAdmitIt.Contains(TypeFullName) || Nullable.GetUnderlyingType(Type) != null);
            _isConvertibleLazy = new Lazy<bool>(() => typeof(IConvertible).IsAssignableFrom(Type));
            _typeConverterLazy = new Lazy<TypeConverter>(() => TypeDescriptor.GetConverter(Type));
            // GenericTypeParameters is non-empty only for generic type definitions such as
            // List<T>; a closed type such as List<int> yields an empty list here.
            _genericTypeParametersLazy = new Lazy<IReadOnlyList<TypeDetails>>(() => (typeInfo.GenericTypeParameters ?? Array.Empty<Type>()).Select(GetOrAdd).ToList());
        }
        
        
        /// <summary>
        /// Resolved through AssemblyDetails.GetOrCreate on every access rather than stored in a
        /// field.
        /// </summary>
        [NotNull]
        public AssemblyDetails AssemblyDetails => AssemblyDetails.GetOrCreate(TypeInfo.Assembly);

        [NotNull]
        public TypeInfo TypeInfo { get; }

        [NotNull]
        public Type Type { get; }

        
        [NotNull]
        [SuppressMessage("ReSharper", "StringLiteralTypo")]
        private static HashSet<string> TypesThatAreNullableButDoNotWantToAdmitIt { get; } = new HashSet<string> { "System.String" };
        
        [NotNull]
        private static readonly HashSet<Type> DecimalSeparatorSensitiveConvertibleTypes = new HashSet<Type> { typeof(double), typeof(float) };
        
        [NotNull]
        [Pure]
        private static string RemoveGenericPartOfTypeName([NotNull] string typeName)
        {
            
            // An empty or whitespace name throws ArgumentNullException.
            if (String.IsNullOrWhiteSpace(typeName)) throw new ArgumentNullException(nameof(typeName));
            var indexOfBackTickCharacter = typeName.IndexOf('`');
            if (indexOfBackTickCharacter > -1)
            {
                typeName = typeName.Substring(0, indexOfBackTickCharacter);
            }

            return typeName;
        }

        [NotNull]
        public string Name { get; }
        
        [NotNull]
        public string NameSpace { get; }
        

        [NotNull]
        public string TypeFullName { get; }
        
        [NotNull]
        public string FullName { get; }
        
        [NotNull]
        public string AssemblyName { get; }

        [ItemNotNull]
        [NotNull]
        public IReadOnlyList<ConstructorDetails> Constructors => _constructorsLazy.Value;

        [ItemNotNull]
        [NotNull]
        public IReadOnlyList<PropertyDetails> Properties => _propertiesLazy.Value;

        public bool IsNullable => _isNullableLazy.Value;

        public bool IsGeneric { get; }
        public bool ContainsGenericParameters { get; }

        public bool IsConvertible => _isConvertibleLazy.Value;

        public bool IsInterface { get; }
        
        public bool IsEnum { get; }
        
        public bool IsInterop { get; }

        [NotNull]
        public TypeConverter TypeConverter => _typeConverterLazy.Value;
        
        [ItemNotNull]
        [NotNull]
        public IReadOnlyList<TypeDetails> GenericTypeParameters => _genericTypeParametersLazy.Value;


        /// <summary>
        /// Checks, in order, whether this type equals the other, can be assigned to it, or whether
        /// both are IConvertible. It then checks whether the other type's TypeConverter accepts
        /// this type, and finally whether the other type is an open generic parameter. For example,
        /// int against long passes through the IConvertible rule, because both implement
        /// IConvertible.
        /// </summary>
        public bool IsCompatibleWith([NotNull] TypeDetails typeDetails)
        {
            if (typeDetails == null) throw new ArgumentNullException(nameof(typeDetails));
            
            var otherType = typeDetails.Type;
            var thisType = Type;
            
            if (otherType == thisType || otherType.IsAssignableFrom(thisType) || (IsConvertible && typeDetails.IsConvertible))
            {
                return true;
            }
            var otherTypeConverter = typeDetails.TypeConverter;
            if (otherTypeConverter.CanConvertFrom(thisType)) return true;

            if (otherType.IsGenericParameter)
            {
                return true;
            }
            
            return false;
        }
        

        /// <summary>
        /// Returns value as an instance of this type or throws IncompatibilityException. A null
        /// value is returned unchanged only when IsNullable is true, meaning string or
        /// Nullable&lt;T&gt;.
        /// </summary>
        public object MakeValueCompatible(object value)
        {
            if (value == null)
            {
                if (IsNullable)
                {
                    return null;
                }
                else
                {
                    throw new IncompatibilityException("Unable to make null compatible with non-nullable value: " + TypeFullName);
                }
            }
            
            var valueTypeDetails = GetOrAdd(value.GetType());
            var valueType = valueTypeDetails.Type;

            var asEnumerable = this;
            
            var toType = Type;
            
            if (Type == valueTypeDetails.Type)
            {
                return value;
            }
            else if (toType.IsAssignableFrom(valueType))
            {
                return value;
            }
            else
            {
                // Every occurrence of the other separator is replaced. For example, under a
                // culture using "," the string "3.5" becomes "3,5"; under a culture using ".",
                // commas are turned into dots instead.
                if (value is string stringValue && DecimalSeparatorSensitiveConvertibleTypes.Contains(toType))
                {
                    var defaultDecimalSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    var undesiredDecimalSeparator = defaultDecimalSeparator == "," ? "." : ",";
                    value = stringValue.Replace(undesiredDecimalSeparator, defaultDecimalSeparator);
                }

                if (IsConvertible && valueTypeDetails.IsConvertible)
                {
                    // Failures from Convert.ChangeType are swallowed so that the TypeConverter and
                    // collection paths below still get a chance.
                    try
                    {
                        return Convert.ChangeType(value, toType);
                    }
                    catch
                    {
                        //ignored - we'll try other options below
                    }
                }

                // The converter of this type, the target, is asked whether it can read the value's
                // runtime type.
                var otherTypeConverter = TypeConverter;
                if (otherTypeConverter.CanConvertFrom(valueType))
                {
                    return otherTypeConverter.ConvertFrom(value);
                }
                else
                {
                    // A non-null result serves as the element type for the collection conversions
                    // below; a null result ends in IncompatibilityException.
                    var genericParameterOrNull = TypeInformationTools.DetermineEnumerableType(asEnumerable);
                    if (genericParameterOrNull != null)
                    {
                        var valueAsEnumerable = TypeInformationTools.DetermineEnumerableType(valueTypeDetails);
                        // When the value's own element type is compatible, each item is converted
                        // to this type's element type and the resulting sequence is reshaped into
                        // this type's collection form.
                        if (valueAsEnumerable != null && valueAsEnumerable.IsCompatibleWith(genericParameterOrNull))
                        {
                            var asEnumerableValue = ValueConverter.ConvertEnumerable((System.Collections.IEnumerable) value, genericParameterOrNull);
                            var listObject = ValueConverter.ConvertToCompatibleEnumerableType(asEnumerableValue, asEnumerable);
                            return listObject;
                        }
                        else
                        {
                            try
                            {
                                // Otherwise a single value is wrapped as a one-element sequence,
                                // then shaped into this type's collection form.
                                var element = genericParameterOrNull.MakeValueCompatible(value);
                                var elements = new[] { element };
                                var asEnumerableResult = ValueConverter.ConvertEnumerable(elements, genericParameterOrNull);
                                return ValueConverter.ConvertToCompatibleEnumerableType(asEnumerableResult, asEnumerable);
                            }
                            catch (IncompatibilityException)
                            {
                                // Rethrown with both full type names, so the message describes the
                                // whole conversion rather than only the failed element.
                                throw new IncompatibilityException(
                                    "Unable to convert " + valueTypeDetails.TypeFullName + " to " + TypeFullName);
                            }
                        }
                    }
                    else
                    {
                        throw new IncompatibilityException("Unable to convert " + valueTypeDetails.TypeFullName + " to " + TypeFullName);
                    }
                }
            }
        }

        /// <summary>
        /// The first type followed by additionalTypes forms the argument list; a null
        /// additionalTypes array counts as no extra types.
        /// </summary>
        public TypeDetails GetGenericVariant(TypeDetails type, params TypeDetails[] additionalTypes)
        {
            return GetGenericVariant(new[] { type }.Concat(additionalTypes ?? Enumerable.Empty<TypeDetails>()));
        }

        /// <summary>
        /// For example, called on the List&lt;T&gt; definition with [int], the key "System.Int32"
        /// maps to the TypeDetails of List&lt;int&gt;. It throws for non-generic types, for an
        /// empty type list, and when the count differs from GenericTypeParameters, which holds
        /// entries only for generic definitions.
        /// </summary>
        public TypeDetails GetGenericVariant(IEnumerable<TypeDetails> types)
        {
            if (!IsGeneric) throw new UnsupportedOperationException("GetGenericVariant cannot be used on non-generic types");
            
            if (types == null) throw new ArgumentNullException(nameof(types));

            var typesList = types.ToList();
            if (typesList.Count <= 0) throw new TypesNotSpecifiedException("GetGenericVariant must have one or more types specified");
            var genericParameterTypes = GenericTypeParameters;
            if (genericParameterTypes.Count != typesList.Count) throw new IncompatibilityException("GetGenericVariant: Mismatch between number of generic parameter types and supplied types list");
            
            var parameterTypeNames = String.Join("|", typesList.Select(t => t.TypeFullName));
            // This cache belongs to the instance; the closed type's TypeDetails is additionally
            // shared through the static cache by GetOrAdd.
            var result = _genericVariantsCache.GetOrAdd(parameterTypeNames, keyInner =>
            {
                var parameterTypes = typesList.Select(t => t.Type).ToArray();
                var genericVariantType = Type.MakeGenericType(parameterTypes);
                var genericVariantDetails = GetOrAdd(genericVariantType);
                return genericVariantDetails;
            });

            return result;
        }

    }

}
