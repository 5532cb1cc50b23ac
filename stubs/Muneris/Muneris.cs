// Stand-in for the Muneris SDK (core, messages, app events, app state, crash report, version check, push): plain, in-process, answers through the registered callbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Muneris
{
	public interface IMunerisCallback { }

	public class MunerisException : Exception
	{
		public MunerisException(string message) : base(message) { }
	}

	public class Muneris
	{
		static List<IMunerisCallback> callbacks = new List<IMunerisCallback>();
		static Hashtable cargo = new Hashtable();

		// Keeps the callback; later answers go to every kept callback of the matching interface.
		public static void AddCallback(IMunerisCallback callback, params string[] tags)
		{
			if (callback == null || callbacks.Contains(callback))
				return;
			callbacks.Add(callback);
			global::Muneris.AppVersionCheck.AppVersionCheck.Announce(callback);
		}

		// The server-side configuration cargo; empty here. Tests may put keys into it.
		public static Hashtable GetCargo()
		{
			return cargo;
		}

		// Hands a message to the callbacks of its kind, as if it came from the server.
		public static void FeedMessage(Message message)
		{
			if (message is global::Muneris.VirtualStore.ProductMessage)
				Answer<global::Muneris.VirtualStore.IProductMessageCallback>(c => c.OnProductMessageReceive((global::Muneris.VirtualStore.ProductMessage)message));
			else if (message is TextMessage)
				Answer<ITextMessageCallback>(c => c.OnTextMessageReceive((TextMessage)message));
			else if (message is global::Muneris.PushNotification.PushMessage)
				Answer<global::Muneris.PushNotification.IPushMessageCallback>(c => c.OnPushMessageReceive((global::Muneris.PushNotification.PushMessage)message));
			else
				Answer<IUntypedMessagecallback>(c => c.OnUntypedMessageReceive(message));
		}

		public static void ResetForTests()
		{
			callbacks.Clear();
			cargo.Clear();
			global::Muneris.VirtualStore.VirtualStore.AnswerPaidForTests(false);
			global::Muneris.Facebook.Facebook.Reset();
			global::Muneris.BannerAd.BannerAds.Reset();
			global::Muneris.AppVersionCheck.AppVersionCheck.FeedNewVersion(null);
		}

		internal static void Answer<T>(Action<T> answer)
		{
			foreach (IMunerisCallback callback in callbacks.ToArray())
			{
				if (callback is T)
					answer((T)callback);
			}
		}
	}

	public class Message
	{
		public string Text;

		public Message(string text)
		{
			Text = text;
		}

		public string GetText(string fallback)
		{
			return Text ?? fallback;
		}

		public override string ToString()
		{
			return GetType().Name + " \"" + Text + "\"";
		}
	}

	public class TextMessage : Message
	{
		public TextMessage(string text) : base(text) { }
	}

	public interface ITextMessageCallback : IMunerisCallback
	{
		void OnTextMessageReceive(TextMessage textMessage);
	}

	public interface IUntypedMessagecallback : IMunerisCallback
	{
		void OnUntypedMessageReceive(Message message);
	}

	public class NativeUIView
	{
		public enum UIPosition { TOP_CENTER, BOTTOM_CENTER }

		public bool IsShown;

		public void Show(UIPosition position)
		{
			IsShown = true;
			Debug.Log("Muneris: " + GetType().Name + " shown at " + position);
		}

		public void Hide()
		{
			IsShown = false;
			Debug.Log("Muneris: " + GetType().Name + " hidden");
		}

		public void Remove()
		{
			IsShown = false;
			Debug.Log("Muneris: " + GetType().Name + " removed");
		}
	}
}

namespace Muneris.AppEvent
{
	public interface IAppEventCallback : IMunerisCallback
	{
		void OnEvent(string eventName, Hashtable args);
	}

	public class AppEvents
	{
		public static void Report(string eventName)
		{
			Report(eventName, null);
		}

