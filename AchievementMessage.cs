using UnityEngine;

/// <summary>
/// Achievement pop-up on "BackendMessages/AchievementMessage": Show puts the text up for
/// duration seconds, then hides it and raises OnHide.
/// </summary>
public class AchievementMessage : MonoBehaviour {
	public delegate void Hide();
	public event Hide OnHide;

	public SpriteText text;
	public float duration = 3f;
	private float hideTime = -1;

	public void Show(string message){
		text.Text = message;
		text.renderer.enabled = true;
		hideTime = Time.time + duration;
	}

	void Update(){
		if(hideTime < 0 || Time.time < hideTime) return;
		hideTime = -1;
		text.renderer.enabled = false;
		if(OnHide != null) OnHide();
	}
}
