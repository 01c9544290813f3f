/*
 * Scrolls the main texture vertically by one full texture every eight seconds.
 */
using UnityEngine;

public class TextureAnimMar : MonoBehaviour {
	
	private float timer = 0;
	
	void  Update (){
		timer += Time.deltaTime / 8;
		gameObject.renderer.material.SetTextureOffset("_MainTex", new Vector2(1,timer));
	}
}
