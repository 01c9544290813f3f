/*
 * Singleton that builds the achievement list from the Achievements component under Backend,
 * unlocks entries by name and queues the pop-ups they trigger. UnlockAchievement checks
 * PlayerPrefs, unlocks the entry, and queues its text plus any wallpaper or papertoy message. It
 * then records the unlock on Backend and shows the first queued text. tempAchievementsUnlocked
 * holds pending texts with the shown one at index 0. Each OnHide drops the head and shows the
 * next, and isShowingAlert keeps a new unlock from replacing the current pop-up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameAchievements
{
	/// <summary>
	/// Built on first use of the class, and the constructor calls GameObject.Find, so the first
	/// access must happen in a scene that has Backend and Backend/Achievements.
	/// </summary>
	private static readonly GameAchievements _instance = new GameAchievements();
	public static GameAchievements Instance { get { return _instance; } }
	
	private Backend backend;
	
	private AchievementMessage achievementMessage;
	
	// List of Achievements Objects
	private Achievements achievesHelper;
	
	public ArrayList achievements;
	
	
	public static string FIRST_PLACE_LINK = "FirstPlaceLink";
	public static string FIRST_PLACE_PINK = "FirstPlacePink";
	public static string FIRST_PLACE_MAX = "FirstPlaceMax";
	public static string FIRST_PLACE_CTRL = "FirstPlaceCtrl";
	public static string FIRST_PLACE_DASH = "FirstPlaceDash";
	public static string GOOD_LANDER = "GoodLander";
	public static string RANKING_SP = "RankingSP";
	public static string RANKING_DF = "RankingDF";
	public static string RANKING_RJ = "RankingRJ";
	public static string GLOBAL_RANKING_100 = "GlobalRanking100";
	public static string NO_COLLISION = "NoCollision";
	public static string DRIFT_3_SECS = "Drift3Secs";
	public static string DRIFT_5_SECS = "Drift5Secs";
	public static string DRIFT_7_SECS = "Drift7Secs";
	public static string UNLOCK_DF = "UnlockDF";
	public static string UNLOCK_RJ = "UnlockRJ";
	public static string ALL_3_STARS_SP = "All3StarsSP";
	public static string ALL_3_STARS_DF = "All3StarsDF";
	public static string ALL_3_STARS_RJ = "All3StarsRJ";
	
	private GameAchievements()
	{
		achievements = new ArrayList();
		tempAchievementsUnlocked = new ArrayList();
		
		CreateAchievements();
		
		backend = GameObject.Find("Backend").GetComponent<Backend>();
	}
	
	/// <summary>
	/// Rebuilds the list from the helper's parallel arrays, using each index as the id. names sets
	/// the count, so both description arrays need at least that many entries. Clearing first keeps
	/// repeated calls from duplicating entries.
	/// </summary>
	public void CreateAchievements(){
		
		achievesHelper = GameObject.Find("Backend/Achievements").GetComponent<Achievements>();
		
		
		achievements.Clear();
		
		for(int i = 0;i<achievesHelper.names.Length; i++){
			
			achievements.Add(new Achievement(	i,
												achievesHelper.names[i], 
												achievesHelper.descriptions_en[i],
												achievesHelper.descriptions_pt[i]));			
		}
	}
	
	public void AddAchievement(int id, string name, string descriptionEnglish, string descriptionPortuguese)
	{
		achievements.Add(new Achievement(id, name, descriptionEnglish, descriptionPortuguese));
	}
	
	public void UnlockAchievement(string name)
	{
		// The key is the player ID, an underscore and the name, for example 7_GoodLander; when it
		// already exists, the unlock, queueing and pop-up are all skipped.
		if( !PlayerPrefs.HasKey( PlayerInfo.Instance.ID+"_"+name ) )
		{
			// An unknown name yields GetAchievement's blank placeholder, which is then unlocked
			// and queued like a real one.
			Achievement achieve = GetAchievement(name);
			achieve.Unlock();

			// A pop-up left with its scene is gone, and with it what it still had to show.
			if(!achievementMessage){ tempAchievementsUnlocked.Clear(); isShowingAlert = false; }
			// The achievement's text is queued before its extra reward messages, so pop-ups show in
			// that order.
			tempAchievementsUnlocked.Add(achieve.GetName());
			
			CheckAchievementsExtras(achieve);
			AchievementUnlocked(achieve);
		}
	}
    
    ArrayList tempAchievementsUnlocked;
	
	/// <summary>
	/// Adds the reward message that follows an achievement: a wallpaper for the five first places,
	/// GoodLander and NoCollision, and a papertoy for the three drift times and UnlockDF; other
	/// names add nothing.
	/// </summary>
	void CheckAchievementsExtras(Achievement item)
    {
        switch(item.name)
        {
            case "FirstPlaceLink":
                tempAchievementsUnlocked.Add(AlertMessages.NewWallpaper());
                break;
            case "FirstPlacePink":
                tempAchievementsUnlocked.Add(AlertMessages.NewWallpaper());
                break;
            case "FirstPlaceMax":
                tempAchievementsUnlocked.Add(AlertMessages.NewWallpaper());
                break;
            case "FirstPlaceCtrl":
                tempAchievementsUnlocked.Add(AlertMessages.NewWallpaper());
                break;
            case "FirstPlaceDash":
                tempAchievementsUnlocked.Add(AlertMessages.NewWallpaper());
                break;
            case "GoodLander":
                tempAchievementsUnlocked.Add(AlertMessages.NewWallpaper());
                break;
            case "NoCollision":
                tempAchievementsUnlocked.Add(AlertMessages.NewWallpaper());
                break;

            case "Drift3Secs":
                tempAchievementsUnlocked.Add(AlertMessages.NewPapertoy());
                break;
            case "Drift5Secs":
                tempAchievementsUnlocked.Add(AlertMessages.NewPapertoy());
                break;
            case "Drift7Secs":
                tempAchievementsUnlocked.Add(AlertMessages.NewPapertoy());
                break;
            case "UnlockDF":
                tempAchievementsUnlocked.Add(AlertMessages.NewPapertoy());
                break;
        }
    }
	
	bool isShowingAlert = false;
	
	void AchievementUnlocked(Achievement achievement)
	{
		// Backend is found again on every unlock, then stores the unlock under this player's ID
		// and the achievement's index id.
		backend = GameObject.Find("Backend").GetComponent<Backend>();
		backend.SetLocalAchievement(PlayerInfo.Instance.ID,achievement.id);
		
		
		// Found by path on every unlock, so any scene that unlocks achievements needs
		// BackendMessages/AchievementMessage.
		GameObject go = GameObject.Find("BackendMessages/AchievementMessage");
		achievementMessage = go.GetComponent<AchievementMessage>();
		
		
		// CheckNextAchievement runs when the message hides, dropping the shown item and showing
		// the next. It is subscribed once.
		achievementMessage.OnHide -= CheckNextAchievement;
		achievementMessage.OnHide += CheckNextAchievement;
		
		ShowAlert(achievement.GetName());
	}
	
	/// <summary>
	/// Shows only when no pop-up is up; otherwise the text waits in the queue until
	/// CheckNextAchievement reaches it.
	/// </summary>
	void ShowAlert(string name)
	{
		
		if(!isShowingAlert){
			isShowingAlert = true;
			achievementMessage.Show(name);
		}
	}
	
	/// <summary>
	/// Trace for FirstPlaceLink: the queue is its name and then the wallpaper message. The first
	/// hide removes the name and shows the wallpaper; the second empties the queue and clears
	/// isShowingAlert.
	/// </summary>
	void CheckNextAchievement()
	{
		// REMOVE IT FROM THE ARRAY
		if(tempAchievementsUnlocked.Count > 0) tempAchievementsUnlocked.RemoveAt(0);
		
		// REQUEST NEXT IF THERE IS ONE
		if(tempAchievementsUnlocked.Count > 0)
        {
            // Entries are achievement texts or alert messages; ToString gives the shown text.
            achievementMessage.Show(tempAchievementsUnlocked[0].ToString());
        }
		else isShowingAlert = false;
	}

	
	public Achievement GetAchievement(string name)
	{
		for (int i = 0; i < achievements.Count; i++) {
			Achievement achieve = achievements[i] as Achievement;
			if (name == achieve.name)
				return achieve;
		}
		// A missing name returns a new placeholder with id 1000 named blank, not null, and it is
		// not added to the list.
		return new Achievement(1000,"blank", "blank", "blank");
	}
	
	public ArrayList achievementsList
	{
		get { return achievements; }
	}
	
	/// <summary>
	/// True only on the first call that finds every entry unlocked for this player. The key
	/// ID:achievementCompleted, for example 7:achievementCompleted, is then set to 1, so later
	/// calls return false. With an empty list, a count of 0 meets 0, so it also reports true once.
	/// </summary>
	public bool isAchievementsCleared()
	{
		int count = 0;
		for(int i=0;i<achievements.Count;i++)
		{
			Achievement item = achievements[i] as Achievement;
			if(!item.locked) count++;
		}
		
		if(count>= achievements.Count)
		{
			if(PlayerPrefs.GetInt(PlayerInfo.Instance.ID+":achievementCompleted") == 0)
			{
				PlayerPrefs.SetInt(PlayerInfo.Instance.ID+":achievementCompleted",1);
				return true;
			}
			return false;
		}		
		return false;
	}
}
