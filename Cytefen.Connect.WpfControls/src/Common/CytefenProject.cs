/*
 * Plain data holder for a project's numeric identifier and name.
 */
namespace Cytefen.Connect.WpfControls.Common
{
    public class CytefenProject : ICytefenProject
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
