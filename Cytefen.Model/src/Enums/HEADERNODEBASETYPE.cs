/*
 * Nine values numbered 0 to 8; Missing is 0 and so is the default.
 */
namespace Cytefen.Model.Enums
{
    public enum HEADERNODEBASETYPE
    {
        Missing,
        Issue,
        GenericList,
        DocumentLibrary,
        DiscussionBoard,
        Survey,
        Pictures,
        Sites,
        PeopleAndGroups
    }
}
