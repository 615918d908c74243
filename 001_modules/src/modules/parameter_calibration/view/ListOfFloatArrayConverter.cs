/*
 * Reads and writes List<float[]> for JSON. Reading hands a nested array token to the serializer as a
 * list of float arrays and wraps a flat array or any other value, deserialised as float[], in a
 * one-element list.
 * Writing puts each inner array on its own line.
 */
namespace modules.parameter_calibration.view {
  using System;
  using System.Collections.Generic;
  using Newtonsoft.Json;
  using Newtonsoft.Json.Linq;

  public class ListOfFloatArrayConverter : JsonConverter {
    public override bool CanConvert(Type objectType) {
      // IsAssignableFrom also accepts types derived from List<float[]>.
      return typeof(List<float[]>).IsAssignableFrom(objectType);
    }

    public override object ReadJson(JsonReader reader,
                   Type objectType,
                   object existingValue,
                   JsonSerializer serializer) {
      if (reader.TokenType == JsonToken.StartArray) {
        JArray token = JArray.Load(reader);
        if (token.Count == 0 || token[0].Type == JTokenType.Array) {
          // [[xx,xx], [xx,xx]]
          return token.ToObject<List<float[]>>(serializer);
        }
        // [xx, xx]
        return new List<float[]> { token.ToObject<float[]>(serializer) };
      } else {
        // [xx, xx]
        float[] array = serializer.Deserialize<float[]>(reader);
        return new List<float[]> { array };
      }
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
      List<float[]> list = (List<float[]>)value;

      writer.WriteStartArray();
      foreach (var array in list) {
        writer.WriteStartArray();

        // Formatting is switched off only around each inner array and restored afterwards, so
        // indentation still separates levels while the values of one level stay on one line.
        var format = writer.Formatting;
        writer.Formatting = Formatting.None;
        foreach (var val in array) {
          writer.WriteValue(val);
        }
        writer.WriteEndArray();
        writer.Formatting = format;
      }
      writer.WriteEndArray();
    }
  }
}
