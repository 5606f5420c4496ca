using System.Collections.Generic;

namespace Cytefen.Connect.Explorer
{
    /// <summary>
    /// State the Explorer screen shares between its pieces: the files dropped for upload.
    /// </summary>
    public static class GlobalVar
    {
        public static List<string> SelectedFiles { get; set; }
    }
}
