// Stand-in replacement of the maker's Prireto.Common.Core library (not served by any registry):
// only the members that src/ calls.
using System.Text.Json;

namespace Prireto.Common.Core.Utils
{
    public static class JsonDynamicPropertyHelper
    {
        /// <summary>
        /// Searches the element and everything below it, in document order, for the first property
        /// of that name and returns its text: a string as its value, anything else (a number, say)
        /// as its raw JSON. Returns an empty string when no such property exists.
        /// </summary>
        public static string ExtractNameProperties(JsonElement element, string name)
        {
            return Find(element, name) ?? string.Empty;
        }

        private static string? Find(JsonElement element, string name)
        {
            if (element.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    if (property.Name == name)
                        return property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();

                    string? found = Find(property.Value, name);
                    if (found != null)
                        return found;
                }
            }
            else if (element.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement item in element.EnumerateArray())
                {
                    string? found = Find(item, name);
                    if (found != null)
                        return found;
                }
            }

            return null;
        }
    }
}
