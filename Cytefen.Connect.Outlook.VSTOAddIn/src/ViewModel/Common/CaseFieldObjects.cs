using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Cytefen.Connect.DataProvider.Base;
using Cytefen.Connect.WpfControls.Common;

namespace Cytefen.Connect.ViewModel.Common
{
    /// <summary>One choice of a lookup field of the create-case form: the lookup item's ID and Title.</summary>
    public class ChoiceObject : IChoiceObject
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// A user field of the create-case form: the chosen users and the suggestions of the current
    /// search in <see cref="LocationDataField"/>'s user list.
    /// </summary>
    public class PeoplePickerObject : TextBoxObject, IPeoplePickerObject
    {
        public ObservableCollection<IUser> SelectedUsers { get; set; } = new ObservableCollection<IUser>();
        public ObservableCollection<IUserSuggestion> UserSuggestions { get; set; } = new ObservableCollection<IUserSuggestion>();
        public bool AllowMultiple { get; set; }
        public int UserSelectionScope { get; set; }
        public int UserSelectionMode { get; set; }
        public string WebUrl { get; set; }
        public SelectionChangedEventHandler OnUserSelected { get; set; }
        public UserDeleteEventHandler OnUserDeleted { get; set; }
        public System.EventHandler SearchTextChanged { get; set; }
        public RoutedEventHandler AutoCompleteBoxPopulating { get; set; }
        public bool IsHandled { get; set; }
        public SelectionChangedEventHandler OnSelectionChanged { get; set; }
        public Cytefen.LocationData.Abstraction.Schema.Information.IField LocationDataField { get; set; }

        /// <summary>The form's required-field check reads Value: here the chosen users' e-mails.</summary>
        string IFieldObject.Value
        {
            get => string.Join(";", SelectedUsers.Select(u => u.Email));
            set { }
        }
    }

    /// <summary>A project field of the create-case form: the chosen projects and the suggestions of the current search.</summary>
    public class ProjectSearchObject : TextBoxObject, IProjectSearchObject
    {
        public ObservableCollection<ICytefenProject> SelectedProjects { get; set; } = new ObservableCollection<ICytefenProject>();
        public ObservableCollection<ICytefenProject> ProjectSuggestions { get; set; } = new ObservableCollection<ICytefenProject>();
        public bool AllowMultiple { get; set; }
        public ProjectDeleteEventHandler OnProjectDeleted { get; set; }
        public System.EventHandler SearchTextChanged { get; set; }
        public bool IsHandled { get; set; }
        public bool IsSearching { get; set; }
        public SelectionChangedEventHandler OnSelectionChanged { get; set; }

        /// <summary>The form's required-field check reads Value: here the chosen projects' names.</summary>
        string IFieldObject.Value
        {
            get => string.Join(";", SelectedProjects.Select(p => p.Name));
            set { }
        }
    }
}
