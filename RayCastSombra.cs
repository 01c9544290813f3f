using UnityEngine;

public class RayCastSombra : MonoBehaviour {
	public Transform target;
	
	public GameObject sombra;
	
	
	void  Update (){
		
		// Follows the target one unit above it. At 60 fps, 10 * deltaTime closes about a sixth of
		// the gap each frame.
		Vector3 newPosition = new Vector3(target.position.x, target.position.y+1, target.position.z);
		
		this.gameObject.transform.position = Vector3.Lerp(this.gameObject.transform.position, newPosition, 10 * Time.deltaTime);
		
		// Rays hit only colliders on layer 8.
		int layerMask = 1 << 8;
		// bit shift the index of the layer (8) to get a bit mask
		
		RaycastHit hit;
		// This would cast rays only against colliders in layer 8.
		
		
		// Does the ray intersect any objects which are in the player layer.
	
		if (Physics.Raycast(this.gameObject.transform.localPosition, this.gameObject.transform.TransformDirection(Vector3.down), out hit, Mathf.Infinity, layerMask))
		{
			sombra.gameObject.transform.position 		= hit.point;
			// Keeps the shadow 0.05 above the hit point instead of exactly on the surface.
			Vector3 aux 								= new Vector3(sombra.gameObject.transform.position.x,sombra.gameObject.transform.position.y+0.05f,sombra.gameObject.transform.position.z);
			sombra.gameObject.transform.position 		= aux;
			
		
			
			// Tilts the shadow to match the slope of the ground it landed on.
			sombra.gameObject.transform.rotation =  Quaternion.FromToRotation(this.gameObject.transform.TransformDirection(Vector3.up), hit.normal);
		}
		
	}
}
