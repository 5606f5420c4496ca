using System.Collections.Generic;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// How files with one extension are opened, from the FileAssociationSettings XML: by a local
    /// application or in the browser.
    /// </summary>
    public class FileAssociation
    {
        /// <summary>
        /// Extension without the dot, or "default".
        /// </summary>
        public string Ext { get; set; }

        /// <summary>
        /// "Application" or "Web".
        /// </summary>
        public string Default { get; set; }

        public FileAssociationApplication Application { get; set; }

        public Web Web { get; set; }
    }

    public class FileAssociationApplication
    {
        public string Method { get; set; }

        /// <summary>
        /// URI scheme of the application, e.g. ms-word.
        /// </summary>
        public string Type { get; set; }

        public string Arguments { get; set; }

        /// <summary>
        /// Every other attribute of the Application element by name.
        /// </summary>
        public Dictionary<string, string> OtherAttributes { get; set; }
    }

    public class Web
    {
        /// <summary>
        /// "Preview" or "OfficeWebApp".
        /// </summary>
        public string Method { get; set; }
    }
}
