// Stand-in for UnityEngine.JsonUtility: JSON with the engine's serialization rules (public and [SerializeField] fields,
// arrays and lists, nested [Serializable] classes and structs; dictionaries, properties and object references are left out).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            if (t.IsPrimitive || obj is string || t.IsArray || obj is IList) throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            var sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object obj = type.IsValueType ? Activator.CreateInstance(type) : Create(type);
            Overwrite(Parse(json), obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            Overwrite(Parse(json), objectToOverwrite);
        }

        static object Create(Type type)
        {
            try { return Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
        }

        // fields in declaration order, base classes first
        static List<FieldInfo> Fields(Type t)
        {
            var list = new List<FieldInfo>(Cloner.SerializedFields(t));
            list.Sort((a, b) =>
            {
                int c = Depth(a.DeclaringType).CompareTo(Depth(b.DeclaringType));
                return c != 0 ? c : a.MetadataToken.CompareTo(b.MetadataToken);
            });
            return list;
        }
        static int Depth(Type t) { int d = 0; for (; t != null; t = t.BaseType) d++; return d; }

        static bool Supported(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            // Fields typed as Object-derived classes are skipped on both reading and writing here,
            // whereas Unity's JsonUtility writes such references as an object holding an
            // instanceID.
            if (typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && Supported(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Supported(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(object).Assembly) return false;
            return t.IsValueType || t.IsSerializable;
        }

        // ---- reading ----
        static void Overwrite(object json, object target)
        {
            if (!(json is Dictionary<string, object> map)) throw new ArgumentException("JSON must represent an object type.");
            Fill(map, target, 0);
        }

        static void Fill(Dictionary<string, object> map, object target, int depth)
        {
            foreach (var f in Fields(target.GetType()))
            {
                if (!Supported(f.FieldType)) continue;
                if (!map.TryGetValue(f.Name, out var v))
                {
                    bool found = false;
                    foreach (Serialization.FormerlySerializedAsAttribute a in f.GetCustomAttributes(typeof(Serialization.FormerlySerializedAsAttribute), false))
                        if (map.TryGetValue(a.oldName, out v)) { found = true; break; }
                    if (!found) continue;
                }
                if (Convert(v, f.FieldType, f.GetValue(target), depth, out var result)) f.SetValue(target, result);
            }
            if (target is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
        }

        static bool Convert(object v, Type t, object existing, int depth, out object result)
        {
            result = null;
            var ci = CultureInfo.InvariantCulture;
            if (t == typeof(string)) { result = v as string ?? (v == null ? "" : null); return result != null; }
            if (t == typeof(bool)) { if (v is bool b) { result = b; return true; } if (v is double bd) { result = bd != 0; return true; } return false; }
            if (t.IsEnum)
            {
                if (v is double ed) { result = Enum.ToObject(t, (long)ed); return true; }
                if (v is string es && Enum.IsDefined(t, es)) { result = Enum.Parse(t, es); return true; }
                return false;
            }
            if (t.IsPrimitive)
            {
                if (v is double d) { result = System.Convert.ChangeType(t == typeof(float) || t == typeof(double) ? d : Math.Truncate(d), t, ci); return true; }
                if (v is bool b2) { result = System.Convert.ChangeType(b2 ? 1 : 0, t, ci); return true; }
                if (v is string s && double.TryParse(s, NumberStyles.Float, ci, out var sd)) { result = System.Convert.ChangeType(sd, t, ci); return true; }
                return false;
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = new List<object>();
                if (v is List<object> arr)
                    foreach (var x in arr)
                    {
                        object e = et.IsValueType ? Activator.CreateInstance(et) : null;
                        if (Convert(x, et, null, depth + 1, out var ev)) e = ev;
                        else if (!et.IsValueType && et != typeof(string) && Supported(et)) e = Create(et);
                        items.Add(e);
                    }
                else if (v != null) return false;
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    result = a;
                }
                else
                {
                    var l = (IList)Activator.CreateInstance(t);
                    foreach (var x in items) l.Add(x);
                    result = l;
                }
                return true;
            }
            if (depth > 10) return false;
            if (v is Dictionary<string, object> m)
            {
                object obj = existing ?? (t.IsValueType ? Activator.CreateInstance(t) : Create(t));
                Fill(m, obj, depth + 1);
                result = obj;
                return true;
            }
            return false;
        }

        static object Parse(string json)
        {
            int i = 0;
            var v = ParseValue(json, ref i);
            SkipWs(json, ref i);
            if (i < json.Length) throw new ArgumentException("JSON parse error: The document root must not follow by other values.");
            return v;
        }

        static void SkipWs(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        static Exception Error(string what) => new ArgumentException("JSON parse error: " + what);

        static object ParseValue(string s, ref int i)
        {
            SkipWs(s, ref i);
            if (i >= s.Length) throw Error("The document is empty.");
            char c = s[i];
            if (c == '{')
            {
                var map = new Dictionary<string, object>();
                i++;
                SkipWs(s, ref i);
                if (i < s.Length && s[i] == '}') { i++; return map; }
                while (true)
                {
                    SkipWs(s, ref i);
                    if (i >= s.Length || s[i] != '"') throw Error("Missing a name for object member.");
                    string key = ParseString(s, ref i);
                    SkipWs(s, ref i);
                    if (i >= s.Length || s[i] != ':') throw Error("Missing a colon after a name of object member.");
                    i++;
                    map[key] = ParseValue(s, ref i);
                    SkipWs(s, ref i);
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    if (i < s.Length && s[i] == '}') { i++; return map; }
                    throw Error("Missing a comma or '}' after an object member.");
                }
            }
            if (c == '[')
            {
                var list = new List<object>();
                i++;
                SkipWs(s, ref i);
                if (i < s.Length && s[i] == ']') { i++; return list; }
                while (true)
                {
                    list.Add(ParseValue(s, ref i));
                    SkipWs(s, ref i);
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    if (i < s.Length && s[i] == ']') { i++; return list; }
                    throw Error("Missing a comma or ']' after an array element.");
                }
            }
            if (c == '"') return ParseString(s, ref i);
            if (string.CompareOrdinal(s, i, "true", 0, 4) == 0) { i += 4; return true; }
            if (string.CompareOrdinal(s, i, "false", 0, 5) == 0) { i += 5; return false; }
            if (string.CompareOrdinal(s, i, "null", 0, 4) == 0) { i += 4; return null; }
            int start = i;
            while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
            if (start == i || !double.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
                throw Error("Invalid value.");
            return d;
        }

        static string ParseString(string s, ref int i)
        {
            var sb = new StringBuilder();
            i++;
            while (i < s.Length)
            {
                char c = s[i++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (i >= s.Length) break;
                char e = s[i++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'r': sb.Append('\r'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (i + 4 > s.Length) throw Error("Incorrect hex digit after \\u escape in string.");
                        sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        i += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
            throw Error("Missing a closing quotation mark in string.");
        }

        // ---- writing ----
        static void WriteObject(StringBuilder sb, object obj, bool pretty, int indent)
        {
            if (obj is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
            sb.Append('{');
            bool first = true;
            foreach (var f in Fields(obj.GetType()))
            {
                if (!Supported(f.FieldType)) continue;
                if (!first) sb.Append(',');
                first = false;
                NewLine(sb, pretty, indent + 1);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, indent + 1);
            }
            if (!first) NewLine(sb, pretty, indent);
            sb.Append('}');
        }

        static void NewLine(StringBuilder sb, bool pretty, int indent)
        {
            if (!pretty) return;
            sb.Append('\n').Append(' ', indent * 4);
        }

        static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int indent)
        {
            var ci = CultureInfo.InvariantCulture;
            if (t == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t.IsEnum) { sb.Append(System.Convert.ToInt64(v, ci).ToString(ci)); return; }
            if (t == typeof(float) || t == typeof(double))
            {
                double d = System.Convert.ToDouble(v, ci);
                string s = t == typeof(float) ? ((float)v).ToString("R", ci) : d.ToString("R", ci);
                if (s.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0) s += ".0";
                sb.Append(s);
                return;
            }
            if (t == typeof(char)) { sb.Append((int)(char)v); return; }
            if (t.IsPrimitive) { sb.Append(System.Convert.ToString(v, ci)); return; }
            if (t.IsArray || v is IList)
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                if (v != null)
                    foreach (var x in (IList)v)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        NewLine(sb, pretty, indent + 1);
                        WriteValue(sb, x, et, pretty, indent + 1);
                    }
                if (!first) NewLine(sb, pretty, indent);
                sb.Append(']');
                return;
            }
            if (indent > 10) { sb.Append("{}"); return; }
            WriteObject(sb, v ?? Create(t), pretty, indent);
        }

        static void WriteString(StringBuilder sb, string s)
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
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("X4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
