/// <summary>
/// Serializable Unity component whose Main method does nothing.
/// </summary>
[System.Serializable]
public class IntroGUI : UnityEngine.MonoBehaviour {
	
	public virtual void  Main (){}
}
