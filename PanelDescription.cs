/*
 * Shows a track's three star target times, plus the player's time, best time and ranking. Start
 * fills the player fields from RaceInfo and PlayerInfo, and UpdateData sets the star times. While
 * the panel is active, Update hides the star times in time trial and shows them in grand prix on
 * every frame.
 */
using UnityEngine;

public class PanelDescription : MonoBehaviour {
	
	public SpriteText firstStar;
	public SpriteText secondStar;
	public SpriteText thirdStar;
	
	public SpriteText playerTime;
	public SpriteText playerBestTime;
	public SpriteText rankingPosition;
	
	public GameObject stars;
	
	private int[] requiredTimes;
	
	// Use this for initialization
	void Start () {
		requiredTimes = new int[3];
		SetTimes();
	}
	
	// Update is called once per frame
	void Update () {
		
		// Other mode values leave the star times as they are.
		if(Global.gameModes == "timeTrial" && this.gameObject.active) {
			
			HideRequiredTimes();
		}
		
		if(Global.gameModes == "grandPrix" && this.gameObject.active) {
			
			ShowRequiredTimes();
		}
	}
	
	/// <summary>
	/// Reads indexes 0 to 2, so the array needs at least three entries.
	/// </summary>
	public void UpdateData(int[] times){
		firstStar.Text = Utils.FormatTime(times[0]);
		secondStar.Text = Utils.FormatTime(times[1]);
		thirdStar.Text = Utils.FormatTime(times[2]);

	}
	
	void SetTimes(){
		playerTime.Text = Utils.FormatTime(RaceInfo.raceTime);
		playerBestTime.Text = Utils.FormatTime(PlayerInfo.Instance.GetBestTime());
		rankingPosition.Text = PlayerInfo.Instance.GetPlayerPosition().ToString();
	}
	
	void HideRequiredTimes(){
		firstStar.renderer.enabled = false;
		secondStar.renderer.enabled = false;
		thirdStar.renderer.enabled = false;
	}
	
	void ShowRequiredTimes(){
		firstStar.renderer.enabled = true;
		secondStar.renderer.enabled = true;
		thirdStar.renderer.enabled = true;		
	}
}
