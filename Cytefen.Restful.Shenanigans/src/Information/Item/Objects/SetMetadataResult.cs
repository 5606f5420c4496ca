/*
 * Sums up a metadata update in one of three ways: from SharePoint's per-field answers, from an
 * exception raised by the request, or from values that failed to generate before anything was
 * sent. Only the per-field constructor can make Success true; the other two leave it false. The
 * static Create methods choose between the XML response and the generation result.
 * CreateNewItemResult derives from this class and reuses all three paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Metadata.Objects;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Item.Objects;

/// <summary>
/// Outcome of setting metadata on an item: failed when a value could not be made, when the request
/// failed, or when SharePoint rejected any field.
/// </summary>
[PublicAPI]
public class SetMetadataResult : ISetMetadataResult
{
    public SetMetadataResult([NotNull, ItemNotNull] IEnumerable<ItemFieldValueResult> fieldResults)
    {
        var results = (fieldResults ?? throw new ArgumentNullException(nameof(fieldResults))).ToList();

        // Keyed by field name, so a field reported twice keeps only its last result here. Both
        // entries still count toward failure below, because that check reads the full list.
        var metadataResults = new Dictionary<string, ItemFieldValueResult>();
        foreach (var result in results)
        {
            metadataResults[result.FieldName] = result;
        }

        MetadataResults = metadataResults;

        var failed = results.Where(r => r.HasException).ToList();
        // An empty answer counts as success. Example: Title accepted and Due with HasException,
        // message "Invalid date" and code 5 give Success false and ErrorMessage "Due: Invalid date
        // (5)"; failed fields are joined with new lines.
        Success = failed.Count == 0;
        if (!Success)
        {
            ErrorMessage = string.Join(Environment.NewLine, failed.Select(f => $"{f.FieldName}: {f.ErrorMessage} ({f.ErrorCode})"));
        }
    }

    /// <summary>
    /// Success stays false. The ?. means a null exception yields a null ErrorMessage instead of
    /// throwing here.
    /// </summary>
    public SetMetadataResult([NotNull] Exception exception)
    {
        Exception = exception;
        ErrorMessage = exception?.Message;
        MetadataResults = new Dictionary<string, ItemFieldValueResult>();
    }

    /// <summary>
    /// From a ValidateUpdateListItem response.
    /// </summary>
    [NotNull]
    public static SetMetadataResult Create([NotNull] XElement responseElement)
    {
        if (responseElement == null) throw new ArgumentNullException(nameof(responseElement));
        return new SetMetadataResult(ItemFieldValueResult.ParseCollection(responseElement));
    }

    /// <summary>
    /// From values that could not be made, before anything was sent.
    /// </summary>
    [NotNull]
    public static SetMetadataResult Create([NotNull] GenerateUpdateValuesResult updateValuesResult)
    {
        if (updateValuesResult == null) throw new ArgumentNullException(nameof(updateValuesResult));
        return new SetMetadataResult(updateValuesResult);
    }

    /// <summary>
    /// Protected so CreateNewItemResult can reuse it. The generation's own Exception wins;
    /// otherwise the first non-null exception of a failed value is used. ErrorMessage likewise
    /// prefers the generation's message and otherwise joins the failed values as "Field: message".
    /// With no failed values and no message, it is an empty string.
    /// </summary>
    protected SetMetadataResult([NotNull] GenerateUpdateValuesResult updateValuesResult)
    {
        var failed = updateValuesResult.GeneratedUpdateValues.Where(v => v.HasException).ToList();
        Exception = updateValuesResult.Exception ?? failed.Select(v => v.Exception).FirstOrDefault(e => e != null);
        ErrorMessage = updateValuesResult.ErrorMessage
                       ?? string.Join(Environment.NewLine, failed.Select(v => $"{v.FieldName}: {v.ErrorMessage}"));
        MetadataResults = new Dictionary<string, ItemFieldValueResult>();
    }

    public IReadOnlyDictionary<string, ItemFieldValueResult> MetadataResults { get; }

    public bool Success { get; }

    public string? ErrorMessage { get; }

    public Exception? Exception { get; }
}
