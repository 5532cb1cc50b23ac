using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The local event server on a free port, and the scene's EVENT_SERVER_URL pointing at it.
public class EventServerFixture : IDisposable
{
	public string baseURL;
	string oldURL = Environment.GetEnvironmentVariable("EVENT_SERVER_URL");

	public EventServerFixture()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		EventServerHost.Start(port);
		baseURL = "http://127.0.0.1:" + port;
		Environment.SetEnvironmentVariable("EVENT_SERVER_URL", baseURL + "/api.php");
	}

	public void Dispose()
	{
		EventServerHost.Stop();
		Environment.SetEnvironmentVariable("EVENT_SERVER_URL", oldURL);
	}
}

public class EventBannerTests : IClassFixture<EventServerFixture>
{
	EventServerFixture server;
	public EventBannerTests(EventServerFixture server) { this.server = server; }

	[Fact]
	public void TwoStartsRegisterThenLogInAndShowTheBannersInTurn()
	{
		var links = new List<string>();
		int registered = 0, loggedIn = 0;
		Action<Texture2D, string> loaded = (t, link) => links.Add(link);
		Action reg = () => registered++, login = () => loggedIn++;
		EventSystemController.OnEventBannerLoadCompleted += loaded;
		EventSystemController.OnRegisterCompleted += reg;
		EventSystemController.OnLoginCompleted += login;
		Application.systemLanguage = SystemLanguage.English;
		try
		{
			Scene s = Play.Start();
			Play.Until(() => links.Count == 1, 5);
			Assert.Equal(1, registered);
			Assert.Equal(0, loggedIn);
			// event 2 (priority 1) before event 1 (priority 2); event 3 (priority 0) has ended
			Assert.Equal("http://127.0.0.1/event/2", links[0]);
			Assert.Equal(new[] { "1:0", "2:1", "3:0" }, s.events.eventSaves.ConvertAll(e => e.event_id + ":" + e.shownCount));

			// a later start on the same save folder logs in with the saved user
			s = Play.Start(Application.persistentDataPath);
			Play.Until(() => links.Count == 2, 5);
			Assert.Equal(1, registered);
			Assert.Equal(1, loggedIn);
			// event 2 repeats "once": now past its repeats
			Assert.Equal("http://127.0.0.1/event/1", links[1]);
			Assert.Equal(new[] { "1:1", "2:1", "3:0" }, s.events.eventSaves.ConvertAll(e => e.event_id + ":" + e.shownCount));
		}
		finally
		{
			EventSystemController.OnEventBannerLoadCompleted -= loaded;
			EventSystemController.OnRegisterCompleted -= reg;
			EventSystemController.OnLoginCompleted -= login;
		}
	}

	// events: "id|start days|end days (from now)|repeats|priority|shown count|banner languages" (default English)
	[Theory]
	// date window: not started, ended, and one that starts and ends now (both ends count)
	[InlineData("1|1|2|3|0|0|English; 2|-2|-1|3|0|0|English; 3|0|0|3|5|0|English", "English", "3/English", false)]
	// repeats: a count reached, "once" already shown, a count not reached
	[InlineData("1|-1|1|2|0|2|English; 2|-1|1|once|0|1|English; 3|-1|1|2|5|1|English", "English", "3/English", false)]
	// priority: the lowest value wins wherever it stands
	[InlineData("1|-1|1|3|4|0|English; 2|-1|1|once|1|0|English; 3|-1|1|3|2|0|English", "English", "2/English", false)]
	// language: its own banner, else the default language's
	[InlineData("1|-1|1|3|0|0|English,Japanese", "Japanese", "1/Japanese", false)]
	[InlineData("1|-1|1|3|0|0|English,Japanese", "Chinese", "1/English", false)]
	// neither its own nor the default: the failure is reported and the next event is taken
	[InlineData("1|-1|1|3|0|0|Japanese; 2|-1|1|3|1|0|English", "Chinese", "2/English", true)]
	public void TheBannerIsChosenByDateRepeatsLanguageAndPriority(string events, string language, string expected, bool failure)
	{
		Scene s = Play.Start();
		Play.Do(s, "wait 1");
		DateTime now = DateTime.Now;
		var datas = new List<EventData>();
		var saves = new List<EventSave>();
		foreach (string e in events.Split(';'))
		{
			string[] f = e.Trim().Split('|');
			var d = new EventData { event_id = int.Parse(f[0]), now = now, start_date = now.AddDays(int.Parse(f[1])), end_date = now.AddDays(int.Parse(f[2])), repeats = f[3], priority = int.Parse(f[4]) };
			d.eventConfigData.default_lang = "English";
			foreach (string l in f[6].Split(','))
				d.eventConfigData.eventBannerDatas.Add(l, new EventBannerData { language = l, imghd = server.baseURL + "/banner/" + f[0] + ".png", linkurl = f[0] + "/" + l });
			datas.Add(d);
			saves.Add(new EventSave { event_id = d.event_id, shownCount = int.Parse(f[5]) });
		}
		List<int> before = saves.ConvertAll(x => x.shownCount);
		s.events.eventDatas = datas;
		s.events.eventSaves = saves;

		string link = "";
		bool failed = false;
		Action<Texture2D, string> loaded = (t, l) => link = l;
		Action<string> fail = error => failed = true;
		EventSystemController.OnEventBannerLoadCompleted += loaded;
		EventSystemController.OnEventBannerLoadFailed += fail;
		Application.systemLanguage = Enum.Parse<SystemLanguage>(language);
		try
		{
			s.events.loadEventBanner();
			Play.Do(s, "wait 1");
		}
		finally
		{
			EventSystemController.OnEventBannerLoadCompleted -= loaded;
			EventSystemController.OnEventBannerLoadFailed -= fail;
			Application.systemLanguage = SystemLanguage.English;
		}
		Assert.Equal(expected, link);
		Assert.Equal(failure, failed);
		for (int i = 0; i < saves.Count; i++)
			Assert.Equal(before[i] + (expected.StartsWith(saves[i].event_id + "/") ? 1 : 0), saves[i].shownCount);
	}

	[Fact]
	public void AQueryWithABadSignatureIsRefused()
	{
		Scene s = Play.Start();
		Play.Do(s, "wait 1");
		Assert.NotNull(s.events.eventDatas);
		s.events.eventDatas = null;
		s.events.auth_token = "00000000";
		var warnings = new List<string>();
		Action<string, string> log = (kind, text) => { if (kind == "Warning") warnings.Add(text); };
		Debug.logged += log;
		try
		{
			s.events.StartCoroutine("fetchEvents");
			Play.Do(s, "wait 1");
		}
		finally
		{
			Debug.logged -= log;
		}
		Assert.Null(s.events.eventDatas);
		Assert.Contains("! Eveny query failed: invalid authorization", warnings);
	}
}
