/*
 * Holds the state of one metadata field shown in a text box. Each setter stores its value and
 * calls SignalPropertyChanged so that bound controls refresh. Value differs from the other
 * properties: it ignores an unchanged assignment, and it also announces FormattedValue, which
 * subclasses can override to display the value differently. LocationDataField and the five
 * event-handler properties are plain auto-properties that raise no notification.
 */
using System.Windows.Input;
using System.Windows.Media;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using Cytefen.LocationData.Abstraction.Schema.Information;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// A metadata field edited in a text box (TextBoxTemplate): the field's name, value and rules,
    /// the box's look, and the handlers the template forwards its events to. Base of the other
    /// metadata field objects.
    /// </summary>
    public class TextBoxMetadataObject : BaseViewModel, ITextBoxMetadataObject
    {
        private string _name;
        private string _displayName;
        private string _value;
        private bool _required;
        private bool _isReadOnly;
        private string _type;
        private double _minHeight;
        private double _width;
        private double _fontSize;
        /// <summary>
        /// Brushes are held by reference, so changing a brush's colour in place raises no
        /// notification from this object.
        /// </summary>
        private Brush _foreground;
        private Brush _borderBrush;
        private bool _acceptsReturn;

        public string Name
        {
            get => _name;
            set
            {
                // Unlike Value, this setter and the ones below signal a change even when the new
                // value equals the old one.
                _name = value;
                SignalPropertyChanged(nameof(Name));
            }
        }

        public string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                SignalPropertyChanged(nameof(DisplayName));
            }
        }

        public string Value
        {
            get => _value;
            set
            {
                // The static Equals compares strings by value, so assigning the same text again
                // signals nothing. Null equals null, so setting an already null value is skipped
                // as well.
                if (Equals(_value, value))
                {
                    return;
                }

                _value = value;
                SignalPropertyChanged(nameof(Value));
                // FormattedValue is computed from Value, so it is announced here too. Without
                // this, a binding to FormattedValue would keep showing the old text.
                SignalPropertyChanged(nameof(FormattedValue));
            }
        }

        /// <summary>
        /// A text field shows its value as it is.
        /// </summary>
        public virtual string FormattedValue => Value;

        public bool Required
        {
            get => _required;
            set
            {
                _required = value;
                SignalPropertyChanged(nameof(Required));
            }
        }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set
            {
                _isReadOnly = value;
                SignalPropertyChanged(nameof(IsReadOnly));
            }
        }

        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                SignalPropertyChanged(nameof(Type));
            }
        }

        /// <summary>
        /// This property raises no notification, so a binding will not see it being reassigned.
        /// </summary>
        public IField LocationDataField { get; set; }

        public double MinHeight
        {
            get => _minHeight;
            set
            {
                _minHeight = value;
                SignalPropertyChanged(nameof(MinHeight));
            }
        }

        public double Width
        {
            get => _width;
            set
            {
                _width = value;
                SignalPropertyChanged(nameof(Width));
            }
        }

        public double FontSize
        {
            get => _fontSize;
            set
            {
                _fontSize = value;
                SignalPropertyChanged(nameof(FontSize));
            }
        }

        public Brush Foreground
        {
            get => _foreground;
            set
            {
                _foreground = value;
                SignalPropertyChanged(nameof(Foreground));
            }
        }

        public Brush BorderBrush
        {
            get => _borderBrush;
            set
            {
                _borderBrush = value;
                SignalPropertyChanged(nameof(BorderBrush));
            }
        }

        public bool AcceptsReturn
        {
            get => _acceptsReturn;
            set
            {
                _acceptsReturn = value;
                SignalPropertyChanged(nameof(AcceptsReturn));
            }
        }

        /// <summary>
        /// These handlers are only stored here and never attached by this class. Each one stays
        /// null until a caller sets it.
        /// </summary>
        public KeyEventHandler OnKeyDown { get; set; }

        public KeyEventHandler OnKeyUp { get; set; }

        public System.Windows.RoutedEventHandler OnGotFocus { get; set; }

        public System.Windows.RoutedEventHandler OnLostFocus { get; set; }

        public TextCompositionEventHandler PreviewTextInput { get; set; }
    }
}
