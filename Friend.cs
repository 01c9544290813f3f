/*
 * Property bag for a friend's uid, name and picture string.
 */
using UnityEngine;

public class Friend {
	public Friend(){
		
	}
	
	public string uid {
		get;
		set;
	}
	
	public string name {
		get;
		set;
	}
	
	public string pic {
		get;
		set;
	}
}
