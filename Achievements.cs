/*
 * Holds parallel arrays of achievement names, English and Portuguese descriptions, and locks.
 */
using UnityEngine;

public class Achievements : MonoBehaviour {
	
	public string[] names;
	public string[] descriptions_en;
	public string[] descriptions_pt;
	public string[] locks;
	
}
