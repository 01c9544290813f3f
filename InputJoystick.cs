using UnityEngine;

/// <summary>
/// On-screen touch stick: position (-1..1 per axis) follows a touch inside the circle of radius
/// pixels around center (screen pixels), and is zero when it is not touched.
/// </summary>
public class InputJoystick : MonoBehaviour {
	public Vector2 center = new Vector2(100, 100);
	public float radius = 80f;
	public Vector2 position;

	void Update(){
		position = Vector2.zero;
		if(Input.touchCount > 0){
			Vector2 offset = (Input.GetTouch(0).position - center) / radius;
			if(offset.magnitude <= 1) position = offset;
		}
	}
}
