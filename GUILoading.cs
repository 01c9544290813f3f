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
		yield return StartCoroutine(Utils.FadeIn(renderer, time));
		if(OnHide != null) OnHide();
	}
}
