using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.Controllers.UtilityFunctions;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.WpfControls.Contacts;
using Cytefen.Connect.WpfControls.Common;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Window = System.Windows.Window;
using System.Web;
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.ViewModel;
using Cytefen.Connect.Context;
using Cytefen.Connect.Resources.Resources;
using Cytefen.Restful.Shenanigans;
using Company = Cytefen.Connect.ViewModel.Company;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    ///     Interaction logic for ContactContainer.xaml
    /// </summary>
    public partial class ContactContainer
    {
    }
}
