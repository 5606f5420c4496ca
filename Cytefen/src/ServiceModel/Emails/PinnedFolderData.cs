/*
 * A plain record of a pinned folder: its name, location, web URL and parent location, its icon,
 * and the user, client and row key it is stored under.
 */
namespace Cytefen.ServiceModel.Emails
{
    public class PinnedFolderData
    {
       public string FolderName { get; set; }
        public string Location { get; set; }
        public string WebUrl { get; set; }
        public string UserId { get; set; }
        public string ClientId { get; set; }
        public string Rowkey { get; set; }
        public string ParentLocation { get; set; }
        public string Icon { get; set; }
    
    }
}
