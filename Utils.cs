/*
 * Static UI helpers: a race-time formatter, renderer toggles for a whole object tree, and a
 * coroutine fading a material's alpha from 0 to 1.
 */
using UnityEngine;
using System.Collections;

public class Utils {
	/// <summary>
	/// Minutes:seconds.hundredths, so 100 gives "01:40.00".
	/// </summary>
	public static string FormatTime(float seconds){
		// Rounding to whole hundredths before splitting keeps the parts consistent: 59.999 becomes
		// 6000, printed "01:00.00", not "00:60.00".
		int hundredths = Mathf.RoundToInt(seconds * 100);
		return string.Format("{0:00}:{1:00}.{2:00}", hundredths / 6000, hundredths / 100 % 60, hundredths % 100);
	}

	public static void HideObject(GameObject go){
		SetRenderers(go, false);
	}

	public static void ShowObject(GameObject go){
		SetRenderers(go, true);
	}

	// Fades the renderer's material in over time seconds (LoadingBackground, GUILoading).
	public static IEnumerator FadeIn(Renderer renderer, float time){
		renderer.enabled = true;
		for(float t = 0; t < time; t += Time.deltaTime){
			SetAlpha(renderer, t / time);
			yield return null;
		}
		// The loop can stop just below 1, or not run when time is 0 or less.
		SetAlpha(renderer, 1);
	}

	static void SetAlpha(Renderer renderer, float alpha){
		Color color = renderer.material.color;
		color.a = alpha;
		renderer.material.color = color;
	}

	// The object's renderers and its children's.
	static void SetRenderers(GameObject go, bool enabled){
		foreach(Renderer r in go.GetComponentsInChildren<Renderer>()){
			r.enabled = enabled;
		}
	}
}
