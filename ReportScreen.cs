using UnityEngine;

/// <summary>
/// The post-race report: saves the grand prix progress of the track just raced, then shows the
/// result and sends it to the server.
/// </summary>
public class ReportScreen : MonoBehaviour {
	public SpriteText txtTime;
	public SpriteText txtPosition;
	public UIButton[] stars;

	public void EnablePistaBeforeReport () {
		// Time trial saves no stars and opens nothing.
		if (Global.gameModes != "grandPrix") return;
		RaceInfo.UpdateTimes();
		PlayerInfo info = PlayerInfo.Instance;
		// Saving the better of the earned and the stored stars also marks the track finished.
		info.SavePistaStars(RaceInfo.level, Mathf.Max(RaceInfo.GetAchievedStars(), info.GetPistaStars(RaceInfo.level)));
		GameRaces.Instance.EnableRace(RaceInfo.level);

		GameAchievements achievements = GameAchievements.Instance;
		if (IsOpen("df-0")) achievements.UnlockAchievement(GameAchievements.UNLOCK_DF);
		if (IsOpen("rj-0")) achievements.UnlockAchievement(GameAchievements.UNLOCK_RJ);
		// Six tracks a city, three stars each.
		if (info.GetStarsInCity(RaceInfo.city) >= 18) {
			if (RaceInfo.city == "sp") achievements.UnlockAchievement(GameAchievements.ALL_3_STARS_SP);
			if (RaceInfo.city == "df") achievements.UnlockAchievement(GameAchievements.ALL_3_STARS_DF);
			if (RaceInfo.city == "rj") achievements.UnlockAchievement(GameAchievements.ALL_3_STARS_RJ);
		}
	}

	// Open as ItemPista and GameRaces.GetLastRacedRace read it: the previous track finished and the
	// player's stars reaching the track's requirement.
	static bool IsOpen (string name) {
		return GameRaces.Instance.isPreviousEnabled(name) && PlayerInfo.Instance.stars >= GameRaces.Instance.GetRace(name).requirements;
	}

	public void Enter () {
		bool grandPrix = Global.gameModes == "grandPrix";
		int earned = grandPrix ? RaceInfo.GetAchievedStars() : 0;
		txtTime.Text = Utils.FormatTime(RaceInfo.raceTime);
		txtPosition.Text = RaceInfo.playerPosition.ToString();
		for (int i = 0; i < stars.Length; i++) {
			stars[i].gameObject.active = grandPrix;
			stars[i].SetState(i < earned ? 1 : 0);
		}
		// Found here: the page may still be inactive (not started) when it is brought in.
		Backend backend = GameObject.Find("Backend").GetComponent<Backend>();
		backend.SetTime(PlayerInfo.Instance.ID, RaceInfo.level, RaceInfo.raceTime, Global.carName);
		backend.SendAchievements(PlayerInfo.Instance.ID);
	}
}
