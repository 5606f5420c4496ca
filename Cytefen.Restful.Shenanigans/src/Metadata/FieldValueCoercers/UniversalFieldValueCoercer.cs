/*
 * Dispatches a field update to a type-specific coercer chosen by the field's SharePointFieldType,
 * so callers can pass any value for any field through one entry point. Each coercer is held in a
 * static property and reused across calls, and the dispatcher keeps no other state. Text and File
 * fields are further split by checks for auto-complete lookup fields and content type fields. The
 * Invalid type is accepted only for taxonomy fields. Field types listed as unsupported raise
 * MetadataCoercionException, and any type outside the listed cases raises
 * ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.MagicMirror;
using Cytefen.MagicMirror.AssemblyIndexerObjects;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Field;
using Cytefen.SharePoint.Abstractions.Model;
using JetBrains.Annotations;
using SharePointFieldType = Cytefen.SharePoint.Abstractions.Model.SharePointFieldType;

namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
    public class UniversalFieldValueCoercer : IMetadataSetterJsonFieldValueCoercer
    {
        /// <summary>
        /// Shared instance for callers; the class holds no instance state, so one object can serve
        /// all of them.
        /// </summary>
        [NotNull]
        public static UniversalFieldValueCoercer Instance { get; } = new UniversalFieldValueCoercer();

        /// <summary>
        /// Each coercer below is created once when the type initializes and is shared by every
        /// dispatch, so any state a coercer kept would carry over between calls.
        /// </summary>
        [NotNull]
        private static DateTimeFieldValueCoercer DateTimeFieldValueCoercer { get; } = new DateTimeFieldValueCoercer();

        [NotNull]
        private static LookupFieldValueCoercer LookupFieldValueCoercer { get; } = new LookupFieldValueCoercer();

        /// <summary>
        /// Reuses the text coercer's public singleton rather than creating a new object.
        /// </summary>
        [NotNull]
        private static TextFieldValueCoercer TextFieldValueCoercer { get; } = TextFieldValueCoercer.Instance;

        [NotNull]
        private static NoteFieldValueCoercer NoteFieldValueCoercer { get; } = new NoteFieldValueCoercer();

        [NotNull]
        private static MultiChoiceFieldValueCoercer MultiChoiceFieldValueCoercer { get; } =
            new MultiChoiceFieldValueCoercer();

        [NotNull]
        private static NumberFieldValueCoercer NumberFieldValueCoercer { get; } = new NumberFieldValueCoercer();

        [NotNull]
        private static IntegerFieldValueCoercer IntegerFieldValueCoercer { get; } = new IntegerFieldValueCoercer();

        /// <summary>
        /// Expression-bodied, so each access reads BooleanFieldValueCoercer.Instance again instead
        /// of holding its own copy.
        /// </summary>
        [NotNull]
        private static BooleanFieldValueCoercer BooleanFieldValueCoercer => BooleanFieldValueCoercer.Instance;

        /// <summary>
        /// Used only for Text or File fields that IsCytefenAutoCompleteLookupField accepts.
        /// </summary>
        [NotNull]
        private static CytefenAutoCompleteLookupFieldValueCoercer CytefenAutoCompleteLookupFieldValueCoercer { get; } =
            new CytefenAutoCompleteLookupFieldValueCoercer();

        /// <summary>
        /// Used only when a field of the Invalid type passes IsTaxonomyField.
        /// </summary>
        [NotNull]
        private static TaxonomyFieldValueCoercer TaxonomyFieldValueCoercer { get; } = new TaxonomyFieldValueCoercer();

        [NotNull]
        private static UrlFieldValueCoercer UrlFieldValueCoercer { get; } = new UrlFieldValueCoercer();

        [NotNull]
        private static GuidFieldValueCoercer GuidFieldValueCoercer { get; } = new GuidFieldValueCoercer();

        [NotNull]
        private static UserFieldValueCoercer UserFieldValueCoercer { get; } = new UserFieldValueCoercer();

        /// <summary>
        /// Serves the ContentTypeId field type, while the coercer below serves Text or File fields
        /// that IsContentTypeField accepts.
        /// </summary>
        [NotNull]
        private static ContentTypeIdFieldValueCoercer ContentTypeIdFieldValueCoercer { get; } =
            new ContentTypeIdFieldValueCoercer();

        [NotNull]
        private static ContentTypeFieldValueCoercer ContentTypeFieldValueCoercer { get; } =
            new ContentTypeFieldValueCoercer();

        [NotNull]
        private static CurrencyFieldValueCoercer CurrencyFieldValueCoercer { get; } =
            new CurrencyFieldValueCoercer();

        /// <summary>
        /// Passes all six arguments through unchanged; only FieldType and the field classification
        /// checks decide the target. Each branch returns the chosen coercer's task without awaiting
        /// it.
        /// </summary>
        public Task<IReadOnlyList<FieldNameAndJsonValue>> GenerateFieldUpdateValuesAsync(
            CytefenHttpClientProvider clientProvider,
            ISharePointList targetList,
            IReadOnlyDictionary<string, IField> fieldInformationLookup,
            IField fieldInformation,
            IRegionalSettings regionalSettings,
            object value)
        {
            switch (fieldInformation.FieldType)
            {
                case SharePointFieldType.DateTime:
                    return DateTimeFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                        clientProvider,
                        targetList,
                        fieldInformationLookup,
                        fieldInformation,
                        regionalSettings,
                        value);
                // Lookup values given as strings are resolved to ids through the client provider
                // by LookupFieldValueCoercer.
                case SharePointFieldType.Lookup:
                    return LookupFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                        clientProvider,
                        targetList,
                        fieldInformationLookup,
                        fieldInformation,
                        regionalSettings,
                        value);
                case SharePointFieldType.Text:
                case SharePointFieldType.File:
                    // Order matters: a Text or File field is tested as an auto-complete lookup
                    // before it is tested as a content type, and only fields matching neither fall
                    // through to plain text.
                    if (fieldInformation.IsCytefenAutoCompleteLookupField())
                    {
                        return CytefenAutoCompleteLookupFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                            clientProvider,
                            targetList,
                            fieldInformationLookup,
                            fieldInformation,
                            regionalSettings,
                            value);
                    }

                    if (fieldInformation.IsContentTypeField())
                    {
                        return ContentTypeFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                            clientProvider,
                            targetList,
                            fieldInformationLookup,
                            fieldInformation,
                            regionalSettings,
                            value);
                    }

                    // Plain Text and File fields are turned into text with null becoming an empty
                    // string.
                    return TextFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                        clientProvider,
                        targetList,
                        fieldInformationLookup,
                        fieldInformation,
                        regionalSettings,
                        value);
                // Note fields reach the same text conversion through NoteFieldValueCoercer.
                case SharePointFieldType.Note:
                    return NoteFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                        clientProvider,
                        targetList,
                        fieldInformationLookup,
                        fieldInformation,
                        regionalSettings,
                        value);
                // Single choice and outcome choice values are written as plain text, unlike
                // MultiChoice, whose values get ";#" delimiters.
                case SharePointFieldType.Choice:
                case SharePointFieldType.OutcomeChoice:
                    return TextFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                        clientProvider,
                        targetList,
                        fieldInformationLookup,
                        fieldInformation,
                        regionalSettings,
                        value);
                case SharePointFieldType.MultiChoice:
                    return MultiChoiceFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                        clientProvider,
                        targetList,
                        fieldInformationLookup,
                        fieldInformation,
                        regionalSettings,
                        value);
                // Taxonomy fields are recognized only under the Invalid type here, so
                // IsTaxonomyField decides. Any other Invalid field fails with the field's internal
                // name in the message.
                case SharePointFieldType.Invalid:
                    if (fieldInformation.IsTaxonomyField())
                    {
                        return TaxonomyFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                            clientProvider,
                            targetList,
                            fieldInformationLookup,
                            fieldInformation,
                            regionalSettings,
                            value);
                    }

                    throw new MetadataCoercionException(
                        $"FieldType: {fieldInformation.FieldType} (Not Taxonomy) (Field: {fieldInformation.InternalName}) is not supported");
                // Integer values are converted with Convert.ToInt32, while Number values become
                // doubles with percentage scaling, so the two types are routed separately.
                case SharePointFieldType.Integer:
                    return IntegerFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                        clientProvider,
                        targetList,
                        fieldInformationLookup,
                        fieldInformation,
                        regionalSettings,
                        value);
                // Currency fields have their own coercer rather than sharing the Number path.
                case SharePointFieldType.Currency:
                    return CurrencyFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                        clientProvider,
                        targetList,
                        fieldInformationLookup,
                        fieldInformation,
                        regionalSettings,
                        value);
                case SharePointFieldType.Number:
                    return NumberFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                        clientProvider,
                        targetList,
                        fieldInformationLookup,
                        fieldInformation,
                        regionalSettings,
                        value);
                // Boolean uses the coercer's own shared Instance, read through the
                // expression-bodied property above.
                case SharePointFieldType.Boolean:
                    return BooleanFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                        clientProvider,
                        targetList,
                        fieldInformationLookup,
                        fieldInformation,
                        regionalSettings,
                        value);
                // URL values may be a UrlValue or a string, as handled by UrlFieldValueCoercer.
                case SharePointFieldType.Url:
                    return UrlFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                        clientProvider,
                        targetList,
                        fieldInformationLookup,
                        fieldInformation,
                        regionalSettings,
                        value);
                // Guid fields get GuidFieldValueCoercer, whose static ParseGuid the taxonomy
                // coercer also uses.
                case SharePointFieldType.Guid:
                    return GuidFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                        clientProvider,
                        targetList,
                        fieldInformationLookup,
                        fieldInformation,
                        regionalSettings,
                        value);
                case SharePointFieldType.User:
                    return UserFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                        clientProvider,
                        targetList,
                        fieldInformationLookup,
                        fieldInformation,
                        regionalSettings,
                        value);
                case SharePointFieldType.ContentTypeId:
                    return ContentTypeIdFieldValueCoercer.GenerateFieldUpdateValuesAsync(
                        clientProvider,
                        targetList,
                        fieldInformationLookup,
                        fieldInformation,
                        regionalSettings,
                        value);
                // These types are refused by name, so the error names both the type and the field
                // rather than raising the generic exception below.
                case SharePointFieldType.Counter:
                case SharePointFieldType.Computed:
                case SharePointFieldType.Threading:
                case SharePointFieldType.GridChoice:
                case SharePointFieldType.Calculated:
                case SharePointFieldType.Attachments:
                case SharePointFieldType.Recurrence:
                case SharePointFieldType.CrossProjectLink:
                case SharePointFieldType.ModStat:
                case SharePointFieldType.Error:
                case SharePointFieldType.PageSeparator:
                case SharePointFieldType.ThreadIndex:
                case SharePointFieldType.WorkflowStatus:
                case SharePointFieldType.AllDayEvent:
                case SharePointFieldType.WorkflowEventType:
                case SharePointFieldType.Geolocation:
                case SharePointFieldType.Location:
                case SharePointFieldType.Thumbnail:
                    throw new MetadataCoercionException(
                        $"FieldType: {fieldInformation.FieldType} (Field: {fieldInformation.InternalName}) is not (yet) supported");
                // Reached by any SharePointFieldType value not listed above, including an
                // undefined numeric enum value.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
