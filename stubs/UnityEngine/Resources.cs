// Part of the stand-in for the Unity engine: Resources (text assets, placeholder sprite sheets and clips, JSON prefabs under Player.ResourcesPath) and TextAsset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal string m_text;

		public string text { get { return m_text; } }
	}

	public static class Resources
	{
		// full file path -> its assets (a sheet's sprites in order; otherwise one asset)
		static readonly Dictionary<string, Object[]> s_cache = new Dictionary<string, Object[]>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		static Object Load(string path, Type type)
		{
			foreach (string file in Files(path))
				foreach (Object asset in Assets(file))
					if (type.IsInstanceOfType(asset)) return asset;
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			List<string> files = Files(path);
			string dir = Path.Combine(Player.ResourcesPath, path);
			if (files.Count == 0 && Directory.Exists(dir))
			{
				string[] all = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
				Array.Sort(all, StringComparer.Ordinal);
				files.AddRange(all);
			}
			foreach (string file in files)
				foreach (Object asset in Assets(file))
					if (asset is T t) list.Add(t);
			return list.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}

		// The files whose name without extension is the last part of the path (exact case first).
		static List<string> Files(string path)
		{
			List<string> found = new List<string>();
			string full = Path.Combine(Player.ResourcesPath, path);
			string dir = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (!Directory.Exists(dir) || name.Length == 0) return found;
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string f in files)
				if (Path.GetFileNameWithoutExtension(f) == name) found.Add(f);
			if (found.Count == 0)
				foreach (string f in files)
					if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) found.Add(f);
			return found;
		}

		static Object[] Assets(string file)
		{
			if (s_cache.TryGetValue(file, out Object[] assets)) return assets;
			string name = Path.GetFileNameWithoutExtension(file);
			switch (Path.GetExtension(file))
			{
				case ".sprites":
					List<Object> sprites = new List<Object>();
					foreach (string line in File.ReadAllLines(file))
					{
						string n = line.TrimEnd('\r');
						if (n.Length == 0) continue;
						Sprite s = new Sprite();
						s.name = n;
						sprites.Add(s);
					}
					assets = sprites.ToArray();
					break;
				case ".clip":
					AudioClip clip = new AudioClip();
					clip.name = name;
					string len = File.ReadAllText(file).Trim();
					clip.length = len.Length == 0 ? 1f : float.Parse(len, CultureInfo.InvariantCulture);
					assets = new Object[] { clip };
					break;
				case ".prefab":
					assets = new Object[] { PrefabLoader.Load(file) };
					break;
				default:
					TextAsset text = new TextAsset();
					text.name = name;
					text.m_text = File.ReadAllText(file);
					assets = new Object[] { text };
					break;
			}
			s_cache[file] = assets;
			return assets;
		}
	}

	// Builds an inactive template (outside the scene) from a prefab JSON file; see the Resources layout.
	internal sealed class PrefabLoader
	{
		readonly List<KeyValuePair<Component, JObject>> fields = new List<KeyValuePair<Component, JObject>>();
		readonly string file;
		GameObject root;

		PrefabLoader(string file) { this.file = file; }

		internal static GameObject Load(string file)
		{
			PrefabLoader loader = new PrefabLoader(file);
			JObject json = JObject.Parse(File.ReadAllText(file));
			loader.root = loader.Build(json, null);
			foreach (KeyValuePair<Component, JObject> pair in loader.fields)
				foreach (JProperty p in pair.Value.Properties())
					loader.Set(pair.Key, p.Name, p.Value);
			return loader.root;
		}

		GameObject Build(JObject node, Transform parent)
		{
			GameObject go = new GameObject((string)node["name"] ?? Path.GetFileNameWithoutExtension(file), true);
			JToken active = node["active"];
			go.m_activeSelf = active == null || (bool)active;
			if (parent != null)
			{
				go.m_transform.m_parent = parent;
				parent.m_children.Add(go.m_transform);
				go.m_template = false;
			}
			HashSet<Component> claimed = new HashSet<Component>(ReferenceEqualityComparer.Instance);
			if (node["components"] is JArray components)
			{
				foreach (JObject c in components)
				{
					string typeName = (string)c["type"];
					Type type = FindType(typeName);
					if (type == null) throw new InvalidDataException(file + ": unknown component type " + typeName);
					Component comp = null;
					foreach (Component existing in go.m_components)
						if (existing.GetType() == type && !claimed.Contains(existing)) { comp = existing; break; }
					if (comp == null) comp = go.AddComponent(type);
					claimed.Add(comp);
					if (c["fields"] is JObject f) fields.Add(new KeyValuePair<Component, JObject>(comp, f));
				}
			}
			if (node["children"] is JArray children)
				foreach (JObject child in children)
					Build(child, go.m_transform);
			return go;
		}

		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		internal static Type FindType(string name)
		{
			if (s_types.TryGetValue(name, out Type found)) return found;
			found = null;
			// the game's own classes first (they shadow engine names, as in C#), then the engine's
			List<Assembly> assemblies = new List<Assembly>();
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				if (a != typeof(Object).Assembly && !a.IsDynamic) assemblies.Add(a);
			assemblies.Add(typeof(Object).Assembly);
			foreach (Assembly a in assemblies)
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t != null && typeof(Component).IsAssignableFrom(t) && (t.Name == name || t.FullName == name))
					{
						found = t;
						break;
					}
				}
				if (found != null) break;
			}
			s_types[name] = found;
			return found;
		}

		void Set(Component comp, string member, JToken value)
		{
			for (Type t = comp.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					f.SetValue(comp, Convert(value, f.FieldType));
					return;
				}
				PropertyInfo p = t.GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite)
				{
					p.SetValue(comp, Convert(value, p.PropertyType));
					return;
				}
			}
			throw new InvalidDataException(file + ": " + comp.GetType().Name + " has no field " + member);
		}

		object Convert(JToken value, Type type)
		{
			if (value == null || value.Type == JTokenType.Null) return null;
			if (value is JObject o && o["ref"] != null) return Reference(o, type);
			if (type == typeof(Vector2))
			{
				JArray a = (JArray)value;
				return new Vector2((float)a[0], (float)a[1]);
			}
			if (type == typeof(Vector3))
			{
				JArray a = (JArray)value;
				return new Vector3((float)a[0], (float)a[1], a.Count > 2 ? (float)a[2] : 0f);
			}
			if (type == typeof(Color))
			{
				if (value.Type == JTokenType.String) return HexColor((string)value);
				JArray a = (JArray)value;
				return new Color((float)a[0], (float)a[1], (float)a[2], a.Count > 3 ? (float)a[3] : 1f);
			}
			if (type.IsEnum)
			{
				if (value.Type == JTokenType.String) return Enum.Parse(type, (string)value);
				return Enum.ToObject(type, (int)value);
			}
			if (type.IsArray)
			{
				JArray a = (JArray)value;
				Type e = type.GetElementType();
				Array arr = Array.CreateInstance(e, a.Count);
				for (int i = 0; i < a.Count; i++) arr.SetValue(Convert(a[i], e), i);
				return arr;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				JArray a = (JArray)value;
				Type e = type.GetGenericArguments()[0];
				System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(type);
				foreach (JToken item in a) list.Add(Convert(item, e));
				return list;
			}
			return value.ToObject(type);
		}

		static Color HexColor(string hex)
		{
			hex = hex.TrimStart('#');
			float c(int i) => int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255f;
			return new Color(c(0), c(2), c(4), hex.Length >= 8 ? c(6) : 1f);
		}

		object Reference(JObject o, Type type)
		{
			string path = (string)o["ref"];
			GameObject go = root;
			if (path.Length > 0)
			{
				foreach (string part in path.Split('/'))
				{
					GameObject next = null;
					foreach (Transform child in go.m_transform.m_children)
						if (child.gameObject.m_name == part) { next = child.gameObject; break; }
					if (next == null) throw new InvalidDataException(file + ": no object " + path);
					go = next;
				}
			}
			string component = (string)o["component"];
			if (component != null)
			{
				Component c = go.GetComponent(component);
				if (c == null) throw new InvalidDataException(file + ": no " + component + " on " + path);
				return c;
			}
			if (type.IsAssignableFrom(typeof(GameObject))) return go;
			return go.GetComponent(type);
		}
	}
}
