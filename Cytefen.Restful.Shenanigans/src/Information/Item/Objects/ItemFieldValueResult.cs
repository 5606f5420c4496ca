/*
 * Holds SharePoint's answer for one field of a validate-and-update call, and builds the list of
 * such answers from the XML response. ParseCollection finds each d:element that has a FieldName
 * child and reads its values with the XML extension helpers. Missing flags and numbers become
 * false and 0, so an element without HasException counts as accepted. SetMetadataResult and
 * CreateNewItemResult build their outcomes from the list it returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Item.Objects;

/// <summary>
/// SharePoint's answer for one field of ValidateUpdateListItem or AddValidateUpdateItemUsingPath
/// (an SP.ListItemFormUpdateValue).
/// </summary>
[PublicAPI]
public class ItemFieldValueResult
{
    /// <summary>
    /// Stores the values as given, with no checks; ParseCollection only creates one when a
    /// FieldName element is present.
    /// </summary>
    public ItemFieldValueResult(string fieldName, string? fieldValue, bool hasException, int errorCode, string? errorMessage, int itemId)
    {
        FieldName = fieldName;
        FieldValue = fieldValue;
        HasException = hasException;
        ErrorCode = errorCode;
        ErrorMessage = errorMessage;
        ItemId = itemId;
    }

    [NotNull]
    public string FieldName { get; }

    [CanBeNull]
    public string? FieldValue { get; }

    /// <summary>
    /// SetMetadataResult treats a field as failed exactly when this flag is true.
    /// </summary>
    public bool HasException { get; }

    public int ErrorCode { get; }

    [CanBeNull]
    public string? ErrorMessage { get; }

    /// <summary>
    /// The id of the item the value was set on; 0 when SharePoint did not send it.
    /// </summary>
    public int ItemId { get; }

    internal static class XmlNames
    {
        /// <summary>
        /// All names share the OData data-services namespace, the d: prefix of SharePoint's verbose
        /// XML, so a name from any other namespace is never matched.
        /// </summary>
        [NotNull] public static readonly XNamespace PropertyNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        [NotNull] public static readonly XName Element = PropertyNameSpace + "element";
        [NotNull] public static readonly XName FieldName = PropertyNameSpace + "FieldName";
        [NotNull] public static readonly XName FieldValue = PropertyNameSpace + "FieldValue";
        [NotNull] public static readonly XName HasException = PropertyNameSpace + "HasException";
        [NotNull] public static readonly XName ErrorCode = PropertyNameSpace + "ErrorCode";
        [NotNull] public static readonly XName ErrorMessage = PropertyNameSpace + "ErrorMessage";
        [NotNull] public static readonly XName ItemId = PropertyNameSpace + "ItemId";
    }

    /// <summary>
    /// Reads the d:element children of a ValidateUpdateListItem/AddValidateUpdateItemUsingPath response.
    /// </summary>
    [NotNull, ItemNotNull]
    internal static IReadOnlyList<ItemFieldValueResult> ParseCollection([NotNull] XElement responseElement)
    {
        // Descendants is used rather than Elements, so the d:element entries are found below
        // whatever wrapper element holds them. Elements without a FieldName child are skipped.
        // Example: an element with FieldName Title, a FieldValue and no HasException, ErrorCode or
        // ItemId gives Title, that value, false, 0 and 0.
        return responseElement
               .Descendants(XmlNames.Element)
               .Where(e => e.Element(XmlNames.FieldName) != null)
               .Select(e => new ItemFieldValueResult(
                   e.GetElementValueAsString(XmlNames.FieldName)!,
                   e.GetElementAsStringWithNullCheck(XmlNames.FieldValue),
                   e.GetElementValueAsBool(XmlNames.HasException) ?? false,
                   e.GetElementValueAsInt(XmlNames.ErrorCode) ?? 0,
                   e.GetElementAsStringWithNullCheck(XmlNames.ErrorMessage),
                   e.GetElementValueAsInt(XmlNames.ItemId) ?? 0))
               .ToList();
    }
}
