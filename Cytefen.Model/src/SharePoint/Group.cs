/*
 * Plain data holder for a group's title, numeric id and description.
 */
namespace Cytefen.Model.SharePoint
{
    public class Group
    {
        public string Title { get; set; }
        public int Id { get; set; }
        public string Description { get; set; }
    }
}
