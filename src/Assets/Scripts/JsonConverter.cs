/*
 * Static helpers that turn objects into JSON text and back with Newtonsoft.Json, reading from a
 * string, a stream or a file path. A null string, a null path or a missing file gives default(T)
 * without parsing anything.
 */
using Newtonsoft.Json;
using System.IO;

namespace LanneRo.Convert
{
    public class JsonConverter
    {
        public static string ToJSON(object obj, bool indent = false)
        {
            Formatting formatting = indent ? Formatting.Indented : Formatting.None;
            return JsonConvert.SerializeObject(obj, formatting);
        }

        public static T ToObject<T>(string json)
        {
            // A null string returns default(T), which is null for reference types and zero for
            // numbers, without calling the parser.
            if (json == null)
                return default(T);
            
            return JsonConvert.DeserializeObject<T> (json);
        }

        public static T ToObject<T>(Stream stream)
        {
            // Disposing the StreamReader also closes the caller's stream, so that stream cannot be
            // read again after this call.
            using (StreamReader reader = new StreamReader(stream)) 
            using (JsonTextReader jsonReader = new JsonTextReader(reader)) 
            {
                JsonSerializer serializer = new JsonSerializer();
                return serializer.Deserialize<T>(jsonReader);
            }
        }

        public static T ToObjectFromFile<T>(string filePath)
        {
            if (filePath == null)
                return default(T);

            // A missing file returns default(T) as well, so callers see the same result for a
            // missing file as for a null path.
            if (!File.Exists(filePath))
                return default(T);

            using (var stream = File.OpenText (filePath))
            {
                JsonSerializer serializer = new JsonSerializer();
                // File.OpenText yields a StreamReader, and the untyped Deserialize result is cast
                // to T.
                var result = serializer.Deserialize (stream, typeof(T));
                return (T)result;
            }
        }

        public static object ToObject(System.Type type, string json)
        {
            return JsonConvert.DeserializeObject(json, type);
        }
    }
}
