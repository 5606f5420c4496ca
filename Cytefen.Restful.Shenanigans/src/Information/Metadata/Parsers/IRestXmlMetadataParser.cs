using System;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers;

/// <summary>
/// An interface for an object that models a XML parser that exposes a type that it produces.
/// 
/// Metadata parsers are designed to parse metadata that has been requested by specifying a "+name_of_odata_property" with a single "Properties" node.
/// </summary>
/// <typeparam name="T">The type that the XML parser produces.</typeparam>
[PublicAPI]
public interface IRestXmlMetadataParser<out T>
{
    /// <summary>
    /// A method to perform a parse on a <see cref="XElement"/> that contains <paramref name="propertyElement"/>'s that are specific to the parsers intended target type.
    /// </summary>
    /// <param name="propertyElement">The <see cref="XElement"/> to parse.</param>
    /// <returns>The parsed value.</returns>
    T Parse(XElement propertyElement);

    /// <summary>
    /// Gets the target type that this parser produce.
    /// </summary>
    Type TargetType { get; }
}
