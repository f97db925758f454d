// Stand-in for the Unity engine's Resources folder: a prefab is a plain-text layout file
// (Resources/PATH.txt) built once into a template kept outside the scene; an AudioClip is any file
// of that name. Layout: one object a line, two spaces of indent a level, "name: Component
// field=value ... Component ...", "inactive" for an inactive object, "name*N" for N copies named
// name0..nameN-1. A value is a number, text, "r,g,b,a", "x,y[,z]", a type's name for a blank
// instance, "value*N" or "a,b,c" for arrays, a Resources path (prefab) or a path inside the layout.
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
        static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();

        public static T Load<T>(string path) where T : Object
        {
            // Only the exact GameObject type loads a prefab, so Load<Object> of a prefab path
            // gives null, unlike Unity.
            if (typeof(T) == typeof(GameObject))
            {
                if (!templates.TryGetValue(path, out var template) && File.Exists(Path.Combine(root, path + ".txt")))
                    templates[path] = template = Build(File.ReadAllLines(Path.Combine(root, path + ".txt")));
                return template as T;
            }
            var folder = Path.GetDirectoryName(Path.Combine(root, path));
            bool exists = Directory.Exists(folder) && Directory.GetFiles(folder, Path.GetFileName(path) + ".*").Length > 0;
            // Types other than GameObject and AudioClip always give null here, unlike Unity, which
            // also loads sprites, textures and text assets; the clip holds no sound data.
            return exists && typeof(T) == typeof(AudioClip) ? new AudioClip { name = Path.GetFileName(path) } as T : null;
        }

        sealed class Node
        {
            public string name;
            public int copies = 1;
            public bool inactive;
            public readonly List<(Type type, List<string[]> fields)> components = new List<(Type, List<string[]>)>();
            public readonly List<Node> children = new List<Node>();
        }

        static GameObject Build(string[] lines)
        {
            var stack = new List<Node> { new Node() };
            foreach (var line in lines.Where(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("#")))
            {
                int depth = (line.Length - line.TrimStart().Length) / 2 + 1;
                var node = ParseLine(line.Trim());
                stack[depth - 1].children.Add(node);
                stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(node);
            }
            var fields = new List<(Component, string[])>();
            var top = Create(stack[0].children[0], null, fields)[0];
            foreach (var (component, field) in fields) SetField(component, field[0], field[1], top.transform);
            return top;
        }

        static Node ParseLine(string text)
        {
            int colon = text.IndexOf(':');
            var head = (colon < 0 ? text : text.Substring(0, colon)).Split('*');
            var node = new Node { name = head[0], copies = head.Length > 1 ? int.Parse(head[1]) : 1 };
            foreach (var token in colon < 0 ? new string[0] : text.Substring(colon + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                if (token == "inactive") node.inactive = true;
                else if (token.Contains('=')) node.components.Last().fields.Add(token.Split('=', 2));
                else node.components.Add((ComponentType(token), new List<string[]>()));
            }
            return node;
        }

        static Type ComponentType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t))
            ?? throw new ArgumentException("no component class " + name);

        static List<GameObject> Create(Node node, Transform parent, List<(Component, string[])> fields)
        {
            var made = new List<GameObject>();
            for (int i = 0; i < node.copies; i++)
            {
                var go = new GameObject(node.copies > 1 ? node.name + i : node.name, false);
                go.SetActive(!node.inactive);
                if (!(parent is null)) go.transform.SetParent(parent);
                foreach (var (type, values) in node.components)
                {
                    var component = type == typeof(RectTransform) ? go.transform : go.AddComponent(type);
                    fields.AddRange(values.Select(v => (component, v)));
                }
                foreach (var child in node.children) Create(child, go.transform, fields);
                made.Add(go);
            }
            return made;
        }

        static void SetField(Component component, string name, string value, Transform top)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var field = component.GetType().GetField(name, all);
            var property = field == null ? component.GetType().GetProperty(name, all) : null;
            if (field != null) field.SetValue(component, Parse(value, field.FieldType, top));
            else property.SetValue(component, Parse(value, property.PropertyType, top));
        }

        static object Parse(string value, Type type, Transform top)
        {
            var numbers = value.Split(',').Select(n => float.TryParse(n, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0).ToArray();
            if (type.IsArray)
            {
                var parts = value.Split('*');
                var items = parts.Length == 2 ? Enumerable.Repeat(parts[0], int.Parse(parts[1])).ToArray() : value.Split(',');
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(Parse(items[i], type.GetElementType(), top), i);
                return array;
            }
            if (value == type.Name) return Activator.CreateInstance(type, true);
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type == typeof(Color)) return new Color(numbers[0], numbers[1], numbers[2], numbers[3]);
            if (type == typeof(Color32)) return new Color32((byte)numbers[0], (byte)numbers[1], (byte)numbers[2], (byte)numbers[3]);
            if (type == typeof(Vector2)) return new Vector2(numbers[0], numbers[1]);
            if (type == typeof(Vector3)) return new Vector3(numbers[0], numbers[1], numbers.Length > 2 ? numbers[2] : 0);
            if (typeof(Object).IsAssignableFrom(type))
            {
                var go = File.Exists(Path.Combine(root, value + ".txt")) ? Load<GameObject>(value) : top.Find(value)?.gameObject;
                return type == typeof(GameObject) ? go : go.components.FirstOrDefault(type.IsInstanceOfType);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
