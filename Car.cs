using UnityEngine;

/// <summary>
/// The kart on each "0Player".."4Player" object, moved by its CharacterController. heading is where
/// it points and direction where it travels (degrees around Y); direction lags behind heading, and
/// past SKIDMARK_THRESHOLD of that lag the player's kart drifts.
/// </summary>
public class Car : MonoBehaviour {
	public bool player;
	public float currentSpeed;
	public float MAX_SPEED = 20f;
	public float MAX_SPEED_TURBO = 30f;
	public float ACCELERATION = 1f;
	public float FRICTION = 1f;
	public float STEER = 90f;
	public float GRIP = 3f;
	public float gravity = 20f;
	public float jumpSpeed = 8f;
	public float SKIDMARK_THRESHOLD = 20f;
	public float WAYPOINT_RADIUS = 10f;

	public bool grounded, jumping, goodLanding, accelerating, bTurbo;
	public bool bSkidMarks = true;
	public int countWaypoint;
	public float distNextWay;
	public float heading, direction, directionLatency, incrementSteer, headingNPC;

	public GameObject waypointContainer;
	public InputJoystick moveJoystick;
	public Brushmarks brushmarks;
	public Transform skidE, skidD;

	private Transform[] waypoints;
	private int nextWaypoint = 1;
	private float verticalSpeed, forwardSpeed, driftTime;
	private int lastSkidE = -1, lastSkidD = -1;
	private CharacterController controller;
	private AudioController audioController;

	void Start () {
		controller = GetComponent<CharacterController>();
		audioController = GameObject.Find("AudioContainer").GetComponent<AudioController>();
		// As AICar takes them: index 0 is the container itself, so the waypoints run from 1.
		waypoints = waypointContainer.GetComponentsInChildren<Transform>();
		// Ready for RaceControl's first step, which takes the starting position without a cue:
		// the rivals of a time trial out of the ranking (as Update leaves them), the others placed.
		if (name.IndexOf("" + Global.player) == -1 && Global.gameModes != "grandPrix") countWaypoint = -1;
		else if (waypoints.Length > 1) FollowWaypoints();
	}

	void Update () {
		// In time trial the rivals stay on the grid, out of the ranking.
		if (!player && Global.gameModes != "grandPrix") {
			countWaypoint = -1;
			return;
		}
		float dt = Time.deltaTime;
		if (waypoints.Length > 1) FollowWaypoints();

		bool driving = RaceInfo.isRacing && !RaceInfo.hasFinishedRace;
		float steer = 0f;
		accelerating = false;
		if (driving) {
			if (!player) {
				steer = Mathf.Clamp(headingNPC / 30f, -1f, 1f);
			} else if (GameInfo.INPUT_TYPE == INPUT_TYPE.ACCELEROMETER) {
				steer = Mathf.Clamp(Input.acceleration.x, -1f, 1f);
			} else if (GameInfo.INPUT_TYPE == INPUT_TYPE.TOUCH) {
				steer = moveJoystick.position.x;
			} else {
				steer = Input.GetAxis("Horizontal");
			}
			accelerating = !player || Global.autoAceleration || Input.GetAxis("Vertical") > 0;
		}
		incrementSteer = steer * STEER * dt;
		heading += incrementSteer;
		direction = Mathf.Lerp(direction, heading, GRIP * dt);
		directionLatency = heading - direction;

		// Accelerating eases toward MAX_SPEED, from below or (after a turbo) from above.
		currentSpeed = Mathf.Lerp(currentSpeed, accelerating ? MAX_SPEED : 0f, (accelerating ? ACCELERATION : FRICTION) * dt);
		if (bTurbo && currentSpeed < MAX_SPEED + 0.5f) {
			bTurbo = false;
			playAnimation("TurboFim");
		}

		float rad = direction * Mathf.Deg2Rad;
		Vector3 move = new Vector3(Mathf.Sin(rad), 0f, Mathf.Cos(rad)) * (currentSpeed + forwardSpeed);
		move.y = verticalSpeed;
		CollisionFlags flags = controller.Move(move * dt);
		grounded = (flags & CollisionFlags.CollidedBelow) != 0;
		Vector3 euler = transform.localEulerAngles;
		euler.y = heading;
		transform.localEulerAngles = euler;

		// As AICar, gravity brings the kart down and drains the ramp's forward boost.
		if (grounded && verticalSpeed < 0f) {
			verticalSpeed = -1f;
			if (jumping) Land();
		} else {
			verticalSpeed -= gravity * dt;
		}
		forwardSpeed = Mathf.Max(0f, forwardSpeed - gravity * dt);

		Drift(player && driving && grounded && Mathf.Abs(directionLatency) > SKIDMARK_THRESHOLD, dt);
	}

