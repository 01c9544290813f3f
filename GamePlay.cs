/*
 * Static game-state flags for started and paused, readable anywhere.
 */
using UnityEngine;

public class GamePlay {


	public static bool initiated= false; 
	public static bool paused = false;
}
