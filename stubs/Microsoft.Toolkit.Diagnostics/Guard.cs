// Stand-in for Microsoft.Toolkit.Diagnostics (Guard), written from this project's callers:
// only the members they call, each handing on to the served CommunityToolkit.Diagnostics.
using System.Collections.Generic;

namespace Microsoft.Toolkit.Diagnostics
{
    public static class Guard
    {
        public static void IsNotNull<T>(T? value, string name)
            where T : class
        {
            CommunityToolkit.Diagnostics.Guard.IsNotNull(value, name);
        }

        // Callers pass these by name: input:, parameterName:
        public static void IsNotNullOrWhiteSpace(string? input, string parameterName)
        {
            CommunityToolkit.Diagnostics.Guard.IsNotNullOrWhiteSpace(input, parameterName);
        }

        public static void IsNotEmpty<T>(IReadOnlyCollection<T> collection, string name)
        {
            CommunityToolkit.Diagnostics.Guard.IsNotEmpty(collection, name);
        }

        public static void IsAssignableToType<T>(object value, string name)
        {
            CommunityToolkit.Diagnostics.Guard.IsAssignableToType<T>(value, name);
        }
    }
}
