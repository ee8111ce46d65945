/*
 * Masks credentials in request and response text before it is logged. Text up to the first '{' is
 * treated as a header part, where Bearer tokens are shortened. The rest is parsed as JSON and
 * rewritten, and the string values of listed property names are shortened at any depth.
 */
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace ApiChecker.Services;

public static class LogSanitizer
{
    /// <summary>
    /// Names are matched without regard to case, so "ApiKey" and "APIKEY" are both masked.
    /// </summary>
    private static readonly HashSet<string> SensitivePropertyNames = new(StringComparer.OrdinalIgnoreCase)
    {
        "apiKey",
        "apiLogin",
        "clientSecret",
        "token",
        "password",
        "accessToken"
    };

    public static string MaskSecrets(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return text!;

        // With no '{', the whole text counts as the prefix and the JSON part is empty, which
        // MaskJsonSecrets returns unchanged.
        var bodyStart = text.IndexOf('{');
        if (bodyStart < 0)
            bodyStart = text.Length;

        var prefix = Regex.Replace(text[..bodyStart], @"(?<=Bearer )\S+", match => MaskValue(match.Value));
        var json = text[bodyStart..];
        return prefix + MaskJsonSecrets(json);
    }

    /// <summary>
    /// Valid JSON always comes back re-indented, even when it holds no secrets. Text that fails to
    /// parse, including JSON followed by extra text, is returned unchanged.
    /// </summary>
    public static string MaskJsonSecrets(string? json)
    {
        if (string.IsNullOrWhiteSpace(json))
            return json!;

        try
        {
            using var document = JsonDocument.Parse(json);
            using var stream = new MemoryStream();
            using var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true });
            WriteMaskedElement(writer, document.RootElement);
            // Flush pushes buffered output into the stream, which has to happen before ToArray
            // reads it.
            writer.Flush();
            return Encoding.UTF8.GetString(stream.ToArray());
        }
        catch (JsonException)
        {
            return json;
        }
    }

    private static void WriteMaskedElement(Utf8JsonWriter writer, JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                writer.WriteStartObject();
                foreach (var property in element.EnumerateObject())
                {
                    writer.WritePropertyName(property.Name);
                    // Only string values are masked; a listed name holding an object or array is
                    // recursed into, and one holding a number is copied as it is.
                    if (SensitivePropertyNames.Contains(property.Name) && property.Value.ValueKind == JsonValueKind.String)
                        writer.WriteStringValue(MaskValue(property.Value.GetString()));
                    else
                        WriteMaskedElement(writer, property.Value);
                }
                writer.WriteEndObject();
                break;
            case JsonValueKind.Array:
                writer.WriteStartArray();
                foreach (var item in element.EnumerateArray())
                    WriteMaskedElement(writer, item);
                writer.WriteEndArray();
                break;
            default:
                element.WriteTo(writer);
                break;
        }
    }

    /// <summary>
    /// Values of up to 8 characters become "***". Longer ones keep 4 characters at each end, so
    /// "abcdefghijkl" becomes "abcd...ijkl". Null or empty gives an empty string.
    /// </summary>
    private static string MaskValue(string? value)
    {
        if (string.IsNullOrEmpty(value))
            return string.Empty;

        if (value.Length <= 8)
            return "***";

        return $"{value[..4]}...{value[^4..]}";
    }
}
