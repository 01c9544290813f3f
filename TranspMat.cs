/*
 * Fades this object toward transparent when it sits more than half a unit above the player's car,
 * and back to opaque otherwise. Both changes ease in gradually each frame.
 */
using UnityEngine;

public class TranspMat : MonoBehaviour {
	
	private Transform player;
	
	
	void  Start (){
		// It finds the car by the same number-plus-"Player" naming used elsewhere.
		GameObject p = GameObject.Find(Global.player + "Player");
		player = p.GetComponent<Transform>();
	}
	
	
	void  Update (){
		
		Vector3 relative = transform.InverseTransformDirection(player.position - transform.position);
		
		float diferenca = transform.position.y - player.position.y;
		
		bool bOpaco = (diferenca > 0.5f);
		
		
		if(bOpaco){
			float distance = relative.magnitude;
			// Distance is clamped to 1–10 and divided by 10 for alpha, so a car 4 units away gives
			// 0.4, and 10 or more gives fully opaque.
			float normal = Mathf.Clamp(distance,1,10);
			Color original = new Color(renderer.material.color.r, renderer.material.color.g, 
    							    renderer.material.color.b, (normal/10));
			// Lerping by deltaTime moves only part of the way each frame, so alpha changes
			// smoothly.
			renderer.material.color = Color.Lerp(renderer.material.color, original, 1 * Time.deltaTime);
			
		}
		else{
			Color original = new Color(renderer.material.color.r, renderer.material.color.g, 
    							    renderer.material.color.b, 1);
			renderer.material.color = Color.Lerp(renderer.material.color, original, 1 * Time.deltaTime);
		}
		
	}
}
