/*
 * Dims a light to zero while a player-controlled car is inside this trigger, and restores it when
 * the car leaves. Both transitions are 0.45-second iTween value tweens that call
 * UpdateLightIntensity on each step.
 */
using UnityEngine;
using System.Collections;

public class DarkPlace : MonoBehaviour {

	public Light light;
	private float oldIntensity;

	void Start () {
		// The light level at Start is what OnTriggerExit tweens back to, so it must be read before
		// the first exit.
		oldIntensity = light.intensity;
	}

	void OnTriggerEnter (Collider other){
		if(other.name == "0Player" || other.name == "1Player" || other.name == "2Player" || other.name == "3Player" || other.name == "4Player"){
			Car car = other.gameObject.GetComponent<Car>();
			if(car.player){
				// The fade starts from the current intensity, so re-entering during the restore
				// tween dims smoothly from wherever it is.
				Hashtable tweenAllAndCallback_Dictionary = iTween.Hash("from",light.intensity, "to",0.0f, "time", 0.45f, "onupdate", "UpdateLightIntensity");
				iTween.ValueTo(this.gameObject, tweenAllAndCallback_Dictionary);
			}
		}
		
	}
	
	void OnTriggerExit (Collider other){
		if(other.name == "0Player" || other.name == "1Player" || other.name == "2Player" || other.name == "3Player" || other.name == "4Player"){
			Car car = other.gameObject.GetComponent<Car>();
			if(car.player){
				Hashtable tweenAllAndCallback_Dictionary = iTween.Hash("from",0.0f, "to",oldIntensity, "time", 0.45f, "onupdate", "UpdateLightIntensity");
				iTween.ValueTo(this.gameObject, tweenAllAndCallback_Dictionary);
			}
		}
	}
	
	/// <summary>
	/// This is the iTween onupdate target, so its name must match the "onupdate" string in both
	/// hashes.
	/// </summary>
	void UpdateLightIntensity(float newIntensity){
		light.intensity = newIntensity;
	}
	
}
