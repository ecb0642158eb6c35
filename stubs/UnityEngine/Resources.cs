// Stand-in for Unity's Resources folder: reads the Resources folder copied beside the binaries by
// path without extension. A view file (*.view) gives a prefab, a .txt a TextAsset, an image a
// Sprite named as its file.
//
// A view file is the plainest form of a prefab, one object a line:
//   path under the root ('.' for the root) | components, by ',' | Component.field.sub=value; ...
// '#' starts a comment, and '+ Other/View' puts the lines of that view in its place.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] s_Images = { ".png", ".jpg" };

        public static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        internal static void ClearCache() { s_Cache.Clear(); }

        public static T Load<T>(string path) where T : Object
        {
            if (!s_Cache.TryGetValue(path, out var asset))
            {
                asset = LoadAsset(path);
                s_Cache[path] = asset;
            }
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) { return go.GetComponent<T>(); }
            return asset as T;
        }

        public static T[] LoadAll<T>(string folder) where T : Object
        {
            var dir = Path.Combine(Root, folder);
            if (!Directory.Exists(dir)) { return new T[0]; }
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load<T>(folder + "/" + Path.GetFileNameWithoutExtension(f)))
                .Where(a => a != null).ToArray();
        }

        static Object LoadAsset(string path)
        {
            var file = Path.Combine(Root, path);
            // Assets are read at run time from .view, .txt, .png or .jpg files, checked in that
            // order, while Unity reads assets packed into the build.
            if (File.Exists(file + ".view")) { return LoadView(path); }
            if (File.Exists(file + ".txt")) { return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ".txt") }; }
            // The Sprite holds only its name and path, and no image is read, while Unity's Sprite
            // carries its texture.
            if (s_Images.Any(ext => File.Exists(file + ext))) { return new Sprite { name = Path.GetFileName(path), path = path }; }
            return null;
        }

        static IEnumerable<string> ViewLines(string path)
        {
            foreach (var raw in File.ReadAllLines(Path.Combine(Root, path + ".view")))
            {
                int hash = raw.IndexOf('#');
                var line = (hash >= 0 ? raw.Substring(0, hash) : raw).Trim();
                if (line.Length == 0) { continue; }
                if (line.StartsWith("+")) { foreach (var l in ViewLines(line.Substring(1).Trim())) { yield return l; } }
                else { yield return line; }
            }
        }

        static GameObject LoadView(string path)
        {
            var root = new GameObject(Path.GetFileName(path)) { m_IsAsset = true };
            var sets = new List<(GameObject, string)>();
            foreach (var line in ViewLines(path))
            {
                var parts = line.Split('|');
                var go = parts[0].Trim() == "." ? root : Ensure(root, parts[0].Trim());
                if (parts.Length > 1)
                {
                    foreach (var name in parts[1].Split(',').Select(n => n.Trim()).Where(n => n.Length > 0))
                    {
                        var type = Serializer.FindType(name);
                        if (type == null) { throw new InvalidOperationException(path + ": no component " + name); }
                        if (go.GetComponent(type) == null) { go.AddComponent(type); }
                    }
                }
                if (parts.Length > 2)
                {
                    foreach (var set in parts[2].Split(';').Select(s => s.Trim()).Where(s => s.Length > 0)) { sets.Add((go, set)); }
                }
            }
            foreach (var (go, set) in sets) { Assign(go, set, path); }
            return root;
        }

        static GameObject Ensure(GameObject root, string path)
        {
            var now = root.transform;
            foreach (var part in path.Split('/'))
            {
                var next = now.Find(part);
                if (next == null)
                {
                    var go = new GameObject(part);
                    go.transform.SetParent(now, false);
                    next = go.transform;
                }
                now = next;
            }
            return now.gameObject;
        }

        /// <summary>Sets Component.member(.member...)=value; "GameObject.active=false" hides the object.</summary>
        static void Assign(GameObject go, string set, string path)
        {
            int eq = set.IndexOf('=');
            var names = set.Substring(0, eq).Trim().Split('.');
            var text = set.Substring(eq + 1).Trim();
            if (names[0] == "GameObject") { go.m_ActiveSelf = bool.Parse(text); return; }
            object target = go.GetComponent(Serializer.FindType(names[0]));
            if (target == null) { throw new InvalidOperationException(path + ": " + go.name + " has no " + names[0]); }
            for (int i = 1; i < names.Length; i++)
            {
                var member = Serializer.Member(target.GetType(), names[i]);
                if (member == null) { throw new InvalidOperationException(path + ": no member " + names[i]); }
                if (i < names.Length - 1)
                {
                    target = Serializer.Get(member, target);
                    continue;
                }
                Serializer.Set(member, target, Parse(Serializer.TypeOf(member), text));
            }
        }

        static object Parse(Type type, string text)
        {
            float[] Floats() { return text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray(); }
            if (type == typeof(string)) { return text; }
            if (type == typeof(bool)) { return bool.Parse(text); }
            if (type == typeof(int)) { return int.Parse(text, CultureInfo.InvariantCulture); }
            if (type == typeof(float)) { return float.Parse(text, CultureInfo.InvariantCulture); }
            if (type.IsEnum) { return Enum.Parse(type, text); }
            if (type == typeof(Vector2)) { var f = Floats(); return new Vector2(f[0], f[1]); }
            if (type == typeof(Vector3)) { var f = Floats(); return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f); }
            if (type == typeof(Quaternion)) { var f = Floats(); return Quaternion.Euler(f[0], f[1], f[2]); }
            if (type == typeof(Color)) { var f = Floats(); return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f); }
            if (type == typeof(Sprite)) { return Load<Sprite>(text); }
            throw new InvalidOperationException("no view value for " + type.Name);
        }
    }
}
