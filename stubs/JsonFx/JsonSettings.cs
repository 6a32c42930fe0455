// Stand-in for JsonFx's reading and writing settings: the System.Text.Json options that
// JsonReader and JsonWriter share.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JsonFx.Json
{
    internal static class JsonSettings
    {
        /// <summary>
        /// Public fields and settable properties by their names as written (case-sensitive),
        /// numbers also read from strings, no indentation. Get-only properties are not written:
        /// they cannot be read back, and the game's data classes compute them on demand.
        /// </summary>
        internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            IgnoreReadOnlyProperties = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
            PropertyNameCaseInsensitive = false,
            WriteIndented = false,
        };
    }
}
