using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;
using EVT = POINTER_INFO.INPUT_EVENT;

// Menu, progress and Facebook, and the rules they rest on.
public class MenuTests : GameTest
{
	static T Get<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
	static ItemPista Item(int i) => Get<ItemPista>("Pista" + i);
	static LoadFacebookAvatar Avatar(int slot) => Get<LoadFacebookAvatar>("friendPrefab" + slot);
	static bool Shown(Component c) => c.renderer.enabled;

	static void Finish(string track, int stars)
	{
		PlayerInfo.Instance.SavePistaStars(track, stars);
		GameRaces.Instance.EnableRace(track);
	}

	static void Gui(string mode)
	{
		Global.gameModes = mode;
		Host.LoadScene("gui");
		Host.Step();
	}

	// The friends panel of the "gui" scene, before the page answers.
	static UPGraph FriendsPanel()
	{
		Global.friendsInitialised = Global.isFriendWithRecord = false;
		Global.textures = null;
		Gui("timeTrial");
		return Get<UPGraph>("UPGraph");
	}

	// The page's answer: n friends, named "Friend A".. in reverse order, uid 100 + letter index.
	static void Reply(UPGraph graph, int n)
	{
		graph.gameObject.SendMessage("SetFBFriendsFromJS", "{\"data\":[" + string.Join(",", Enumerable.Range(0, n).Reverse()
			.Select(i => "{\"uid\":\"" + (100 + i) + "\",\"name\":\"Friend " + (char)('A' + i) + "\"}")) + "]}");
		Host.Run(0.4f);
	}

	// The achievement objects (Backend, pop-up).
	static AchievementMessage AchievementPopup()
	{
		Scenes.Common();
		Host.Step();
		return Get<AchievementMessage>("BackendMessages/AchievementMessage");
	}

	// "Loading" picks the platform and opens the menu scene after 0.5 s.
	[Fact]
	public void Boot_OpensTheMenuAfterHalfASecond()
	{
		Global.platform = "";
		Host.LoadScene("Loading");
		Host.Run(0.4f);
		Assert.Equal("Loading", Application.loadedLevelName);
		Host.Run(0.2f);
		Assert.Equal("gui-hd-1", Application.loadedLevelName);
		Assert.Equal("ipad", Global.platform);
	}

	// The overlay, then "Loading", then the scene asked for; IsFirstScene is true once.
	[Fact]
	public void SceneChange_GoesThroughLoadingToTheSceneAsked()
	{
		Scenes.Common();
		Host.Step();
		SceneManager.Instance.LoadScene("gui");
		Host.Run(0.4f);
		Assert.Equal("", Application.loadedLevelName);
		Host.Run(0.3f);
		Assert.Equal("Loading", Application.loadedLevelName);
		Host.Run(0.5f);
		Assert.Equal("gui", Application.loadedLevelName);
		Assert.Null(LoadingInfo.nextScene);
		Assert.True(SceneManager.Instance.IsFirstScene());
		Assert.False(SceneManager.Instance.IsFirstScene());
	}

	// Music and effects set the Global flags; the language goes to the page.
	[Fact]
	public void Options_SetSoundFlagsAndTellThePageTheLanguage()
	{
		GameOptions o = GameOptions.Instance;
		o.TurnMusicOff();
		o.TurnSFXOff();
		Assert.False(Global.bMusic || Global.bEffect);
		o.TurnMusicOn();
		o.TurnSFXOn();
		Assert.True(Global.bMusic && Global.bEffect);
		o.SetLanguage(GameOptions.LANGUAGE_ENGLISH);
		Assert.Equal("changeLang(en)", Host.PageCalls.Single());
	}

	// A character sets the car name and the kart index; an unknown one gives index 0.
	[Theory]
	[InlineData("dash", "Dash", 4)]
	[InlineData("ctrl", "CTRL", 3)]
	[InlineData("nobody", "Pink", 0)]
	public void Character_SetsCarNameAndKart(string key, string car, int index)
	{
		Global.SetPlayerChar("pink");
		Global.SetPlayerChar(key);
		Assert.Equal(car, Global.carName);
		Assert.Equal(index, Global.player);
	}

	// A quick race is the last open track, in grand prix with Link, with its star limits.
	[Fact]
	public void QuickRace_RunsTheLastOpenTrack()
	{
		foreach (RaceVO r in GameRaces.Instance.GetAllRaces().Take(6)) Finish(r.name, 2);
		Global.LoadQuickRace();
		Assert.Equal(("df", "df-0", 6), (RaceInfo.city, RaceInfo.level, RaceInfo.ID));
		Assert.Equal(("grandPrix", "Link237", 0), (Global.gameModes, Global.carName, Global.player));
		Assert.Equal((210, 180, 150), (RaceInfo.firstStarRequirement, RaceInfo.secondStarRequirement, RaceInfo.thirdStarRequirement));
	}

