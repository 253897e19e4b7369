/*
 * Turns a JSON object into a Dictionary of plain .NET values, recursing through ParseJsonElement:
 * strings, decimals, bools, null, Lists for arrays and nested Dictionaries for objects. For
 * example, {"a":[1,{"b":true}]} gives a mapped to a List holding 1m and a Dictionary with b =
 * true. The top level must be an object.
 */
using System.Text.Json;

namespace Common.FileSystem
{
    class JsonToLibary
    {
        public static Dictionary<string, object> ParseJson(string json) =>
            JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(json)
            .Select(d => new { key = d.Key, value = ParseJsonElement(d.Value) })
            .ToDictionary(a => a.key, a => a.value);

        /// <summary>
        /// Numbers always come back as decimal, so a value beyond decimal's range, such as 1e400,
        /// makes GetDecimal throw. A nested object is re-serialized to raw text and parsed again
        /// with ParseJson.
        /// </summary>
        static object ParseJsonElement(JsonElement elem) => elem.ValueKind switch
        {
            JsonValueKind.String => elem.GetString(),
            JsonValueKind.Number => elem.GetDecimal(),
            JsonValueKind.False => false,
            JsonValueKind.True => true,
            JsonValueKind.Array => elem.EnumerateArray()
            .Select(e => ParseJsonElement(e))
            .ToList(),
            JsonValueKind.Null => null,
            JsonValueKind.Object => ParseJson(elem.GetRawText()),
            _ => throw new NotSupportedException(),
        };
    }
}
