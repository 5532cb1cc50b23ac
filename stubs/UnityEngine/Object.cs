// Stand-in for the Unity engine (UnityEngine): Object (lifetime, Instantiate, Destroy, Find), attributes and small enums.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name = "";
		public virtual string name { get { return _name; } set { _name = value; } }
		public override string ToString() => name + " (" + GetType().FullName + ")";

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

		// Instantiate -------------------------------------------------------------------------
		public static Object Instantiate(Object original) => Clone(original, false, Vector3.zero, Quaternion.identity);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (src == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(src, map);
			foreach (var pair in map)
			{
				if (!(pair.Key is Component) || pair.Key is Transform) continue;
				if (pair.Key.GetType().Namespace == "UnityEngine") ((Component)pair.Value).Remap(map);
				else CopyFields(pair.Key, pair.Value, typeof(MonoBehaviour), map, 0);
			}
			root.name = src.name + "(Clone)";
			Transform t = root.transform;
			t.localScale = src.transform.localScale;
			t.position = place ? position : src.transform.position;
			t.rotation = place ? rotation : src.transform.rotation;
			root.Refresh();
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name);
			go.tag = src.tag; go.activeSelfValue = src.activeSelf; go.wasActive = false;
			map[src] = go; map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component n;
				if (c.GetType().Namespace == "UnityEngine")
				{
					n = (Component)c.MemberwiseClone();
					n.ResetClone();
				}
				else
				{
					n = (Component)Activator.CreateInstance(c.GetType(), true);
					if (n is Behaviour) ((Behaviour)n).enabled = ((Behaviour)c).enabled;
				}
				go.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children.ToArray())
			{
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.parentValue = go.transform;
				go.transform.children.Add(cc.transform);
			}
			return go;
		}

		// Copies the fields Unity would serialize: public or [SerializeField], not [NonSerialized] nor readonly.
		static void CopyFields(object src, object dst, Type stop, Dictionary<object, object> map, int depth)
		{
			for (Type t = src.GetType(); t != stop && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					object v;
					if (CopyValue(f.GetValue(src), f.FieldType, map, depth, out v)) f.SetValue(dst, v);
				}
		}

		// Object references inside the cloned tree point to the clones; arrays, lists and [Serializable] classes are copied.
		static bool CopyValue(object v, Type type, Dictionary<object, object> map, int depth, out object result)
		{
			result = v;
			if (v == null || v.GetType().IsValueType || v is string) return true;
			if (v is Object)
			{
				object m;
				if (map.TryGetValue(v, out m)) result = m;
				return true;
			}
			if (depth > 7) return false;
			if (v is Array)
			{
				var a = (Array)v;
				Type et = a.GetType().GetElementType();
				var n = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) { object e; if (CopyValue(a.GetValue(i), et, map, depth + 1, out e)) n.SetValue(e, i); }
				result = n; return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in (IList)v) { object e; CopyValue(x, type.GetGenericArguments()[0], map, depth + 1, out e); n.Add(e); }
				result = n; return true;
			}
			Type vt = v.GetType();
			if (!vt.IsDefined(typeof(SerializableAttribute), false) || v is Delegate || v is IEnumerable) return false;
			ConstructorInfo ctor = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			result = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(vt);
			CopyFields(v, result, typeof(object), map, depth + 1);
			return true;
		}

		// Destroy -------------------------------------------------------------------------------
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t > 0f) FrameLoop.delayedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			else FrameLoop.toDestroy.Add(obj);
		}
		public static void DestroyImmediate(Object obj) => DestroyNow(obj);
		/// <summary>
		/// The flag is ignored and any object is destroyed at once; Unity refuses to destroy an
		/// asset unless allowDestroyingAssets is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => DestroyNow(obj);
		// Unity keeps a root object (with its children) across scene loads; FrameLoop.LoadScene reads the mark.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			// A non-root object is skipped silently here, whereas Unity logs a warning that
			// DontDestroyOnLoad only works for root objects.
			if (go != null && go.transform.parent == null) go.keptOnLoad = true;
		}

		internal static void DestroyNow(Object obj)
		{
			if (IsNull(obj)) return;
			if (obj is GameObject) ((GameObject)obj).DestroyTree(true);
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component) ((Component)obj).DestroyComponent(true);
			else obj.destroyed = true;
		}

		// Find ----------------------------------------------------------------------------------
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in FrameLoop.objects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			Array a = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
			return (Object[])a;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }

	/// <summary>
	/// The item name is dropped in this stub; Unity's ContextMenu keeps it as menuItem.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
	}
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
}

// Only named by a using directive in the scripts.
namespace UnityEngine.SocialPlatforms
{
	internal static class Unused { }
}
