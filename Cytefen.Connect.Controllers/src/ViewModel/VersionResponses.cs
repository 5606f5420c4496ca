using System;

namespace Cytefen.Connect.ViewModel.Model
{
    /// <summary>
    /// Answer of the settings API's CheckVersionAndDownload call.
    /// </summary>
    public class CheckVersionAndDownloadResponse
    {
    }

    /// <summary>
    /// Newest add-in version the settings API offers.
    /// </summary>
    public class GetVersionNoAvailableOnTheCloudResponse
    {
        public Version Version { get; set; }
    }

    /// <summary>
    /// The setup program of the newest version, Base64-encoded.
    /// </summary>
    public class VersionDownloadResponse
    {
        public string ExeContent { get; set; }
    }
}
