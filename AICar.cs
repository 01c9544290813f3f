/*
 * Drives a computer-controlled car along a loop of waypoints. Start collects the waypoints once;
 * each Update steers toward the current waypoint, then moves the CharacterController by cruise
 * speed plus any jump boost and vertical speed, and applies gravity. jump() starts a jump only
 * while grounded, and the jump flag clears after landing close to the shadow hit point.
 */
using UnityEngine;

public class AICar : MonoBehaviour {
	public Transform sombraTransform, sombraHit;
	public float currentSpeed;

	public GameObject waypointContainer;
	public Transform[] waypoints;
	public int currentWaypoint;
	

	private float inputSteer;
	
	public Transform tw;	
	
	public float MAX_SPEED = 5;
	private float ACCELERATION = 0.6f;

	private float forwardSpeed;
	public float jumpSpeed = 8.0f;
	private float verticalSpeed = 0.0f;
	public float gravity = 20.0f;
	private bool grounded = false;
	private bool canLand = false;
	private bool jumping = false;
	
	// Use this for initialization
	void Start () {
		GetWaypoints();
	}
	
	public void jump(string colliderName){
		if (grounded == true){

			// A collider whose name contains "Mirror" gives a stronger jump: with jumpSpeed 8 that
			// is 13 up and 18 forward, against 8 and 13 otherwise.
			if(colliderName.IndexOf("Mirror") != -1){
				verticalSpeed = jumpSpeed + 5;
				forwardSpeed = jumpSpeed + 10;
			}else{
				verticalSpeed = jumpSpeed;
				forwardSpeed = jumpSpeed + 5;
			}
			jumping = true;
			grounded = false;
			canLand = true;
		}
		
	}
	
	void Update () {

		NavigateTowardsWaypoint();
		
		CharacterController controller = GetComponent(typeof(CharacterController)) as CharacterController;
		
		Vector3 eulerCar = this.transform.localEulerAngles;
		eulerCar.y += inputSteer;
		this.transform.localEulerAngles = eulerCar;
		
		Vector3 newDirection = this.transform.TransformDirection (Vector3.forward);
		Vector3 newPosition = newDirection*currentSpeed + newDirection*forwardSpeed + new  Vector3 (0, verticalSpeed, 0); 
		newPosition = newPosition * Time.deltaTime;
        CollisionFlags flags = controller.Move(newPosition);
        grounded = ((flags&CollisionFlags.CollidedBelow) != 0);
        // On the ground the fall starts again from rest.
        if(grounded && verticalSpeed < 0) verticalSpeed = 0;
		eulerCar = sombraTransform.localEulerAngles;
		eulerCar.y = this.transform.localEulerAngles.y;
		sombraTransform.localEulerAngles = eulerCar;
		verticalSpeed -= gravity *  Time.deltaTime;
		
		// The forward boost decays at the gravity rate, so a boost of 13 is gone after 0.65 s at
		// gravity 20.
		if(forwardSpeed > 0){
			this.forwardSpeed -= gravity * Time.deltaTime;
		}
		if(forwardSpeed < 0){
			this.forwardSpeed = 0;
		}
		// Eases toward MAX_SPEED, closing 0.6 × deltaTime of the remaining gap each frame.
		currentSpeed = Mathf.Lerp( currentSpeed, MAX_SPEED, ACCELERATION * Time.deltaTime );
		
		
		if(!jumping && canLand){
			canLand = false;
			float t = Random.Range(-1f,1f); 
		}
		
		if( grounded && jumping){
			// Clears the jump only when the car is less than 1 unit above the shadow hit point.
			if (this.transform.position.y - sombraHit.position.y < 1){
				jumping = false;
			}
	        }
	}
	
	public void GetWaypoints() {
		// GetComponentsInChildren also returns the container's own transform first, so it is
		// waypoint 0.
		this.waypoints = waypointContainer.GetComponentsInChildren<Transform>();
	}
	
	public void NavigateTowardsWaypoint() {
		int waypointLength = this.waypoints.Length;
		
		tw = this.waypoints[currentWaypoint];
		
		Vector3 relativePos = this.transform.InverseTransformPoint(new Vector3(tw.position.x, this.transform.position.y, tw.position.z));
		
		// Turn is the sideways share of the direction to the target times three times MAX_SPEED: a
		// target straight to the right with MAX_SPEED 5 gives 15 degrees per second.
		this.inputSteer = relativePos.x / relativePos.magnitude * (MAX_SPEED * 3) * Time.deltaTime;
	
		
		// Within 10 units the next waypoint is chosen, wrapping to 0 after the last.
		if(relativePos.magnitude < 10){
			this.currentWaypoint++;
			if (currentWaypoint >= waypointLength) {
				this.currentWaypoint = 0;
			} 
		}
	}
}
