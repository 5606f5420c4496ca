/*
 * Immutable record of one disabled add-in entry: the full registry key path, the value name under
 * that key, and the add-in path decoded from the value. The constructor rejects null for all
 * three.
 */
using System;

namespace Cytefen.Office.AddinGuard
{
    public struct DisabledAddinRegistryValue
    {
        public DisabledAddinRegistryValue(string key, string valueName, string addinPath)
        {
            Key = key ?? throw new ArgumentNullException(nameof(key));
            ValueName = valueName ?? throw new ArgumentNullException(nameof(valueName));
            AddinPath = addinPath ?? throw new ArgumentNullException(nameof(addinPath));
        }

        public string Key { get; }
        public string ValueName { get; }
        public string AddinPath { get; }
    }
}
