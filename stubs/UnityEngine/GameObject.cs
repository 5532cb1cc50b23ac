// Stand-in for the Unity engine (UnityEngine): GameObject (components, activation, tags, messages, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool wasActive;	// active state the components were last told about
		Transform _transform;
		/// <summary>
		/// Any string is accepted here; Unity throws when the tag isn't defined in the project.
		/// </summary>
		public string tag = "Untagged";
		internal bool keptOnLoad;	// marked by DontDestroyOnLoad
		// Host: a prefab is never active in the scene; its clones are.
		bool _isPrefab;
		public bool isPrefab { get { return _isPrefab; } set { _isPrefab = value; Refresh(); } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_transform = new Transform();
			Attach(_transform);
			FrameLoop.objects.Add(this);
			wasActive = true;
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform => _transform;
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfValue;
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeSelfValue || isPrefab) return false;
				Transform p = _transform.parentValue;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			activeSelfValue = value;
			Refresh();
		}
		public void SetActiveRecursively(bool state)
		{
			SetAll(_transform, state);
			Refresh();
		}
		static void SetAll(Transform t, bool state)
		{
			t.gameObject.activeSelfValue = state;
			foreach (Transform c in t.children) SetAll(c, state);
		}

		// Tells components about activation changes in this subtree (Awake, OnEnable, OnDisable).
		internal void Refresh()
		{
			bool now = activeInHierarchy;
			if (now != wasActive)
			{
				wasActive = now;
				foreach (Component c in components.ToArray())
					if (c is Behaviour && !c.destroyed) ((Behaviour)c).ActiveChanged(now);
			}
			foreach (Transform c in _transform.children.ToArray()) c.gameObject.Refresh();
		}

		internal void Attach(Component c)
		{
			c.gameObjectValue = this;
			components.Add(c);
			if (!(c is Transform)) FrameLoop.components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (wasActive && c is Behaviour) ((Behaviour)c).ActiveChanged(true);
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (!c.destroyed && c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() where T : Component { return (T[])GetComponents(typeof(T)); }
		public Component[] GetComponents(Type type) => Collect(type, false, false);
		public T GetComponentInChildren<T>(bool includeInactive = false) where T : Component
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return (T[])Collect(typeof(T), true, includeInactive); }

		Component[] Collect(Type type, bool children, bool includeInactive)
		{
			var found = new List<Component>();
			CollectInto(found, type, children, includeInactive);
			Array a = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
			return (Component[])a;
		}
		void CollectInto(List<Component> found, Type type, bool children, bool includeInactive)
		{
			if (children && !includeInactive && !activeInHierarchy) return;
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			if (children)
				foreach (Transform t in _transform.children) t.gameObject.CollectInto(found, type, true, includeInactive);
		}

		// Messages --------------------------------------------------------------------------------
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		bool Deliver(string methodName, object value)
		{
			if (!activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) any |= Messages.Send(c, methodName, value);
			return any;
		}

		// Destroy ---------------------------------------------------------------------------------
		internal void DestroyTree(bool detach)
		{
			foreach (Component c in components.ToArray())
				if (!(c is Transform)) c.DestroyComponent(false);
			foreach (Transform t in _transform.children.ToArray()) t.gameObject.DestroyTree(false);
			destroyed = true;
			_transform.destroyed = true;
			wasActive = false;
			FrameLoop.objects.Remove(this);
			if (detach && _transform.parentValue != null) _transform.parentValue.children.Remove(_transform);
		}

		// Find -----------------------------------------------------------------------------------
		public static GameObject Find(string name)
		{
			// The leading slash is dropped, so "/Name" also matches child objects; in Unity it
			// finds only root objects.
			string first = name.TrimStart('/'), rest = null;
			int slash = first.IndexOf('/');
			if (slash >= 0) { rest = first.Substring(slash + 1); first = first.Substring(0, slash); }
			foreach (GameObject go in FrameLoop.objects.ToArray())
			{
				if (go.name != first || !go.activeInHierarchy) continue;
				if (rest == null) return go;
				if (go.transform.parentValue != null) continue;
				Transform t = go.transform.Find(rest);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		/// <summary>
		/// An undefined tag gives null here; Unity throws for it.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in FrameLoop.objects)
				if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		// Shortcuts -------------------------------------------------------------------------------
		public AudioSource audio => GetComponent<AudioSource>();
		public Animation animation => GetComponent<Animation>();
		public Renderer renderer => GetComponent<Renderer>();
	}
}
