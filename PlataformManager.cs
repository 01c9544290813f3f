using UnityEngine;

public class PlataformManager : MonoBehaviour
{
    public delegate void ChangeDelegate ();
    public event ChangeDelegate OnChange;
	public bool IsHD;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	/// <summary>
	/// Raises OnChange for all subscribers. With no subscribers it does nothing.
	/// </summary>
	public void DispatchChange ()
    {
        if (OnChange != null)
        {
            OnChange ();
        }
	}
}
