// Stand-in for the EZ GUI library: the controls, text and panel manager the game's menus use,
// driven by pointer events the host sends (SendPointer).
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public struct POINTER_INFO {
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, MOVE_OFF, RELEASE_OFF, DRAG }
	public INPUT_EVENT evt;
	public UIControl targetObj;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public class UIControl : MonoBehaviour {
	public bool controlIsEnabled = true;
	public string methodToInvoke = "";
	public MonoBehaviour scriptWithMethodToInvoke;
	public int state;
	List<EZInputDelegate> inputDelegates = new List<EZInputDelegate>();

	public void AddInputDelegate(EZInputDelegate del) { inputDelegates.Add(del); }
	public void RemoveInputDelegate(EZInputDelegate del) { inputDelegates.Remove(del); }
	/// <summary>
	/// Only stores the number here, while EZ GUI's SetState also switches the control to that
	/// state's look.
	/// </summary>
	public void SetState(int s) { state = s; }

	// The host's entry: one pointer event on this control.
	public void SendPointer(POINTER_INFO.INPUT_EVENT evt) {
		POINTER_INFO ptr = new POINTER_INFO { evt = evt, targetObj = this };
		foreach (EZInputDelegate del in inputDelegates.ToArray()) del(ref ptr);
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP || !controlIsEnabled || scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke)) return;
		for (System.Type t = scriptWithMethodToInvoke.GetType(); t != null; t = t.BaseType) {
			MethodInfo m = t.GetMethod(methodToInvoke, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
			if (m == null) continue;
			if (m.Invoke(scriptWithMethodToInvoke, null) is IEnumerator routine) scriptWithMethodToInvoke.StartCoroutine(routine);
			return;
		}
	}
}

public class UIButton : UIControl {}

public class UIStateToggleBtn : UIControl {
	public string toggleState = "";
	public void SetToggleState(string s) { toggleState = s; }
}

public class SpriteText : MonoBehaviour {
	public string text = "";
	public float maxWidth;
	/// <summary>
	/// Setting Text here only stores the string, while EZ GUI's SpriteText also rebuilds the shown
	/// text.
	/// </summary>
	public string Text { get { return text; } set { text = value; } }
}

public class UIPanelManager : MonoBehaviour {
	/// <summary>
	/// Switches the children on or off at once, with no transition, unlike EZ GUI's BringIn.
	/// </summary>
	public void BringIn(string panelName) {
		for (int i = 0; i < transform.childCount; i++) {
			Transform c = transform.GetChild(i);
			c.gameObject.SetActiveRecursively(c.name == panelName);
		}
		Host.Print("[panel] " + panelName);
	}
}
