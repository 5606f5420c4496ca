// Stand-in for the Outlook host (Microsoft.Office.Interop.Outlook), written from this project's callers:
// the Redemption stand-in opens the same store, so it may use the host-side helpers.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Interop.Redemption")]
