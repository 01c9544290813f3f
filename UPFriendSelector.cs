/*
 * Keeps a callback target for friend listing and clears one page of friend buttons; the component
 * starts disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UPFriendSelector : MonoBehaviour {
	
	public SpriteText debug;
    public UPGraph graph;
	public GameObject FriendPrefab;
	public GameObject ContainerFriends;
	
    private bool initialised;
    private UPGraphCall friendCall;
    private Component callbackComponent;
    private string callbackMethod;
	public int page;
	
	private int friendButtonWidth = 50;
	private int friendButtonHeight = 50;
    
    public void Start () {
		if(graph == null) {
    		graph = GetComponent<UPGraph>();
		}
		initialised = false;
		// Turning enabled off stops Unity from calling this component's Update.
		enabled = false;
    }
	
	public IEnumerator ListFriends ( Component component, string method ) {
		return ListFriends(component, method, false, string.Empty);
	}
	
	public IEnumerator ListFriends ( Component component, string method, bool appUsers ) {
		return ListFriends(component, method, appUsers, string.Empty);
	}
		
    /// <summary>
    /// Only records the callback component and method name, then finishes after one frame.
    /// </summary>
    public IEnumerator ListFriends ( Component component, string method,  bool appUsers, string idList ) {
		callbackComponent = component;
		callbackMethod = method;
       yield return null;
    }
	
	/// <summary>
	/// Destroys the 15 buttons of the current page by name; page 2 covers friendPrefab30 through
	/// friendPrefab44.
	/// </summary>
	public void removeFriends(){
		int slot = this.page * 15;
		for(int tr = 0; tr < 3; tr++){
			for(int td = 0; td < 5; td++){
				GameObject destroyObj = GameObject.Find("friendPrefab"+slot);
				if(destroyObj != null){
					Destroy(destroyObj);
				}
				slot++;
			}
		}
	}

    public void montaFriends(){
    }
}
