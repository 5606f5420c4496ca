/*
 * Describes one constructor parameter. Its name, position, optionality and default value are
 * copied from the ParameterInfo when it is built. Its TypeDetails and generic flag are resolved
 * lazily through the shared TypeDetails cache, so building a constructor's parameter list does not
 * index the parameter types.
 */
using System;
using System.Reflection;
using JetBrains.Annotations;

namespace Cytefen.MagicMirror.AssemblyIndexerObjects
{
    public class ParameterDetails
    {
        [Pure]
        internal static ParameterDetails Create(ConstructorDetails constructorDetails, ParameterInfo parameterInfo)
        {
            return new ParameterDetails(constructorDetails, parameterInfo);
        }
        
        private ParameterDetails(
            [NotNull] ConstructorDetails constructor,
            [NotNull] ParameterInfo parameterInfo)
        {
            Constructor = constructor ?? throw new ArgumentNullException(nameof(constructor));
            ParameterInfo = parameterInfo ?? throw new ArgumentNullException(nameof(parameterInfo));
            // A parameter without a name throws InvalidOperationException here, so Name is never
            // null.
            Name = ParameterInfo.Name ?? throw new InvalidOperationException();
            IsOptional = parameterInfo.IsOptional;
            DefaultValue = parameterInfo.DefaultValue;
            Position = parameterInfo.Position;
            HasDefaultValue = parameterInfo.HasDefaultValue;
            // GetOrAdd returns the one cached TypeDetails for the parameter's type, so parameters
            // of the same type share a single instance.
            _typeDetailsLazy = new Lazy<TypeDetails>(() => TypeDetails.GetOrAdd(ParameterInfo.ParameterType.GetTypeInfo()));
            // This reads IsGenericType of the parameter's type. A List<int> parameter therefore
            // counts as generic, while a bare T parameter does not.
            _isGenericLazy = new Lazy<bool>(() => _typeDetailsLazy.Value.IsGeneric);
        }
            
        [NotNull]
        public ConstructorDetails Constructor { get; }
        
        [NotNull]
        public ParameterInfo ParameterInfo { get; }
        
        
        [NotNull]
        public String Name { get; }
        
        [NotNull]
        public TypeDetails TypeDetails => _typeDetailsLazy.Value;


        public bool IsOptional { get; }
        
        public bool HasDefaultValue { get; }

        [CanBeNull]
        public object DefaultValue { get; }

        public int Position { get; }
        
        [ItemNotNull]
        [NotNull]
        private readonly Lazy<TypeDetails> _typeDetailsLazy;
        
        [NotNull]
        private readonly Lazy<bool> _isGenericLazy;
        
        public bool IsGeneric => _isGenericLazy.Value;
        

    }

}
