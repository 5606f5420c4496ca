/*
 * Maps a looked-up item's metadata onto the values an autocomplete field should set. The
 * constructor parses the field's definition once and keeps it. GetValuesToSet then walks that
 * definition's mappings, copying each source value that is present in the item's metadata under
 * the mapping's target name.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Diagnostics;
using Cytefen.Authentication.AzureContextProvider;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Field;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.SharePoint.Abstractions.Model;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.AutoComplete
{
    [PublicAPI]
    public class CytefenAutoCompleteFieldHelper
    {
        [NotNull]
        private readonly IField _cytefenAutoCompleteFieldInformation;

        [NotNull]
        private readonly CytefenAutoCompleteDefinition _cytefenAutoCompleteLookupFieldDefinition;

        [NotNull]
        private readonly CytefenHttpClientProvider _clientProvider;

        [NotNull]
        private readonly ILogger _logger;

        public CytefenAutoCompleteFieldHelper(
            [NotNull] IField cytefenAutoCompleteFieldInformation,
            [NotNull] CytefenHttpClientProvider clientProvider,
            [NotNull] ILogger logger)
        {
            Guard.IsNotNull(cytefenAutoCompleteFieldInformation, nameof(cytefenAutoCompleteFieldInformation));

            _cytefenAutoCompleteFieldInformation = cytefenAutoCompleteFieldInformation;
            // Get runs before the client provider and logger are checked, so a non-autocomplete
            // field throws from Get first.
            _cytefenAutoCompleteLookupFieldDefinition = CytefenAutoCompleteDefinition.Get(cytefenAutoCompleteFieldInformation);
            _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            if (cytefenAutoCompleteFieldInformation.IsCytefenAutoCompleteLookupField() == false)
                throw new ArgumentException($"Field: {cytefenAutoCompleteFieldInformation.InternalName} is not an Cytefen Autocomplete field");
        }
        
        public IReadOnlyDictionary<string, object> GetValuesToSet([NotNull] ItemInformationWithMetadata lookedUpItem)
        {
            Guard.IsNotNull(lookedUpItem, nameof(lookedUpItem));

            var mappings = _cytefenAutoCompleteLookupFieldDefinition.Mappings;
            var extractedValues = new Dictionary<string, object>();

            var metadata = lookedUpItem.Metadata;

            // Mapping order matters: when two mappings share a Target, the later one found in the
            // metadata overwrites the earlier, so Title→X and Code→X with both present yields X =
            // the Code value. IsKey is not consulted here.
            foreach (var mapping in mappings)
            {
                // Source and Target convert to their internal names through the implicit string
                // operator. A source missing from the metadata is skipped rather than set to null.
                if (metadata.TryGetValue(mapping.Source, out var value))
                    extractedValues[mapping.Target] = value;
            }

            // Returns an empty dictionary when no mapping's source is present in the metadata.
            return extractedValues;
        }
    }
}
