/*
 * Hover highlight for a mode button: an input delegate on btn switches flag to state 1 when the
 * pointer moves over it and back to 0 when it moves off.
 */
using UnityEngine;

public class BtnSelectMode : MonoBehaviour {
	
	public UIButton flag;
	public UIButton btn;
	
	// Use this for initialization
	void Start () {
		AddEvents();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void AddEvents(){
		btn.AddInputDelegate(OnInput);
	}
	
	void NoChange(ref POINTER_INFO prt){
		prt.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
	}
	
	void OnInput(ref POINTER_INFO prt){
		if(prt.evt == POINTER_INFO.INPUT_EVENT.MOVE)  flag.SetState(1);
		if(prt.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF) 	flag.SetState(0);
	}
}
