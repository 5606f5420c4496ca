/*
 * Extension method that stores a value under a key, replacing any existing entry, and returns the
 * same dictionary so calls can be chained.
 */
using System.Collections.Generic;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    internal static class DictionaryAddOrUpdate
    {
        public static IDictionary<TKey, TValue> AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary.ContainsKey(key))
            {
                dictionary[key] = value;
            }
            else
            {
                dictionary.Add(key, value);
            }

            return dictionary;
        }
    }
}
