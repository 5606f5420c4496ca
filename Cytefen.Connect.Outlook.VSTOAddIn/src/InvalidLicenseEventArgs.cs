using System;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// This class is used when the user's default profile isn't validated successfully.
    /// </summary>
    public class InvalidLicenseEventArgs : EventArgs
    {
        /// <summary>
        /// Shown as the message bar's description, per the constructor.
        /// </summary>
        public string Message1 { get; set; }

        /// <summary>
        /// Shown as the message bar's body; both texts are stored as given, null included.
        /// </summary>
        public string Message2 { get; set; }

        /// <summary>
        /// Constructor with parameters
        /// </summary>
        /// <param name="message1"> The message bar's description. </param>
        /// <param name="message2"> The message bar's body. </param>
        public InvalidLicenseEventArgs(string message1, string message2)
        {
            this.Message1 = message1;
            this.Message2 = message2;
        }
    }
}
