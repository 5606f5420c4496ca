namespace Cytefen.Connect.WpfControls.Common
{
    using Cytefen.Connect.WpfControls.EditMetadata.Objects;

    /// <summary>
    /// One logged e-mail of a conversation in the conversation history.
    /// </summary>
    public interface IConversationItem
    {
        IEmailStatusDataContainer EmailDataContainer { get; set; }
    }
}
