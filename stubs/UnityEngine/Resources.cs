// Stand-in for Unity's UnityEngine.Resources (engine): Load<GameObject>(name) builds the prefab from the layout
// file <AppContext.BaseDirectory>/Resources/<name>.layout (format in DESIGN.md "Layouts"):
//   Name[ : Component ... size=W,H pos=X,Y pivot=X,Y inactive @field=path|path @field=#RRGGBB @field=value]   # comment
// two spaces of indent a level deeper; paths are relative to the node ("." itself, ".." its parent), in double
// quotes when they hold spaces. The sprites and textures a prefab would hold are missing art: null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Resources
    {
        private static Dictionary<string, Type> componentTypes;

        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".layout");
            // A missing file throws from File.ReadAllLines, and any T but GameObject fails the
            // cast. Unity's Resources.Load returns null for a missing path and loads any asset
            // type. Each call here also builds a new tree, while Unity hands back the same loaded
            // asset.
            return (T)(Object)Build(file, File.ReadAllLines(file));
        }

        private static GameObject Build(string file, string[] lines)
        {
            var levels = new List<GameObject>();
            var fields = new List<(GameObject node, string field, string value, int line)>();
            Engine.suspend++;
            try
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    string text = Regex.Replace(lines[i], "(^|\\s)#.*$", "").TrimEnd();
                    if (text.Trim().Length == 0) continue;
                    int depth = (text.Length - text.TrimStart(' ').Length) / 2;
                    string[] parts = text.Trim().Split(new[] { " : " }, 2, StringSplitOptions.None);
                    var node = new GameObject(parts[0].Trim(), true);
                    if (depth == 0 && levels.Count == 0) node.asset = true;
                    else if (depth > 0 && depth <= levels.Count) node.transform.SetParent(levels[depth - 1].transform, false);
                    else throw new FormatException(file + ":" + (i + 1) + ": bad indent");
                    levels.RemoveRange(depth, levels.Count - depth);
                    levels.Add(node);
                    var rect = (RectTransform)node.transform;
                    foreach (string token in parts.Length < 2 ? new string[0] : Regex.Matches(parts[1], "(\"[^\"]*\"|\\S)+").Select(m => m.Value.Replace("\"", "")))
                    {
                        if (token == "inactive") node.active = false;
                        else if (token.StartsWith("size=")) rect.sizeDelta = Vector(token);
                        else if (token.StartsWith("pos=")) rect.anchoredPosition = Vector(token);
                        else if (token.StartsWith("pivot=")) rect.pivot = Vector(token);
                        else if (token.StartsWith("@")) fields.Add((node, token.Substring(1, token.IndexOf('=') - 1), token.Substring(token.IndexOf('=') + 1), i + 1));
                        else node.AddComponent(ComponentType(token) ?? throw new FormatException(file + ":" + (i + 1) + ": no component type " + token));
                    }
                }
                foreach (var (node, field, value, line) in fields)
                {
                    SetField(node, field, value, file + ":" + line);
                }
                return levels[0];
            }
            finally
            {
                Engine.suspend--;
            }
        }

        private static Vector2 Vector(string token)
        {
            string[] xy = token.Substring(token.IndexOf('=') + 1).Split(',');
            return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
        }

        /// <summary>A component type by short name, among the types of the stand-ins and of the loaded assemblies
        /// using them (the views' assembly is loaded before a window is first opened).</summary>
        private static Type ComponentType(string name)
        {
            if (componentTypes == null)
            {
                componentTypes = new Dictionary<string, Type>();
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => a == typeof(Component).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == typeof(Component).Assembly.GetName().Name)))
                {
                    foreach (Type type in assembly.GetTypes().Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters))
                    {
                        componentTypes.TryAdd(type.Name, type);
                    }
                }
            }
            return componentTypes.TryGetValue(name, out Type found) ? found : null;
        }

        /// <summary>The field (else the settable property) of that name on the node's first component having one.</summary>
        private static void SetField(GameObject node, string name, string value, string where)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (Component component in node.components)
            {
                for (Type t = component.GetType(); t != null; t = t.BaseType)
                {
                    FieldInfo field = t.GetField(name, flags | BindingFlags.DeclaredOnly);
                    PropertyInfo property = field == null ? t.GetProperty(name, flags | BindingFlags.DeclaredOnly) : null;
                    if (field != null) field.SetValue(component, Value(field.FieldType, value, node, where));
                    else if (property != null && property.CanWrite) property.SetValue(component, Value(property.PropertyType, value, node, where));
                    else continue;
                    return;
                }
            }
            throw new FormatException(where + ": no field " + name + " on " + node.name);
        }

        /// <summary>path|path for a List, #RRGGBB for a colour, a path for an object, else the plain value.</summary>
        private static object Value(Type type, string value, GameObject node, string where)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (string item in value.Split('|'))
                {
                    list.Add(Value(type.GetGenericArguments()[0], item, node, where));
                }
                return list;
            }
            if (type == typeof(Color))
            {
                return ColorUtility.TryParseHtmlString(value, out Color color) ? color : throw new FormatException(where + ": bad colour " + value);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                Transform target = node.transform;
                foreach (string part in value.Split('/').Where(p => p != "." && p != ""))
                {
                    target = part == ".." ? target?.parent : target?.Find(part);
                }
                object found = target == null ? null : type == typeof(GameObject) ? target.gameObject : (object)target.gameObject.GetComponent(type);
                return found ?? throw new FormatException(where + ": no " + type.Name + " at " + value);
            }
            return type.IsEnum ? Enum.Parse(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
