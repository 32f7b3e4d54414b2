// Stand-in for the Unity engine: GameObject (components, active state, tags, finding, messages).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActive = true;
		internal bool mIsAsset;
		private readonly Transform mTransform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			mIsAsset = EngineHost.sAssetBuild > 0;
			if (!mIsAsset) EngineHost.sObjects.Add(this);
			mTransform = (Transform)CreateComponent(typeof(Transform));
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted here, unlike Unity, where setting a tag not defined in the
		/// project throws.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public bool activeSelf { get { return mActive; } }
		public bool activeInHierarchy
		{
			get { return mActive && !mDestroyed && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); }
		}
		public bool active { set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (mActive == value) return;
			bool was = activeInHierarchy;
			mActive = value;
			if (was != activeInHierarchy && !mIsAsset) EngineHost.ActivationChanged(this, !was);
		}

		#region Components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(EngineHost.FindType(className)); }
		public Component AddComponent(Type type)
		{
			if (type == null) { Debug.LogError("AddComponent asking for an invalid type"); return null; }
			// Only the first type of each RequireComponent is added here; Unity also adds the
			// second and third.
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			return CreateComponent(type);
		}

		// Creates and attaches; Awake/OnEnable follow at once, after the current scene build or on activation.
		internal Component CreateComponent(Type type)
		{
			Component c;
			Component.sPendingOwner = this;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { throw e.InnerException; }
			finally { Component.sPendingOwner = null; }
			c.mGameObject = this;
			mComponents.Add(c);
			if (c is MonoBehaviour mb && !mIsAsset)
			{
				EngineHost.sBehaviours.Add(mb);
				EngineHost.Awaken(mb);
			}
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			if (c.mDestroyed) return;
			if (c is MonoBehaviour mb) EngineHost.Teardown(mb);
			c.mDestroyed = true;
			mComponents.Remove(c);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (Component c in mComponents) if (c is T t) return t;
			return default(T);
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in mComponents) if (c is T t) list.Add(t);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>();
			CollectInChildren(this, list);
			return list.ToArray();
		}
		private static void CollectInChildren<T>(GameObject go, List<T> list)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.mComponents) if (c is T t) list.Add(t);
			foreach (Transform child in go.mTransform.mChildren) CollectInChildren(child.gameObject, list);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			// Only a cube gets a collider and no mesh is assigned, unlike Unity, which gives every
			// primitive a collider and a built-in mesh.
			if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
			go.AddComponent<MeshRenderer>();
			return go;
		}
		#endregion

		#region Finding
		// By name, or by path "Parent/Child" (a leading '/' means from a root); active objects only.
		public static GameObject Find(string name)
		{
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in EngineHost.sObjects)
					if (!go.mDestroyed && go.name == name && go.activeInHierarchy) return go;
				return null;
			}
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in EngineHost.sObjects)
			{
				if (go.mDestroyed || go.name != parts[0] || !go.activeInHierarchy) continue;
				if (name.StartsWith("/") && go.mTransform.parent != null) continue;
				Transform t = go.mTransform;
				for (int i = 1; i < parts.Length && t != null; i++) t = t.Find(parts[i]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		/// <summary>
		/// A tag not defined in the project gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (GameObject go in EngineHost.sObjects)
				if (!go.mDestroyed && go.tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}
		#endregion

		#region Messages
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!EngineHost.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = mTransform; t != null; t = t.parent) received |= EngineHost.Send(t.gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Broadcast(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		private static bool Broadcast(GameObject go, string methodName, object value)
		{
			if (!go.activeInHierarchy) return false;
			bool received = EngineHost.Send(go, methodName, value);
			foreach (Transform child in go.mTransform.mChildren.ToArray()) received |= Broadcast(child.gameObject, methodName, value);
			return received;
		}
		#endregion

		// Destroys this object and its children now: OnDisable/OnDestroy on their scripts, then detached and dead.
		internal void DestroyNow()
		{
			if (mDestroyed) return;
			foreach (Transform child in mTransform.mChildren.ToArray()) child.gameObject.DestroyNow();
			for (int i = mComponents.Count - 1; i >= 0; i--)
				if (mComponents[i] is MonoBehaviour mb) EngineHost.Teardown(mb);
			foreach (Component c in mComponents) c.mDestroyed = true;
			if (mTransform.parent != null) mTransform.parent.mChildren.Remove(mTransform);
			mDestroyed = true;
		}
	}
}
