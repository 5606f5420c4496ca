// Lets `init` accessors and records compile for net48, whose framework lacks this type.
namespace System.Runtime.CompilerServices
{
    internal static class IsExternalInit
    {
    }
}
