/*
 * On any trigger entry, it moves the car to the spawn point for the current track direction and
 * rotates it via a RotateCarTo message.
 */
using UnityEngine;

public class Spawner : MonoBehaviour {
	public GameObject car;
	public Transform spawnNormal;
	public Transform spawnMirror;
	
	private float heading;

    void  OnTriggerEnter (Collider other){
		if(Global.trackDirection == "normal"){
			heading = spawnNormal.localEulerAngles.y;
			car.transform.position = spawnNormal.position;
		}
		if(Global.trackDirection == "mirror"){
			heading = spawnMirror.localEulerAngles.y;
			car.transform.position = spawnMirror.position;
		}
		// If the direction is neither value, the previous heading is reused and the position is
		// left unchanged.
		car.SendMessage("RotateCarTo",heading);
	}
}
