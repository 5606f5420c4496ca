/*
 * Holds a snapshot of one declared property. Its name, and whether it can be read (CanRead) or
 * written (CanWrite), are copied once from the PropertyInfo, and the owning TypeDetails is kept as
 * a back-reference.
 */
using System;
using System.Reflection;
using JetBrains.Annotations;

namespace Cytefen.MagicMirror.AssemblyIndexerObjects
{
    public class PropertyDetails
    {
        [Pure]
        internal static PropertyDetails Create(TypeDetails type, PropertyInfo propertyInfo)
        {
            return new PropertyDetails(type, propertyInfo);
        }
        
        /// <summary>
        /// Both arguments are required; a null argument throws ArgumentNullException.
        /// </summary>
        private PropertyDetails(
            [NotNull] TypeDetails typeDetails,
            [NotNull] PropertyInfo propertyInfo)
        {
            TypeDetails = typeDetails ?? throw new ArgumentNullException(nameof(typeDetails));
            PropertyInfo = propertyInfo ?? throw new ArgumentNullException(nameof(propertyInfo));
            Name = propertyInfo.Name;
            CanGet = propertyInfo.CanRead;
            CanSet = propertyInfo.CanWrite;
        }
            
        [NotNull]
        public string Name { get; }
        
        [NotNull]
        public TypeDetails TypeDetails { get; }
        
        [NotNull]
        public PropertyInfo PropertyInfo { get; }
 
        public bool CanSet { get; }
        public bool CanGet { get; }
        
    }

}