	// Stars (a better score replaces the old one) and finished tracks are read back on the next run.
	[Fact]
	public void Progress_KeepsStarsAndFinishedTracksBetweenRuns()
	{
		Finish("sp-0", 2);
		Finish("sp-1", 3);
		Finish("sp-0", 3);
		Assert.Equal(6, PlayerInfo.Instance.stars);
		GameRaces.Instance.CreateGameRaces();
		Assert.Equal(6, PlayerInfo.Instance.stars);
		Assert.Equal((6, 0), (PlayerInfo.Instance.GetStarsInCity("sp"), PlayerInfo.Instance.GetStarsInCity("df")));
		Assert.True(GameRaces.Instance.isPreviousEnabled("sp-2"));
		Assert.False(GameRaces.Instance.isPreviousEnabled("sp-3"));
	}

	// The next track by name and by id; there is none after the last.
	[Theory]
	[InlineData("rj-4", "rj-5")]
	[InlineData("rj-5", null)]
	public void NextRace_ByNameAndId(string track, string next)
	{
		GameRaces g = GameRaces.Instance;
		Assert.Equal(next, g.GetNextRace(track)?.name);
		Assert.Equal(next, g.GetNextRace(g.GetRace(track).id)?.name);
		Assert.Equal(next == null, g.IsLastRace(track));
	}

	// RacesCleared is true once, when the last track is finished.
	[Fact]
	public void RacesCleared_IsTrueOnce()
	{
		foreach (RaceVO r in GameRaces.Instance.GetAllRaces().Take(17)) GameRaces.Instance.EnableRace(r.id);
		Assert.False(GameRaces.Instance.RacesCleared());
		GameRaces.Instance.EnableRace("rj-5");
		Assert.True(GameRaces.Instance.RacesCleared());
		Assert.False(GameRaces.Instance.RacesCleared());
	}

	// The star limits of a track give 3, 2, 1 and 0 stars; reset or an unknown track gives none.
	[Theory]
	[InlineData(0, 99.9f, 3)]
	[InlineData(0, 100f, 2)]
	[InlineData(0, 130f, 1)]
	[InlineData(0, 160f, 0)]
	[InlineData(99, 1f, 0)]
	public void StarLimits_GiveStarsByTime(int id, float time, int stars)
	{
		RaceInfo.ID = 0;
		RaceInfo.UpdateTimes();
		RaceInfo.ID = id;
		RaceInfo.UpdateTimes();
		RaceInfo.raceTime = time;
		Assert.Equal(stars, RaceInfo.GetAchievedStars());
		RaceInfo.ResetaTimes();
		Assert.Equal(0, RaceInfo.GetAchievedStars());
	}

	// Items show stars and locks; background previews, the button selects and brings in "SelecaoChar".
	[Fact]
	public void TrackSelect_PreviewsAndSelectsAnOpenTrack()
	{
		Finish("sp-0", 2);
		RaceInfo.level = "none";
		Gui("grandPrix");
		Assert.Equal("1", Get<SpriteText>("RankingPosition").Text);
		Assert.Equal(new[] { 1, 1, 0 }, Item(0).stars.Select(s => s.state));
		Assert.Equal(("normal", "disabled"), (Item(1).btn.toggleState, Item(2).btn.toggleState));
		Assert.Equal("4", Item(2).requirementsTxt.Text);
		UIButton mode = Get<UIButton>("BtnGrandPrix"), flag = Get<UIButton>("BtnGrandPrixFlag");
		mode.SendPointer(EVT.MOVE);
		Assert.Equal(1, flag.state);
		mode.SendPointer(EVT.MOVE_OFF);
		Assert.Equal(0, flag.state);
		ItemPista sp1 = Item(1);
		sp1.background.SendPointer(EVT.PRESS);
		Assert.Equal((1, "none"), (RaceInfo.ID, RaceInfo.level));
		Assert.Equal("02:50.00", Get<SpriteText>("FirstStar").Text);
		sp1.btn.SendPointer(EVT.PRESS);
		Assert.Equal("sp-1", RaceInfo.level);
		Host.Run(0.6f);
		Assert.NotNull(GameObject.Find("SelecaoChar"));
		Assert.Null(GameObject.Find("SelecaoPista"));
		Assert.False(Shown(sp1.stars[0]));
	}

