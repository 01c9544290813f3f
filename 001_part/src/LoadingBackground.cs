using UnityEngine;
using System.Collections;

/// <summary>
/// Backdrop on "LoadingBackground" drawn over the menu pages while they change: Enter fades it in
/// over time seconds, then raises OnShow.
/// </summary>
public class LoadingBackground : MonoBehaviour {
	public delegate void Show();
	public event Show OnShow;

	public void Enter(float time){
		StartCoroutine(FadeIn(time));
	}

	IEnumerator FadeIn(float time){
		renderer.enabled = true;
		for(float t = 0; t < time; t += Time.deltaTime){
			SetAlpha(t / time);
			yield return null;
		}
		SetAlpha(1);
		if(OnShow != null) OnShow();
	}

	void SetAlpha(float alpha){
		Color color = renderer.material.color;
		color.a = alpha;
		renderer.material.color = color;
	}
}
