// Stand-in for the Unity engine: Object (null-on-destroy, Instantiate deep copy, deferred Destroy, finding live objects).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string mName;
		internal bool mDestroyed;
		internal bool mKeepOnLoad;
		internal bool mDying; // Destroy(obj) without delay: gone at the end of the frame, no more updates before

		public string name
		{
			get { return this is Component c ? c.gameObject.name : mName; }
			set { if (this is Component c) c.gameObject.name = value; else mName = value; }
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && mDestroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			bool aNull = a is null || a.mDestroyed, bNull = b is null || b.mDestroyed;
			return aNull && bNull;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			EngineHost.sPendingDestroy.Add(new KeyValuePair<Object, double>(obj, EngineHost.sTime + t));
			obj.mDying |= t <= 0f;
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj is GameObject go) go.DestroyNow();
			else if (obj is Component c) c.gameObject.RemoveComponent(c);
			else if (obj != null) obj.mDestroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (target is Component c) c.gameObject.mKeepOnLoad = true;
			else if (target != null) target.mKeepOnLoad = true;
		}

		// Live objects only (no prefab assets, no inactive objects), as a real array of the asked type.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in EngineHost.sObjects)
			{
				if (go.mDestroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.mComponents)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}

		public static Object[] FindSceneObjectsOfType(Type type) { return FindObjectsOfType(type); }

		public static Object Instantiate(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
			if (source == null) return CloneAsset(original);
			var map = new Dictionary<Object, Object>();
			EngineHost.sDeferDepth++;
			try
			{
				GameObject clone = CloneTree(source, null, map);
				clone.name = source.name + "(Clone)";
				clone.transform.localPosition = source.transform.position;
				clone.transform.localRotation = source.transform.rotation;
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
				return map[original];
			}
			finally { EngineHost.EndDefer(); }
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.mActive = src.mActive;
			map[src] = go;
			map[src.transform] = go.transform;
			if (parent != null) go.transform.AttachTo(parent);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.mComponents.ToArray())
			{
				if (c is Transform) continue;
				Component copy = go.CreateComponent(c.GetType());
				if (c is Behaviour b) ((Behaviour)copy).mEnabled = b.mEnabled;
				map[c] = copy;
			}
			foreach (Transform child in src.transform.mChildren.ToArray())
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		private static Object CloneAsset(Object original)
		{
			var copy = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, copy, new Dictionary<Object, Object> { { original, copy } });
			copy.mName = original.name + "(Clone)";
			return copy;
		}

		#region Field copy
		private static readonly object sKeep = new object();
		private static readonly Dictionary<Type, FieldInfo[]> sFieldCache = new Dictionary<Type, FieldInfo[]>();
		private static readonly MethodInfo sMemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		// Instance fields below the engine's own base classes (whose state is rebuilt by the copy itself).
		internal static FieldInfo[] CopyableFields(Type t)
		{
			FieldInfo[] fields;
			if (sFieldCache.TryGetValue(t, out fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component) && k != typeof(Object); k = k.BaseType)
				list.AddRange(k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			return sFieldCache[t] = list.ToArray();
		}

		// Value types and strings are copied, engine objects remapped into the copy or shared. Other references follow
		// Unity's serialization: serialized arrays, lists and [Serializable] classes are copied, the rest keeps the
		// copy's own constructed value (engine components share them, being the engine's native state).
		private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in CopyableFields(from.GetType()))
			{
				bool engine = f.DeclaringType.Assembly == typeof(Object).Assembly;
				bool serialized = engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0);
				object v = f.GetValue(from);
				bool plain = v == null || v is Object || v is string || v.GetType().IsValueType;
				// A null [Serializable] class field stays null in the copy, while Unity's
				// serializer would give the copy a new instance.
				object copy = plain || serialized ? CloneValue(v, map, engine, 0) : sKeep;
				if (copy != sKeep) f.SetValue(to, copy);
			}
		}

		private static object CloneValue(object v, Dictionary<Object, Object> map, bool share, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			Object o = v as Object;
			if (!(o is null)) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type t = v.GetType();
			// Past depth 8 a value is shared or left as constructed, while Unity's serialization
			// depth limit is 10.
			if (depth < 8 && v is Array a)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = CloneValue(a.GetValue(i), map, share, depth + 1);
					if (e == sKeep) return share ? v : sKeep;
					r.SetValue(e, i);
				}
				return r;
			}
			if (depth < 8 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
				{
					object e = CloneValue(item, map, share, depth + 1);
					if (e == sKeep) return share ? v : sKeep;
					r.Add(e);
				}
				return r;
			}
			if (depth < 8 && t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !(v is Delegate) && !(t.Namespace ?? "").StartsWith("System"))
			{
				object r = sMemberwiseClone.Invoke(v, null);
				for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
					foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// Every field of a [Serializable] class is copied here, including private
						// unmarked ones, which Unity's serializer would leave at their constructed
						// values.
						object e = CloneValue(f.GetValue(v), map, true, depth + 1);
						f.SetValue(r, e);
					}
				return r;
			}
			return share ? v : sKeep;
		}
		#endregion
	}
}