	// Stars, requirement labels and required times show in grand prix only.
	[Theory]
	[InlineData("timeTrial", false)]
	[InlineData("grandPrix", true)]
	public void TrackSelect_ShowsStarsOnlyInGrandPrix(string mode, bool shown)
	{
		Finish("sp-0", 3);
		Gui(mode);
		Assert.Equal(shown, Shown(Item(0).stars[0]));
		Assert.Equal(shown, Shown(Item(2).requirementsTxt));
		Assert.Equal(shown, Shown(Get<SpriteText>("FirstStar")));
	}

	// A track opens only when the previous one is finished and the stars reach its requirement (sp-2: 4).
	[Theory]
	[InlineData("sp-0:3 sp-1:1", true, false)]
	[InlineData("sp-0:3", false, true)]
	[InlineData("sp-0:3 df-0:3", false, false)]
	[InlineData("sp-0:1 sp-1:1", false, true)]
	public void Track_OpensAfterThePreviousWithEnoughStars(string finished, bool open, bool label)
	{
		foreach (string[] f in finished.Split(' ').Select(f => f.Split(':'))) Finish(f[0], int.Parse(f[1]));
		Gui("grandPrix");
		Assert.Equal(open ? "normal" : "disabled", Item(2).btn.toggleState);
		Assert.Equal(label, Shown(Item(2).requirementsTxt));
		Assert.Equal(open, GameRaces.Instance.GetLastRacedRace().name == "sp-2");
	}

	// A press on a locked track is cancelled: nothing selected, locked look kept.
	[Fact]
	public void LockedTrack_PressIsCancelled()
	{
		RaceInfo.level = "none";
		Gui("grandPrix");
		ItemPista sp1 = Item(1);
		var seen = new List<EVT>();
		sp1.btn.AddInputDelegate((ref POINTER_INFO p) => seen.Add(p.evt));
		sp1.btn.SetToggleState("normal");
		sp1.btn.SendPointer(EVT.PRESS);
		sp1.btn.SendPointer(EVT.TAP);
		Host.Run(0.6f);
		Assert.Equal(new[] { EVT.NO_CHANGE, EVT.NO_CHANGE }, seen);
		Assert.Equal(("none", "disabled"), (RaceInfo.level, sp1.btn.toggleState));
		Assert.DoesNotContain("[panel] SelecaoChar", Host.Lines);
	}

	// An unlock is kept, marks the backend lock string and shows its pop-up, then the wallpaper one.
	[Fact]
	public void Achievement_UnlocksOnceWithItsPopUps()
	{
		AchievementMessage popup = AchievementPopup();
		GameAchievements.Instance.UnlockAchievement("GoodLander");
		Assert.False(GameAchievements.Instance.GetAchievement("GoodLander").locked);
		Assert.Equal("0,0,0,0,0,1" + string.Concat(Enumerable.Repeat(",0", 13)), PlayerPrefs.GetString("1_achieves"));
		Assert.Equal(("Bom de pouso", true), (popup.text.Text, Shown(popup.text)));
		Host.Run(3.1f);
		Assert.Equal((AlertMessages.NewWallpaper(), true), (popup.text.Text, Shown(popup.text)));
		Host.Run(3.1f);
		Assert.False(Shown(popup.text));
		GameAchievements.Instance.UnlockAchievement("GoodLander");
		Assert.False(Shown(popup.text));
		Assert.Equal(1000, GameAchievements.Instance.GetAchievement("NoSuchOne").id);

		// Later unlocks, one while the other's pop-ups show: each pop-up in turn, once.
		GameAchievements.Instance.UnlockAchievement("Drift3Secs");
		Host.Run(1);
		GameAchievements.Instance.UnlockAchievement("NoCollision");
		var seen = new List<string>();
		for (int i = 0; i < 15; i++, Host.Run(1))
			if (Shown(popup.text) && seen.LastOrDefault() != popup.text.Text) seen.Add(popup.text.Text);
		Assert.Equal(new[] { "Drift de 3 segundos", AlertMessages.NewPapertoy(), "Uma corrida sem batidas", AlertMessages.NewWallpaper() }, seen);
		Assert.False(Shown(popup.text));
	}

