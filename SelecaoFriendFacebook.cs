using UnityEngine;
using System.Collections;

/// <summary>
/// Friends panel on "FacebookFriendsPainel": lists the friends through UPGraph, pages on with
/// btnDireita (back to the first page after the last) and starts the challenge race with Play.
/// </summary>
public class SelecaoFriendFacebook : MonoBehaviour {
	public UIButton btnDireita;
	public UPGraph graph;
	private NetMessages messages;

	void Start(){
		messages = GameObject.Find("BackendMessages").GetComponent<NetMessages>();
		btnDireita.AddInputDelegate(BtnDireitaInput);
		// A list already loaded is shown at once, with no callback to hide the message.
		if(!(Global.isFriendWithRecord ? Global.friendsInitialisedWithRecord : Global.friendsInitialised)){
			messages.ShowMessage(AlertMessages.Loading());
		}
		graph.ChangeFriends();
	}

	public void GetFriendsCallback(){
		messages.HideMessage();
	}

	public void GetFriendsCallbackWithRecord(){
		messages.HideMessage();
	}

	void BtnDireitaInput(ref POINTER_INFO ptr){
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS && btnDireita.controlIsEnabled){
			graph.removeFriends();
			ArrayList friends = Global.isFriendWithRecord ? Global.friendsWithRecord : Global.friends;
			graph.page = (graph.page + 1) * 15 < friends.Count ? graph.page + 1 : 0;
			graph.StartCoroutine(graph.montaFriends());
		}
	}

	public void Play(){
		SceneManager.Instance.LoadScene(RaceInfo.city);
	}
}
