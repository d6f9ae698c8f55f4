// Stand-in replacement of the maker's Prireto.Common.Core library (not served by any registry):
// only the members that src/ calls, on Newtonsoft.Json.
using Newtonsoft.Json;

namespace Prireto.Common.Core.Utils
{
    /// <summary>
    /// JSON through Newtonsoft.Json, so property names or [JsonProperty] give the wire names and
    /// System.Text.Json attributes are not read.
    /// </summary>
    public static class MTJsonConvert
    {
        public static T? DeserializeObject<T>(string? json, string dateFormat = "")
        {
            if (string.IsNullOrEmpty(json))
                return default;

            return JsonConvert.DeserializeObject<T>(json, Settings(false, dateFormat));
        }

        public static string SerializeJsonObject(object? value, bool ignoreNullValues, string dateFormat)
        {
            return JsonConvert.SerializeObject(value, Settings(ignoreNullValues, dateFormat));
        }

        private static JsonSerializerSettings Settings(bool ignoreNullValues, string dateFormat)
        {
            var settings = new JsonSerializerSettings
            {
                NullValueHandling = ignoreNullValues ? NullValueHandling.Ignore : NullValueHandling.Include
            };

            if (!string.IsNullOrEmpty(dateFormat))
                settings.DateFormatString = dateFormat;

            return settings;
        }
    }
}