	// An unlocked achievement stays unlocked after the prefs are saved and read again.
	[Fact]
	public void Achievement_StaysUnlockedAfterPrefsAreSavedAndReadAgain()
	{
		string file = Path.GetTempFileName();
		System.Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", file);
		try {
			AchievementMessage popup = AchievementPopup();
			GameAchievements.Instance.UnlockAchievement("Drift3Secs");
			Get<Backend>("Backend").SendAchievements(1);
			Host.Reset(); // a new start: the prefs are read from the file again
			popup = AchievementPopup();
			Assert.False(GameAchievements.Instance.GetAchievement("Drift3Secs").locked);
			Assert.Equal("1", PlayerPrefs.GetString("1_achieves").Split(',')[11]);
			popup.text.Text = "";
			GameAchievements.Instance.UnlockAchievement("Drift3Secs");
			Assert.Equal("", popup.text.Text);
		} finally {
			System.Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", null);
			File.Delete(file);
		}
	}

	// isAchievementsCleared is true once, when the last achievement is unlocked.
	[Fact]
	public void AchievementsCleared_IsTrueOnce()
	{
		AchievementPopup();
		List<Achievement> all = GameAchievements.Instance.achievements.Cast<Achievement>().ToList();
		foreach (Achievement a in all.Skip(1)) a.Unlock();
		Assert.False(GameAchievements.Instance.isAchievementsCleared());
		GameAchievements.Instance.UnlockAchievement(all[0].name);
		Assert.True(GameAchievements.Instance.isAchievementsCleared());
		Assert.False(GameAchievements.Instance.isAchievementsCleared());
	}

	// Messages in the language; a plain one stays, a result hides after its time.
	[Theory]
	[InlineData("pt", "Carregando...", "É preciso estar conectado à internet.", "Bom de pouso")]
	[InlineData("en", "Loading...", "You need an internet connection.", "Good lander")]
	public void Messages_InTheLanguageForTheirTime(string lang, string loading, string connect, string achievement)
	{
		GameOptions.Instance.SetLanguage(lang);
		AchievementPopup();
		NetMessages m = Get<NetMessages>("BackendMessages");
		m.ShowMessage(AlertMessages.Loading());
		Host.Run(5);
		Assert.Equal((loading, true), (m.text.Text, Shown(m.text)));
		m.HideMessage();
		Assert.False(Shown(m.text));
		m.ShowConnectMessage();
		Assert.Equal((connect, true), (m.text.Text, Shown(m.text)));
		Host.Run(3.1f);
		Assert.False(Shown(m.text));
		Assert.Equal(achievement, GameAchievements.Instance.GetAchievement("GoodLander").GetName());
	}

	// The race post names the challenged friend and joins title and body with '#' for the page.
	[Fact]
	public void FacebookPost_NamesTheChallengedFriend()
	{
		RaceInfo.level = "sp-1";
		RaceInfo.raceTime = 100;
		Global.desafiouAlguem = true;
		Global.friendName = "Ana";
		Global.friendTime = "90";
		string[] post = AlertMessages.GetFacebookPost(true).Split('#');
		Global.desafiouAlguem = false;
		Assert.Equal(new[] { "Corri na pista sp-1!", "Meu tempo: 01:40.00. Desafiei Ana (01:30.00)" }, post);
	}

	// The page is asked; its friends are sorted by name, laid 15 a page with names and pictures; btnDireita pages on.
	[Fact]
	public void Friends_SortedAndLaidFifteenAPage()
	{
		UPGraph graph = FriendsPanel();
		NetMessages m = Get<NetMessages>("BackendMessages");
		Assert.Equal(("getFriends()", "Carregando...", true), (Host.PageCalls.Single(), m.text.Text, Shown(m.text)));
		Reply(graph, 17);
		Assert.False(Shown(m.text));
		Assert.Equal(Enumerable.Range(0, 17).Select(i => "Friend " + (char)('A' + i)), Global.friends.Cast<IDictionary>().Select(d => d["name"]));
		Assert.Equal(("FRIEND A", "FRIEND O"), (Avatar(0).friendName.Text, Avatar(14).friendName.Text));
		Assert.NotNull(Avatar(0).meshFace.material.mainTexture);
		Assert.Null(GameObject.Find("friendPrefab15"));
		Assert.Equal("1/2", graph.txtPaginacao.Text);
		Get<UIButton>("BtnDireita").SendPointer(EVT.PRESS);
		Host.Run(0.4f);
		Assert.Null(GameObject.Find("friendPrefab0"));
		Assert.Equal(("FRIEND Q", "2/2"), (Avatar(16).friendName.Text, graph.txtPaginacao.Text));
		Get<UIButton>("BtnDireita").SendPointer(EVT.PRESS);
		Host.Run(0.4f);
		Assert.Equal(("FRIEND A", "1/2"), (Avatar(0).friendName.Text, graph.txtPaginacao.Text));
		// Two friends of one name are both listed.
		graph.gameObject.SendMessage("SetFBFriendsFromJS", "{\"data\":[{\"uid\":\"2\",\"name\":\"Ana\"},{\"uid\":\"1\",\"name\":\"Ana\"}]}");
		Assert.Equal(new[] { "1", "2" }, Global.friends.Cast<IDictionary>().Select(d => (string)d["uid"]).OrderBy(u => u));
	}

