/*
 * Static game-wide state read and written across scenes: settings, the chosen character, race mode
 * and direction, and social and score data. SetPlayerChar and LoadQuickRace are the only logic
 * here, and both write into these fields or into RaceInfo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class Global {
	public static string device = "ipad";
	
	public static bool isOnline;
	public static bool isLogged;
	public static bool isPaused;
	public static bool hasCrashed;
	public static bool alreadyWelcome;
	public static bool helpVisited;
	/// <summary>
	/// Index of the player's car, used to index car arrays and to find the GameObject named with
	/// this number and "Player".
	/// </summary>
	public static int player;
	public static bool action;
	public static bool bAccel;

	public static string platform = "ipad";
	public static string destScene = "gui";

	public static string camefrom = string.Empty;
	
	public static bool bMusic = true;
	public static bool bEffect = true;
	public static bool autoAceleration = true;

	public static string beforeHelp = "Home";
	
	public static string playerNickname = "guest";
	public static int levelActive = 20;
	public static int mapForLevel = 10;
	/// <summary>
	/// Compared with "grandPrix" in TracksManager to choose between a full grid and a lone
	/// time-trial car.
	/// </summary>
	public static string gameModes = "timeTrial";
	/// <summary>
	/// Spawner checks this for "normal" or "mirror".
	/// </summary>
	public static string trackDirection = "normal";

	public static string firstGuiPage;
	public static string carName = string.Empty;
	public static string introGA = "/android/";
	public static bool helpToPlay = false;
	public static bool aleradySawTheHelp = false;
	public static bool aleradySawLogin = false;
	public static int aleradySawLoginCurrentStateBtn = 0;
	public static bool canCheckGlobalTop100Achieve = false;

	public static ArrayList friends;

	public static ArrayList friendsWithRecord;
	public static bool isFriendWithRecord;

	public static bool friendsInitialised = false; 
	public static bool friendsInitialisedWithRecord = false; 
	public static string friendsInitialisedModoJogo = "";

	public static string friendsWhoPlay = "";

	public static IDictionary textures;

	public static bool desafiouAlguem = false;

	public static Texture2D userTextures;
	public static int points;
	public static int position;
	public static int numberPlayers;
	public static Texture2D friendTexture;

	public static string myId = "1000000001";
	public static string myName = "Sample Player";
	public static string mySexo = "male";
	public static string friendId = "";
	public static string friendName = "";
	public static string friendTime = "";
	public static string friendSexo = "male";
	public static string friendCity = "";

	public static string HASH_SALT_PHRASE = "YOUR_HASH_SALT";

	private static Dictionary<string, int> bh;

	/// <summary>
	/// Maps a character key to its car name and car index. For example, "pink" sets "Pink" and 1.
	/// "ctrl" gets 3 and "dash" gets 4, which matches the order of the achievement checks in
	/// TracksManager. An unknown key resets player to 0 but leaves carName unchanged.
	/// </summary>
	public static void SetPlayerChar(string charName) {
		switch(charName){
			case "link":{
				carName = "Link237";
				player = 0;
			}
			break;
			case "pink":{
				carName = "Pink";
				player = 1;
			}
			break;
			case "max":{
				carName = "Max";
				player = 2;
			}
			break;
			case "dash":{
				carName = "Dash";
				player = 4;
			}
			break;
			case "ctrl":{
				carName = "CTRL";
				player = 3;
			}
			break;
			default:{
				player = 0;
			}
			break;
		}
	}
	
	/// <summary>
	/// Sets up a grand-prix rerun of the last raced race with the "link" character. It copies that
	/// race's city, name and id into RaceInfo before calling UpdateTimes, which runs last.
	/// </summary>
	public static void LoadQuickRace() {
		RaceVO raceVO = GameRaces.Instance.GetLastRacedRace();
		SetPlayerChar("link");
		RaceInfo.city 	= raceVO.city;
		RaceInfo.level 	= raceVO.name;
		RaceInfo.ID 	= raceVO.id;
		Global.gameModes = "grandPrix";
		RaceInfo.UpdateTimes();
	}
}
