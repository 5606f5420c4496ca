/*
 * Builds the field update entries for a set of field values on one list. Each field is coerced on
 * its own task through the universal coercer. Each task catches its own errors and turns them into
 * a failed GeneratedUpdateValue, so one bad field does not stop the others. After all tasks
 * finish, the generated entries are checked for a field name produced more than once. Such a clash
 * becomes a run-level exception in the returned result rather than a thrown one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers;
using Cytefen.Restful.Shenanigans.Metadata.Objects;
using Cytefen.SharePoint.Abstractions.Model;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Metadata
{
    [PublicAPI]
    public static class UpdateValuesGenerator
    {
        [NotNull]
        private static UniversalFieldValueCoercer UniversalFieldValueCoercer => UniversalFieldValueCoercer.Instance;

        [NotNull]
        public static async Task<GenerateUpdateValuesResult> GenerateUpdateValuesAsync([NotNull] CytefenHttpClientProvider clientProvider, [NotNull] ISharePointList targetList, [NotNull] IReadOnlyDictionary<string, IField> fieldInformationLookup, IRegionalSettings regionalSettings, [NotNull] IReadOnlyDictionary<string, object> values)
        {
            // Every field's task is started before any is awaited, so coercions that make remote
            // calls run at the same time.
            var updateValueTasks = new List<Task<GeneratedUpdateValue>>(values.Count);

            foreach (var kvPair in values)
                updateValueTasks.Add(GenerateUpdateValueAsync(kvPair.Key, kvPair.Value, clientProvider, targetList, fieldInformationLookup, regionalSettings));

            // WhenAll does not throw for field errors, because GenerateUpdateValueAsync catches
            // every exception itself.
            var updateValues = await Task.WhenAll(updateValueTasks).ConfigureAwait(false);

            try
            {
                // Runs only after all fields have finished, because duplicates can only be found
                // across the complete set.
                ValidateUpdateValues(updateValues);
            }
            catch (Exception ex)
            {
                // We found some form of fatal error amongst the resulting update values.
                return new GenerateUpdateValuesResult(updateValues, ex);
            }

            return new GenerateUpdateValuesResult(updateValues);
        }

        private static async Task<GeneratedUpdateValue> GenerateUpdateValueAsync(string fieldName, object? value, [NotNull] CytefenHttpClientProvider clientProvider, [NotNull] ISharePointList targetList, [NotNull] IReadOnlyDictionary<string, IField> fieldInformationLookup, IRegionalSettings regionalSettings)
        {
            try
            {
                // A blank name is reported through ArgumentNullException, which is then caught
                // below like any other failure.
                if (string.IsNullOrWhiteSpace(fieldName))
                    throw new ArgumentNullException(nameof(fieldName));

                if (!fieldInformationLookup.TryGetValue(fieldName, out var fieldInformation))
                    throw new FieldNotFoundException(fieldName, targetList.RootFolder?.ServerRelativeUrl, null, null);

                // A coercer can return several entries, under names other than fieldName, so each
                // returned name is checked again below.
                var updateValues = await UniversalFieldValueCoercer.GenerateFieldUpdateValuesAsync(clientProvider, targetList, fieldInformationLookup, fieldInformation, regionalSettings, value);

                foreach (var updateValue in updateValues)
                    ValidateField(updateValue.FieldName, fieldInformationLookup, targetList);

                return new GeneratedUpdateValue(fieldName, updateValues);
            }
            catch (Exception ex)
            {
                // Every failure, including one from validation, is stored on the field's result
                // instead of being thrown.
                return new GeneratedUpdateValue(fieldName, ex);
            }
        }

        /// <summary>
        /// A name must exist in the lookup, and Computed fields are rejected as read-only.
        /// </summary>
        private static void ValidateField([NotNull] string fieldName, [NotNull] IReadOnlyDictionary<string, IField> fieldInformationLookup, [NotNull] ISharePointList targetList)
        {
            if (!fieldInformationLookup.TryGetValue(fieldName, out var fieldInformation))
                throw new FieldNotFoundException(fieldName, targetList.RootFolder?.ServerRelativeUrl, null, null);

            // Fields which are read only can't be updated.
            if (fieldInformation.FieldType == SharePointFieldType.Computed)
                throw new ReadOnlyFieldException(fieldName, targetList.RootFolder?.ServerRelativeUrl, null, null);
        }

        private static void ValidateUpdateValues([NotNull] GeneratedUpdateValue[] updateValues)
        {
            // Names are gathered across all fields' entries, and blank names are skipped. If
            // "Title" is produced both by its own field and by another field's coercer, its group
            // has two members, and it is the first such group that is reported.
            var duplicateFieldNames = updateValues.SelectMany(u => u?.FieldNameAndJsonValues ?? Array.Empty<FieldNameAndJsonValue>()).Select(f => f?.FieldName).Where(fn => !string.IsNullOrWhiteSpace(fn)).Select(f => f!).GroupBy(f => f).FirstOrDefault(g => g.Count() > 1);

            if (duplicateFieldNames != null)
            {
                var fieldName = duplicateFieldNames.Key;

                // All values generated under the duplicated name are passed along in the
                // exception.
                var possibleValues = updateValues.SelectMany(u => u?.FieldNameAndJsonValues ?? Array.Empty<FieldNameAndJsonValue>()).Where(fn => fn?.FieldName == fieldName).Select(f => f.FieldValue);

                throw new UnambiguousUpdateValueException(duplicateFieldNames.Key, possibleValues, null, null);
            }
        }
    }
}
