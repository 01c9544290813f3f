using UnityEngine;
using System.Collections;

public class Home : MonoBehaviour {
	public SpriteText txtName;

	/// <summary>
	/// Runs after the Facebook login (UPGraph): shows the player's name and loads the player's
	/// picture into Global.userTextures.
	/// </summary>
	public IEnumerator GetUserInfoCallback(){
		txtName.Text = Global.myName;
		TextureLoader tex = new TextureLoader();
		yield return StartCoroutine(tex.LoadTexture("https://graph.facebook.com/" + Global.myId + "/picture?type=square"));
		Global.userTextures = tex.texture;
	}
}
