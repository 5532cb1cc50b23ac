// Stand-in for the Unity engine (UnityEngine): Time, Input, Screen, Application, Debug, Resources, GUI, AndroidJava*.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime, time, unscaledDeltaTime, realtimeSinceStartup;
		public static float timeScale = 1f;
		public static int frameCount;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319
	}
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		static Touch[] pendingTouches = new Touch[0], current = new Touch[0];
		public static Vector3 acceleration;

		// Host: the key goes down for the next frame only.
		public static void PressKey(KeyCode key) => pending.Add(key);
		// Host: touches seen during the next frame only.
		public static void SetTouches(params Touch[] touches) => pendingTouches = touches;
		public static void SetAcceleration(Vector3 value) => acceleration = value;

		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static Touch[] touches => (Touch[])current.Clone();
		public static int touchCount => current.Length;

		internal static void NextFrame()
		{
			down = pending; pending = new HashSet<KeyCode>();
			current = pendingTouches; pendingTouches = new Touch[0];
		}
		internal static void Reset()
		{
			pending.Clear(); down.Clear();
			pendingTouches = current = new Touch[0];
			acceleration = Vector3.zero;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed values here unless code assigns them; Unity's are read-only and follow the real
		/// display.
		/// </summary>
		public static int width = 800, height = 480;
		public static float dpi = 0f;
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		/// <summary>
		/// Fixed to Android and English here; Unity reports the device actually running and its
		/// language.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static bool isPlaying = true;
		public static bool quitRequested;
		static string _persistentDataPath;
		public static string persistentDataPath
		{
			get
			{
				// Taken from PERSISTENT_DATA_PATH or a temp folder, and settable; Unity's path is
				// read-only.
				if (_persistentDataPath == null)
				{
					_persistentDataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
					if (string.IsNullOrEmpty(_persistentDataPath)) _persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-persistent");
					Directory.CreateDirectory(_persistentDataPath);
				}
				return _persistentDataPath;
			}
			set { _persistentDataPath = value; if (value != null) Directory.CreateDirectory(value); }
		}
		/// <summary>
		/// Only logs and sets a flag; a built Unity player exits.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); quitRequested = true; }
	}

	public static class Debug
	{
		// Host: every line logged, with its kind ("Log", "Warning", "Error", "Exception").
		public static event Action<string, string> logged;
		public static void Log(object message) => Write("Log", message);
		public static void Log(object message, Object context) => Write("Log", message);
		public static void LogWarning(object message) => Write("Warning", message);
		public static void LogWarning(object message, Object context) => Write("Warning", message);
		public static void LogError(object message) => Write("Error", message);
		public static void LogError(object message, Object context) => Write("Error", message);
		public static void LogException(Exception exception) => Write("Exception", exception);
		static void Write(string kind, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine(kind == "Log" ? text : kind + ": " + text);
			if (logged != null) logged(kind, text);
		}
	}

	public static class Resources
	{
		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			// Only text files with these extensions in a Resources folder beside the program load,
			// and any other type gives null, unlike Unity.
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string ext in new[] { ".txt", ".xml", ".json", ".bytes" })
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (File.Exists(file))
				{
					var asset = new TextAsset(File.ReadAllBytes(file));
					asset.name = Path.GetFileName(path);
					return asset;
				}
			}
			return null;
		}
	}

	public static class GUI
	{
		static HashSet<string> pressed = new HashSet<string>(), pressing = new HashSet<string>();
		// Host: what the last OnGUI pass drew.
		public static List<string> lastLabels = new List<string>(), lastButtons = new List<string>();
		static List<string> labels = new List<string>(), buttons = new List<string>();

		// Host: the button with this text reports a click during the next OnGUI pass.
		public static void Press(string text) => pressed.Add(text);
		public static void Label(Rect position, string text) => labels.Add(text);
		/// <summary>
		/// The rectangle is ignored and a click comes only from Press, unlike Unity, which reads
		/// pointer input.
		/// </summary>
		public static bool Button(Rect position, string text)
		{
			buttons.Add(text);
			return pressing.Remove(text);
		}
		internal static void Begin() { pressing = pressed; pressed = new HashSet<string>(); labels = new List<string>(); buttons = new List<string>(); }
		internal static void End() { lastLabels = labels; lastButtons = buttons; pressing.Clear(); }
		internal static void Reset() { pressed.Clear(); pressing.Clear(); lastLabels = new List<string>(); lastButtons = new List<string>(); }
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		/// <summary>
		/// Returns the type's default value without calling Java, unlike Unity.
		/// </summary>
		public T CallStatic<T>(string methodName, params object[] args) => default(T);
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
