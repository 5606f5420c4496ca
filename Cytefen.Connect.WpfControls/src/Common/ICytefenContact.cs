namespace Cytefen.Connect.WpfControls.Common
{
    /// <summary>
    /// A contact offered or chosen in a contact search field.
    /// </summary>
    public interface ICytefenContact
    {
        string Uid { get; set; }

        string Name { get; set; }

        string CompanyName { get; set; }

        string CompanyUid { get; set; }
    }
}
