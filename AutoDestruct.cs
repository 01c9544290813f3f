/*
 * Destroys its own GameObject lifespan seconds after the component wakes.
 */
using UnityEngine;

public class AutoDestruct : MonoBehaviour {

	public float lifespan;
	
	void Awake(){
		GameObject.Destroy(this.gameObject, lifespan);
	}
}
