using UnityEngine;

/// <summary>
/// One track. It stays locked until the player has finished it (PlayerInfo.SavePistaStars writes
/// "<player ID>:<name>:locked" = 1).
/// </summary>
public class RaceVO {
	public int id;
	public string name;
	public int requirements;
	public string city;
	public bool locked;

	public RaceVO(int id, string name, int requirements, string city){
		this.id = id;
		this.name = name;
		this.requirements = requirements;
		this.city = city;
		locked = PlayerPrefs.GetInt(PlayerInfo.Instance.ID + ":" + name + ":locked") != 1;
	}
}
