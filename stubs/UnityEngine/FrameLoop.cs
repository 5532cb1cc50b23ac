// Stand-in for the Unity engine (UnityEngine): the frame loop the host calls (not a Unity API) and the engine's registries.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class FrameLoop
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<Object> toDestroy = new List<Object>();
		internal static List<KeyValuePair<Object, float>> delayedDestroy = new List<KeyValuePair<Object, float>>();

		// Runs frames of dt seconds until the given game-independent time has passed.
		public static void Run(float seconds, float dt = 1f / 30f)
		{
			for (float t = 0f; t < seconds - 1e-4f; t += dt) Step(dt);
		}

		public static void Step(float dt)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.realtimeSinceStartup += dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.NextFrame();

			RunCoroutines(0);
			foreach (MonoBehaviour b in Live())
				if (!b.started && b.awoken && b.enabled && b.gameObject.wasActive && !b.destroyed)
				{
					b.started = true;
					Messages.Send(b, "Start", null);
				}
			Call("Update");
			foreach (Invocation i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || Time.time < i.at) continue;
				if (i.repeat > 0f) i.at += i.repeat; else invokes.Remove(i);
				if (!i.owner.destroyed) Messages.Send(i.owner, i.method, null);
			}
			RunCoroutines(1);
			foreach (Component c in components.ToArray()) if (!c.destroyed) c.Tick(Time.deltaTime);
			Call("LateUpdate");
			GUI.Begin();
			Call("OnGUI");
			GUI.End();
			RunCoroutines(2);

			foreach (var d in delayedDestroy.ToArray())
				if (Time.time >= d.Value) { delayedDestroy.Remove(d); toDestroy.Add(d.Key); }
			while (toDestroy.Count > 0)
			{
				Object o = toDestroy[0];
				toDestroy.RemoveAt(0);
				Object.DestroyNow(o);
			}
		}

		static List<MonoBehaviour> Live()
		{
			var list = new List<MonoBehaviour>();
			foreach (Component c in components) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}

		static void Call(string message)
		{
			foreach (MonoBehaviour b in Live())
				if (b.started && b.enabled && !b.destroyed && b.gameObject.wasActive) Messages.Send(b, message, null);
		}

		static void RunCoroutines(int phase)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.Ready(phase)) c.Advance();
			coroutines.RemoveAll(c => c.done);
		}

		// Sends a message (e.g. OnApplicationPause with true) to every live behaviour.
		public static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour b in Live())
				if (!b.destroyed && b.gameObject.wasActive) Messages.Send(b, message, arg);
		}

		public static void Quit() => SendToAll("OnApplicationQuit", null);

		// A scene load: destroys every root object but those kept by DontDestroyOnLoad.
		public static void LoadScene()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentValue == null && !go.keptOnLoad) go.DestroyTree(true);
		}

		// Destroys every object and clears the engine's state so a new scene can be built.
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentValue == null) go.DestroyTree(true);
			objects.Clear(); components.Clear(); coroutines.Clear(); invokes.Clear();
			toDestroy.Clear(); delayedDestroy.Clear();
			Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = 0f;
			Time.timeScale = 1f;
			Time.frameCount = 0;
			Input.Reset();
			GUI.Reset();
			Application.quitRequested = false;
		}
	}
}
