namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    /// <summary>
    /// The admin setting QuickAccessCacheCheckInterval: minutes until the first background refresh
    /// of the local caches, and between the later ones.
    /// </summary>
    public class QuickAccessCacheCheckIntervals
    {
        public double FirstInterval { get; set; }

        public double SecondInterval { get; set; }
    }
}
