using System.Xml.Linq;

namespace Cytefen.Connect.Explorer.DataSource
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// The to X element
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="result">The result</param>
        /// <returns>The <see cref="bool"/></returns>
        public static bool TryParseAsXElement(this string value, out XElement result)
        {
            result = null;
            try
            {
                result = XElement.Parse(value);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
