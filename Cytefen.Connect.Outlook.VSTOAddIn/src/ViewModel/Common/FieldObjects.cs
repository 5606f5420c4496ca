using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Cytefen.Connect.WpfControls.Common;

namespace Cytefen.Connect.ViewModel.Common
{
    /// <summary>
    /// A text field of the create-case form (CreateCaseModal puts these into CaseViewModel.CaseObjects):
    /// name, label, value and the look and handlers the form's text template uses.
    /// </summary>
    public class TextBoxObject : ITextBoxObject
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Value { get; set; }
        public bool Required { get; set; }
        public string Type { get; set; }
        public double MinHeight { get; set; }
        public double Width { get; set; }
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
        public Brush BorderBrush { get; set; }
        public bool AcceptsReturn { get; set; }
        public KeyEventHandler OnKeyDown { get; set; }
        public KeyEventHandler OnKeyUp { get; set; }
        public RoutedEventHandler OnGotFocus { get; set; }
        public RoutedEventHandler OnLostFocus { get; set; }
        public TextCompositionEventHandler PreviewTextInput { get; set; }
    }

    /// <summary>A date field of the create-case form; Value holds the text shown, SelectedDate the chosen date.</summary>
    public class DatePickerObject : TextBoxObject
    {
        public DateTime? SelectedDate { get; set; }
    }

    /// <summary>A choice field of the create-case form; Value holds the chosen choice.</summary>
    public class ComboBoxObject : TextBoxObject
    {
        public List<string> Choices { get; set; } = new List<string>();
    }

    /// <summary>A lookup field of the create-case form: its choices and the one selected.</summary>
    public class LookupObject : TextBoxObject, ILookupObject
    {
        public ObservableCollection<IChoiceObject> Choices { get; } = new ObservableCollection<IChoiceObject>();
        public IChoiceObject SelectedChoice { get; set; }
        public string Text { get; set; }
    }

    /// <summary>A contact or company field of the create-case form: the chosen contacts and the suggestions of the current search.</summary>
    public class ContactSearchObject : TextBoxObject, IContactSearchObject
    {
        public ObservableCollection<ICytefenContact> SelectedContacts { get; set; } = new ObservableCollection<ICytefenContact>();
        public ObservableCollection<ICytefenContact> ContactSuggestions { get; set; } = new ObservableCollection<ICytefenContact>();
        public bool AllowMultiple { get; set; }
        public bool IsSearching { get; set; }
    }
}
