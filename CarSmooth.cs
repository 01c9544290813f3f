/*
 * Smoothly moves this object toward a target raised by one unit, using the jump target whenever
 * objCollider is not "pista". It also drops a shadow object onto the surface below and tilts it to
 * match the surface.
 */
using UnityEngine;

public class CarSmooth : MonoBehaviour {
	public Transform target;
	public Transform targetSalto;
	public Transform character;
	public GameObject sombra;
	
	private Vector3 auxVector3;
	
	public string objCollider = "pista";

	// Update is called once per frame
	void Update () {
		Vector3 targetTransform;
		if(objCollider != "pista"){
			targetTransform = new Vector3(targetSalto.position.x, targetSalto.position.y+1, targetSalto.position.z);
			this.transform.position = Vector3.Lerp(transform.position, targetTransform, 10* Time.deltaTime);
			// While jumping the rotation is copied at once instead of blended.
			character.transform.rotation = targetSalto.rotation;
		}else{
			targetTransform = new Vector3(target.position.x, target.position.y+1, target.position.z);
			this.transform.position = Vector3.Lerp(transform.position, targetTransform, 10* Time.deltaTime);
			character.transform.rotation = Quaternion.Lerp(character.transform.rotation, target.rotation, 5*Time.deltaTime);
		}
		// The mask lets the ray hit layer 8 only.
		int layerMask = 1 << 8;
RaycastHit hit;
		if (Physics.Raycast (this.transform.localPosition, this.transform.TransformDirection(Vector3.down), out hit, Mathf.Infinity, layerMask))
		{
			sombra.gameObject.transform.position = hit.point;
			// Lifted 0.05 above the hit point so it sits just over the ground surface.
			Vector3 targetSombra = new Vector3(sombra.gameObject.transform.position.x, sombra.gameObject.transform.position.y + 0.05f, sombra.gameObject.transform.position.z);
			sombra.gameObject.transform.position = targetSombra;
			sombra.gameObject.transform.rotation = Quaternion.FromToRotation(this.transform.TransformDirection(Vector3.up), hit.normal);
		}	
	}
}
