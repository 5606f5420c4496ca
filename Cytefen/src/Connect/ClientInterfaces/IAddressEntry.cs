namespace Cytefen.Connect.ClientInterfaces
{
    /// <summary>
    /// An address book entry of the mail client, kept behind this interface so that the contracts
    /// need no mail client library; the client's own code unwraps it.
    /// </summary>
    public interface IAddressEntry
    {
    }
}
