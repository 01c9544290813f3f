/*
 * Watches a car's trigger contacts. Side walls slow the car and spoil its landing while touched,
 * and entering one while grounded plays the crash animation and sound for a player car.
 * Checkpoints go to tracksManager. For the car matching Global.player, camera-collider contact
 * swaps bridge materials to the transparent version and raises the follow camera.
 */
using UnityEngine;

public class LateralCollider : MonoBehaviour {
	
	public Car car;
	public AnimationChar animChar;
	public SmoothFollow sf;
	public TracksManager tracksManager;
	
	private Material ponte;
	private Material ponteTransp;
	
	private GameObject[] ponteObj;
	
	private bool bTransp;
	
	private bool bCameraCollider;
	
	private AudioController audioController;
	
	// Use this for initialization
	void Start () {
		GameObject audioContainer = GameObject.Find("AudioContainer");
        this.audioController = audioContainer.GetComponent("AudioController") as AudioController;
		
		ponteObj = GameObject.FindGameObjectsWithTag("ponte");
		// ponte ends as the material of the last tagged object found.
		foreach(GameObject p in ponteObj)
			ponte = p.renderer.material;
		
		// ponteObj now holds the "ponteTransp" objects, and these are the ones whose material
		// FixedUpdate swaps.
		ponteObj = GameObject.FindGameObjectsWithTag("ponteTransp");
		foreach(GameObject p in ponteObj)
			ponteTransp = p.renderer.material;
		
		Global.hasCrashed = false;
	}
	
	void OnTriggerStay (Collider collInfo) {
		if(collInfo.name == "coli lateral1" || collInfo.name == "coli lateral2" || collInfo.name == "coli lateral3" || collInfo.name == "colisaolateral" || collInfo.name == "coli_lateral1"  || collInfo.name == "coli_lateral2" || collInfo.name == "coli_lateral3")
		{
			// Slows the car toward zero at three times its friction rate while touching the wall.
			car.currentSpeed = Mathf.Lerp(car.currentSpeed, 0, car.FRICTION * 3 * Time.deltaTime);
			car.goodLanding = false;
		}if(collInfo.name.IndexOf("CameraCollider") != -1 && this.car.gameObject.name.IndexOf(""+Global.player) != -1)
		{	
			// Set after each physics step with contact and cleared in FixedUpdate, so it stays
			// true only while contact lasts.
			bCameraCollider = true;
		}
	}
	
	void FixedUpdate(){
		if(this.car.gameObject.name.IndexOf(""+Global.player) != -1){
			if(bCameraCollider){
				// Eases the camera height to 2 while blocked, and back to 1.12 otherwise.
				sf.height = Mathf.Lerp(sf.height, 2, 1f * Time.deltaTime);
				
				if(!bTransp){
					// bTransp ensures materials are swapped only when the state changes, not every
					// step.
					bTransp = true;
					
					foreach(GameObject p in ponteObj)
						p.renderer.material = ponteTransp;
				
				}
				
			}else{
				if(bTransp){
					bTransp = false;
					
					foreach(GameObject p in ponteObj)
						p.renderer.material = ponte;
				}
				
				sf.height = Mathf.Lerp(sf.height, 1.12f, 1f * Time.deltaTime);
			}
			
			bCameraCollider = false;
		}
		
		
		
	}
	
	void OnTriggerEnter (Collider collInfo) {
		if(collInfo.name.IndexOf("checkpoint") != -1 && car.player == true){	
				tracksManager.Check(collInfo.name);
		}else if(collInfo.name == "coli lateral1" || collInfo.name == "coli lateral2" || collInfo.name == "coli lateral3" || collInfo.name == "colisaolateral" || collInfo.name == "coli_lateral1"  || collInfo.name == "coli_lateral2" || collInfo.name == "coli_lateral3")
		{
			if(car.grounded && car.player == true){
				animChar.playAnim("BatidaDireita");
				Global.hasCrashed = true;
				
				if(car.player == true)
					audioController.playAudio("Crash");
			}
				
		}
	}
}
