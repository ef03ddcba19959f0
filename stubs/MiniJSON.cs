// Stand-in for the MiniJSON library, handing on to System.Text.Json.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

// Decoding gives Hashtable for objects, ArrayList for arrays, double for numbers, string, bool and
// null; invalid JSON gives null. Encoding takes dictionaries, lists, strings, numbers, bools and null
// (anything else as its text); a value JSON cannot hold (NaN, infinity) gives null.
public static class MiniJSON
{
    public static string jsonEncode(object json)
    {
        try
        {
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                write(writer, json);
            return Encoding.UTF8.GetString(stream.ToArray());
        }
        catch (ArgumentException)
        {
            return null;
        }
    }

    static void write(Utf8JsonWriter w, object v)
    {
        switch (v)
        {
            case null: w.WriteNullValue(); break;
            case string s: w.WriteStringValue(s); break;
            case char c: w.WriteStringValue(c.ToString()); break;
            case bool b: w.WriteBooleanValue(b); break;
            case IDictionary d:
                w.WriteStartObject();
                foreach (DictionaryEntry e in d)
                {
                    w.WritePropertyName(Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                    write(w, e.Value);
                }
                w.WriteEndObject();
                break;
            case IEnumerable list:
                w.WriteStartArray();
                foreach (object e in list)
                    write(w, e);
                w.WriteEndArray();
                break;
            case float f: w.WriteNumberValue(f); break;
            case double n: w.WriteNumberValue(n); break;
            case decimal m: w.WriteNumberValue(m); break;
            case sbyte or byte or short or ushort or int or uint or long:
                w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture)); break;
            case ulong u: w.WriteNumberValue(u); break;
            default: w.WriteStringValue(Convert.ToString(v, CultureInfo.InvariantCulture)); break;
        }
    }

    public static object jsonDecode(string json)
    {
        if (json == null)
            return null;
        try
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            return read(doc.RootElement);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var table = new Hashtable();
                foreach (JsonProperty p in e.EnumerateObject())
                    table[p.Name] = read(p.Value);
                return table;
            case JsonValueKind.Array:
                var list = new ArrayList();
                foreach (JsonElement i in e.EnumerateArray())
                    list.Add(read(i));
                return list;
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number: return e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }
}
