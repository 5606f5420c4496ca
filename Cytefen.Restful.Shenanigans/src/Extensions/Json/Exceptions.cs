/*
 * Six exception types report why a named JSON property could not be read: either it is missing, or
 * its value is the wrong kind (array, boolean, number, object or string). Each derives straight
 * from Exception, keeps the name it was given in PropertyName and puts that name into its message;
 * the JSON getters throw them after their lookups and kind checks.
 */
namespace Cytefen.Restful.Shenanigans.Extensions.Json
{
    using System;

    /// <inheritdoc />
    public class JsonPropertyNotFoundException : Exception
    {
        public string PropertyName { get; }
        /// <summary>
        /// Thrown both when the property is absent and when the lookup yields an Undefined element;
        /// a property that is present with a JSON null is reported by the kind-specific exceptions
        /// instead.
        /// </summary>
        public JsonPropertyNotFoundException(string propertyName) : base($"Json Property: {propertyName} was not found")
        {
            PropertyName = propertyName;
        }
    }

    /// <inheritdoc />
    public class JsonPropertyWasNotArrayException : Exception
    {
        public string PropertyName { get; }
        public JsonPropertyWasNotArrayException(string propertyName) : base($"JsonProperty: {propertyName} was not a array")
        {
            PropertyName = propertyName;
        }
    }

    /// <inheritdoc />
    public class JsonPropertyWasNotBooleanException : Exception
    {
        public string PropertyName { get; }
        public JsonPropertyWasNotBooleanException(string propertyName) : base($"JsonProperty: {propertyName} was not a boolean")
        {
            PropertyName = propertyName;
        }
    }

    /// <inheritdoc />
    public class JsonPropertyWasNotNumberException : Exception
    {
        public string PropertyName { get; }
        public JsonPropertyWasNotNumberException(string propertyName) : base($"JsonProperty: {propertyName} was not a number")
        {
            PropertyName = propertyName;
        }
    }

    /// <inheritdoc />
    public class JsonPropertyWasNotObjectException : Exception
    {
        public string PropertyName { get; }
        /// <summary>
        /// Also thrown for a non-object item inside an array property, where PropertyName holds the
        /// array's name, not the item's.
        /// </summary>
        public JsonPropertyWasNotObjectException(string propertyName) : base($"JsonProperty: {propertyName} was not an object")
        {
            PropertyName = propertyName;
        }
    }
    
    /// <inheritdoc />
    public class JsonPropertyWasNotStringException : Exception
    {
        public string PropertyName { get; }
        public JsonPropertyWasNotStringException(string propertyName) : base($"JsonProperty: {propertyName} was not a string")
        {
            PropertyName = propertyName;
        }
    }
}
