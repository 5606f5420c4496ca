namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// A Microsoft Teams team the user has joined, with its site and document library.
    /// </summary>
    public class Team
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Url { get; set; }

        public string WebUrl { get; set; }

        public string LibraryUrl { get; set; }

        public string FolderIcon { get; set; }
    }
}
