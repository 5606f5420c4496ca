/*
 * Chooses the editor template for a metadata object by the interfaces it implements. The five
 * templates are loaded once, into static fields, from a resource dictionary in this assembly.
 * Checks run in a fixed order and the first match wins, so an object that implements two of the
 * interfaces gets the earlier template. Anything that is not an IMetadataObject throws
 * NotSupportedException. An IMetadataObject that matches none of the checks throws
 * ArgumentOutOfRangeException.
 */
using System;
using System.Windows;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;

namespace Cytefen.Connect.WpfControls.EditMetadata.Templates
{
    public class MetadataObjectTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        /// <summary>
        /// Declared before the template fields because static initializers run in text order, and
        /// those fields read from this dictionary.
        /// </summary>
        private static readonly ResourceDictionary DataTemplates = new ResourceDictionary
        {
            Source = new Uri(
                "/Cytefen.Connect.WpfControls;component/EditMetadata/Templates/MetadataObjectTemplateDictionary.xaml",
                UriKind.Relative)
        };

        private static readonly DataTemplate TextBoxTemplate =
            (DataTemplate)DataTemplates["TextBoxTemplate"];

        private static readonly DataTemplate DatePickerTemplate =
            (DataTemplate)DataTemplates["DatePickerTemplate"];

        private static readonly DataTemplate ComboBoxTemplate =
            (DataTemplate)DataTemplates["ComboBoxTemplate"];

        private static readonly DataTemplate LookupTemplate =
            (DataTemplate)DataTemplates["LookupTemplate"];

        private static readonly DataTemplate PeoplePickerTemplate =
            (DataTemplate)DataTemplates["PeoplePickerTemplate"];

        /// <summary>
        /// A single shared instance. The selector keeps no per-instance state, so one instance
        /// serves every caller.
        /// </summary>
        public static MetadataObjectTemplateSelector Instance { get; } = new MetadataObjectTemplateSelector();

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(item is IMetadataObject))
                throw new NotSupportedException();

            // Lookup is tested first, so an object that is both a lookup and a combo-box object
            // gets the lookup template.
            if (item is ILookupMetadataObject)
                return LookupTemplate;

            if (item is IPeoplePickerObject)
                return PeoplePickerTemplate;

            if (item is IComboBoxMetadataObject)
                return ComboBoxTemplate;

            if (item is IDatePickerMetadataObject)
                return DatePickerTemplate;

            if (item is ITextBoxMetadataObject)
                return TextBoxTemplate;

            throw new ArgumentOutOfRangeException();
        }
    }
}
