// Stand-in for Redemption (namespace Redemption), written from this project's callers:
// the rdo enumerations and values they name, with Redemption's numbers.
namespace Redemption
{
    public enum rdoDefaultFolders
    {
        olFolderInbox = 6,
    }

    public enum rdoSaveAsType
    {
        olMSGUnicode = 9,
    }

    public enum rdoUserPropertyType
    {
        olText = 1,
    }
}
