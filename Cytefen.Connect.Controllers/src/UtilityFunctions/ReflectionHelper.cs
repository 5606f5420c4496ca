/*
 * Reads a non-public instance field by name through reflection and casts it to T. It throws
 * FieldNotFoundException when the runtime type has no such field.
 */
using System;
using System.Reflection;

namespace Cytefen.Connect.Controllers.UtilityFunctions
{
    public static class ReflectionHelper
    {
        public static T GetPrivateField<T>(object owner, string fieldName)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            if (string.IsNullOrWhiteSpace(fieldName))
            {
                throw new ArgumentNullException("fieldName");
            }

            // The lookup uses the object's runtime type, so private fields declared only on a base
            // class are not found this way.
            FieldInfo field = owner.GetType().GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance);

            if (field == null)
            {
                throw new FieldNotFoundException(fieldName);
            }

            return (T)field.GetValue(owner);
        }
    }

    public class FieldNotFoundException : Exception
    {
        public FieldNotFoundException(string fieldName) : base($"Field: {fieldName} was not found")
        {
        }
    }
}
