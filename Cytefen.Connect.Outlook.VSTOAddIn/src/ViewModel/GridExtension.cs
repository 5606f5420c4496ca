/*
 * Extension on Telerik's RadGridView whose AutoSizeColumns method has an empty body, so calling it
 * leaves the columns unchanged.
 */
using Telerik.Windows.Controls;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public static class GridExtension
    {
        private const int GridAutoResizeBoundary = 100;
        private const int MaxColumnWidth = 160;
        
        public static void AutoSizeColumns(this RadGridView dataGridView)
        {
        }
    }
}