	void FollowWaypoints () {
		Transform next = waypoints[nextWaypoint];
		Transform prev = waypoints[nextWaypoint > 1 ? nextWaypoint - 1 : waypoints.Length - 1];
		Vector3 to = Flat(next.position - transform.position);
		// Passed when near it or already beyond it on the way from the previous one.
		if (to.magnitude < WAYPOINT_RADIUS || Vector3.Dot(to, Flat(next.position - prev.position)) < 0f) {
			countWaypoint++;
			nextWaypoint = nextWaypoint % (waypoints.Length - 1) + 1;
			to = Flat(waypoints[nextWaypoint].position - transform.position);
		}
		// The distance to the waypoint that countWaypoint now points at, as RaceControl ranks by both.
		distNextWay = to.magnitude;
		headingNPC = Mathf.DeltaAngle(heading, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
	}

	static Vector3 Flat (Vector3 v) {
		v.y = 0f;
		return v;
	}

	void Drift (bool drifting, float dt) {
		if (!drifting) {
			driftTime = 0f;
			lastSkidE = lastSkidD = -1;
			return;
		}
		driftTime += dt;
		string[] drifts = { GameAchievements.DRIFT_3_SECS, GameAchievements.DRIFT_5_SECS, GameAchievements.DRIFT_7_SECS };
		for (int i = 0; i < drifts.Length; i++) {
			float secs = 3 + 2 * i;
			if (driftTime >= secs && driftTime - dt < secs) {
				GameAchievements.Instance.UnlockAchievement(drifts[i]);
			}
		}
		if (bSkidMarks) {
			lastSkidE = brushmarks.AddSkidMark(skidE.position, Vector3.up, 1f, lastSkidE);
			lastSkidD = brushmarks.AddSkidMark(skidD.position, Vector3.up, 1f, lastSkidD);
			brushmarks.UpdateMesh();
		}
	}

	public void jump (string colliderName) {
		if (grounded) {
			// As AICar: ramps with Mirror in their name launch harder.
			if (colliderName.IndexOf("Mirror") != -1) {
				verticalSpeed = jumpSpeed + 5;
				forwardSpeed = jumpSpeed + 10;
			} else {
				verticalSpeed = jumpSpeed;
				forwardSpeed = jumpSpeed + 5;
			}
			jumping = true;
			grounded = false;
			goodLanding = true;
			playAnimation("Salto");
			if (player) {
				audioController.playAudio("Jump");
				audioController.playAudio("BulletTime");
			}
		}
	}

	void Land () {
		jumping = false;
		if (!player) return;
		audioController.playAudio("BulletTimeOut");
		audioController.playAudio("HitFloor");
		// No wall touched in the air (LateralCollider clears goodLanding): a turbo.
		if (goodLanding) {
			GameAchievements.Instance.UnlockAchievement(GameAchievements.GOOD_LANDER);
			bTurbo = true;
			currentSpeed = MAX_SPEED_TURBO;
		}
	}

	public void playAnimation (string anim) {
		GetComponent<AnimationChar>().playAnim(anim);
	}

	// Sent by Spawner after a respawn.
	public void RotateCarTo (float newHeading) {
		heading = direction = newHeading;
		currentSpeed = 0f;
	}
}
