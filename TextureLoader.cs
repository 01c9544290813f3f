/*
 * Downloads an image from a URL in a coroutine and exposes a 1x1 clear texture until it arrives.
 */
using UnityEngine;
using System.Collections;

public class TextureLoader {

	public Texture2D texture;
	
	public bool loaded;
	
	public Coroutine complete;
	
	public IEnumerator LoadTexture ( string url ) {
		texture = new Texture2D(1, 1);
		texture.SetPixel(0, 0, Color.clear);
		texture.Apply();
		yield return 0;
		WWW www = new WWW(url);
		yield return www;
		// On error the clear texture stays; loaded is set in both cases.
		if (www.error != null) {
			Debug.Log(www.error);
		}
		else {
			texture = www.texture;
		}
		loaded = true;
	}
}
