using UnityEngine;
using Xunit;

// The game keeps static singletons, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty host, empty player prefs and the game's state of a new run.
public abstract class GameTest
{
	protected GameTest()
	{
		GameOptions.Instance.SetLanguage(GameOptions.LANGUAGE_PORTUGUESE);
		Host.Reset();
		Scenes.RegisterAll();
		PlayerInfo.Instance.ID = 1;
		PlayerInfo.Instance.isLogged = false;
		GameRaces.Instance.CreateGameRaces();
		Global.isOnline = false;
		Global.platform = "ipad";
		Global.gameModes = "timeTrial";
		Global.player = 0;
		LoadingInfo.nextScene = null;
		Global.userTextures = null;
		RaceInfo.canRace = RaceInfo.isRacing = RaceInfo.hasFinishedRace = false;
		RaceInfo.raceTime = 0;
	}
}
