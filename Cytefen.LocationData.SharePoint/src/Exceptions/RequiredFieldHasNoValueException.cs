/*
 * Exception for a required SharePoint field with no value; it keeps the field's internal name and
 * builds a message that adds any extra text on a new line.
 */
using System;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Exceptions
{
    [PublicAPI]
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public class RequiredFieldHasNoValueException : Exception
    {
        [NotNull]
        private static string CreateMessageForBaseException(string fieldInternalName, string additionalMessage)
        {
            var message = $"The required SharePoint field {fieldInternalName} has no value.";

            // Blank or whitespace-only extra text is dropped, so "  " leaves just the first
            // sentence with no trailing newline.
            if (!string.IsNullOrWhiteSpace(additionalMessage))
            {
                message += "\n" + additionalMessage;
            }

            return message;
        }

        public string FieldInternalName { get; }

        public RequiredFieldHasNoValueException(string fieldInternalName, string message = null)
            : base(CreateMessageForBaseException(fieldInternalName, message))
        {
            FieldInternalName = fieldInternalName;
        }
    }
}
