namespace Cytefen.Connect.WpfControls.Common
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// The Lookup-object.
    /// </summary>
    public interface ILookupObject : ITextBoxObject
    {
        /// <summary>
        /// Gets the choices.
        /// </summary>
        /// <value>The choices.</value>
        ObservableCollection<IChoiceObject> Choices { get; }

        /// <summary>
        /// Gets or sets the selected choice.
        /// </summary>
        /// <value>The selected choice.</value>
        IChoiceObject SelectedChoice { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        string Text { get; set; }
    }
}
