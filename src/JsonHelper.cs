using System.Text.Encodings.Web;
using System.Text.Json;

public static class JsonHelper
{
    // Names are written as they are (no \uXXXX escapes), as the Lua side reads them.
    private static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static T FromJson<T>(string json)
    {
        return JsonSerializer.Deserialize<T>(json, options);
    }

    public static string ToJson(object obj)
    {
        return JsonSerializer.Serialize(obj, options);
    }
}
