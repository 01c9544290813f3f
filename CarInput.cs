using UnityEngine;

public class CarInput : MonoBehaviour 
{
	Car car;
	public HUD hud;
	
	// Use this for initialization
	void Start () 
	{
		car = this.gameObject.GetComponent<Car>();
		
	}
	
	// Update is called once per frame
	void Update () {
		// This runs every frame, so the vertical axis is logged once per frame.
		verifyKeyboard();
	}
	
	void verifyKeyboard(){
		Debug.Log(Input.GetAxis("Vertical"));
	}
}