		// Logs the event; an event that a banner zone or a takeover listens to starts that request.
		public static void Report(string eventName, Hashtable args)
		{
			string text = "Muneris AppEvent: " + eventName;
			if (args != null)
			{
				List<string> pairs = new List<string>();
				foreach (DictionaryEntry entry in args)
					pairs.Add(entry.Key + "=" + entry.Value);
				text += " {" + string.Join(", ", pairs.ToArray()) + "}";
			}
			Debug.Log(text);

			if (global::Muneris.BannerAd.BannerAds.IsZone(eventName))
				global::Muneris.BannerAd.BannerAds.Request(eventName);
			else if (global::Muneris.Takeover.Takeovers.IsTakeoverEvent(eventName))
				global::Muneris.Takeover.Takeovers.Request(eventName);
		}
	}
}

namespace Muneris.AppState
{
	public class AppStateBackupException : MunerisException
	{
		public AppStateBackupException(string message) : base(message) { }
	}

	public class AppStateRestoreException : MunerisException
	{
		public AppStateRestoreException(string message) : base(message) { }
	}

	public class AppStateConflict { }

	public interface IAppStateCallback : IMunerisCallback
	{
		void OnAppStateBackup(string owner, AppStateBackupException exception);
		void OnAppStateRestore(string owner, AppStateRestoreException exception);
		void OnAppStateConflict(string owner, AppStateConflict appStateConflict);
	}
}

namespace Muneris.CrashReport
{
	public interface ICrashReportCallback : IMunerisCallback
	{
		void OnPreviousSessionCrash();
		void OnPreviousCrashDetect();
	}
}

namespace Muneris.AppVersionCheck
{
	public class NewAppVersion
	{
		public string Version;
		public bool IsCriticalUpdate;

		public NewAppVersion(string version, bool isCriticalUpdate)
		{
			Version = version;
			IsCriticalUpdate = isCriticalUpdate;
		}

		public void GoToAppStore()
		{
			Debug.Log("Muneris: open the app store for version " + Version);
		}

		public override string ToString()
		{
			return "NewAppVersion " + Version + (IsCriticalUpdate ? " (critical)" : "");
		}
	}

	public interface IAppVersionCheckCallback : IMunerisCallback
	{
		void OnNewVersionAvailable(NewAppVersion newAppVersion);
	}

	public class AppVersionCheck
	{
		static NewAppVersion newVersion;

		// No new version unless one is fed; a fed version reaches the kept callbacks and those added later.
		public static void FeedNewVersion(NewAppVersion version)
		{
			newVersion = version;
			if (version != null)
				Muneris.Answer<IAppVersionCheckCallback>(c => c.OnNewVersionAvailable(version));
		}

		internal static void Announce(IMunerisCallback callback)
		{
			if (newVersion != null && callback is IAppVersionCheckCallback)
				((IAppVersionCheckCallback)callback).OnNewVersionAvailable(newVersion);
		}
	}
}

namespace Muneris.PushNotification
{
	public class PushMessage : Message
	{
		public PushMessage(string text) : base(text) { }
	}

	public class GooglePushRegistrationException : MunerisException
	{
		public GooglePushRegistrationException(string message) : base(message) { }
	}

	public class ApplePushRegistrationException : MunerisException
	{
		public ApplePushRegistrationException(string message) : base(message) { }
	}

	public interface IPushMessageCallback : IMunerisCallback
	{
		void OnPushMessageReceive(PushMessage pushMessage);
	}

	public interface IPushNotificationCallback : IMunerisCallback
	{
		void OnGooglePushRegister(string registrationId, GooglePushRegistrationException e);
		void OnGooglePushUnregister(string registrationId, GooglePushRegistrationException e);
		void OnApplePushRegister(string registrationId, ApplePushRegistrationException e);
	}

	public class PushNotification
	{
		// No push service here, so no registration id.
		public static string GooglePushNotificationRegistrationId
		{
			get { return null; }
		}
	}
}
