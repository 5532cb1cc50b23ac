// Stand-in for the Muneris SDK (Facebook: Muneris.Facebook): log-in always succeeds as a fake user; Graph calls keep posted scores and answer scores queries from them on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Muneris.Facebook
{
	public enum HttpMethod { GET, POST, DELETE }

	public class FacebookSessionException : MunerisException
	{
		public FacebookSessionException(string message) : base(message) { }
	}

	public class FacebookApiException : MunerisException
	{
		public FacebookApiException(string message) : base(message) { }
	}

	public class FacebookDialogException : MunerisException
	{
		public FacebookDialogException(string message) : base(message) { }
	}

	public interface IFacebookSessionCallback : IMunerisCallback
	{
		void OnFacebookLogin(FacebookSessionException exception);
		void OnFacebookLogout(FacebookSessionException exception);
	}

	public interface IFacebookApiCallback : IMunerisCallback
	{
		void OnFacebookApiRespond(Hashtable graphObject, Hashtable cargo, FacebookApiException exception);
	}

	public interface IFacebookDialogCallback : IMunerisCallback
	{
		void OnFacebookDialogRespond(Hashtable response, Hashtable cargo, FacebookDialogException exception);
	}

	public class Facebook
	{
		public const string UserId = "100000000000001";
		public const string UserName = "Test Player";

		// Namespace of the Facebook app the SDK is set up for; the host sets it from the game's app config.
		public static string AppNamespace = "";

		class Score
		{
			public string userId, userName, appNamespace;
			public int score;
		}

		static List<Score> scores = new List<Score>();
		static bool loggedIn;

		public static bool IsLoggedIn()
		{
			return loggedIn;
		}

		public static void LoginForPublish(List<string> permissions)
		{
			loggedIn = true;
			Debug.Log("Muneris Facebook: logged in as " + UserName + " (" + UserId + ") with " + string.Join(",", permissions.ToArray()));
			Muneris.Answer<IFacebookSessionCallback>(c => c.OnFacebookLogin(null));
		}

		// A score as another app or friend would have posted it.
		public static void FeedScore(string userId, string userName, int score, string appNamespace)
		{
			scores.RemoveAll(s => s.userId == userId && s.appNamespace == appNamespace);
			scores.Add(new Score { userId = userId, userName = userName, score = score, appNamespace = appNamespace });
		}

		public static void ExecuteApi(string path, Hashtable parameters, List<string> permissions, HttpMethod method)
		{
			Debug.Log("Muneris Facebook: " + method + " " + path);
			Hashtable cargo = new Hashtable();
			cargo["path"] = path;
			cargo["method"] = method.ToString();

			Hashtable result = null;
			string error = null;
			if (!loggedIn)
				error = "Not logged in";
			else if (!path.EndsWith("scores"))
				error = "Unsupported Graph path " + path;
			else if (method == HttpMethod.POST)
			{
				int score;
				if (parameters == null || !int.TryParse(Convert.ToString(parameters["score"]), out score))
					error = "Missing score";
				else
				{
					FeedScore(UserId, UserName, score, AppNamespace);
					result = new Hashtable();
					result["success"] = true;
				}
			}
			else if (method == HttpMethod.GET)
				result = ScoresGraph();
			else
				error = "Unsupported method " + method;

			FacebookApiException exception = error == null ? null : new FacebookApiException(error);
			// answered on the next frame, as the SDK answers a Graph call once it is done
			FrameLoop.coroutines.Add(new Coroutine { routine = Answer(() => Muneris.Answer<IFacebookApiCallback>(c => c.OnFacebookApiRespond(result, cargo, exception))), frame = Time.frameCount });
		}

		static IEnumerator Answer(Action answer)
		{
			answer();
			yield break;
		}

		// {"data":[{"user":{"name","id"},"score":n,"application":{"namespace"}}]}, in the order they are kept.
		// The application carries only its namespace: the caller takes any nested "id"/"name" for the user's.
		static Hashtable ScoresGraph()
		{
			ArrayList data = new ArrayList();
			foreach (Score s in scores)
			{
				Hashtable user = new Hashtable();
				user["name"] = s.userName;
				user["id"] = s.userId;
				Hashtable application = new Hashtable();
				application["namespace"] = s.appNamespace;
				Hashtable entry = new Hashtable();
				entry["user"] = user;
				entry["score"] = (long)s.score;
				entry["application"] = application;
				data.Add(entry);
			}
			Hashtable graph = new Hashtable();
			graph["data"] = data;
			return graph;
		}

		internal static void Reset()
		{
			loggedIn = false;
			scores.Clear();
		}
	}
}
