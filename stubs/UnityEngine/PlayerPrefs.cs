// Stand-in for UnityEngine: PlayerPrefs, kept in PlayerPrefs.json under Application.persistentDataPath.
// The file is written on every change and read again when persistentDataPath changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly object gate = new object();
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string loadedFrom;

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object value = Get(key);
            return value is int ? (int)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object value = Get(key);
            return value is float ? (float)value : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            object value = Get(key);
            return value is string ? (string)value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static bool HasKey(string key)
        {
            return Get(key) != null;
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                Load();
                if (values.Remove(key))
                {
                    Write();
                }
            }
        }

        public static void DeleteAll()
        {
            lock (gate)
            {
                Load();
                values.Clear();
                Write();
            }
        }

        // Every change is already on disk.
        public static void Save()
        {
        }

        private static object Get(string key)
        {
            lock (gate)
            {
                Load();
                object value;
                return values.TryGetValue(key, out value) ? value : null;
            }
        }

        private static void Set(string key, object value)
        {
            lock (gate)
            {
                Load();
                values[key] = value;
                Write();
            }
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static void Load()
        {
            string path = FilePath;
            if (path == loadedFrom)
            {
                return;
            }
            loadedFrom = path;
            values.Clear();
            if (!File.Exists(path))
            {
                return;
            }
            try
            {
                new Reader(File.ReadAllText(path, Encoding.UTF8)).ReadObject(values);
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: " + path + " could not be read: " + e.Message);
                values.Clear();
            }
        }

        // One flat JSON object: ints as integers, floats as numbers with a point or exponent, strings as strings.
        private static void Write()
        {
            StringBuilder json = new StringBuilder("{\n");
            bool first = true;
            foreach (KeyValuePair<string, object> pair in values)
            {
                if (!first)
                {
                    json.Append(",\n");
                }
                first = false;
                json.Append("  ").Append(Quote(pair.Key)).Append(": ");
                if (pair.Value is int)
                {
                    json.Append(((int)pair.Value).ToString(CultureInfo.InvariantCulture));
                }
                else if (pair.Value is float)
                {
                    json.Append(FloatText((float)pair.Value));
                }
                else
                {
                    json.Append(Quote((string)pair.Value));
                }
            }
            json.Append("\n}\n");
            string path = FilePath;
            string temp = path + ".tmp";
            File.WriteAllText(temp, json.ToString(), new UTF8Encoding(false));
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            File.Move(temp, path);
        }

        private static string FloatText(float value)
        {
            if (float.IsNaN(value) || float.IsInfinity(value))
            {
                return "0.0";
            }
            string text = value.ToString("R", CultureInfo.InvariantCulture);
            return text.IndexOfAny(new[] { '.', 'E', 'e' }) < 0 ? text + ".0" : text;
        }

        private static string Quote(string s)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.Append('"').ToString();
        }

        private sealed class Reader
        {
            private readonly string text;
            private int pos;

            public Reader(string text)
            {
                this.text = text;
            }

            public void ReadObject(Dictionary<string, object> into)
            {
                Expect('{');
                SkipSpace();
                if (Peek() == '}')
                {
                    pos++;
                    return;
                }
                while (true)
                {
                    SkipSpace();
                    string key = ReadString();
                    Expect(':');
                    SkipSpace();
                    into[key] = Peek() == '"' ? ReadString() : ReadNumber();
                    SkipSpace();
                    char c = text[pos++];
                    if (c == '}')
                    {
                        return;
                    }
                    if (c != ',')
                    {
                        throw new FormatException("',' or '}' expected at " + pos);
                    }
                }
            }

            private object ReadNumber()
            {
                int start = pos;
                while (pos < text.Length && "+-0123456789.eE".IndexOf(text[pos]) >= 0)
                {
                    pos++;
                }
                string number = text.Substring(start, pos - start);
                if (number.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0)
                {
                    return float.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                return int.Parse(number, NumberStyles.Integer, CultureInfo.InvariantCulture);
            }

            private string ReadString()
            {
                Expect('"');
                StringBuilder sb = new StringBuilder();
                while (true)
                {
                    char c = text[pos++];
                    if (c == '"')
                    {
                        return sb.ToString();
                    }
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    char e = text[pos++];
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            sb.Append((char)int.Parse(text.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            pos += 4;
                            break;
                        default: sb.Append(e); break;
                    }
                }
            }

            private void Expect(char c)
            {
                SkipSpace();
                if (pos >= text.Length || text[pos] != c)
                {
                    throw new FormatException("'" + c + "' expected at " + pos);
                }
                pos++;
            }

            private char Peek()
            {
                return text[pos];
            }

            private void SkipSpace()
            {
                while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                {
                    pos++;
                }
            }
        }
    }
}
