using UnityEngine;

/// <summary>
/// Backend messages on "BackendMessages". A message stays up until HideMessage, unless shown with
/// autoHide, which hides it after duration seconds.
/// </summary>
public class NetMessages : MonoBehaviour {
	public SpriteText text;
	public float duration = 3f;
	private float hideTime = -1;

	public void ShowMessage(string message, bool autoHide = false){
		text.Text = message;
		text.renderer.enabled = true;
		hideTime = autoHide ? Time.time + duration : -1;
	}

	public void ShowConnectMessage(){
		if(GameOptions.Instance.Language == GameOptions.LANGUAGE_PORTUGUESE){
			ShowMessage("É preciso estar conectado à internet.", true);
		}else{
			ShowMessage("You need an internet connection.", true);
		}
	}

	public void HideMessage(){
		hideTime = -1;
		text.renderer.enabled = false;
	}

	void Update(){
		if(hideTime >= 0 && Time.time >= hideTime) HideMessage();
	}
}
