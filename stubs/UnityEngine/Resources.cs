// Stand-in for the Unity engine: Resources (text assets and prefab descriptions read from EngineHost.ResourcesPath,
// blank placeholders for art), TextAsset and AssetBundle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] mBytes = new byte[0];
		public byte[] bytes { get { return mBytes; } }
		public string text { get { return Encoding.UTF8.GetString(mBytes).TrimStart('\uFEFF'); } }
	}

	public class AssetBundle : Object { }

	public static class Resources
	{
		private static readonly string[] sTextExtensions = { ".txt", ".bytes", ".csv", ".json", ".xml" };
		private static Dictionary<string, List<string>> sIndex;
		private static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();

		internal static void Clear() { sIndex = null; sCache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		// The same asset object for the same path and type, as Unity; null when no text or prefab file matches.
		public static Object Load(string path, Type type)
		{
			string key = path.Replace('\\', '/').Trim('/').ToLowerInvariant();
			Object asset;
			if (sCache.TryGetValue(type.FullName + ":" + key, out asset)) return asset;
			List<string> files = Files(key);
			string prefab = files.Find(f => f.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase));
			string text = files.Find(f => Array.IndexOf(sTextExtensions, Path.GetExtension(f).ToLowerInvariant()) >= 0);
			// For any asked type other than Object, GameObject, TextAsset or a component, this
			// stub returns a blank placeholder even when no file matches the path, while Unity's
			// Resources.Load gives null for a missing asset.
			if (prefab != null && type.IsAssignableFrom(typeof(GameObject)))
				asset = LoadPrefab(prefab);
			else if (text != null && type.IsAssignableFrom(typeof(TextAsset)))
				asset = new TextAsset { mBytes = File.ReadAllBytes(text) };
			else if (!path.EndsWith("/") && type != typeof(Object) && type != typeof(GameObject) && type != typeof(TextAsset) && !typeof(Component).IsAssignableFrom(type))
				asset = Placeholder(type);
			if (asset is Texture2D image && files.Count > 0) image.LoadImage(File.ReadAllBytes(files[0])); // a blank image file gives the art its size
			if (asset is null) return null;
			asset.name = files.Count > 0 ? Path.GetFileNameWithoutExtension(files[0]) : Path.GetFileName(path);
			return sCache[type.FullName + ":" + key] = asset;
		}

		/// <summary>
		/// This stub returns an operation that is already done and frees nothing, and every loaded
		/// asset stays in the cache; Unity unloads unreferenced assets in the background.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

		private static List<string> Files(string key)
		{
			if (sIndex == null)
			{
				sIndex = new Dictionary<string, List<string>>();
				string root = EngineHost.ResourcesPath;
				if (Directory.Exists(root))
					foreach (string f in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
					{
						string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
						string k = (Path.ChangeExtension(rel, null) ?? rel).ToLowerInvariant();
						if (!sIndex.TryGetValue(k, out List<string> list)) sIndex[k] = list = new List<string>();
						list.Add(f);
					}
			}
			return sIndex.TryGetValue(key, out List<string> found) ? found : new List<string>();
		}

		// Blank art: the engine type built with its parameterless constructor (public or not).
		private static Object Placeholder(Type type)
		{
			// Image assets are Texture2D in Unity, whatever type they are asked as.
			type = type.Assembly.GetType(type.FullName + "2D") ?? type;
			if (type.IsAbstract) type = Array.Find(type.Assembly.GetTypes(), t => t.BaseType == type && !t.IsAbstract);
			if (type == null) return null;
			return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? (Object)Activator.CreateInstance(type, true)
				: (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}

		#region Prefab descriptions
		// JSON: { "name", "tag", "layer", "active", "position", "rotation" (euler), "scale",
		//         "components": [ { "type", "enabled", "fields": { name: value } } ], "children": [ ... ] }
		// Values: numbers, strings, booleans, enum names, arrays for vectors/colors/rects (constructor arguments) and
		// lists, objects for plain classes, "@Child/Path" for an object inside the prefab ("@" the root), and any
		// other string for an engine-object field names a Resources path.
		private static GameObject LoadPrefab(string file)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
			{
				var fields = new List<KeyValuePair<Component, JsonElement>>();
				EngineHost.sAssetBuild++;
				GameObject root;
				try { root = BuildObject(doc.RootElement, null, fields); }
				finally { EngineHost.sAssetBuild--; }
				foreach (KeyValuePair<Component, JsonElement> pair in fields)
					foreach (JsonProperty p in pair.Value.EnumerateObject())
						SetMember(pair.Key, p.Name, p.Value, root.transform);
				return root;
			}
		}

		private static GameObject BuildObject(JsonElement e, Transform parent, List<KeyValuePair<Component, JsonElement>> fields)
		{
			var go = new GameObject(Str(e, "name") ?? "GameObject");
			go.tag = Str(e, "tag") ?? go.tag;
			JsonElement v;
			if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
			if (e.TryGetProperty("active", out v)) go.mActive = v.GetBoolean();
			if (parent != null) go.transform.AttachTo(parent);
			if (e.TryGetProperty("position", out v)) go.transform.localPosition = (Vector3)Convert(v, typeof(Vector3), null);
			if (e.TryGetProperty("rotation", out v)) go.transform.localEulerAngles = (Vector3)Convert(v, typeof(Vector3), null);
			if (e.TryGetProperty("scale", out v)) go.transform.localScale = (Vector3)Convert(v, typeof(Vector3), null);
			var described = new List<Component>();
			if (e.TryGetProperty("components", out v))
				foreach (JsonElement ce in v.EnumerateArray())
				{
					Type t = EngineHost.FindType(Str(ce, "type"));
					if (t == null) { Debug.LogError("Prefab " + go.name + ": unknown component type " + Str(ce, "type")); continue; }
					// A component already added through [RequireComponent] is the one described.
					Component c = go.mComponents.Find(k => k.GetType() == t && !described.Contains(k)) ?? go.AddComponent(t);
					described.Add(c);
					if (ce.TryGetProperty("enabled", out JsonElement en) && c is Behaviour b) b.mEnabled = en.GetBoolean();
					if (ce.TryGetProperty("fields", out JsonElement fe)) fields.Add(new KeyValuePair<Component, JsonElement>(c, fe));
				}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement ch in v.EnumerateArray()) BuildObject(ch, go.transform, fields);
			return go;
		}

		private static string Str(JsonElement e, string name)
		{
			return e.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
		}

		internal static void SetMember(object target, string name, JsonElement value, Transform root)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				FieldInfo f = t.GetField(name, flags);
				if (f != null) { f.SetValue(target, Convert(value, f.FieldType, root)); return; }
				PropertyInfo p = t.GetProperty(name, flags);
				if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType, root)); return; }
			}
			Debug.LogError("Prefab: no field " + name + " on " + target.GetType().Name);
		}

		private static object Convert(JsonElement v, Type type, Transform root)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt64());
			if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (type == typeof(bool)) return v.GetBoolean();
			if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(v.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
			if (typeof(Object).IsAssignableFrom(type))
			{
				string s = v.GetString();
				if (!s.StartsWith("@")) return Load(s, type);
				Transform t = s.Length == 1 ? root : root.Find(s.Substring(1));
				if (t == null || type == typeof(GameObject) || type == typeof(Transform)) return t == null ? null : type == typeof(GameObject) ? (object)t.gameObject : t;
				return t.GetComponent(type);
			}
			if (v.ValueKind == JsonValueKind.Array)
			{
				var items = new List<JsonElement>(v.EnumerateArray());
				Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
				if (type.IsArray || typeof(IList).IsAssignableFrom(type))
				{
					var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
					foreach (JsonElement item in items) list.Add(Convert(item, element, root));
					if (!type.IsArray) return list;
					Array a = Array.CreateInstance(element, list.Count);
					list.CopyTo(a, 0);
					return a;
				}
				foreach (ConstructorInfo ctor in type.GetConstructors())
				{
					ParameterInfo[] ps = ctor.GetParameters();
					if (ps.Length != items.Count) continue;
					var args = new object[ps.Length];
					for (int i = 0; i < ps.Length; i++) args[i] = Convert(items[i], ps[i].ParameterType, root);
					return ctor.Invoke(args);
				}
				throw new FormatException("Prefab: no " + items.Count + "-argument constructor for " + type.Name);
			}
			object obj = Activator.CreateInstance(type, true);
			foreach (JsonProperty p in v.EnumerateObject()) SetMember(obj, p.Name, p.Value, root);
			return obj;
		}
		#endregion
	}
}
