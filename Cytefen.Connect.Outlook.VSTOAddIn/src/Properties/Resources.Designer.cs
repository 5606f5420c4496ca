namespace Cytefen.Connect.Outlook.VSTOAddIn.Properties
{
    using System.Drawing;
    using System.IO;

    /// <summary>
    /// The images of the ribbon buttons, embedded in the add-in assembly
    /// (resources/images/*.png; blank placeholders).
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap CytefenConnect => LoadImage("CytefenConnect.png");

        internal static Bitmap CytefenCase => LoadImage("CytefenCase.png");

        internal static Bitmap CytefenConnect_explorer => LoadImage("CytefenConnect_explorer.png");

        private static Bitmap LoadImage(string fileName)
        {
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream(typeof(Resources), fileName))
            {
                return new Bitmap(stream);
            }
        }
    }
}
