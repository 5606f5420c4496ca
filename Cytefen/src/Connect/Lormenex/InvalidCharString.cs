/*
 * A constant string of characters, including a tab, that the program treats as invalid.
 */
namespace Cytefen.Connect.Lormenex
{
    public class InvalidCharString
    {
        public const string Value = @"\/:*?""<>|#'" + "\t" + "♪◙";
    }
}
