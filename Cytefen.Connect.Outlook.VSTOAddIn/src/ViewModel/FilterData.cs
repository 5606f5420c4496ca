/*
 * Describes one grid filter condition: the member name, comparison operator and value to compare
 * against.
 */
using Telerik.Windows.Data;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class FilterData
    {
        public string Member { get; set; }

        public object Value { get; set; }

        public FilterOperator Operator { get; set; }
    }
}
