/*
 * Holds the selected input type, defaulting to accelerometer, and the three string values it uses.
 */
using UnityEngine;

public class GameInfo
{
	public static string INPUT_TYPE = "accelerometer";
}

public static class INPUT_TYPE
{
	public static string TOUCH = "touch";
	public static string MOUSE = "mouse";
	public static string ACCELEROMETER = "accelerometer";
}
