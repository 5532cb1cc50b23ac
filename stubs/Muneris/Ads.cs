// Stand-in for the Muneris SDK (takeovers and banner ads: Muneris.Takeover, Muneris.BannerAd): no ad is ever available, and the callbacks are told so.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Muneris.Takeover
{
	public class TakeoverException : MunerisException
	{
		public TakeoverException(string message) : base(message) { }
	}

	public class TakeoverEvent
	{
		public string Event;

		public TakeoverEvent(string eventName)
		{
			Event = eventName;
		}

		public override string ToString()
		{
			return "TakeoverEvent " + Event;
		}
	}

	public class TakeoverAvailability
	{
		public string Event;
		public int? AvailableCount;
	}

	public interface ITakeoverCallback : IMunerisCallback
	{
		void OnTakeoverRequestStart(TakeoverEvent takeoverEvent);
		void OnTakeoverLoaded(TakeoverEvent takeoverEvent);
		void OnTakeoverDismiss(TakeoverEvent takeoverEvent);
		void OnTakeoverFail(TakeoverEvent takeoverEvent, TakeoverException exception);
		void OnTakeoveRequestEnd(TakeoverEvent takeoverEvent);
	}

	public class Takeovers
	{
		public static bool ShowBuiltinUI;

		// App events that takeovers (offer walls, videos, featured, promos) are shown on.
		static string[] events = { "continue", "offers", "offer_video", "featured", "moreapps", "customersupport" };

		public static TakeoverAvailability CheckAvailability(string eventName)
		{
			return new TakeoverAvailability { Event = eventName, AvailableCount = 0 };
		}

		internal static bool IsTakeoverEvent(string eventName)
		{
			return Array.IndexOf(events, eventName) >= 0 || eventName.StartsWith("promo");
		}

		// The request starts, finds nothing to show and fails: no takeover was shown, so none ends.
		internal static void Request(string eventName)
		{
			TakeoverEvent takeoverEvent = new TakeoverEvent(eventName);
			TakeoverException exception = new TakeoverException("No takeover available for " + eventName);
			Debug.Log("Muneris Takeover: " + exception.Message);
			Muneris.Answer<ITakeoverCallback>(c => c.OnTakeoverRequestStart(takeoverEvent));
			Muneris.Answer<ITakeoverCallback>(c => c.OnTakeoverFail(takeoverEvent, exception));
		}
	}
}

namespace Muneris.BannerAd
{
	public enum BannerSize { Size320x50 }

	public class BannerAdException : MunerisException
	{
		public BannerAdException(string message) : base(message) { }
	}

	public class BannerAdEvent
	{
		public string Zone;
		public BannerSize Size;

		public BannerAdEvent(string zone, BannerSize size)
		{
			Zone = zone;
			Size = size;
		}

		public override string ToString()
		{
			return "BannerAdEvent " + Zone + " " + Size;
		}
	}

	public class BannerAdView : NativeUIView { }

	public class BannerAdResponse
	{
		public BannerAdView BannerAdView;
	}

	public interface IBannerAdCallback : IMunerisCallback
	{
		void OnBannerAdInit(BannerAdEvent bannerAdEvent);
		void OnBannerAdLoad(BannerAdEvent bannerAdEvent, BannerAdResponse bannerAdResponse);
		void OnBannerAdDismiss(BannerAdEvent bannerAdEvent);
		void OnBannerAdFail(BannerAdEvent bannerAdEvent, BannerAdException e);
	}

	public class BannerAds
	{
		static Dictionary<string, BannerSize> zones = new Dictionary<string, BannerSize>();

		public static void RegisterBannerAd(string zone, BannerSize size)
		{
			zones[zone] = size;
			BannerAdEvent bannerAdEvent = new BannerAdEvent(zone, size);
			Muneris.Answer<IBannerAdCallback>(c => c.OnBannerAdInit(bannerAdEvent));
		}

		internal static void Reset()
		{
			zones.Clear();
		}

		internal static bool IsZone(string eventName)
		{
			return zones.ContainsKey(eventName);
		}

		// Reporting a zone's event loads a banner; there is none to load.
		internal static void Request(string zone)
		{
			BannerAdEvent bannerAdEvent = new BannerAdEvent(zone, zones[zone]);
			Debug.Log("Muneris BannerAd: no banner available for " + zone);
			Muneris.Answer<IBannerAdCallback>(c => c.OnBannerAdFail(bannerAdEvent, new BannerAdException("No banner available for " + zone)));
		}
	}
}
