using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.SharePoint.Abstractions.Model;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Metadata;

/// <summary>
/// A interface that provides a class with the ability to transform metadata values into their required HTTP API request values.
/// </summary>
[PublicAPI]
public interface IMetadataSetterJsonFieldValueCoercer
{
    /// <summary>
    /// Provides the ability to coerce (or to generate) the required metadata update values to request for a given field.
    /// </summary>
    /// <param name="clientProvider">The client provider that will be used if the value coercer needs to make additional requests.</param>
    /// <param name="targetList">The target list that is being operated on.</param>
    /// <param name="fieldInformationLookup">The lookup of field instances for the list.</param>
    /// <param name="fieldInformation">The specific field instance.</param>
    /// <param name="regionalSettings">The regional settings for the current context</param>
    /// <param name="value">The value to coerce or generate an update value from.</param>
    /// <returns>A coercion result containing all the updated values to set (the <see cref="IField"/>'s <see cref="IField.FieldValueName"/> and the value in dynamic form that is serialized into JSON on the request body.</returns>
    [NotNull]
    [ItemNotNull]
    Task<IReadOnlyList<FieldNameAndJsonValue>> GenerateFieldUpdateValuesAsync(
        [NotNull] CytefenHttpClientProvider clientProvider,
        [NotNull] ISharePointList targetList,
        [NotNull] IReadOnlyDictionary<string, IField> fieldInformationLookup,
        [NotNull] IField fieldInformation,
        [NotNull] IRegionalSettings regionalSettings,
        object value);
}
