// Stand-in for JsonFx's JsonWriter: writes objects as JSON through System.Text.Json.
using System.Text.Json;

namespace JsonFx.Json
{
    public static class JsonWriter
    {
        /// <summary>The object as compact JSON, written by its run-time type.</summary>
        public static string Serialize(object value) =>
            value == null ? "null" : JsonSerializer.Serialize(value, value.GetType(), JsonSettings.Options);
    }
}
