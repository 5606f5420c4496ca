/*
 * Mutable URL with an optional description, joined into one string by ToString.
 */
namespace Cytefen.LocationData.Abstraction.Location.Values
{
    public class UrlValue
    {
        public UrlValue(string url = null, string description = null)
        {
            Url = url;
            Description = description;
        }

        public string Url { get; set; }

        public string Description { get; set; }

        public override string ToString()
        {
            // Example: Url "a" and Description "b" give "a, b"; a null Url with "b" gives ", b"; a
            // blank Description gives "a" alone.
            var temp = Url ?? string.Empty;

            var description = Description;
            if (!string.IsNullOrWhiteSpace(description))
                temp += ", " + description;

            return temp;
        }
    }
}
