using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Controller
{
    /// <summary>
    /// The cases of one case bucket that belong to a contact (<see cref="CaseController.GetContactCasesAsync"/>),
    /// with the list view used to show them.
    /// </summary>
    public class CaseResult
    {
        public List<IHandlerItem> CaseItems { get; set; }

        public IView DefaultView { get; set; }
    }
}
