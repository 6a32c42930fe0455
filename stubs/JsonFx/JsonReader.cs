// Stand-in for JsonFx's JsonReader: reads JSON into the game's classes through System.Text.Json.
using System.Text.Json;

namespace JsonFx.Json
{
    public static class JsonReader
    {
        public static T Deserialize<T>(string value) => JsonSerializer.Deserialize<T>(value, JsonSettings.Options);
    }
}
