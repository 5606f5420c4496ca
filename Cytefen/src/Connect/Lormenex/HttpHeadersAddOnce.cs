/*
 * Sets a header to a single value. It removes any existing values under that name first, so the
 * new value replaces them instead of being appended.
 */
using System.Net.Http.Headers;

namespace Cytefen.Connect.Lormenex
{
    public static class HttpHeadersAddOnce
    {
        public static void AddOrUpdate(this HttpHeaders headers, string name, string value)
        {
            if (headers.Contains(name))
            {
                headers.Remove(name);
                headers.Add(name, value);
            }
            else
            {
                headers.Add(name, value);
            }
        }
    }
}
