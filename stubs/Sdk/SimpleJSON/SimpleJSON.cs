// Stand-in for SimpleJSON: JSON.Parse and JSONNode, as IabPlugin reads the store's answers with them
// (a node by key, and a node's value as a string). A small real JSON reader: objects, arrays, strings
// with escapes, numbers, true, false and null; text that is not JSON throws a FormatException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null)
            {
                throw new ArgumentNullException("aJSON");
            }
            return new JsonReader(aJSON).ReadDocument();
        }
    }

    public class JSONNode
    {
        internal enum Kind
        {
            Object,
            Array,
            String,
            Number,
            Bool,
            Null,
        }

        private readonly Kind kind;
        // The value of a string, the token of a number, "true"/"false"; null for the others.
        private readonly string text;
        private readonly List<KeyValuePair<string, JSONNode>> members;
        private readonly List<JSONNode> items;

        private JSONNode(Kind kind, string text)
        {
            this.kind = kind;
            this.text = text;
            if (kind == Kind.Object)
            {
                members = new List<KeyValuePair<string, JSONNode>>();
            }
            else if (kind == Kind.Array)
            {
                items = new List<JSONNode>();
            }
        }

        internal static JSONNode NewObject() { return new JSONNode(Kind.Object, null); }
        internal static JSONNode NewArray() { return new JSONNode(Kind.Array, null); }
        internal static JSONNode NewString(string value) { return new JSONNode(Kind.String, value); }
        internal static JSONNode NewNumber(string token) { return new JSONNode(Kind.Number, token); }
        internal static JSONNode NewBool(bool value) { return new JSONNode(Kind.Bool, value ? "true" : "false"); }
        internal static JSONNode NewNull() { return new JSONNode(Kind.Null, null); }

        // The member of an object by its key (the last one if the key comes twice); null when this is not
        // an object or has no such member.
        public JSONNode this[string aKey]
        {
            get
            {
                if (kind != Kind.Object || aKey == null)
                {
                    return null;
                }
                for (int i = members.Count - 1; i >= 0; i--)
                {
                    if (members[i].Key == aKey)
                    {
                        return members[i].Value;
                    }
                }
                return null;
            }
        }

        // A string's value, a number as written, "true" or "false"; null for null (and for no node);
        // an object or array as JSON text.
        public static implicit operator string(JSONNode d)
        {
            if (ReferenceEquals(d, null) || d.kind == Kind.Null)
            {
                return null;
            }
            if (d.kind == Kind.Object || d.kind == Kind.Array)
            {
                return d.ToString();
            }
            return d.text;
        }

        internal void Add(string key, JSONNode value)
        {
            members.Add(new KeyValuePair<string, JSONNode>(key, value));
        }

        internal void Add(JSONNode value)
        {
            items.Add(value);
        }

        // The node as JSON text.
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        private void Write(StringBuilder sb)
        {
            switch (kind)
            {
                case Kind.Object:
                    sb.Append('{');
                    for (int i = 0; i < members.Count; i++)
                    {
                        if (i > 0)
                        {
                            sb.Append(',');
                        }
                        WriteString(sb, members[i].Key);
                        sb.Append(':');
                        members[i].Value.Write(sb);
                    }
                    sb.Append('}');
                    break;
                case Kind.Array:
                    sb.Append('[');
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (i > 0)
                        {
                            sb.Append(',');
                        }
                        items[i].Write(sb);
                    }
                    sb.Append(']');
                    break;
                case Kind.String:
                    WriteString(sb, text);
                    break;
                case Kind.Null:
                    sb.Append("null");
                    break;
                default:
                    sb.Append(text);
                    break;
            }
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }

    // Reads one JSON value (RFC 8259) from the whole text.
    internal sealed class JsonReader
    {
        private const int MaxDepth = 512;
        private readonly string s;
        private int pos;
        private int depth;

        internal JsonReader(string text)
        {
            s = text;
        }

        internal JSONNode ReadDocument()
        {
            SkipSpace();
            JSONNode node = ReadValue();
            SkipSpace();
            if (pos < s.Length)
            {
                throw Error("unexpected text after the value");
            }
            return node;
        }

        private JSONNode ReadValue()
        {
            if (pos >= s.Length)
            {
                throw Error("a value was expected");
            }
            char c = s[pos];
            switch (c)
            {
                case '{': return ReadObject();
                case '[': return ReadArray();
                case '"': return JSONNode.NewString(ReadString());
                case 't': Expect("true"); return JSONNode.NewBool(true);
                case 'f': Expect("false"); return JSONNode.NewBool(false);
                case 'n': Expect("null"); return JSONNode.NewNull();
                default:
                    if (c == '-' || (c >= '0' && c <= '9'))
                    {
                        return JSONNode.NewNumber(ReadNumber());
                    }
                    throw Error("unexpected character '" + c + "'");
            }
        }

        private JSONNode ReadObject()
        {
            Enter();
            JSONNode node = JSONNode.NewObject();
            pos++;
            SkipSpace();
            if (Peek() == '}')
            {
                pos++;
                depth--;
                return node;
            }
            while (true)
            {
                SkipSpace();
                if (Peek() != '"')
                {
                    throw Error("a member name was expected");
                }
                string key = ReadString();
                SkipSpace();
                if (Peek() != ':')
                {
                    throw Error("':' was expected");
                }
                pos++;
                SkipSpace();
                node.Add(key, ReadValue());
                SkipSpace();
                char c = Peek();
                pos++;
                if (c == '}')
                {
                    depth--;
                    return node;
                }
                if (c != ',')
                {
                    throw Error("',' or '}' was expected", pos - 1);
                }
            }
        }

        private JSONNode ReadArray()
        {
            Enter();
            JSONNode node = JSONNode.NewArray();
            pos++;
            SkipSpace();
            if (Peek() == ']')
            {
                pos++;
                depth--;
                return node;
            }
            while (true)
            {
                SkipSpace();
                node.Add(ReadValue());
                SkipSpace();
                char c = Peek();
                pos++;
                if (c == ']')
                {
                    depth--;
                    return node;
                }
                if (c != ',')
                {
                    throw Error("',' or ']' was expected", pos - 1);
                }
            }
        }

        private string ReadString()
        {
            pos++;
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                if (pos >= s.Length)
                {
                    throw Error("the string is not closed");
                }
                char c = s[pos++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c < ' ')
                {
                    throw Error("a control character in a string", pos - 1);
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= s.Length)
                {
                    throw Error("the string is not closed");
                }
                char e = s[pos++];
                switch (e)
                {
                    case '"': sb.Append('"'); break;
                    case '\\': sb.Append('\\'); break;
                    case '/': sb.Append('/'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        {
                            int code;
                            if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                            {
                                throw Error("a \\u escape needs four hex digits", pos);
                            }
                            sb.Append((char)code);
                            pos += 4;
                            break;
                        }
                    default:
                        throw Error("unknown escape '\\" + e + "'", pos - 1);
                }
            }
        }

        private string ReadNumber()
        {
            int start = pos;
            if (Peek() == '-')
            {
                pos++;
            }
            if (Peek() == '0')
            {
                pos++;
            }
            else if (!ReadDigits())
            {
                throw Error("a digit was expected");
            }
            if (Peek() == '.')
            {
                pos++;
                if (!ReadDigits())
                {
                    throw Error("a digit was expected after '.'");
                }
            }
            if (Peek() == 'e' || Peek() == 'E')
            {
                pos++;
                if (Peek() == '+' || Peek() == '-')
                {
                    pos++;
                }
                if (!ReadDigits())
                {
                    throw Error("a digit was expected in the exponent");
                }
            }
            return s.Substring(start, pos - start);
        }

        private bool ReadDigits()
        {
            int start = pos;
            while (pos < s.Length && s[pos] >= '0' && s[pos] <= '9')
            {
                pos++;
            }
            return pos > start;
        }

        private void Expect(string word)
        {
            if (string.CompareOrdinal(s, pos, word, 0, word.Length) != 0)
            {
                throw Error("'" + word + "' was expected");
            }
            pos += word.Length;
        }

        private void Enter()
        {
            if (++depth > MaxDepth)
            {
                throw Error("nested too deep");
            }
        }

        private char Peek()
        {
            return pos < s.Length ? s[pos] : '\0';
        }

        private void SkipSpace()
        {
            while (pos < s.Length && (s[pos] == ' ' || s[pos] == '\t' || s[pos] == '\n' || s[pos] == '\r'))
            {
                pos++;
            }
        }

        private FormatException Error(string what)
        {
            return Error(what, pos);
        }

        private FormatException Error(string what, int at)
        {
            return new FormatException("JSON: " + what + " at position " + at);
        }
    }
}
