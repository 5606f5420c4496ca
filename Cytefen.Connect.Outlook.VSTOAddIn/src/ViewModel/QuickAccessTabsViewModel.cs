/*
 * Exposes one bindable Visibility value, TeamsVisibility, for the quick-access tabs. The setter
 * returns early on an unchanged value and otherwise stores it and signals under its own name.
 * Until set, it holds the enum's default, Visible.
 */
#region Usings

using System.Windows;
using Cytefen.Connect.ViewModel;

#endregion Usings

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class QuickAccessTabsViewModel : BaseViewModel
    {
        #region Private Fields

        private Visibility _teamsVisibility;

        #endregion Private Fields

        #region Public Properties

        public Visibility TeamsVisibility
        {
            get { return _teamsVisibility; }

            set
            {
                if (Equals(_teamsVisibility, value))
                {
                    return;
                }
                _teamsVisibility = value;
                SignalPropertyChanged("TeamsVisibility");
            }
        }
        #endregion Public Properties
    }
}
