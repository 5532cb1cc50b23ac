// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour, messages by name, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectValue;
		public GameObject gameObject => gameObjectValue;
		public Transform transform => gameObjectValue == null ? null : gameObjectValue.transform;
		public override string name { get { return gameObjectValue.name; } set { gameObjectValue.name = value; } }
		public string tag { get { return gameObjectValue.tag; } set { gameObjectValue.tag = value; } }

		public T GetComponent<T>() where T : Component => gameObjectValue.GetComponent<T>();
		public Component GetComponent(Type type) => gameObjectValue.GetComponent(type);
		public Component GetComponent(string type) => gameObjectValue.GetComponent(type);
		public T[] GetComponents<T>() where T : Component => gameObjectValue.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) where T : Component => gameObjectValue.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component => gameObjectValue.GetComponentsInChildren<T>(includeInactive);

		public void SendMessage(string methodName, SendMessageOptions options) => gameObjectValue.SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObjectValue.SendMessage(methodName, value, options);

		public AudioSource audio => GetComponent<AudioSource>();
		public Animation animation => GetComponent<Animation>();
		public Renderer renderer => GetComponent<Renderer>();

		// Engine components are cloned memberwise; these reset the runtime state and deep-copy their own lists.
		internal virtual void ResetClone() { destroyed = false; gameObjectValue = null; }
		internal virtual void Remap(Dictionary<object, object> map) { }
		internal virtual void Tick(float dt) { }

		internal virtual void DestroyComponent(bool detach)
		{
			destroyed = true;
			FrameLoop.components.Remove(this);
			if (detach) gameObjectValue.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; if (gameObjectValue != null && gameObjectValue.wasActive) EnabledChanged(); }
		}
		internal virtual void ActiveChanged(bool active) { }
		internal virtual void EnabledChanged() { }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enableCalled;

		internal override void ActiveChanged(bool active)
		{
			if (active)
			{
				if (!awoken) { awoken = true; Messages.Send(this, "Awake", null); }
				if (enabled && !destroyed && gameObjectValue.wasActive && !enableCalled) { enableCalled = true; Messages.Send(this, "OnEnable", null); }
			}
			else
			{
				if (enableCalled) { enableCalled = false; Messages.Send(this, "OnDisable", null); }
				StopAllCoroutines();
			}
		}
		internal override void EnabledChanged()
		{
			if (!awoken) return;
			if (enabled && !enableCalled) { enableCalled = true; Messages.Send(this, "OnEnable", null); }
			else if (!enabled && enableCalled) { enableCalled = false; Messages.Send(this, "OnDisable", null); }
		}
		internal override void DestroyComponent(bool detach)
		{
			if (enableCalled) { enableCalled = false; Messages.Send(this, "OnDisable", null); }
			StopAllCoroutines();
			CancelInvoke();
			if (awoken) Messages.Send(this, "OnDestroy", null);
			base.DestroyComponent(detach);
		}

		public static void print(object message) => Debug.Log(message);

		// Coroutines ------------------------------------------------------------------------------
		public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, value);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
			return routine == null ? null : Begin(routine, methodName);
		}
		Coroutine Begin(IEnumerator routine, string methodName)
		{
			if (gameObjectValue == null || !gameObjectValue.wasActive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (gameObjectValue == null ? "" : name) + "' is inactive!");
				return null;
			}
			var c = new Coroutine { routine = routine, owner = this, method = methodName, frame = Time.frameCount };
			FrameLoop.coroutines.Add(c);
			c.Advance();
			return c;
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in FrameLoop.coroutines) if (c.owner == this && c.method == methodName) c.done = true;
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in FrameLoop.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true;
		}

		// Invoke ----------------------------------------------------------------------------------
		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0f);
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			// When no method of this name exists, nothing happens at its due time and nothing is
			// logged; Unity logs an error that the method couldn't be called.
			FrameLoop.invokes.Add(new Invocation { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() => FrameLoop.invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
		public void CancelInvoke(string methodName) => FrameLoop.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
		public bool IsInvoking(string methodName) => FrameLoop.invokes.Exists(i => ReferenceEquals(i.owner, this) && i.method == methodName);
	}

	internal class Invocation
	{
		public MonoBehaviour owner;
		public string method;
		public float at, repeat;
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal string method;
		internal bool done;
		internal object wait;
		internal float resumeAt;
		internal int frame;

		internal void Advance()
		{
			frame = Time.frameCount;
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more)
			{
				done = true;
				foreach (Coroutine c in FrameLoop.coroutines.ToArray())
					if (c.wait == this && !c.done) c.Advance();
				return;
			}
			wait = routine.Current;
			if (wait is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)wait).seconds;
			else if (wait is IEnumerator && !done) wait = owner.StartCoroutine((IEnumerator)wait);
		}

		// phase: 0 fixed update, 1 after Update, 2 end of frame
		internal bool Ready(int phase)
		{
			if (wait is WaitForEndOfFrame) return phase == 2;
			if (frame >= Time.frameCount) return false;
			// WaitForFixedUpdate resumes once per frame, at the frame's start, and no FixedUpdate
			// message is ever sent; Unity resumes it after each fixed-timestep physics step, which
			// can happen zero or several times in a frame.
			if (wait is WaitForFixedUpdate) return phase == 0;
			if (phase != 1) return false;
			if (wait is WaitForSeconds) return Time.time >= resumeAt;
			if (wait is WWW) return ((WWW)wait).isDone;
			if (wait is Coroutine) return ((Coroutine)wait).done;
			return true;
		}
	}

	// Calls methods by name like the engine does: private ones too, with 0 or 1 parameter.
	internal static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		static MethodInfo[] All(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!cache.TryGetValue(type, out byName)) cache[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
			return byName[name] = list.ToArray();
		}

		internal static MethodInfo Find(Type type, string name, object arg)
		{
			MethodInfo zero = null, one = null;
			foreach (MethodInfo m in All(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (zero == null) zero = m; }
				else if (one == null && (arg == null || ps[0].ParameterType.IsInstanceOfType(arg))) one = m;
			}
			if (arg != null) return one ?? zero;
			return zero ?? one;
		}

		internal static bool Has(object target, string name) => All(target.GetType(), name).Length > 0;

		internal static bool Send(object target, string name, object arg)
		{
			MethodInfo m = Find(target.GetType(), name, arg);
			if (m == null)
			{
				if (Has(target, name)) Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": wrong argument");
				return Has(target, name);
			}
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1 && arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
			try
			{
				object r = m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
				if (r is IEnumerator && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine((IEnumerator)r);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}
	}
}
