/*
 * Wraps one reflected constructor of a type. Its visibility and one ParameterDetails per parameter
 * are captured as soon as it is built. Whether any parameter is generic is computed only when
 * first asked, and that check resolves each parameter's TypeDetails through the shared cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;

namespace Cytefen.MagicMirror.AssemblyIndexerObjects
{
    public class ConstructorDetails
    {
        [NotNull]
        [Pure]
        internal static ConstructorDetails Create(TypeDetails typeDetails, ConstructorInfo constructor)
        {
            return new ConstructorDetails(typeDetails, constructor);
        }
        
        /// <summary>
        /// Parameters are built after TypeDetails and ConstructorInfo are assigned, and each one
        /// gets this instance as its owner. A null argument throws ArgumentNullException.
        /// </summary>
        private ConstructorDetails([NotNull] TypeDetails typeDetails, [NotNull] ConstructorInfo constructorInfo)
        {
            TypeDetails = typeDetails ?? throw new ArgumentNullException(nameof(typeDetails));
            ConstructorInfo = constructorInfo ?? throw new ArgumentNullException(nameof(constructorInfo));
            IsPublic = constructorInfo.IsPublic;
            Parameters = constructorInfo.GetParameters().Select(p => ParameterDetails.Create(this, p)).ToList();
            // This is deferred because reading IsGeneric on a parameter forces that parameter's
            // TypeDetails lookup.
            _containsGenericParametersLazy = new Lazy<bool>(() => Parameters.Any(p => p.IsGeneric));
        }
            
        public bool IsPublic { get; }
        
        [NotNull]
        public TypeDetails TypeDetails { get; }
        
        [NotNull]
        public ConstructorInfo ConstructorInfo { get; }
        
        [ItemNotNull]
        [NotNull]
        public IReadOnlyList<ParameterDetails> Parameters { get; }
        
        [NotNull]
        private readonly Lazy<bool> _containsGenericParametersLazy;
        
        public bool ContainsGenericParameters => _containsGenericParametersLazy.Value;

    }

}
