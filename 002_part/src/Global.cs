[System.Serializable]
public class Global : UnityEngine.MonoBehaviour {
	
	/// <summary>
	/// Static fields persist across scene loads but are never saved between runs.
	/// </summary>
	public static bool   action		= false;
	public static bool   bAccel		= false;
	public static bool   helpVisited	= false;
	/// <summary>
	/// Read by MouseInputLoading.ChangeScene as the scene to load next.
	/// </summary>
	public static string destScene		= "gui";
	public static bool   bMusic		= true;
	public static bool   bEffect		= true;
	public static string introGA		= "/iPhone/";
	public static string beforeHelp		= "Home";
	public static int    levelActive	= 20;
	public static int    mapForLevel	= 10;
	
	
	public virtual void  Main (){}
}
