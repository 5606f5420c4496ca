/*
 * Three values 0 to 2, written by name in the TemplateType XML attribute: Web, Site or Content.
 */
namespace Cytefen.Model.Enums
{
    public enum TEMPLATETYPE
    {
        Web,
        Site,
        Content
    }
}
