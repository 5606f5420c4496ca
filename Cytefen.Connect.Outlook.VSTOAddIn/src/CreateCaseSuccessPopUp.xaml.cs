using System.Windows.Controls;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Shows the number of the case the ribbon's Create Case dialog created.
    /// </summary>
    public partial class CreateCaseSuccessPopUp : UserControl
    {
        public CreateCaseSuccessPopUp()
        {
            InitializeComponent();
        }

        public string CaseNumber { get; set; }
    }
}
