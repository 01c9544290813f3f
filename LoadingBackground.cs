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
		yield return StartCoroutine(Utils.FadeIn(renderer, time));
		if(OnShow != null) OnShow();
	}
}
