// Stand-in for Microsoft.Toolkit.Diagnostics (ThrowHelper), written from this project's callers:
// only the members they call, each handing on to the served CommunityToolkit.Diagnostics.

namespace Microsoft.Toolkit.Diagnostics
{
    public static class ThrowHelper
    {
        public static void ThrowNotSupportedException(string message)
        {
            CommunityToolkit.Diagnostics.ThrowHelper.ThrowNotSupportedException(message);
        }
    }
}
