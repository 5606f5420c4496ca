using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Metadata
{
    /// <summary>
    /// One form value for SharePoint's ValidateUpdateListItem: the field's internal name and the
    /// value as text.
    /// </summary>
    [PublicAPI]
    public class FieldNameAndJsonValue
    {
        public FieldNameAndJsonValue([NotNull] string fieldName, [CanBeNull] string? fieldValue = null)
        {
            FieldName = fieldName;
            FieldValue = fieldValue;
        }

        [NotNull]
        public string FieldName { get; }

        [CanBeNull]
        public string? FieldValue { get; set; }
    }
}
