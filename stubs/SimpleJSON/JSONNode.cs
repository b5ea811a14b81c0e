// Stand-in for SimpleJSON: JSONNode and its kinds (object, array, value, missing) with a parser and printer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        /// <summary>Child by key; a missing one is an empty node that equals null.</summary>
        public virtual JSONNode this[string key] { get { return JSONMissing.Instance; } }
        /// <summary>Child by position; out of range gives the missing node.</summary>
        public virtual JSONNode this[int index] { get { return JSONMissing.Instance; } }
        public virtual int Count { get { return 0; } }
        public virtual string Value { get { return ""; } }
        internal virtual bool IsNull { get { return false; } }

        public int AsInt { get { return (int)Number; } }
        public float AsFloat { get { return (float)Number; } }
        double Number { get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0; } }
        public bool AsBool { get { bool b; return bool.TryParse(Value, out b) ? b : Number != 0; } }
        public JSONArray AsArray { get { return this as JSONArray; } }

        public static implicit operator string(JSONNode node) { return ReferenceEquals(node, null) ? null : node.Value; }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = ReferenceEquals(a, null) || a.IsNull;
            bool bNull = b == null || (b is JSONNode n && n.IsNull);
            return aNull && bNull;
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
        internal abstract void Write(StringBuilder sb);

        /// <summary>Parses JSON text (leniently: bare words, trailing commas); blank text gives null.</summary>
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            int pos = 0;
            JSONNode node = ParseValue(text, ref pos);
            SkipSpace(text, ref pos);
            if (pos < text.Length) throw new FormatException("JSON: unexpected '" + text[pos] + "' at " + pos);
            return node;
        }

        static void SkipSpace(string s, ref int p) { while (p < s.Length && char.IsWhiteSpace(s[p])) p++; }

        static JSONNode ParseValue(string s, ref int p)
        {
            SkipSpace(s, ref p);
            if (p >= s.Length) throw new FormatException("JSON: unexpected end");
            char c = s[p];
            if (c == '{')
            {
                var obj = new JSONClass(); p++;
                while (true)
                {
                    SkipSpace(s, ref p);
                    if (p < s.Length && s[p] == '}') { p++; return obj; }
                    string key = s[p] == '"' ? ParseString(s, ref p) : ParseBare(s, ref p);
                    SkipSpace(s, ref p);
                    Expect(s, ref p, ':');
                    obj.Add(key, ParseValue(s, ref p));
                    SkipSpace(s, ref p);
                    if (p < s.Length && s[p] == ',') p++; else { Expect(s, ref p, '}'); return obj; }
                }
            }
            if (c == '[')
            {
                var arr = new JSONArray(); p++;
                while (true)
                {
                    SkipSpace(s, ref p);
                    if (p < s.Length && s[p] == ']') { p++; return arr; }
                    arr.Add(ParseValue(s, ref p));
                    SkipSpace(s, ref p);
                    if (p < s.Length && s[p] == ',') p++; else { Expect(s, ref p, ']'); return arr; }
                }
            }
            if (c == '"') return new JSONData(ParseString(s, ref p), true);
            string word = ParseBare(s, ref p);
            if (word.Length == 0) throw new FormatException("JSON: unexpected '" + c + "' at " + p);
            return new JSONData(word, false);
        }

        static void Expect(string s, ref int p, char c)
        {
            if (p >= s.Length || s[p] != c) throw new FormatException("JSON: expected '" + c + "' at " + p);
            p++;
        }

        static string ParseBare(string s, ref int p)
        {
            int start = p;
            while (p < s.Length && s[p] != ',' && s[p] != '}' && s[p] != ']' && s[p] != ':' && !char.IsWhiteSpace(s[p])) p++;
            return s.Substring(start, p - start);
        }

        static string ParseString(string s, ref int p)
        {
            var sb = new StringBuilder(); p++;
            while (true)
            {
                if (p >= s.Length) throw new FormatException("JSON: unterminated string");
                char c = s[p++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (p >= s.Length) throw new FormatException("JSON: unterminated string");
                char e = s[p++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u': sb.Append((char)int.Parse(s.Substring(p, 4), NumberStyles.HexNumber)); p += 4; break;
                    default: sb.Append(e); break;
                }
            }
        }

        internal static void WriteString(StringBuilder sb, string v)
        {
            sb.Append('"');
            foreach (char c in v)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    /// <summary>A JSON object: members in file order; a repeated key replaces the earlier value.</summary>
    public class JSONClass : JSONNode
    {
        readonly OrderedDictionary<string, JSONNode> _members = new OrderedDictionary<string, JSONNode>();

        /// <summary>
        /// This indexer is get-only here. SimpleJSON's indexers can also be assigned, and assigning
        /// through a missing key adds that key. Without a setter, objects here are built only by
        /// Add and the parser.
        /// </summary>
        public override JSONNode this[string key] { get { JSONNode n; return _members.TryGetValue(key, out n) ? n : JSONMissing.Instance; } }
        public override JSONNode this[int index] { get { return index >= 0 && index < _members.Count ? _members.GetAt(index).Value : JSONMissing.Instance; } }
        public override int Count { get { return _members.Count; } }
        public void Add(string key, JSONNode node) { _members[key] = node; }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (var kv in _members)
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, kv.Key);
                sb.Append(':');
                kv.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    /// <summary>A JSON array.</summary>
    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> _items = new List<JSONNode>();

        public override JSONNode this[int index] { get { return index >= 0 && index < _items.Count ? _items[index] : JSONMissing.Instance; } }
        public override int Count { get { return _items.Count; } }
        public void Add(JSONNode node) { _items.Add(node); }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < _items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                _items[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    /// <summary>A JSON value: a string (printed quoted) or a number, true, false or null (printed bare).</summary>
    public class JSONData : JSONNode
    {
        readonly string _value;
        readonly bool _quoted;

        public JSONData(string value, bool quoted) { _value = value; _quoted = quoted; }
        public override string Value { get { return _value; } }
        internal override bool IsNull { get { return !_quoted && _value == "null"; } }

        internal override void Write(StringBuilder sb)
        {
            if (_quoted) WriteString(sb, _value); else sb.Append(_value);
        }
    }

    /// <summary>What reading a missing key or position gives: Value "", Count 0, prints "", equals null.</summary>
    sealed class JSONMissing : JSONNode
    {
        internal static readonly JSONMissing Instance = new JSONMissing();
        internal override bool IsNull { get { return true; } }
        internal override void Write(StringBuilder sb) { }
    }
}
