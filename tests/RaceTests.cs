/*
 * Drives the race scene "sp" through the Host harness and checks its rules from the outside:
 * layouts and grid, steering, ranking, laps, jumps, walls, drift, animation, sound, scenery, the
 * AI kart, the report and the Facebook post. The constructor resets shared static race state,
 * which each test may then override before Race loads the scene with the countdown skipped.
 * Helpers place karts by setting transform positions, freeze them by disabling their Car, and feed
 * checkpoints to TracksManager.Check one frame apart. Outcomes are read from Host.Lines, the log
 * of sound, animation and panel cues, and from PlayerPrefs keys built from the player id.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The race and the rules it rests on, in the example's race scene.
public class RaceTests : GameTest
{
	/// <summary>
	/// Achievement keys for a first place; the player-3 case expects FirstPlaceCtrl, its fourth
	/// entry.
	/// </summary>
	static readonly string[] FirstPlaces = { "FirstPlaceLink", "FirstPlacePink", "FirstPlaceMax", "FirstPlaceCtrl", "FirstPlaceDash" };

	/// <summary>
	/// xUnit builds a new instance for each test, so this runs before every test; the statics
	/// outlive a test, and a test needing other values sets them after this and before the scene
	/// loads.
	/// </summary>
	public RaceTests()
	{
		Global.bEffect = Global.bMusic = Global.autoAceleration = true;
		Global.trackDirection = "normal";
		Global.desafiouAlguem = false;
		GameInfo.INPUT_TYPE = INPUT_TYPE.ACCELEROMETER;
		RaceInfo.ID = 0;
		RaceInfo.level = "sp-0";
		RaceInfo.city = "sp";
	}

	static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
	/// <summary>
	/// Karts are named by index then "Player": Kart(2) finds "2Player".
	/// </summary>
	static Car Kart(int i) => Find<Car>(i + "Player");
	static TracksManager Tracks => Object.FindObjectsOfType<TracksManager>()[0];
	/// <summary>
	/// An achievement counts as unlocked when PlayerPrefs has the key made of the player id, an
	/// underscore and its name.
	/// </summary>
	static bool Unlocked(string name) => PlayerPrefs.HasKey(PlayerInfo.Instance.ID + "_" + name);
	/// <summary>
	/// Host.Lines holds cues such as "[sound] Crash" or "[panel] ReportScreen"; Said needs an exact
	/// match, Times counts matches.
	/// </summary>
	static bool Said(string line) => Host.Lines.Contains(line);
	static int Times(string line) => Host.Lines.Count(l => l == line);
	static Vector3 At(string name) => GameObject.Find(name).transform.position;
	static Vector3 Checkpoint(TracksManager tm, int i) => tm.raceControl.checkpoints[i].transform.position;
	/// <summary>
	/// Moves a component in x and z to the target; y defaults to 0.5, the height a jump's rise is
	/// measured from.
	/// </summary>
	static void Put(Component c, Vector3 p, float y = 0.5f) => c.transform.position = new Vector3(p.x, y, p.z);
	/// <summary>
	/// Centre is where the tests run a kart into a wall; Open is the spot used to leave the camera,
	/// bridge and dark-place triggers.
	/// </summary>
	static readonly Vector3 Centre = new Vector3(2, 0, -3), Open = new Vector3(-30, 0, -20);
	/// <summary>
	/// Ground-plane distance, ignoring height: (3, 9, 4) against the origin gives 5.
	/// </summary>
	static float Flat(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, 0, a.z - b.z).magnitude;

	// The race scene with the race already on (the countdown has its own test).
	static TracksManager Race(string mode = "timeTrial", int id = 0)
	{
		Global.gameModes = mode;
		RaceInfo.ID = id;
		Host.LoadScene("sp");
		Host.Step();
		// Setting canRace by hand skips the countdown, which the start test shows lasts about six
		// seconds; the two frames after let the karts start under it.
		RaceInfo.canRace = true;
		Host.Step(2);
		return Tracks;
	}

	// Every kart stops; the rivals stay behind (-1) or ahead (99) of the player in waypoints.
	static void Freeze(int rivalsWaypoints)
	{
		// A disabled Car no longer updates, so speed and place stay as set. Rivals get a fixed
		// waypoint count: -1 keeps them all behind the player, 99 keeps them all ahead.
		for (int i = 0; i < 5; i++) {
			Kart(i).enabled = false;
			if (i != Global.player) Kart(i).countWaypoint = rivalsWaypoints;
		}
	}

	static void Pass(TracksManager tm, params int[] checkpoints)
	{
		foreach (int c in checkpoints) {
			// Each checkpoint is reported by name and followed by one frame, so they are handled
			// one at a time.
			tm.Check("checkpoint_" + c);
			Host.Step();
		}
	}

	static void Finish(TracksManager tm)
	{
		// Three laps of checkpoints 0 to 3, then 0 once more: a lap ends on the return to 0, so
		// the 13th call finishes the race.
		for (int lap = 0; lap < 3; lap++) Pass(tm, 0, 1, 2, 3);
		Pass(tm, 0);
	}

	// ---- race start
	[Fact]
	public void RaceStart_LoadsTheLayoutShufflesTheGridAndCountsDown()
	{
		Global.player = 3;
		Global.gameModes = "grandPrix";
		// Id 7 selects layout index 1: its checkpoint set, start line and grid vLevel[1] are
		// active, and the mirrored elements replace the normal ones.
		RaceInfo.ID = 7;
		Host.LoadScene("sp");
		Host.Step();
		TracksManager tm = Tracks;
		Assert.Same(tm.checkpointsTracks[1], tm.raceControl.gameObject);
		Assert.Equal(new[] { false, true, false, false, false, false }, tm.checkpointsTracks.Select(g => g.active));
		Assert.Equal(new[] { true, false, false }, tm.tracksDivisions.Select(g => g.active));
		Assert.Equal(new[] { false, true, false, false, false, false }, tm.tracksStartLines.Select(g => g.active));
		Assert.True(tm.mirroredElements.All(g => g.active) && tm.normalElements.All(g => !g.active));
		Transform[] grid = tm.vLevel[1].vTransform;
		// For each kart, the index of the grid slot under it within 0.01 on the ground plane, or
		// -1.
		int[] slots = Enumerable.Range(0, 5).Select(i => System.Array.FindIndex(grid, g => Flat(g.position, Kart(i).transform.position) < 0.01f)).ToArray();
		Assert.Equal(new[] { 0, 1, 2, 3, 4 }, slots.OrderBy(s => s));
		// Sorted, the slots are 0 to 4; unsorted, they differ from kart order, showing the grid
		// was shuffled.
		Assert.NotEqual(new[] { 0, 1, 2, 3, 4 }, slots);
		Assert.All(Enumerable.Range(0, 5), i => Assert.Equal(-25f, Kart(i).heading));

		// At 5.8 s the countdown still holds the karts; by 6.2 s the race is on.
		Host.Run(5.8f);
		Assert.False(RaceInfo.canRace);
		Assert.Equal(0f, Kart(3).currentSpeed);
		Host.Run(0.4f);
		Assert.True(RaceInfo.canRace && RaceInfo.isRacing);
		string[] cues = { "VinhetaAntesContagem", "BeepIntro", "BeepIntroGo" };
		// Only the countdown cues, in log order; Substring(8) cuts the "[sound] " prefix.
		Assert.Equal(new[] { "VinhetaAntesContagem", "BeepIntro", "BeepIntro", "BeepIntro", "BeepIntroGo" },
			Host.Lines.Where(l => cues.Any(c => l == "[sound] " + c)).Select(l => l.Substring(8)));
		Assert.True(Said("[anim] Driver3 RunInicio"));
		Assert.DoesNotContain(Host.Lines, l => l.StartsWith("[sound] Position"));
	}

	[Theory]
	[InlineData(13, false, false)]
	[InlineData(16, true, false)]
	[InlineData(17, false, true)]
	public void Layout_AboveId11_ShowsElementsOnlyOnLayouts4And5(int id, bool normal, bool mirrored)
	{
		// Per the rows, id 13 shows neither element set, 16 the normal ones and 17 the mirrored
		// ones.
		TracksManager tm = Race(id: id);
		Assert.All(tm.normalElements, g => Assert.Equal(normal, g.active));
		Assert.All(tm.mirroredElements, g => Assert.Equal(mirrored, g.active));
	}

	[Fact]
	public void TimeTrial_PlacesThePlayerAloneAndTheRivalsStay()
	{
		Global.player = 2;
		TracksManager tm = Race();
		Assert.DoesNotContain(Host.Lines, l => l.StartsWith("[sound] Position"));
		Transform[] grid = tm.vLevel[0].vTransform;
		Assert.True(Flat(grid[0].position, Kart(2).transform.position) < 0.5f);
		Host.Run(1);
		Assert.True(Kart(2).currentSpeed > 5);
		Assert.True(Flat(grid[1].position, Kart(1).transform.position) < 0.01f);
		Assert.Equal(-1, Kart(1).countWaypoint);
		Assert.Null(GameObject.Find("1Player/Extras"));
		Assert.NotNull(GameObject.Find("2Player/Extras"));
	}

	// ---- driving
	[Fact]
	public void Driving_PlayerTurnsByTiltAndRivalsFollowTheWaypoints()
	{
		Host.Acceleration = new Vector3(0.5f, 0, 0);
		Race("grandPrix");
		Host.Run(4);
		Assert.True(Kart(0).currentSpeed > 15 && Kart(0).heading > 100);
		for (int i = 1; i < 5; i++) {
			Assert.True(Kart(i).countWaypoint >= 2);
			Assert.InRange(Flat(Kart(i).transform.position, Vector3.zero), 15f, 35f);
		}
	}

	/// <summary>
	/// In each row only the chosen input points right, while the other two point the other way (the
	/// touch row uses x 180 where the others use 20); a heading above 0 shows only the chosen input
	/// steered.
	/// </summary>
	[Theory]
	[InlineData("accelerometer", 1f, 20f, -1f)]
	[InlineData("touch", -1f, 180f, -1f)]
	[InlineData("mouse", -1f, 20f, 1f)]
	public void Steering_FollowsOnlyTheChosenInput(string input, float tilt, float touchX, float axis)
	{
		GameInfo.INPUT_TYPE = input;
		Host.Acceleration = new Vector3(tilt, 0, 0);
		Host.Touch(new Vector2(touchX, 100));
		Host.SetAxis("Horizontal", axis);
		Race();
		Host.Run(0.5f);
		Assert.True(Kart(0).heading > 0);
	}

	[Theory]
	[InlineData(0f, false)]
	[InlineData(1f, true)]
	public void WithoutAutoAcceleration_TheVerticalAxisDrivesThePlayer(float vertical, bool moves)
	{
		// With auto acceleration off, the player moves only on the Vertical axis; rival 1 drives
		// in both rows.
		Global.autoAceleration = false;
		Host.SetAxis("Vertical", vertical);
		Race("grandPrix");
		Host.Run(1);
		Assert.Equal(moves, Kart(0).currentSpeed > 5);
		Assert.True(Kart(1).currentSpeed > 5);
	}

	[Fact]
	public void Ranking_ByWaypointCountThenDistance_CuesEachChange()
	{
		Race("grandPrix");
		int passed = Kart(1).countWaypoint;
		Freeze(0);
		// Takes five pairs, waypoint count then distance to the next waypoint, for karts 0 to 4,
		// and steps a frame so the ranking runs.
		void Set(params float[] waypointAndDist)
		{
			for (int i = 0; i < 5; i++) {
				Kart(i).countWaypoint = (int)waypointAndDist[2 * i];
				Kart(i).distNextWay = waypointAndDist[2 * i + 1];
			}
			Host.Step();
		}
		// Karts 3 and 1 lead with 7 waypoints, 3 being closer; of the two at 6, kart 2 at distance
		// 1 is ahead of the player at 2, so the player is 4th.
		Set(6, 2, 7, 9, 6, 1, 7, 3, 5, 0);
		Assert.Equal(4, RaceInfo.playerPosition);
		Host.Lines.Clear();
		// At 0.5 the player passes kart 2 for 3rd, cued once; the same standing again cues
		// nothing.
		Set(6, 0.5f, 7, 9, 6, 1, 7, 3, 5, 0);
		Assert.Equal(3, RaceInfo.playerPosition);
		Set(6, 0.5f, 7, 9, 6, 1, 7, 3, 5, 0);
		Set(8, 9, 7, 9, 6, 1, 7, 3, 5, 0);
		Assert.Equal(1, RaceInfo.playerPosition);
		// A rival passing a waypoint that the player has passed too stays behind it: no cue.
		Kart(1).enabled = true;
		// The player is one waypoint ahead of kart 1, which drives again; the other rivals sit at
		// 0.
		Set(passed + 1, 15, passed, 0, 0, 0, 0, 0, 0, 0);
		// Up to 200 frames for kart 1 to pass one waypoint, then a frame more for the ranking.
		for (int i = 0; i < 200 && Kart(1).countWaypoint == passed; i++) Host.Step();
		Host.Step();
		Assert.Equal(passed + 1, Kart(1).countWaypoint);
		Assert.Equal(1, RaceInfo.playerPosition);
		Assert.Equal(new[] { "[sound] Position3", "[sound] Position1" }, Host.Lines.Where(l => l.StartsWith("[sound] Position")));
	}

	// ---- laps and finish
	[Fact]
	public void Laps_CountInOrderAndTheLastFinishesTheRace()
	{
		TracksManager tm = Race();
		Freeze(-1);
		HUD hud = Find<HUD>("HUD");
		Assert.Equal("1/3", hud.txtLap.Text);
		Assert.Equal("1", hud.txtPosition.Text);
		Pass(tm, 0, 1, 2, 3, 0);
		Assert.Equal("2/3", hud.txtLap.Text);
		Pass(tm, 1, 2, 3, 0, 1, 2, 3);
		// Lap was cued once, entering lap 2, and LastLap once, entering lap 3.
		Assert.Equal(1, Times("[sound] Lap"));
		Assert.Equal(1, Times("[sound] LastLap"));
		Assert.False(RaceInfo.hasFinishedRace);
		Pass(tm, 0);
		// Read at the final checkpoint; a second later the time is unchanged and shown on the HUD,
		// so the clock stops at the line.
		float time = RaceInfo.raceTime;
		Assert.InRange(time, 0.2f, 0.3f);
		Host.Run(1);
		Assert.True(RaceInfo.hasFinishedRace);
		Assert.Equal(time, RaceInfo.raceTime);
		Assert.Equal(Utils.FormatTime(time), hud.txtTime.Text);
		Assert.True(Said("[sound] Report") && Said("[anim] Driver0 Comemorou") && Said("[panel] ReportScreen"));
		Assert.True(Unlocked("NoCollision"));
		Assert.DoesNotContain(FirstPlaces, Unlocked);
		Kart(0).enabled = true;
		Host.Run(1);
		Assert.True(!Kart(0).accelerating && Kart(0).currentSpeed < 1);
	}

	/// <summary>
	/// Only the checkpoint due next counts. Row one: after 0, 2 is ignored, 1 counts, 3 and 0 are
	/// ignored as 2 is due, so lap stays 1. Row two: the repeated 1 and 3 are ignored and the final
	/// 0 ends lap 1, giving lap 2 and one Lap cue.
	/// </summary>
	[Theory]
	[InlineData(new[] { 0, 2, 1, 3, 0 }, 1)]
	[InlineData(new[] { 0, 1, 1, 2, 3, 3, 0 }, 2)]
	public void Checkpoints_OnlyInOrderAndBackAt0MakeALap(int[] order, int lap)
	{
		TracksManager tm = Race();
		Freeze(-1);
		Pass(tm, order);
		Assert.Equal(lap, tm.raceControl.actualLap);
		Assert.Equal(lap - 1, Times("[sound] Lap"));
	}

	[Fact]
	public void Crash_OnTheGround_LosesNoCollision()
	{
		TracksManager tm = Race();
		// Centre puts the kart into a wall, setting Global.hasCrashed, so finishing leaves
		// NoCollision locked.
		Put(Kart(0), Centre);
		Host.Step();
		Freeze(-1);
		Finish(tm);
		Assert.True(RaceInfo.hasFinishedRace && Global.hasCrashed);
		Assert.False(Unlocked("NoCollision"));
	}

	[Theory]
	[InlineData(3, -1, "FirstPlaceCtrl", "Comemorou")]
	[InlineData(3, 99, null, "Derrota")]
	public void FirstPlace_UnlocksInGrandPrixForTheCharacterRaced(int player, int rivals, string unlocked, string anim)
	{
		Global.player = player;
		TracksManager tm = Race("grandPrix");
		// Rivals at -1 leave player 3 first, giving FirstPlaceCtrl and Comemorou; at 99 the player
		// is last, with no first place and Derrota.
		Freeze(rivals);
		Finish(tm);
		Assert.Equal(unlocked == null ? new string[0] : new[] { unlocked }, FirstPlaces.Where(Unlocked));
		Assert.True(Said("[anim] Driver" + player + " " + anim));
	}

	// ---- jumps
	[Theory]
	[InlineData(0, "Ramp", 1.2f, 2.4f)]
	[InlineData(1, "Mirror", 3.5f, 5f)]
	public void Ramp_JumpsAndACleanLandingGivesATurbo(int id, string ramp, float minRise, float maxRise)
	{
		Race(id: id);
		Car car = Kart(0);
		Put(car, At(ramp));
		float top = 0;
		// At least three frames so the jump can begin, then until it ends, up to 150; top keeps
		// the highest y.
		for (int i = 0; i < 150 && (i < 3 || car.jumping); i++) {
			Host.Step();
			top = Mathf.Max(top, car.transform.position.y);
		}
		// Rise measured from 0.5, where Put left the kart.
		Assert.InRange(top - 0.5f, minRise, maxRise);
		Assert.True(car.bTurbo && car.currentSpeed > car.MAX_SPEED && Unlocked("GoodLander"));
		Assert.All(new[] { "[anim] Driver0 Salto", "[sound] BulletTime", "[sound] BulletTimeOut", "[sound] HitFloor" }, l => Assert.Contains(l, Host.Lines));
		Host.Run(4);
		Assert.True(!car.bTurbo && Said("[anim] Driver0 TurboFim"));
	}

	[Fact]
	public void WallTouchedInTheAir_SpoilsTheLandingWithoutACrash()
	{
		Race();
		Car car = Kart(0);
		Put(car, At("Ramp"));
		Host.Run(0.1f);
		Assert.True(car.jumping);
		Put(car, Centre, car.transform.position.y);
		Host.Run(1.5f);
		// The wall touched mid-air spoils the landing: no turbo or GoodLander, yet no crash
		// either.
		Assert.True(!car.jumping && Said("[sound] HitFloor"));
		Assert.False(car.bTurbo || Unlocked("GoodLander") || Global.hasCrashed || Said("[sound] Crash"));
	}

	[Fact]
	public void RivalJump_GivesThePlayerNothing()
	{
		Race("grandPrix");
		Car rival = Kart(1);
		// A rival's jump shows on its Low driver model but gives no player sound, achievement or
		// turbo.
		Put(rival, At("Ramp"));
		Host.Run(1.5f);
		Assert.True(Said("[anim] Driver1Low Salto") && !rival.jumping);
		Assert.False(Said("[sound] BulletTime") || Said("[sound] HitFloor") || Unlocked("GoodLander") || rival.bTurbo);
	}

	// ---- walls and bridge
	[Fact]
	public void Walls_SlowAndCrash_BridgeLiftsTheCamera_CheckpointsHandedOn()
	{
		TracksManager tm = Race();
		Car car = Kart(0);
		car.currentSpeed = 20;
		Put(car, Centre);
		Host.Run(0.2f);
		Assert.True(car.currentSpeed < 15);
		Assert.True(Said("[sound] Crash") && Said("[anim] Driver0 BatidaDireita") && Global.hasCrashed);

		Freeze(-1);
		SmoothFollow follow = Find<SmoothFollow>("Main Camera");
		Renderer transp = Find<Renderer>("PonteTransp");
		Put(car, At("CameraCollider"));
		Host.Run(0.5f);
		Assert.True(follow.height > 1.3f);
		Put(car, Open);
		Host.Step(2);
		Assert.Same(Find<Renderer>("Ponte").material, transp.material);

		// Only the player's kart advances checkpoints: kart 1 on checkpoint 1 leaves
		// nextCheckpoint at 1, the player there moves it to 2.
		Put(car, Checkpoint(tm, 0));
		Host.Step();
		Assert.Equal(1, tm.raceControl.nextCheckpoint);
		Put(Kart(1), Checkpoint(tm, 1));
		Host.Step();
		Assert.Equal(1, tm.raceControl.nextCheckpoint);
		Put(car, Checkpoint(tm, 1));
		Host.Step();
		Assert.Equal(2, tm.raceControl.nextCheckpoint);
	}

	// ---- drift
	[Fact]
	public void Drift_LaysSkidMarksAndUnlocksByHowLongItLasts()
	{
		Host.Acceleration = new Vector3(1, 0, 0);
		Race();
		Host.Run(6);
		Assert.True(Unlocked("Drift3Secs") && Unlocked("Drift5Secs") && !Unlocked("Drift7Secs"));
		Assert.NotEmpty(Find<Brushmarks>("Brushmarks").meshDuplicate.mesh.triangles);
	}

	[Fact]
	public void Drift_BrokenOff_StartsCountingAgain()
	{
		Host.Acceleration = new Vector3(1, 0, 0);
		Race();
		// Two 2.5 s drifts split by 0.5 s without tilt: neither reaches 3 s, so Drift3Secs stays
		// locked.
		Host.Run(2.5f);
		Host.Acceleration = Vector3.zero;
		Host.Run(0.5f);
		Host.Acceleration = new Vector3(1, 0, 0);
		Host.Run(2.5f);
		Assert.False(Unlocked("Drift3Secs"));
		// Each quad of the skid marks runs from one section to the next, the first of a ribbon too.
		Vector3[] v = Find<Brushmarks>("Brushmarks").meshDuplicate.mesh.vertices;
		// Vertices come four to a quad; in each, vertex 2 lies over 0.01 from vertex 0, so no quad
		// collapses onto one section.
		Assert.All(Enumerable.Range(0, v.Length / 4), q => Assert.True((v[q * 4 + 2] - v[q * 4]).magnitude > 0.01f));
	}

	// ---- animation
	[Fact]
	public void Animation_BlendsSpeedTurboAndSteering_AndSetsTheFieldOfView()
	{
		Race();
		Car car = Kart(0);
		Animation anim = Find<Animation>("Driver0");
		car.currentSpeed = 25;
		Host.Step();
		// The share of the turbo speed range reached: halfway from MAX_SPEED to MAX_SPEED_TURBO
		// gives 0.5, so TurboReto 0.5, Run 0.5 and a field of view of 60.
		float turbo = (car.currentSpeed - car.MAX_SPEED) / (car.MAX_SPEED_TURBO - car.MAX_SPEED);
		Assert.Equal(turbo, anim["TurboReto"].weight, 3);
		Assert.Equal(1 - turbo, anim["Run"].weight, 3);
		Assert.Equal(50 + 20 * turbo, Camera.main.fieldOfView, 2);
		car.currentSpeed = 10;
		Host.Acceleration = new Vector3(1, 0, 0);
		Host.Run(2.5f);
		Assert.True(anim["RunDireita"].weight > 0.5f && anim["DriftDireita"].weight > 0.5f && anim["RunEsquerda"].weight == 0);
		Assert.Equal(50f, Camera.main.fieldOfView);
		Assert.Null(GameObject.Find("Driver1"));
		Assert.NotNull(GameObject.Find("Driver1Low"));
	}

	/// <summary>
	/// Builds a kart outside any scene: the disabled Car keeps the given speed, and every public
	/// Transform field of AnimationChar2, found by reflection, gets a new child named after the
	/// field, so a new such field needs no change here.
	/// </summary>
	static AnimationChar2 Animated(string name, bool player, float speed)
	{
		GameObject k = Scenes.Obj(name);
		Car car = Scenes.Add<Car>(k);
		car.enabled = false;
		car.player = player;
		car.currentSpeed = speed;
		car.directionLatency = 30;
		AnimationChar2 a = Scenes.Add<AnimationChar2>(k);
		a.car = car;
		a.charAnimation = Scenes.Add<Animation>(k);
		a.moveJoystick = Scenes.Add<InputJoystick>(k);
		foreach (var f in typeof(AnimationChar2).GetFields().Where(f => f.FieldType == typeof(Transform)))
			f.SetValue(a, Scenes.Obj(f.Name, k).transform);
		return a;
	}

	[Fact]
	public void Animation2_BlendsTurnAndTurbo_AndSetsTheFieldOfView()
	{
		Scenes.Add<Camera>("Main Camera").gameObject.tag = "MainCamera";
		AnimationChar2 a = Animated("Kart", true, 25);
		Animated("Rival", false, 20); // updated after the player's kart: the view stays the player's
		Host.SetAxis("Horizontal", 1);
		Host.Run(2);
		Assert.Equal(60f, Camera.main.fieldOfView, 2);
		Assert.Equal(0.7f, a.sfxTurbo.localScale.x, 3);
		Assert.Equal(1f, a.charAnimation["RunDireita"].weight);
		Assert.InRange(a.charAnimation["DriftDireita"].weight, 0.5f, 0.8f);
		Assert.True(a.charAnimation["TurboReto"].weight > 0.2f && a.sfxDriftDScale.localScale.x > 0);

		// In a turbo, a turn one way and then the other: each side's turbo pose grows in turn.
		a.car.bTurbo = true;
		Host.Run(2);
		Assert.True(a.charAnimation["TurboDireita"].weight > 0.3f);
		Host.SetAxis("Horizontal", -1);
		Host.Run(6);
		Assert.True(a.charAnimation["TurboEsquerda"].weight > 0.3f);
	}

	// ---- sound
	[Fact]
	public void Sound_EngineAndAlarm_CharacterClips_MusicFades()
	{
		Global.player = 2;
		Race();
		Car car = Kart(2);
		car.enabled = false;
		SoundController sound = Find<SoundController>("2Player");
		car.currentSpeed = 10;
		Host.Step();
		// Engine pitch follows speed, 0.75 at 10 and 1.8 at 28; the alarm is silent at 10 and at
		// 0.09 at 28.
		Assert.Equal(0.75f, sound.EAudio.pitch, 3);
		Assert.Equal(0f, sound.Alarm.volume);
		car.currentSpeed = 28;
		Host.Step();
		Assert.Equal(1.8f, sound.EAudio.pitch, 3);
		Assert.Equal(0.09f, sound.Alarm.volume, 3);
		Assert.Equal("Motor2", sound.EAudio.clip.name);

		AudioController audio = Find<AudioController>("AudioContainer");
		Assert.Equal(new[] { "Win2", "Lose2", "Jump2", "Hurt" }, audio.GetComponents<AudioSource>().Select(s => s.clip.name));
		// Fading in takes the music to 0.7 within 1.1 s; LooseFinal then takes it to 0 and the
		// Report source to 1 within 4.1 s.
		audio.fadeTrilha(true);
		Host.Run(1.1f);
		Assert.Equal(0.7f, audio.Trilha.volume, 2);
		audio.playAudio("LooseFinal");
		Host.Run(4.1f);
		Assert.Equal(0f, audio.Trilha.volume, 2);
		Assert.Equal(1f, audio.Report.volume, 2);
		Global.bEffect = false;
		Host.Lines.Clear();
		audio.playAudio("Crash");
		Assert.DoesNotContain(Host.Lines, l => l.StartsWith("[sound]"));
	}

	[Theory]
	[InlineData(5, "saopaulo")]
	[InlineData(6, "brasilia")]
	[InlineData(12, "riodejaneiro")]
	public void Music_ByCity(int id, string clip)
	{
		// Per the rows, ids 5, 6 and 12 pick the clips saopaulo, brasilia and riodejaneiro.
		Race(id: id);
		Assert.Equal(clip, Find<AudioController>("AudioContainer").Trilha.clip.name);
	}

	// ---- scenery
	[Fact]
	public void Scenery_OnLoad_CollidersRiverRivalPickupsShadowsAndEffects()
	{
		Race();
		Freeze(-1);
		Host.Run(1);
		Assert.NotNull(Find<MeshCollider>("Pista"));
		Assert.True(Said("[analytics] /ipad/Gameplay/") && Said("[analytics] /ipad/Gameplay/0"));
		Assert.True(Find<Renderer>("River").material.GetTextureOffset("_MainTex").y > 0.1f);
		Assert.True(Flat(GameObject.Find("Rival").transform.position, new Vector3(10, 0, 80)) < 0.01f);
		Assert.NotNull(GameObject.Find("Rival/1Cap"));
		Assert.Null(GameObject.Find("Rival/2Cap"));
		Assert.Equal(new[] { 0f, 10f, 20f }, Find<ParticleEmitter>("Pickups").particles.Select(p => p.position.z));
		Assert.Null(GameObject.Find("Pickup0"));
		Vector3 kart = Kart(0).transform.position + Vector3.up;
		Assert.True((kart - GameObject.Find("0Container").transform.position).magnitude < 0.05f);
		Assert.True((kart - GameObject.Find("0Hit").transform.position).magnitude < 0.05f);
		Assert.Equal(0.05f, GameObject.Find("0Shadow").transform.position.y, 3);
		Assert.NotNull(GameObject.Find("Smoke"));
		Host.Run(2.1f);
		Assert.Null(GameObject.Find("Smoke"));
	}

	[Fact]
	public void Scenery_AroundTheKart_SpawnerDarkPlaceBridgeFadeAndInputLog()
	{
		TracksManager tm = Race();
		Car car = Kart(0);
		car.currentSpeed = 15;
		car.heading = 90;
		// Reaching the spawner with speed 15 and heading 90, the kart is put back on grid slot 0,
		// stopped, facing -25.
		Put(car, At("Spawner"), At("Spawner").y);
		Host.Step();
		Assert.True(Flat(tm.vLevel[0].vTransform[0].position, car.transform.position) < 0.5f && car.currentSpeed < 1);
		Assert.Equal(0f, Mathf.DeltaAngle(car.heading, -25), 1);

		Freeze(-1);
		Light light = Find<Light>("Light");
		// Only the player's kart dims the light: a rival in the dark place leaves it at 1, the
		// player takes it to 0, and near the bridge it returns to 1.
		Put(Kart(1), At("DarkPlace"));
		Host.Run(0.6f);
		Assert.Equal(1f, light.intensity);
		Put(Kart(1), Open);
		Put(car, At("DarkPlace"));
		Host.Run(0.6f);
		Assert.Equal(0f, light.intensity, 2);
		Put(car, At("Ponte") + new Vector3(0, 0, -2));
		Host.Run(0.6f);
		Assert.Equal(1f, light.intensity, 2);
		Host.Run(1.5f);
		Assert.True(Find<Renderer>("Ponte").material.color.a < 0.7f);

		Scenes.Add<CarInput>(car.gameObject);
		Host.SetAxis("Vertical", 1);
		Host.Step(2);
		Assert.True(Said("[log] 1"));
	}

	// ---- AI kart
	[Fact]
	public void AICar_SteersToItsWaypoint_TakesTheNext_JumpsAndLands()
	{
		Race();
		AICar ai = Find<AICar>("AICar");
		Host.Run(1);
		Assert.True(Mathf.DeltaAngle(0, ai.transform.localEulerAngles.y) < -5);
		int next = ai.currentWaypoint;
		Put(ai, ai.tw.position + new Vector3(5, 0, 0));
		Host.Step();
		Assert.Equal(next + 1, ai.currentWaypoint);
		ai.jump("Mirror");
		float top = 0;
		for (int i = 0; i < 100; i++) {
			Host.Step();
			top = Mathf.Max(top, ai.transform.position.y);
		}
		Assert.True(top > 3.5f);
		Assert.Equal(0.5f, ai.transform.position.y, 2);
		// After a while on the ground, over an edge it starts falling from rest.
		Host.Run(3);
		// After 3 s on the ground and moved over an edge far off the track, it falls from rest, so
		// one frame later it is still above 0.45.
		Put(ai, new Vector3(200, 0, 200));
		Host.Step();
		Assert.True(ai.transform.position.y > 0.45f);
	}

	// ---- report
	[Fact]
	public void Report_SavesStarsOpensTheNextCityAndSendsTheResult()
	{
		// Races one grand prix track to the end, then steps once more so the report runs.
		void RaceOn(string level)
		{
			RaceInfo.level = level;
			TracksManager tm = Race("grandPrix", GameRaces.Instance.GetRace(level).id);
			Freeze(-1);
			Finish(tm);
			Host.Step();
		}
		for (int i = 0; i < 5; i++) PlayerInfo.Instance.SavePistaStars("sp-" + i, 1);
		Global.carName = "Max";
		// sp-5 finished with 8 stars in all: df-0 needs 12 and stays closed.
		RaceOn("sp-5");
		Assert.Equal(3, PlayerInfo.Instance.GetPistaStars("sp-5"));
		Assert.False(GameRaces.Instance.GetRace("sp-5").locked);
		Assert.False(Unlocked("UnlockDF") || Unlocked("All3StarsSP"));
		Assert.True(Said("[panel] ReportScreen"));
		ReportScreen rs = Find<ReportScreen>("ReportScreen");
		Assert.Equal(Utils.FormatTime(RaceInfo.raceTime), rs.txtTime.Text);
		Assert.Equal("1", rs.txtPosition.Text);
		Assert.All(rs.stars, s => Assert.True(s.gameObject.active && s.state == 1));
		Assert.Equal(RaceInfo.raceTime, PlayerPrefs.GetFloat("1_sp-5"));
		Assert.Equal("Max", PlayerPrefs.GetString("1_character"));
		// Replays bring the stars to 16, then a replay of sp-4 to all 18 of the city: df-0 opens.
		for (int i = 0; i < 4; i++) PlayerInfo.Instance.SavePistaStars("sp-" + i, 3);
		RaceOn("sp-4");
		Assert.True(Unlocked("UnlockDF") && Unlocked("All3StarsSP") && !Unlocked("UnlockRJ"));
	}

	[Theory]
	[InlineData("timeTrial", 0, 10f, 0)]
	[InlineData("grandPrix", 3, 200f, 3)]
	[InlineData("grandPrix", 0, 300f, 0)]
	public void Report_KeepsTheBestStars_TimeTrialSavesNone(string mode, int stored, float time, int stars)
	{
		// Rows: a time trial saves no stars and keeps sp-5 locked; in grand prix a stored 3
		// survives a 200 s run, and nothing stored gives 0 after 300 s.
		if (stored > 0) PlayerInfo.Instance.SavePistaStars("sp-5", stored);
		RaceInfo.level = "sp-5";
		TracksManager tm = Race(mode, 5);
		Freeze(-1);
		Pass(tm, 0, 1, 2, 3, 0, 1, 2, 3, 0, 1, 2, 3);
		// Set before the final checkpoint so the finish and the report read this time.
		RaceInfo.raceTime = time;
		Pass(tm, 0);
		Host.Step();
		Assert.Equal(stars, PlayerInfo.Instance.GetPistaStars("sp-5"));
		Assert.Equal(mode == "timeTrial", GameRaces.Instance.GetRace("sp-5").locked);
		Assert.All(Find<ReportScreen>("ReportScreen").stars, s => Assert.Equal(mode == "grandPrix", s.gameObject.active));
	}

	// ---- post
	[Fact]
	public void Post_FillsPublishesOnceAndGoesOnToTheReport()
	{
		// Logged in through Facebook (LoginFB's platform, Home's picture), then to the challenge
		// through "Loading", which sets the platform from the device again.
		Global.platform = "facebook";
		Global.userTextures = new Texture2D(1, 1);
		// Loading sets the platform from the device, so it is no longer facebook; the post panel
		// still comes up instead of the report.
		Host.LoadScene("Loading");
		Assert.NotEqual("facebook", Global.platform);
		TracksManager tm = Race();
		Freeze(-1);
		Finish(tm);
		Host.Step();
		Assert.True(Said("[panel] FacebookPost") && !Said("[panel] ReportScreen"));
		FacebookPost post = Find<FacebookPost>("FacebookPost");
		Assert.Equal(AlertMessages.GetFacebookPost(false), post.txtPost.Text);
		Assert.NotEmpty(post.txtPost.Text);
		post.btnPublicar.SendPointer(POINTER_INFO.INPUT_EVENT.PRESS);
		// A second press while posting makes no second page call.
		post.btnPublicar.SendPointer(POINTER_INFO.INPUT_EVENT.PRESS);
		Assert.Single(Host.PageCalls, c => c.StartsWith("postToFeed("));
		Assert.Equal("Postando no seu mural...", post.txtFeedback.Text);
		GameObject page = GameObject.Find("UPGraph");
		// The page's cancel answer clears the feedback and allows a new post; the OK answer shows
		// Postado, and the report follows within 0.7 s.
		page.SendMessage("SetFBPostToFeeFromJSCancel", "");
		Assert.Equal("", post.txtFeedback.Text);
		post.btnPublicar.SendPointer(POINTER_INFO.INPUT_EVENT.PRESS);
		Assert.Equal(2, Host.PageCalls.Count(c => c.StartsWith("postToFeed(")));
		page.SendMessage("SetFBPostToFeeFromJSOk", "");
		Assert.Equal("Postado", post.txtFeedback.Text);
		Host.Run(0.7f);
		Assert.True(Said("[panel] ReportScreen"));
		Assert.True(PlayerPrefs.HasKey("1_sp-0"));
	}

	[Theory]
	[InlineData("", "ReportScreen")]
	[InlineData("races", "Congratulations")]
	[InlineData("achievements", "Achievements")]
	public void Post_Cancelled_GoesOnToWhatIsDue(string cleared, string panel)
	{
		Global.platform = "facebook";
		TracksManager tm = Race();
		Freeze(-1);
		// EnableRace on indices 0 to 17 clears all 18 races.
		if (cleared == "races") for (int i = 0; i < 18; i++) GameRaces.Instance.EnableRace(i);
		if (cleared == "achievements") foreach (Achievement a in GameAchievements.Instance.achievements) a.Unlock();
		Finish(tm);
		Host.Step();
		Find<FacebookPost>("FacebookPost").btnCancelar.SendPointer(POINTER_INFO.INPUT_EVENT.PRESS);
		Host.Run(0.7f);
		// The last panel is the report, Congratulations or Achievements by row; only the last two
		// play the Achievement sound.
		Assert.Equal("[panel] " + panel, Host.Lines.Last(l => l.StartsWith("[panel]")));
		Assert.Equal(panel != "ReportScreen", Said("[sound] Achievement"));
	}
}
