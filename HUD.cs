using UnityEngine;
using System.Collections;

/// <summary>
/// The race HUD: counts down to the start (the only place RaceInfo.canRace is set), counts the race
/// time, shows time, lap and position, and brings in the post-race page once the race is finished.
/// </summary>
public class HUD : MonoBehaviour {
	public SpriteText txtTime;
	public SpriteText txtLap;
	public SpriteText txtPosition;
	public UIPanelManager pagesManager;
	public ReportScreen reportScreen;
	public FacebookPost facebookPost;

	private AudioController audioController;
	private bool reportShown;

	void Start () {
		// A new race waits for its own countdown (both flags outlive the previous race).
		RaceInfo.canRace = false;
		RaceInfo.isRacing = false;
		audioController = GameObject.Find("AudioContainer").GetComponent<AudioController>();
		StartCoroutine(Countdown());
	}

	IEnumerator Countdown () {
		// AudioController starts the opening vinheta after 1 s; the countdown vinheta fades it out.
		yield return new WaitForSeconds(2f);
		audioController.playAudio("VinhetaAntesContagem");
		yield return new WaitForSeconds(1f);
		for (int i = 3; i > 0; i--) {
			audioController.playAudio("BeepIntro");
			yield return new WaitForSeconds(1f);
		}
		audioController.playAudio("BeepIntroGo");
		if (Global.bMusic) audioController.fadeTrilha(true);
		RaceInfo.canRace = true;
		GameObject.Find(Global.player + "Player").GetComponent<Car>().playAnimation("RunInicio");
	}

	void Update () {
		if (RaceInfo.isRacing && !RaceInfo.hasFinishedRace) {
			RaceInfo.raceTime += Time.deltaTime;
			txtTime.Text = Utils.FormatTime(RaceInfo.raceTime);
			txtLap.Text = RaceInfo.playerLap + "/" + RaceInfo.totalLaps;
			txtPosition.Text = RaceInfo.playerPosition.ToString();
		}
		if (RaceInfo.hasFinishedRace && !reportShown) {
			reportShown = true;
			// A Facebook player: the platform LoginFB sets, or the picture Home loads after that login,
			// which outlives the pass through "Loading" (it sets the platform from the device again).
			if (Global.platform == "facebook" || Global.userTextures != null) {
				pagesManager.BringIn("FacebookPost");
				facebookPost.Enter();
			} else {
				reportScreen.EnablePistaBeforeReport();
				pagesManager.BringIn("ReportScreen");
				reportScreen.Enter();
			}
		}
	}
}
