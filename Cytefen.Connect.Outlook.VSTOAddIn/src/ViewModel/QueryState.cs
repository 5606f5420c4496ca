/*
 * Tells the two states apart, Search and Query; Search is the default value, zero.
 */
namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    internal enum QueryState
    {
        Search,
        Query
    }
}
