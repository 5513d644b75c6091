// Stand-in for Unity's prefab deserialisation (the engine is not available here): reads the plain prefab text format
// (one node a line, two spaces of indent per level: `Name Component field=value ... Component ...`; a leading `-` on
// the name = inactive node; `#` lines are comments) into a template GameObject tree (an asset: no life cycle until
// instantiated). Values: node paths (bind GameObject/Transform/Component), [a,b] lists, "strings", numbers, bools,
// enum names, (x,y,z) vectors, #rrggbb[aa] colours, null. Field assignments before any component set GameObject or
// Transform properties (layer, tag, localPosition...). Errors are logged with file and line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class PrefabReader
    {
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        internal sealed class Assign { public object target; public string field, value; public int line; }

        internal static GameObject Load(string file) => Read(File.ReadAllText(file), file, 1);

        internal static GameObject Read(string text, string source, int firstLine)
        {
            var lines = text.Replace("\r\n", "\n").Split('\n');
            var stack = new List<GameObject>(); GameObject root = null;
            var assigns = new List<Assign>();
            for (int i = 0; i < lines.Length; i++)
            {
                int ln = firstLine + i; var raw = lines[i];
                var trimmed = raw.Trim();
                if (trimmed.Length == 0 || trimmed.StartsWith("#")) continue;
                int spaces = 0; while (spaces < raw.Length && raw[spaces] == ' ') spaces++;
                if (raw[spaces] == '\t') { Err(source, ln, "tabs are not allowed for indent"); continue; }
                int depth = spaces / 2;
                if (spaces % 2 != 0 || depth > stack.Count || (depth == 0 && root != null)) { Err(source, ln, depth == 0 && root != null ? "a second root node" : "bad indent"); continue; }
                var toks = Tokenize(trimmed);
                string name = Unquote(toks[0]); bool inactive = false;
                if (name.StartsWith("-")) { inactive = true; name = name.Substring(1); }
                var go = new GameObject(name, true);
                if (inactive) go.m_activeSelf = false;
                stack.RemoveRange(depth, stack.Count - depth);
                if (depth > 0) { var p = stack[depth - 1].m_transform; go.m_transform.m_parent = p; p.m_children.Add(go.m_transform); }
                else root = go;
                stack.Add(go);
                object target = go; var claimed = new HashSet<Component>();
                for (int k = 1; k < toks.Count; k++)
                {
                    var tok = toks[k]; int eq = tok.IndexOf('=');
                    if (eq > 0 && tok[0] != '"')
                    {
                        assigns.Add(new Assign { target = target, field = tok.Substring(0, eq), value = tok.Substring(eq + 1), line = ln });
                        continue;
                    }
                    var type = ResolveType(tok);
                    if (type == null) { Err(source, ln, "unknown component '" + tok + "'"); target = null; continue; }
                    Component c = null;
                    foreach (var e in go.m_components) if (e.GetType() == type && !claimed.Contains(e)) { c = e; break; }
                    if (c == null) c = go.AddComponent(type);
                    if (c != null) claimed.Add(c);
                    target = c;
                }
            }
            if (root == null) { Err(source, firstLine, "no root node"); return null; }
            foreach (var a in assigns) if (a.target != null) Apply(root, a, source);
            return root;
        }

        static void Err(string src, int line, string msg) => Debug.LogError("Prefab " + src + "(" + line + "): " + msg);

        static List<string> Tokenize(string s)
        {
            var l = new List<string>(); var sb = new StringBuilder(); bool q = false; int depth = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (q) { sb.Append(c); if (c == '\\' && i + 1 < s.Length) sb.Append(s[++i]); else if (c == '"') q = false; continue; }
                if (c == '"') { q = true; sb.Append(c); continue; }
                if (c == '(' || c == '[') depth++; else if ((c == ')' || c == ']') && depth > 0) depth--;
                if (char.IsWhiteSpace(c) && depth == 0) { if (sb.Length > 0) { l.Add(sb.ToString()); sb.Clear(); } continue; }
                sb.Append(c);
            }
            if (sb.Length > 0) l.Add(sb.ToString());
            return l;
        }
        internal static string Unquote(string s)
        {
            if (s.Length < 2 || s[0] != '"' || s[s.Length - 1] != '"') return s;
            var sb = new StringBuilder();
            for (int i = 1; i < s.Length - 1; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length - 1) { c = s[++i]; sb.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c); } else sb.Append(c);
            }
            return sb.ToString();
        }

        internal static Type ResolveType(string name) => ResolveType(name, typeof(Component));
        /// <summary>Resolves a class by simple (or full) name over all loaded assemblies, among the kinds of baseType.</summary>
        internal static Type ResolveType(string name, Type baseType)
        {
            lock (s_types)
            {
                var key = baseType.FullName + ":" + name;
                if (s_types.TryGetValue(key, out var t)) return t;
                Type best = null;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types; try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (var k in types)
                    {
                        if (k == null || k.IsAbstract || (k.Name != name && k.FullName != name) || !baseType.IsAssignableFrom(k)) continue;
                        if (best != null) Debug.LogWarning("Class '" + name + "' is ambiguous: " + best.FullName + " / " + k.FullName + " (the first is used; write the full name to choose)");
                        else best = k;
                    }
                }
                if (best != null) s_types[key] = best; // misses are not cached: an assembly may load later
                return best;
            }
        }

        internal static void Apply(GameObject root, Assign a, string src)
        {
            Type owner = a.target.GetType(); MemberInfo member = null; Type mt = null;
            var targets = a.target is GameObject g ? new object[] { g, g.m_transform } : new[] { a.target };
            object tgt = null;
            foreach (var o in targets)
            {
                for (var k = o.GetType(); k != null && member == null; k = k.BaseType)
                {
                    var f = k.GetField(a.field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    if (f != null)
                    {
                        if (Array.IndexOf(Engine.SerializedFields(o.GetType()), f) < 0 && !(o is GameObject))
                        { Err(src, a.line, "field '" + a.field + "' of " + o.GetType().Name + " is not serialized (public or [SerializeField]); Instantiate would not copy it"); return; }
                        member = f; mt = f.FieldType; break;
                    }
                    var p = k.GetProperty(a.field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    if (p != null && p.CanWrite) { member = p; mt = p.PropertyType; break; }
                }
                if (member != null) { tgt = o; break; }
            }
            if (member == null) { Err(src, a.line, "unknown field '" + a.field + "' on " + owner.Name); return; }
            object v;
            try { v = Convert(root, a.value, mt); }
            catch (Exception e) { Err(src, a.line, a.field + "=" + a.value + ": " + e.Message); return; }
            try { if (member is FieldInfo fi) fi.SetValue(tgt, v); else ((PropertyInfo)member).SetValue(tgt, v); }
            catch (Exception e) { Err(src, a.line, a.field + ": " + (e.InnerException ?? e).Message); }
        }

        static List<string> SplitList(string s)
        {
            var l = new List<string>(); var inner = s.Substring(1, s.Length - 2); var sb = new StringBuilder(); bool q = false; int d = 0;
            foreach (char c in inner)
            {
                if (c == '"') q = !q;
                if (!q && (c == '(' || c == '[')) d++; if (!q && (c == ')' || c == ']')) d--;
                if (c == ',' && !q && d == 0) { l.Add(sb.ToString().Trim()); sb.Clear(); } else sb.Append(c);
            }
            if (sb.ToString().Trim().Length > 0) l.Add(sb.ToString().Trim());
            return l;
        }
        static float[] Floats(string s)
        {
            var parts = s.Trim('(', ')').Split(','); var r = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++) r[i] = float.Parse(parts[i].Trim().TrimEnd('f'), CultureInfo.InvariantCulture);
            return r;
        }

        internal static object Convert(GameObject root, string v, Type t)
        {
            if (v == "null") return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = v.StartsWith("[") && v.EndsWith("]") ? SplitList(v) : new List<string> { v };
                if (t.IsArray) { var arr = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) arr.SetValue(Convert(root, items[i], et), i); return arr; }
                var list = (IList)Activator.CreateInstance(t); foreach (var it in items) list.Add(Convert(root, it, et)); return list;
            }
            if (t == typeof(string)) return Unquote(v);
            if (typeof(Object).IsAssignableFrom(t) || t.IsInterface)
            {
                if (v.StartsWith("\"") && Resources.IsArt(t)) return Resources.Load(Unquote(v), t);
                var node = FindNode(root, Unquote(v)) ?? throw new FormatException("no node '" + v + "' in the prefab");
                if (t == typeof(GameObject) || t == typeof(Object)) return node;
                if (t == typeof(Transform)) return node.m_transform;
                foreach (var c in node.m_components) if (t.IsInstanceOfType(c)) return c;
                throw new FormatException("node '" + v + "' has no " + t.Name);
            }
            var inv = CultureInfo.InvariantCulture;
            if (t.IsEnum)
            {
                if (int.TryParse(v, out int n)) return Enum.ToObject(t, n);
                long acc = 0; foreach (var p in v.Split('|')) acc |= System.Convert.ToInt64(Enum.Parse(t, p.Trim(), true)); return Enum.ToObject(t, acc);
            }
            if (t == typeof(bool)) return bool.Parse(v);
            if (t == typeof(float)) return float.Parse(v.TrimEnd('f'), inv);
            if (t == typeof(double)) return double.Parse(v, inv);
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(v, t, inv);
            if (t == typeof(Vector2)) { var f = Floats(v); return new Vector2(f[0], f[1]); }
            if (t == typeof(Vector3)) { var f = Floats(v); return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f); }
            if (t == typeof(Vector4)) { var f = Floats(v); return new Vector4(f[0], f[1], f[2], f.Length > 3 ? f[3] : 0f); }
            if (t == typeof(Quaternion)) { var f = Floats(v); return f.Length == 4 ? new Quaternion(f[0], f[1], f[2], f[3]) : Quaternion.Euler(f[0], f[1], f[2]); }
            if (t == typeof(Rect)) { var f = Floats(v); return new Rect(f[0], f[1], f[2], f[3]); }
            if (t == typeof(LayerMask)) return (LayerMask)int.Parse(v, inv);
            if (t == typeof(Color) || t == typeof(Color32))
            {
                Color c;
                if (v.StartsWith("#"))
                {
                    var h = v.Substring(1); if (h.Length == 6) h += "ff";
                    if (h.Length != 8) throw new FormatException("colour must be #rrggbb or #rrggbbaa");
                    uint u = uint.Parse(h, NumberStyles.HexNumber);
                    c = new Color((u >> 24 & 255) / 255f, (u >> 16 & 255) / 255f, (u >> 8 & 255) / 255f, (u & 255) / 255f);
                }
                else { var f = Floats(v); c = new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f); }
                return t == typeof(Color) ? (object)c : (Color32)c;
            }
            throw new FormatException("cannot convert to " + t.Name);
        }
        static GameObject FindNode(GameObject root, string path)
        {
            if (path == "." || path == "") return root;
            var t = root.m_transform.Find(path);
            if (t == null && (path == root.name || path.StartsWith(root.name + "/"))) t = path == root.name ? root.m_transform : root.m_transform.Find(path.Substring(root.name.Length + 1));
            return t?.m_go;
        }
    }
}
