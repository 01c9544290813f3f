// The game's scenes, built in code as Unity would load them from scene files: only the objects and
// inspector values the scripts need. Public, so another program can register them and drive the host.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Scripts look objects up by the names given here (GameObject.Find on "Backend",
/// "BackendMessages", "AudioContainer", "LoadingBackground", "0Player" and so on), so renaming an
/// object breaks those lookups at run time.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The order fixes the track names: tracks 0 to 5 are sp, 6 to 11 df, 12 to 17 rj, and each
	/// city name is also a race scene name.
	/// </summary>
	static readonly string[] Cities = { "sp", "df", "rj" };

	// The 19 achievements (the names of GameAchievements' constants), English and Portuguese.
	static readonly string[,] AchievementTexts = {
		{ "FirstPlaceLink", "First place with Link", "Primeiro lugar com Link" },
		{ "FirstPlacePink", "First place with Pink", "Primeiro lugar com Pink" },
		{ "FirstPlaceMax", "First place with Max", "Primeiro lugar com Max" },
		{ "FirstPlaceCtrl", "First place with CTRL", "Primeiro lugar com CTRL" },
		{ "FirstPlaceDash", "First place with Dash", "Primeiro lugar com Dash" },
		{ "GoodLander", "Good lander", "Bom de pouso" },
		{ "RankingSP", "Top 100 in Sao Paulo", "Top 100 em Sao Paulo" },
		{ "RankingDF", "Top 100 in Brasilia", "Top 100 em Brasilia" },
		{ "RankingRJ", "Top 100 in Rio", "Top 100 no Rio" },
		{ "GlobalRanking100", "Top 100 overall", "Top 100 geral" },
		{ "NoCollision", "A race with no crash", "Uma corrida sem batidas" },
		{ "Drift3Secs", "3 second drift", "Drift de 3 segundos" },
		{ "Drift5Secs", "5 second drift", "Drift de 5 segundos" },
		{ "Drift7Secs", "7 second drift", "Drift de 7 segundos" },
		{ "UnlockDF", "Brasilia opened", "Brasilia liberada" },
		{ "UnlockRJ", "Rio opened", "Rio liberado" },
		{ "All3StarsSP", "All stars in Sao Paulo", "Todas as estrelas em Sao Paulo" },
		{ "All3StarsDF", "All stars in Brasilia", "Todas as estrelas em Brasilia" },
		{ "All3StarsRJ", "All stars in Rio", "Todas as estrelas no Rio" },
	};

	public static void RegisterAll()
	{
		Host.RegisterScene("Loading", Loading);
		// MouseInputLoading sends iPhone and iPod touch to "gui" and every other device to
		// "gui-hd-1"; the two differ only in the friends panel.
		Host.RegisterScene("gui", () => Gui(true));
		Host.RegisterScene("gui-hd-1", () => Gui(false));
		// All three cities share one builder, so every city gets the same loop.
		foreach (string city in Cities) Host.RegisterScene(city, Race);
	}

	// ---- helpers
	public static GameObject Obj(string name, GameObject parent = null, Vector3 pos = default)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		// Set after parenting, so pos is relative to the parent, or a world position when there is
		// none.
		go.transform.localPosition = pos;
		return go;
	}

	public static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();
	/// <summary>
	/// This overload creates the object first; the one above adds to an existing object.
	/// </summary>
	public static T Add<T>(string name, GameObject parent = null, Vector3 pos = default) where T : Component =>
		Obj(name, parent, pos).AddComponent<T>();

	static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

	/// <summary>A SpriteText (with a renderer, which the scripts turn on and off).</summary>
	public static SpriteText Text(string name, GameObject parent, string text = "")
	{
		SpriteText t = Add<SpriteText>(name, parent);
		// The renderer is what NetMessages and AchievementMessage switch on and off, and what
		// `look` reports as hidden.
		Add<MeshRenderer>(t.gameObject);
		t.Text = text;
		return t;
	}

	/// <summary>A box collider (the stand-in's Collider) of that size on the object.</summary>
	static GameObject Box(GameObject go, Vector3 size, bool trigger)
	{
		Collider c = Add<Collider>(go);
		c.size = size;
		c.isTrigger = trigger;
		return go;
	}

	static UIButton Button(string name, GameObject parent, string method = null, MonoBehaviour script = null)
	{
		UIButton b = Add<UIButton>(name, parent);
		Add<MeshRenderer>(b.gameObject);
		b.methodToInvoke = method;
		b.scriptWithMethodToInvoke = script;
		return b;
	}

	/// <summary>Every public field of type F on the component gets a child object of the field's name.</summary>
	static void Children<F>(Component c, Func<GameObject, F> make)
	{
		// Only public fields whose type is exactly F are filled, each with a new child named after
		// the field, which is how AnimationChar's skidE and skidD transforms come to exist.
		foreach (FieldInfo f in c.GetType().GetFields().Where(f => f.FieldType == typeof(F)))
			f.SetValue(c, make(Obj(f.Name, c.gameObject)));
	}

	/// <summary>Object name, with its parent's when it has one (as `look` prints it).</summary>
	public static string PathOf(Transform t) => t.parent == null ? t.name : t.parent.name + "/" + t.name;

	// ---- shared by the menu and the race scenes
	public static Backend Common()
	{
		GameObject b = Obj("Backend");
		Backend backend = Add<Backend>(b);
		// 18 is three cities of six tracks, matching the three six-slot time arrays.
		backend.totalTracks = 18;
		backend.spTimes = new float[6];
		backend.dfTimes = new float[6];
		backend.rjTimes = new float[6];
		Achievements a = Add<Achievements>("Achievements", b);
		// One row per achievement; columns 0, 1 and 2 become the names and the two description
		// arrays, all of length n.
		int n = AchievementTexts.GetLength(0);
		a.names = Enumerable.Range(0, n).Select(i => AchievementTexts[i, 0]).ToArray();
		a.descriptions_en = Enumerable.Range(0, n).Select(i => AchievementTexts[i, 1]).ToArray();
		a.descriptions_pt = Enumerable.Range(0, n).Select(i => AchievementTexts[i, 2]).ToArray();
		a.locks = Enumerable.Repeat("0", n).ToArray();
		backend.achievements = a;

		GameObject m = Obj("BackendMessages");
		// SelecaoFriendFacebook finds its NetMessages here by the name "BackendMessages".
		Add<NetMessages>(m).text = Text("Message", m);
		GameObject am = Obj("AchievementMessage", m);
		Add<AchievementMessage>(am).text = Text("AchievementText", am);

		// The renderer is needed because Utils.FadeIn enables it and changes its material alpha.
		Add<MeshRenderer>(Add<GUILoading>("Loading").gameObject);
		Add<MeshRenderer>(Add<LoadingBackground>("LoadingBackground").gameObject);
		return backend;
	}

	static T Audio<T>() where T : Component
	{
		T controller = Add<T>("AudioContainer");
		// Each public AudioSource field of the controller gets a child holding its own
		// AudioSource.
		Children<AudioSource>(controller, Add<AudioSource>);
		return controller;
	}

	// ---- "Loading": the game boots here
	public static void Loading()
	{
		// MouseInputLoading swaps this renderer's texture on iPad, then loads
		// LoadingInfo.nextScene or the device's menu scene after half a second.
		Add<MeshRenderer>(Add<MouseInputLoading>("Loading").gameObject);
	}

	// ---- "gui" and "gui-hd-1": the menu; the friends panel only in "gui", where UPGraph wires it
	public static void Gui(bool friendsPanel)
	{
		Common();
		Audio<AudioControllerGui>();
		UIPanelManager pages = Add<UIPanelManager>("Pages");
		GameObject p = pages.gameObject;

		GameObject home = Obj("Home", p);
		// The text reads "guest" until Home.GetUserInfoCallback writes Global.myName into it.
		Add<Home>(home).txtName = Text("PlayerName", home, "guest");
		foreach (string mode in new[] { "BtnTimeTrial", "BtnGrandPrix" }) {
			BtnSelectMode s = Add<BtnSelectMode>(Button(mode, home).gameObject);
			s.btn = s.GetComponent<UIButton>();
			s.flag = Button(mode + "Flag", s.gameObject);
		}

		// Track select: SelecaoPista is the grandparent of every ItemPista.
		GameObject selecao = Obj("SelecaoPista", p);
		Add<SelecaoPista>(selecao);
		PanelDescription desc = Add<PanelDescription>("PanelDescription", selecao);
		desc.firstStar = Text("FirstStar", desc.gameObject);
		desc.secondStar = Text("SecondStar", desc.gameObject);
		desc.thirdStar = Text("ThirdStar", desc.gameObject);
		desc.playerTime = Text("PlayerTime", desc.gameObject);
		desc.playerBestTime = Text("PlayerBestTime", desc.gameObject);
		desc.rankingPosition = Text("RankingPosition", desc.gameObject);
		desc.stars = Obj("Stars", desc.gameObject);
		GameObject tracks = Obj("Tracks", selecao);
		for (int i = 0; i < 18; i++) {
			// Worked example: i = 7 gives Cities[1] and 7 % 6 = 1, so object "Pista7" holds track
			// "df-1"; ReportScreen asks for "df-0" and "rj-0" by these names.
			string track = Cities[i / 6] + "-" + i % 6;
			ItemPista item = Add<ItemPista>("Pista" + i, tracks);
			GameObject g = item.gameObject;
			item.guiManager = pages;
			item.panelDescription = desc;
			item.pistaName = track;
			item.times = new int[3];
			// The toggle button takes the track name, so `press df-1` reaches it and `look` prints
			// its toggle state.
			item.btn = Add<UIStateToggleBtn>(track, g);
			item.background = Add<UIStateToggleBtn>("Background", g);
			item.circleID = Add<UIStateToggleBtn>("Id", g);
			item.stars = Enumerable.Range(0, 3).Select(s => Button(track + " star" + s, g)).ToArray();
			item.requirements = Obj("Requirements", g);
			item.requirementsTxt = Text(track + " requirement", item.requirements);
		}

		Obj("SelecaoChar", p);

		GameObject u = Obj("UPGraph");
		UPGraph graph = Add<UPGraph>(u);
		graph.debug = Text("Debug", u);
		UPFriendSelector selector = Add<UPFriendSelector>(u);
		selector.graph = graph;
		selector.debug = graph.debug;
		// "gui-hd-1" stops here, leaving UPGraph's friend prefab, texts and the selector's
		// container unset.
		if (!friendsPanel) return;

		// Friends: UPGraph lays out 15 copies of the friend button a page in ContainerFriends.
		GameObject friends = Obj("FacebookFriendsPainel", p);
		SelecaoFriendFacebook sff = Add<SelecaoFriendFacebook>(friends);
		sff.btnDireita = Button("BtnDireita", friends);
		sff.btnDireita.controlIsEnabled = false; // UPGraph turns it on when there is a second page
		SpriteText vazio = Text("FeedbackVazio", friends);
		GameObject container = Obj("ContainerFriends", friends);

		GameObject prefab = Host.Prefab(Obj("friendPrefab"));
		LoadFacebookAvatar avatar = Add<LoadFacebookAvatar>(prefab);
		avatar.meshFace = Add<MeshRenderer>("Face", prefab);
		avatar.friendName = Text("Name", prefab);
		avatar.friendNameWithRecord = Text("NameWithRecord", prefab);
		avatar.txtTempo = Text("Time", prefab);
		UIButton select = Add<UIButton>(prefab);
		select.methodToInvoke = "mSelect";
		select.scriptWithMethodToInvoke = avatar;

		// Graph and selector share the one prefab.
		graph.FriendPrefab = selector.FriendPrefab = prefab;
		graph.txtVazio = vazio;
		graph.txtPaginacao = Text("Paginacao", friends);
		sff.graph = graph;
		selector.ContainerFriends = container;
	}

	// ---- "sp", "df", "rj": the race (RaceInfo.ID picks one of the 6 layouts)
	// One loop for every layout: 4 checkpoints on rays from the centre (0,0,0) - west, north, east,
	// south - in the order a kart turning right meets them. A kart starting on the grid with
	// `tilt 0.5` (held from the start) circles through all four, about 8 s a lap.
	const float Heading = -25f;
	/// <summary>
	/// Back is the unit vector opposite the grid's heading of -25°, so the five grid slots line up
	/// behind Start 3 m apart: slot 4 is Start + Back·12 ≈ (-13.3, 0.5, -14.0).
	/// </summary>
	static readonly Vector3 Start = V(-18.4f, 0.5f, -3.1f), Back = V(0.4226f, 0f, -0.9063f);

	public static void Race()
	{
		Common();
		Audio<AudioController>();

		// The ground: AddMeshCollider gives every object tagged "pista" its collider when it starts.
		GameObject ground = Obj("Pista", null, V(0, -0.5f, 0));
		ground.transform.localScale = V(240, 1, 240);
		ground.tag = "pista";
		ground.layer = 8;
		Add<MeshRenderer>(ground);
		Add<AddMeshCollider>(ground);
		Add<MeshRenderer>("River", null, V(0, -0.45f, 90)).transform.localScale = V(200, 0.1f, 20);

		// Checkpoints, walls, waypoints, grid
		TracksManager tm = Add<TracksManager>("TracksManager");
		// West, north, east and south on rays of length 33; each thin box lies along its ray, so
		// the loop crosses it. The kart starts just south of checkpoint 0 and crosses it first.
		Vector3[] cpPos = { V(-33, 2, 0), V(0, 2, 33), V(33, 2, 0), V(0, 2, -33) };
		Vector3[] cpSize = { V(54, 4, 2), V(2, 4, 54), V(54, 4, 2), V(2, 4, 54) };
		tm.checkpointsTracks = new GameObject[6];
		// Six RaceControl objects, one per layout, all with the same four checkpoints at the same
		// places.
		for (int k = 0; k < 6; k++) {
			RaceControl rc = Add<RaceControl>("Checkpoints" + k, tm.gameObject);
			rc.lapsAndTimes = new float[3];
			rc.checkpoints = Enumerable.Range(0, 4)
				.Select(i => Box(Obj("checkpoint_" + i, rc.gameObject, cpPos[i]), cpSize[i], true)).ToArray();
			tm.checkpointsTracks[k] = rc.gameObject;
		}
		tm.tracksDivisions = Enumerable.Range(0, 3).Select(i => Obj("Division" + i, tm.gameObject)).ToArray();
		tm.tracksStartLines = Enumerable.Range(0, 6).Select(i => Obj("StartLine" + i, tm.gameObject, Start)).ToArray();
		// Car.jump launches harder when the collider name it gets contains Mirror, so the mirrored
		// layouts use the Mirror ramp and the others the plain one; three empty objects follow in
		// each list.
		tm.normalElements = new[] { CarCollider("Ramp", V(-48, 0.5f, 60)) }
			.Concat(Enumerable.Range(1, 3).Select(i => Obj("Normal" + i))).ToArray();
		tm.mirroredElements = new[] { CarCollider("Mirror", V(48, 0.5f, 60)) }
			.Concat(Enumerable.Range(1, 3).Select(i => Obj("Mirrored" + i))).ToArray();
		// Four 100 m sides at ±50 enclose the 25 m ring, and an 8 m block at the centre stays
		// inside it.
		Vector3[] walls = { V(-50, 1, 0), V(50, 1, 0), V(0, 1, 50), V(0, 1, -50), V(0, 1, 0) };
		Vector3[] wallSizes = { V(2, 2, 100), V(2, 2, 100), V(100, 2, 2), V(100, 2, 2), V(8, 2, 8) };
		for (int i = 0; i < walls.Length; i++) Box(Obj("coli lateral1", null, walls[i]), wallSizes[i], true);

		GameObject waypoints = Obj("Waypoints");
		// Angles 270° + 45°·i start at west (i = 0 gives (-25, 0.5, 0)) and go on through north,
		// the checkpoints' order; Car skips the container at index 0, so W0 is waypoint 1 and
		// after W7 it wraps to 1 again.
		for (int i = 0; i < 8; i++) {
			float a = (270 + 45 * i) * Mathf.Deg2Rad;
			Obj("W" + i, waypoints, V(25 * Mathf.Sin(a), 0.5f, 25 * Mathf.Cos(a)));
		}
		Transform[] grid = Enumerable.Range(0, 5).Select(i => Obj("Grid" + i, null, Start + Back * (3 * i)).transform).ToArray();
		foreach (Transform t in grid) t.localEulerAngles = V(0, Heading, 0);
		// All six layouts share the same grid array and heading.
		tm.vLevel = Enumerable.Range(0, 6).Select(i => new TracksManager.NPCLevel { vTransform = grid, rotacao = Heading }).ToArray();

		// Camera, skid marks, touch stick, and the five karts
		GameObject cam = Add<Camera>("Main Camera").gameObject;
		// The MainCamera tag is what Camera.main looks up.
		cam.tag = "MainCamera";
		SmoothFollow follow = Add<SmoothFollow>(cam);
		follow.distance = 6;
		follow.height = 1.12f;
		Brushmarks brush = Add<Brushmarks>("Brushmarks");
		brush.meshDuplicate = Add<MeshFilter>(brush.gameObject);
		brush.maxMarks = 500;
		// One stick serves every kart; with the defaults, center (100, 100) and radius 80, `touch
		// 150 100` gives position.x = 0.625.
		InputJoystick stick = Add<InputJoystick>("Joystick");
		tm.player = new TracksManager.NPCPlayer[5];
		// Kart 0 is the one the camera follows and the spawner moves.
		for (int i = 0; i < 5; i++) tm.player[i] = Kart(i, grid[i], waypoints, brush, stick, follow, tm);
		follow.target = tm.player[0].playerCar.transform;

		// Scenery
		DarkPlace dark = Add<DarkPlace>(Box(Obj("DarkPlace", null, V(18, 2, -18)), V(12, 4, 12), true));
		dark.light = Add<Light>("Light", dark.gameObject, V(0, 5, 0));
		Spawner spawner = Add<Spawner>(Box(Obj("Spawner", null, V(0, -30, 0)), V(480, 10, 480), true)); // twice the ground: a kart flies on as it falls
		spawner.car = tm.player[0].playerCar;
		spawner.spawnNormal = spawner.spawnMirror = grid[0];
		// The bridge and its see-through copy share the same spot over the ring's north-west
		// point, with a camera box under them.
		GameObject ponte = Obj("Ponte", null, V(-18, 4, 18));
		ponte.tag = "ponte";
		Add<MeshRenderer>(ponte);
		Add<TranspMat>(ponte);
		GameObject transp = Obj("PonteTransp", null, V(-18, 4, 18));
		transp.tag = "ponteTransp";
		Add<MeshRenderer>(transp);
		Box(Obj("CameraCollider", null, V(-18, 2, 18)), V(12, 4, 12), true);

		GameObject rival = Obj("Rival", null, V(0, 0.5f, 80));
		Obj("1Cap", rival);
		Obj("2Cap", rival);
		CharacterConstruct construct = Add<CharacterConstruct>("CharacterConstruct");
		construct.vNPCGO = new[] { rival };
		var level = new CharacterConstruct.NPCLevel { vNPC = new int[1], vTransform = new[] { Obj("RivalSpot", null, V(10, 0.5f, 80)).transform } };
		// The array gets Global.levelActive + 1 entries as the scene is built, all built from the
		// same level value.
		construct.vNPCLevel = Enumerable.Repeat(level, Global.levelActive + 1).ToArray();

		// AICar turns too wide for the ring (about 19 m): its own loop of radius 30, left-handed,
		// whose container (waypoint 0) is its first point.
		GameObject aiWaypoints = Obj("AIWaypoints", null, V(0, 0.5f, 30));
		for (int i = 1; i < 8; i++) {
			float a = -45 * i * Mathf.Deg2Rad;
			// Local (30·sin a, 0, 30·cos a − 30) around a container at (0, 0.5, 30) puts the
			// points on a radius-30 circle about the origin: i = 2 gives world (-30, 0.5, 0) and i
			// = 4 gives (0, 0.5, -30), so the loop runs north, west, south.
			Obj("AW" + i, aiWaypoints, V(30 * Mathf.Sin(a), 0, 30 * Mathf.Cos(a) - 30));
		}
		AICar ai = Add<AICar>("AICar", null, V(25, 0.5f, 0));
		Add<CharacterController>(ai.gameObject);
		ai.waypointContainer = aiWaypoints;
		ai.sombraTransform = Obj("AIShadow", ai.gameObject).transform;
		ai.sombraHit = Obj("AIHit", ai.gameObject).transform;
		Add<AutoDestruct>("Smoke", null, Start).lifespan = 3;
		PickupManager pickups = Add<PickupManager>("Pickups");
		pickups.target = Obj("PickupPoints").transform;
		// Three points along x = -25 at z = 0, 10 and 20, just north of the start.
		for (int i = 0; i < 3; i++) Obj("Pickup" + i, pickups.target.gameObject, V(-25, 1, 10 * i));

		// HUD and the post-race pages
		HUD hud = Add<HUD>("HUD");
		hud.txtTime = Text("Time", hud.gameObject);
		hud.txtLap = Text("Lap", hud.gameObject);
		hud.txtPosition = Text("Position", hud.gameObject);
		UIPanelManager pages = Add<UIPanelManager>("Pages");
		hud.pagesManager = pages;
		GameObject post = Obj("FacebookPost", pages.gameObject);
		GameObject report = Obj("ReportScreen", pages.gameObject);
		Obj("Congratulations", pages.gameObject);
		Obj("Achievements", pages.gameObject);
		// The pages start inactive, so their scripts start only when brought in.
		foreach (Transform page in pages.transform) page.gameObject.active = false;

		ReportScreen rs = hud.reportScreen = Add<ReportScreen>(report);
		rs.txtTime = Text("ReportTime", report);
		rs.txtPosition = Text("ReportPosition", report);
		rs.stars = Enumerable.Range(0, 3).Select(i => Button("ReportStar" + i, report)).ToArray();
		FacebookPost fp = hud.facebookPost = Add<FacebookPost>(post);
		fp.btnPublicar = Button("BtnPublicar", post);
		fp.btnCancelar = Button("BtnCancelar", post);
		fp.txtFeedback = Text("TxtFeedback", post);
		fp.txtPost = Text("TxtPost", post);
		fp.meshFace = Add<MeshRenderer>("Face", post);
		fp.meshFaceFriend = Add<MeshRenderer>("FaceFriend", post);
		// This lookup needs the object Common made at the start of Race.
		fp.loadingBackground = GameObject.Find("LoadingBackground").GetComponent<LoadingBackground>();
		fp.reportScreen = rs;
		fp.pagesManager = pages;
		UPGraph graph = fp.graph = Add<UPGraph>("UPGraph");
		graph.facebookPost = fp;
		graph.debug = Text("Debug", graph.gameObject);
	}

	static GameObject CarCollider(string name, Vector3 pos)
	{
		GameObject ramp = Box(Obj(name, null, pos), V(8, 1, 8), true);
		Add<CarCollider>(ramp);
		return ramp;
	}

	/// <summary>Kart i on its grid slot: the kart, its follower (CarSmooth), shadow ray and shadow.</summary>
	static TracksManager.NPCPlayer Kart(int i, Transform slot, GameObject waypoints, Brushmarks brush,
		InputJoystick stick, SmoothFollow follow, TracksManager tm)
	{
		// Car.Start looks for Global.player in this name and HUD finds the kart by Global.player +
		// "Player"; the kart copies its slot's position and heading.
		GameObject k = Obj(i + "Player", null, slot.position);
		k.transform.rotation = slot.rotation;
		Add<CharacterController>(k);
		Car car = Add<Car>(k);
		AnimationChar anim = Add<AnimationChar>(k);
		anim.car = car;
		anim.moveJoystick = car.moveJoystick = stick;
		anim.charHigh = Obj("Driver" + i, k);
		anim.charAnimation = Add<Animation>(anim.charHigh);
		anim.charLow = Obj("Driver" + i + "Low", k);
		anim.charAnimationLow = Add<Animation>(anim.charLow);
		anim.landingStatus = Obj("LandingStatus", k);
		anim.vDestroy = new[] { Obj("Extras", k) };
		anim.vDestroyLow = new GameObject[0];
		// This makes skidE and skidD, so it has to come before they are handed to the Car.
		Children<Transform>(anim, g => g.transform);
		car.waypointContainer = waypoints;
		car.brushmarks = brush;
		car.skidE = anim.skidE;
		car.skidD = anim.skidD;
		LateralCollider lateral = Add<LateralCollider>(k);
		lateral.car = car;
		lateral.animChar = anim;
		lateral.sf = follow;
		lateral.tracksManager = tm;
		Add<SoundController>(k);

		// CarSmooth and RayCastSombra share this one shadow object.
		GameObject shadow = Add<MeshRenderer>(i + "Shadow").gameObject;
		// The container and the shadow ray are top-level objects, not children of the kart, and
		// start at the slot position.
		CarSmooth smooth = Add<CarSmooth>(i + "Container", null, slot.position);
		smooth.target = smooth.targetSalto = k.transform;
		smooth.character = Obj("Model", smooth.gameObject).transform;
		smooth.sombra = shadow;
		RayCastSombra ray = Add<RayCastSombra>(i + "Hit", null, slot.position);
		ray.target = k.transform;
		ray.sombra = shadow;
		return new TracksManager.NPCPlayer { playerCar = k, playerContainer = smooth.gameObject, playerHit = ray.gameObject, playerPlane = shadow, car = car };
	}
}
