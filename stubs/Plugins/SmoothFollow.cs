// Stand-in for Unity's standard SmoothFollow camera script: keeps the camera `distance` behind and
// `height` above its target along the target's heading, looking at it.
using UnityEngine;

public class SmoothFollow : MonoBehaviour {
	public Transform target;
	public float distance = 10f;
	public float height = 5f;

	void LateUpdate() {
		if (!target) return;
		Vector3 back = target.forward;
		back.y = 0;
		transform.position = target.position - back.normalized * distance + Vector3.up * height;
		transform.LookAt(target);
	}
}
