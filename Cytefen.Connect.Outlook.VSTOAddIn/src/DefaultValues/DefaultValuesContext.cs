/*
 * Bundles the contact, mail and file details that the value getters read. The empty constructor
 * leaves all three null until they are assigned.
 */
namespace Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues
{
  public class DefaultValuesContext
  {
    public ContactDetails ContactDetails { get; set;}

    public MailDetails MailDetails { get; set; }

    public FileDetails FileDetails { get; set; }

    public DefaultValuesContext()
    {

    }
  }
}
