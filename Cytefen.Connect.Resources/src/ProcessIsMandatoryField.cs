/*
 * Defines an attached boolean that marks a TextBlock as mandatory by rewriting its text. Setting
 * the value runs the coerce callback, which adds or removes a trailing asterisk and returns the
 * value unchanged.
 */
using System;
using System.Windows;

namespace Cytefen.Connect.Resources.AttachedProperty
{
    public class ProcessIsMandatoryField : DependencyObject
    {
        public static readonly DependencyProperty IsMandatoryProperty = DependencyProperty.RegisterAttached(
            "IsMandatory",
            typeof(bool),
            typeof(ProcessIsMandatoryField),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure, null, new CoerceValueCallback(CoercevalueUpdated)));

        public static bool GetIsMandatory(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsMandatoryProperty);
        }

        public static void SetIsMandatory(DependencyObject obj, bool value)
        {
            obj.SetValue(IsMandatoryProperty, value);
        }

        private static void OnValueUpdated(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
        }

        private static object CoercevalueUpdated(DependencyObject obj, object value)
        {
            var textBlock = obj as System.Windows.Controls.TextBlock;
            if (textBlock != null)
            {
                // Strips every trailing space and asterisk so repeated coercion never stacks
                // markers: "Name *" becomes "Name", then true gives "Name *" again.
                var oldText = textBlock.Text.TrimEnd(' ', '*');
                // SetCurrentValue changes the text without replacing any binding set on Text.
                textBlock.SetCurrentValue(System.Windows.Controls.TextBlock.TextProperty, (bool)value ? $"{oldText} *" : oldText);
            }
            return value;
        }
    }
}
