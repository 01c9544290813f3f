using UnityEngine;
using System.Collections;

/// <summary>
/// Loading overlay on "Loading": Show fades it in over time seconds, then raises OnHide, on which
/// SceneManager loads the "Loading" scene.
/// </summary>
public class GUILoading : MonoBehaviour {
	public delegate void Hide();
	public event Hide OnHide;

	public float time = 0.5f;

	public void Show(){
		StartCoroutine(FadeIn());
	}

	IEnumerator FadeIn(){
		renderer.enabled = true;
		for(float t = 0; t < time; t += Time.deltaTime){
			SetAlpha(t / time);
			yield return null;
		}
		SetAlpha(1);
		if(OnHide != null) OnHide();
	}

	void SetAlpha(float alpha){
		Color color = renderer.material.color;
		color.a = alpha;
		renderer.material.color = color;
	}
}
