using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// Backend and UPGraph against the game server stand-in, started on a free loopback port per test.
public class ServerTests : GameTest, IDisposable
{
	readonly GameServer server;
	readonly int port = FreePort();

	public ServerTests()
	{
		server = new GameServer(port);
		server.Start();
		PointAt(port);
		Global.friendsInitialised = Global.friendsInitialisedWithRecord = Global.isFriendWithRecord = false;
		Global.friendsWhoPlay = "";
		Global.textures = null;
		Global.canCheckGlobalTop100Achieve = false;
	}

	public void Dispose()
	{
		server.Stop();
		Environment.SetEnvironmentVariable("WWW_HOSTS", null);
	}

	static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int p = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return p;
	}

	static void PointAt(int p) => Environment.SetEnvironmentVariable("WWW_HOSTS",
		$"backend.example=127.0.0.1:{p},graph.facebook.com=127.0.0.1:{p}");

	static Backend Open()
	{
		Host.RegisterScene("net", () => Scenes.Common());
		Host.LoadScene("net");
		Host.Step();
		return GameObject.Find("Backend").GetComponent<Backend>();
	}

	static Backend LoggedIn(string nick = "ana")
	{
		Backend b = Open();
		b.Connect();
		Host.Step();
		b.Login(nick);
		Host.Step(2);
		return b;
	}

	static UPGraph Gui()
	{
		Host.LoadScene("gui");
		Host.Step();
		return GameObject.Find("UPGraph").GetComponent<UPGraph>();
	}

	static int Id => PlayerInfo.Instance.ID;

	// The text NetMessages shows for "a connection is needed".
	static string ConnectText(Backend b)
	{
		b.messages.ShowConnectMessage();
		string s = b.messages.text.Text;
		b.messages.HideMessage();
		return s;
	}

	static void AssertShown(Backend b, string text)
	{
		Assert.Equal(text, b.messages.text.Text);
		Assert.True(b.messages.text.renderer.enabled);
	}

	static IDictionary Row(List<object> list, int id) =>
		list.Cast<IDictionary>().Single(r => Convert.ToInt32(r["id"]) == id);

	// The page's answer to getUserInfo logs in with LoginFB, SetFriends, then Home shows the player.
	[Fact]
	public void FacebookLogin_FromPageAnswer_LogsInAndHomeShowsPlayer()
	{
		UPGraph graph = Gui();
		graph.InitialiseGraph();
		Assert.Contains("getUserInfo()", Host.PageCalls);

		graph.gameObject.SendMessage("SetFBUserDataFromJS", "100000000001%Ana Lima%pic%female");
		Host.Step(5);

		Assert.True(PlayerInfo.Instance.isLogged);
		Assert.Equal(1, Id);
		Assert.Equal("facebook", Global.platform);
		Assert.Equal("Ana Lima", GameObject.Find("Home").GetComponent<Home>().txtName.Text);
		Assert.NotNull(Global.userTextures);
	}

	// LoginFB with SetFriends; friends with a record come from FBTrackFriends with their times.
	[Fact]
	public void FriendsWithRecord_FromServer_ShowTheirTimes()
	{
		UPGraph graph = Gui();
		Backend b = GameObject.Find("Backend").GetComponent<Backend>();
		Global.isOnline = true;
		graph.gameObject.SendMessage("SetFBUserDataFromJS", "200%Bia%pic%female");
		Host.Step(2);
		b.SetTime(Id, "sp-0", 50f, "link");
		Host.Step(2);
		graph.gameObject.SendMessage("SetFBFriendsWhoPlayUidOnlyFromJS", "200");
		graph.gameObject.SendMessage("SetFBUserDataFromJS", "300%Caio%pic%male");
		Host.Step(2);

		RaceInfo.level = "sp-0";
		Global.isFriendWithRecord = true;
		graph.ChangeFriends();
		Host.Run(1);

		Assert.Equal("200", ((IDictionary)Assert.Single(Global.friendsWithRecord.Cast<object>()))["uid"].ToString());
		LoadFacebookAvatar button = GameObject.Find("friendPrefab0").GetComponentInChildren<LoadFacebookAvatar>();
		Assert.Equal("BIA", button.friendNameWithRecord.Text);
		Assert.Equal("00:50.00", button.txtTempo.Text);
		Assert.False(b.messages.text.renderer.enabled);
	}

	// Connect goes online (logged in when a nickname is kept); OfflineMode goes back to the local player.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void Connect_GoesOnline_ThenOfflineModeKeepsLocalPlayer(bool returning)
	{
		if (returning) { PlayerPrefs.SetInt("player", 7); PlayerPrefs.SetString("nickname", "ana"); }
		Backend b = Open();
		b.Connect();
		Host.Step(2);
		Assert.True(Global.isOnline);
		Assert.Equal(returning, PlayerInfo.Instance.isLogged);
		Assert.False(b.messages.text.renderer.enabled);

		b.OfflineMode();
		Assert.False(Global.isOnline);
		Assert.False(PlayerInfo.Instance.isLogged);
		Assert.Equal(returning ? 7 : 0, Id);
		Assert.False(PlayerPrefs.HasKey("nickname"));
	}

	// Login by nickname; an empty one is refused with InvalidUser.
	[Theory]
	[InlineData("ana", true)]
	[InlineData("", false)]
	public void Login_ByNickname(string nick, bool ok)
	{
		Backend b = LoggedIn(nick);

		Assert.Equal(ok, PlayerInfo.Instance.isLogged);
		if (ok)
		{
			Assert.Equal(1, Id);
			Assert.Equal(1, PlayerPrefs.GetInt("player"));
			Assert.Equal("ana", PlayerPrefs.GetString("nickname"));
		}
		else AssertShown(b, AlertMessages.InvalidUser());
	}

	// SetFBFriendsDirect and GetFriendsFacebook: friends set directly are the ones ranked.
	[Fact]
	public void SetFBFriendsDirect_FriendsThenListedWithTheirTime()
	{
		Backend b = Open();
		Global.isOnline = true;
		b.LoginFB("200", "Bia");
		Host.Step(2);
		b.SetTime(Id, "df-1", 55f, "pink");
		Host.Step(2);
		b.LoginFB("300", "Caio");
		Host.Step(2);
		b.StartCoroutine(b.SetFBFriendsDirect(new object[] { Id, "200" }));
		Host.Step(2);

		List<object> got = null;
		b.OnGetFriends += l => got = l;
		b.GetFriendsFacebook("df-1");
		Host.Step(2);

		IDictionary friend = (IDictionary)Assert.Single(got);
		Assert.Equal("Bia", friend["name"]);
		Assert.Equal(55.0, Convert.ToDouble(friend["time"]));
	}

	// The UDID is sent once per player, and marked sent only when the server answered.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void SendUdid_OncePerPlayer_OnlyWhenAnswered(bool reachable)
	{
		Backend b = Open();
		if (!reachable) PointAt(FreePort());
		b.SendUdid();
		Host.Step(2);
		Assert.Equal(reachable, PlayerPrefs.HasKey("1_hasSendUdid"));

		b.SendUdid();
		Assert.Equal(reachable, Host.Lines.Contains("[log] Ja mandou UDID antes."));
	}

	// The server refuses an address without '@'.
	[Theory]
	[InlineData("ana@example.com", true)]
	[InlineData("ana.example.com", false)]
	public void SendEmail_ShowsResult(string email, bool sent)
	{
		Backend b = LoggedIn();
		b.SendEmail(email, 2, 1);
		Host.Step(2);
		AssertShown(b, sent ? AlertMessages.EmailSent() : AlertMessages.EmailSentError());
	}

	// SetTime keeps the best local time and sums it; the server ranks the uploaded (encoded) time.
	[Fact]
	public void SetTime_KeepsBestLocally_ServerRanksUpload()
	{
		Backend b = LoggedIn();
		b.SetTime(Id, "sp-1", 62.5f, "link");
		b.SetTime(Id, "sp-1", 70f, "link");
		Host.Step(2);

		Assert.Equal(62.5f, PlayerPrefs.GetFloat("1_sp-1"));
		Assert.Equal(62.5f, b.spTimes[1]);
		Assert.Equal(62.5f, b.globalTimes);

		List<object> got = null;
		b.OnGetRanking += l => got = l;
		b.GetRanking(Id, "sp-1");
		Host.Step(2);
		IDictionary me = Row(got, Id);
		Assert.Equal(1, Convert.ToInt32(me["position"]));
		Assert.Equal(62.5, Convert.ToDouble(me["time"]));
	}

	// Times re-sent on login, OnUpdatePlayerData once after all their answers, and GetAllTracksTimes.
	[Fact]
	public void Login_ResendsStoredTimes_AllTracksTimesReturnsThem()
	{
		Backend b = LoggedIn();
		int answers = 0;
		var raisedAfter = new List<int>();
		b.OnSetTime += d => answers++;
		b.OnUpdatePlayerData += d => raisedAfter.Add(answers);
		// No time was re-sent at that login: a race's SetTime raises nothing.
		b.SetTime(Id, "sp-0", 50f, "link");
		Host.Step(2);
		Assert.Empty(raisedAfter);

		PlayerPrefs.SetFloat("1_df-2", 70f);
		b.Login("ana");
		Host.Step(2);
		Assert.Equal(new[] { 3 }, raisedAfter);

		List<object> got = null;
		b.OnGetAllTimes += l => got = l;
		b.GetAllTracksTimes(Id);
		Host.Step(2);
		Assert.Equal(new[] { "df-2:70", "sp-0:50" },
			got.Cast<IDictionary>().Select(r => r["track"] + ":" + Convert.ToDouble(r["time"])));
	}

	// A later login counts only its own re-sent times, though every track is timed (each time also
	// sends the global one, whose answers count too).
	[Fact]
	public void Login_Again_CountsItsOwnResentTimes()
	{
		Backend b = LoggedIn();
		foreach (string c in new[] { "sp", "df", "rj" })
			for (int i = 0; i < 6; i++) PlayerPrefs.SetFloat("1_" + c + "-" + i, 60f);
		int answers = 0;
		var raisedAfter = new List<int>();
		b.OnSetTime += d => answers++;
		b.OnUpdatePlayerData += d => raisedAfter.Add(answers);
		b.Login("ana");
		Host.Step(2);
		Assert.Equal(18, raisedAfter.First());

		answers = 0;
		raisedAfter.Clear();
		b.Login("ana");
		Host.Step(2);
		Assert.Equal(18, raisedAfter.First());
	}

	// The global time goes up only once every track has a time; top 100 overall unlocks GlobalRanking100.
	[Theory]
	[InlineData(17, true)]
	[InlineData(16, false)]
	public void GlobalTime_SentOnceEveryTrackDone(int others, bool sent)
	{
		Backend b = LoggedIn();
		string[] tracks = new[] { "sp", "df", "rj" }.SelectMany(c => Enumerable.Range(0, 6).Select(i => c + "-" + i)).ToArray();
		foreach (string t in tracks.Take(others)) PlayerPrefs.SetFloat("1_" + t, 60f);
		b.SetTime(Id, "rj-5", 40f, "link");
		Host.Step(2);
		Assert.Equal(sent, Global.canCheckGlobalTop100Achieve);

		List<object> got = null;
		b.OnGetGlobalRanking += l => got = l;
		b.GetGlobalRanking(Id);
		Host.Step(2);
		Assert.Equal(sent ? 1 : 0, got.Count);
		if (sent) Assert.Equal(17 * 60 + 40.0, Convert.ToDouble(Row(got, Id)["time"]));
		Assert.Equal(sent, PlayerPrefs.HasKey("1_GlobalRanking100"));
	}

	// The report's ranking unlocks the city's achievement for a place within the top 100.
	[Theory]
	[InlineData("sp-2", 99, "RankingSP", true)]
	[InlineData("sp-2", 100, "RankingSP", false)]
	[InlineData("df-3", 0, "RankingDF", true)]
	[InlineData("rj-5", 0, "RankingRJ", true)]
	public void ReportTimes_Top100UnlocksCityRanking(string track, int faster, string achievement, bool unlocked)
	{
		Backend b = Open();
		b.Connect();
		for (int i = 0; i < faster; i++)
		{
			Host.Step();
			b.Login("p" + i);
			Host.Step();
			b.SetTime(Id, track, 10f + i, "link");
		}
		Host.Step();
		b.Login("me");
		Host.Step();
		b.SetTime(Id, track, 500f, "link");
		Host.Step(2);

		List<object> got = null;
		b.OnGetReportTimes += l => got = l;
		b.GetReportTimes(Id, track);
		Host.Step(2);
		Assert.Equal(faster + 1, Convert.ToInt32(Row(got, Id)["position"]));
		Assert.Equal(unlocked, PlayerPrefs.HasKey(Id + "_" + achievement));
	}

	// The achievements' lock string goes to the server; sent with a time in one frame (as the
	// report does), each answer reaches its own caller.
	[Fact]
	public void SendAchievements_SendsLockString()
	{
		Backend b = LoggedIn();
		GameAchievements.Instance.UnlockAchievement(GameAchievements.GOOD_LANDER);
		var got = new List<IDictionary>();
		int times = 0;
		b.OnSetTime += d => times++;
		b.OnSendAchievements += d => got.Add(d);
		b.SetTime(Id, "sp-0", 50f, "link");
		b.SendAchievements(Id);
		Host.Step(2);

		string locks = string.Join(",", Enumerable.Range(0, 19).Select(i => i == 5 ? "1" : "0"));
		Assert.Equal(locks, PlayerPrefs.GetString("1_achieves"));
		Assert.Equal(locks, Assert.Single(got)["achievements"]);
		Assert.Equal(1, times);
	}

	// Requests that need the game online (and logged in) show the connect message and send nothing.
	[Theory]
	[InlineData("Login")]
	[InlineData("GetAllTracksTimes")]
	[InlineData("SendEmail")]
	[InlineData("GetRanking")]
	[InlineData("GetGlobalRanking")]
	[InlineData("GetReportTimes")]
	[InlineData("SetTime")]
	[InlineData("SendAchievements")]
	public void NotOnlineOrNotLoggedIn_ShowsConnectMessage(string call)
	{
		Backend b = Open();
		string connect = ConnectText(b);
		Global.isOnline = call != "Login" && call != "GetAllTracksTimes";
		PlayerInfo.Instance.isLogged = false;
		switch (call)
		{
			case "Login": b.Login("ana"); break;
			case "GetAllTracksTimes": b.GetAllTracksTimes(1); break;
			case "SendEmail": b.SendEmail("ana@example.com", 1, 1); break;
			case "GetRanking": b.GetRanking(1, "sp-0"); break;
			case "GetGlobalRanking": b.GetGlobalRanking(1); break;
			case "GetReportTimes": b.GetReportTimes(1, "sp-0"); break;
			case "SetTime": b.SetTime(1, "sp-0", 50f, "link"); break;
			case "SendAchievements": b.SendAchievements(1); break;
		}
		Host.Step(2);
		AssertShown(b, connect);
	}

	// A server that cannot be reached sets the game offline and shows the connect message.
	[Theory]
	[InlineData("Connect")]
	[InlineData("GetRanking")]
	[InlineData("GetAllTracksTimes")]
	public void Unreachable_GoesOffline_ShowsConnectMessage(string call)
	{
		Backend b = LoggedIn();
		string connect = ConnectText(b);
		PointAt(FreePort());
		switch (call)
		{
			case "Connect": b.Connect(); break;
			case "GetRanking": b.GetRanking(Id, "sp-0"); break;
			case "GetAllTracksTimes": b.GetAllTracksTimes(Id); break;
		}
		Host.Step(2);
		Assert.False(Global.isOnline);
		Assert.False(PlayerInfo.Instance.isLogged);
		AssertShown(b, connect);
	}

	// After a failed request, the game can connect again once the server is back, however long later.
	[Fact]
	public void Unreachable_ThenBack_ConnectsAgainLater()
	{
		Backend b = Open();
		PointAt(FreePort());
		b.Connect();
		Host.Step(2);
		Assert.False(Global.isOnline);

		PointAt(port);
		Host.Run(b.timeout + 1);
		b.Connect();
		Host.Step(2);
		Assert.True(Global.isOnline);
	}
}
