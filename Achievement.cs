using UnityEngine;

/// <summary>
/// Unlocked when PlayerPrefs has "<player ID>_<name>", the key GameAchievements.UnlockAchievement tests.
/// </summary>
public class Achievement {
	public int id;
	public string name;
	private string descriptionEnglish;
	private string descriptionPortuguese;

	public Achievement(int id, string name, string descriptionEnglish, string descriptionPortuguese){
		this.id = id;
		this.name = name;
		this.descriptionEnglish = descriptionEnglish;
		this.descriptionPortuguese = descriptionPortuguese;
	}

	public bool locked {
		get { return !PlayerPrefs.HasKey(PlayerInfo.Instance.ID + "_" + name); }
	}

	public void Unlock(){
		PlayerPrefs.SetInt(PlayerInfo.Instance.ID + "_" + name, 1);
	}

	// The pop-up text: the description in the current language.
	public string GetName(){
		return GameOptions.Instance.Language == GameOptions.LANGUAGE_PORTUGUESE ? descriptionPortuguese : descriptionEnglish;
	}
}