	// An empty friends list says so.
	[Fact]
	public void Friends_EmptyListShowsItsText()
	{
		GameOptions.Instance.SetLanguage(GameOptions.LANGUAGE_ENGLISH);
		UPGraph graph = FriendsPanel();
		Reply(graph, 0);
		Assert.Equal(("No friends found!", ""), (graph.txtVazio.Text, graph.txtPaginacao.Text));
		Assert.Null(GameObject.Find("friendPrefab0"));
	}

	// A friend's button fills the challenge and opens the race of the city.
	[Fact]
	public void Challenge_FriendButtonOpensTheRace()
	{
		UPGraph graph = FriendsPanel();
		Reply(graph, 5);
		RaceInfo.city = "sp";
		RaceInfo.level = "sp-2";
		Global.desafiouAlguem = false;
		GameObject.Find("friendPrefab2").GetComponent<UIButton>().SendPointer(EVT.TAP);
		Assert.Equal(("102", "Friend C", "sp-2", true), (Global.friendId, Global.friendName, Global.friendCity, Global.desafiouAlguem));
		Global.desafiouAlguem = false;
		Host.Run(1.5f);
		Assert.Equal("sp", Application.loadedLevelName);
	}

	// JSON nests objects and lists; a graph call asks the page and parses the answer it is given.
	[Fact]
	public void GraphCall_AsksThePageAndParsesTheAnswer()
	{
		IDictionary<string, object> d = JSON.ParseJSON("{\"data\":[{\"uid\":\"1\",\"name\":\"A\"},{\"uid\":\"2\"}],\"n\":\"\"}");
		ArrayList data = (ArrayList)d["data"];
		Assert.Equal(("A", "2", ""), (((IDictionary)data[0])["name"], ((IDictionary)data[1])["uid"], d["n"]));

		var call = new UPGraphCall("friends", "h", "p", new Dictionary<string, object> { { "a", "b" } }, true);
		Assert.Equal("requestUserData()", Host.PageCalls.Single());
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		var server = new GameServer(port);
		server.Start();
		try {
			call.web = new WWW("http://127.0.0.1:" + port + "/x/CheckConnection.aspx");
			Scenes.Add<PlataformManager>("P").StartCoroutine(call.Complete());
			Host.Step(2);
			Assert.True(call.completed);
			Assert.Equal("1", call.response["status"]);
		} finally {
			server.Stop();
		}
	}

	// The friend selector clears its page's buttons; the platform manager tells its listeners.
	[Fact]
	public void FriendSelectorAndPlatform_ClearPageAndDispatch()
	{
		GameObject u = Scenes.Obj("UPGraph");
		UPFriendSelector selector = Scenes.Add<UPFriendSelector>(u);
		for (int i = 0; i < 31; i++) Scenes.Obj("friendPrefab" + i);
		selector.page = 1;
		selector.removeFriends();
		Host.Step();
		Assert.Equal(new[] { true, false, false, true }, new[] { 14, 15, 29, 30 }.Select(i => GameObject.Find("friendPrefab" + i) != null));
		int changes = 0;
		PlataformManager platform = Scenes.Add<PlataformManager>(u);
		platform.OnChange += () => changes++;
		platform.DispatchChange();
		Assert.Equal(1, changes);
	}

	// The menu music starts after 1 s and rises to 0.7; buttons play their sounds.
	[Fact]
	public void MenuSound_StartsTheMusicAfterASecond()
	{
		AudioControllerGui audio = Scenes.Add<AudioControllerGui>("AudioContainer");
		audio.Trilha = Scenes.Add<AudioSource>("Trilha", audio.gameObject);
		audio.BtnNext = Scenes.Add<AudioSource>("BtnNext", audio.gameObject);
		audio.Trilha.volume = 0;
		Host.Run(0.9f);
		Assert.DoesNotContain("[sound] Trilha", Host.Lines);
		Host.Run(0.2f);
		Assert.Contains("[sound] Trilha", Host.Lines);
		Host.Run(1.1f);
		Assert.Equal(0.7f, audio.Trilha.volume, 3);
		audio.playAudio("BtnNext");
		Assert.Equal("[sound] BtnNext", Host.Lines.Last());
	}
}
