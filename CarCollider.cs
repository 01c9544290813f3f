/*
 * Jump trigger: when a car named 0Player to 4Player enters, it calls that car's jump with this
 * object's name, which sets jump strength.
 */
using UnityEngine;

public class CarCollider : MonoBehaviour {
	Car car;
	// Use this for initialization
	void Start () {
	
	}
	
    private void OnTriggerEnter(Collider collInfo)
    {
		GameObject a = GameObject.Find(collInfo.name);
		car = a.GetComponent<Car>();
	
		if(collInfo.name == "0Player" || collInfo.name == "1Player" || collInfo.name == "2Player" || collInfo.name == "3Player" || collInfo.name == "4Player")
			car.jump(this.gameObject.name);	
			
    }
}
