/*
 * Direction of a mail; Unknown is 0, the default value.
 */
namespace Cytefen.ServiceModel.Emails
{
    public enum EmailDirection
    {
        Unknown,
        Incoming,
        Outgoing
    }
}
