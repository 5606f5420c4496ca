/*
 * Holds a single string constant naming a favourite type.
 */
namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    internal class FavoriteTypes
    {
        public const string Linklist = "Linklist";
    }
}
