using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Metadata.Objects;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Item.Objects;

/// <summary>
/// Outcome of creating an item with AddValidateUpdateItemUsingPath, with the new item's id.
/// </summary>
[PublicAPI]
public class CreateNewItemResult : SetMetadataResult
{
    public CreateNewItemResult([NotNull, ItemNotNull] IReadOnlyList<ItemFieldValueResult> fieldResults) : base(fieldResults)
    {
        Id = fieldResults.Select(r => r.ItemId).FirstOrDefault(id => id > 0);
        if (Id == 0)
        {
            // Servers that do not send ItemId answer with the new id as the value of the "Id" field.
            var idValue = fieldResults.FirstOrDefault(r => string.Equals(r.FieldName, "Id", StringComparison.OrdinalIgnoreCase))?.FieldValue;
            Id = int.TryParse(idValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id) ? id : 0;
        }
    }

    public CreateNewItemResult([NotNull] Exception exception) : base(exception)
    {
    }

    private CreateNewItemResult([NotNull] GenerateUpdateValuesResult updateValuesResult) : base(updateValuesResult)
    {
    }

    /// <summary>
    /// The id of the created item; 0 when no item was created.
    /// </summary>
    public int Id { get; }

    [NotNull]
    public new static CreateNewItemResult Create([NotNull] XElement responseElement)
    {
        if (responseElement == null) throw new ArgumentNullException(nameof(responseElement));
        return new CreateNewItemResult(ItemFieldValueResult.ParseCollection(responseElement));
    }

    [NotNull]
    public new static CreateNewItemResult Create([NotNull] GenerateUpdateValuesResult updateValuesResult)
    {
        if (updateValuesResult == null) throw new ArgumentNullException(nameof(updateValuesResult));
        return new CreateNewItemResult(updateValuesResult);
    }
}
