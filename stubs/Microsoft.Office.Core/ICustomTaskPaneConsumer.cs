// Stand-in for the Office core type library (Microsoft.Office.Core), written from this project's callers:
// the add-in only compares a requested service GUID with typeof(ICustomTaskPaneConsumer).GUID.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    [Guid("000C033E-0000-0000-C000-000000000046")]
    public interface ICustomTaskPaneConsumer
    {
    }
}
