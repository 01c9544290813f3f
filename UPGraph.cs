/*
 * Bridges the game and the page's JavaScript. It calls page functions through
 * Application.ExternalCall and gets results back through the SetFB... methods, which are called by
 * name; in the editor it sends itself a fixed reply instead. It logs the user in with the backend,
 * posts race messages for FacebookPost, and loads either the plain friends list or the friends
 * with a record on the current level. Both lists are kept in Global, and montaFriends lays out the
 * 15 entries of the current page as buttons whose LoadFacebookAvatar components fetch the avatars.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UPGraph : MonoBehaviour {

	public SpriteText debug;
	
	/// <summary>
	/// Set once the user's data has arrived from the page.
	/// </summary>
	public bool initialised = false;
	
	private Backend backend;
	private Home home;
	private SelecaoFriendFacebook selecaoFriendFacebook;
	
	//UPFRIEND
	public int page;
	public GameObject FriendPrefab;
	private GameObject ContainerFriends;
	
	public SpriteText txtVazio;
	public SpriteText txtPaginacao;
	
	public FacebookPost facebookPost;
	
	public string UserFBID = string.Empty;
	
	private int friendButtonWidth = 25;
	private int friendButtonHeight = 25;
	
	public static UPGraph instance = null;
	
	void Awake(){
		backend = GameObject.Find("Backend").GetComponent<Backend>();
		// These objects exist only in the "gui" scene; in other scenes home, selecaoFriendFacebook
		// and ContainerFriends stay null.
		if(Application.loadedLevelName == "gui"){
			home = GameObject.Find("Home").GetComponent<Home>();
			selecaoFriendFacebook = GameObject.Find("FacebookFriendsPainel").GetComponent<SelecaoFriendFacebook>();
			txtVazio = GameObject.Find("FeedbackVazio").GetComponent<SpriteText>();
			ContainerFriends = GameObject.Find("ContainerFriends");
		}
		// The first UPGraph to wake becomes the shared instance, and later ones leave it
		// unchanged.
		if(instance == null){
			instance = this;
		}
	}
	
	public void InitialiseGraph () {
		Application.ExternalCall("getUserInfo");
		
		if(Application.isEditor){
			// Fixed reply in the page's format: id, name, picture URL and sex, separated by '%'.
			gameObject.SendMessage("SetFBUserDataFromJS", "100000000001%Test User%https://graph.facebook.com/100000000001/picture?type=large%male");
		}
	}
	
	public void SetFBUserDataFromJS(string data) {
		// Four '%' fields are expected; the picture URL at index 2 is not read.
		string[] result = data.Split ('%');
		
		UserFBID = result[0];
		Global.myId = UserFBID;
		Global.myName = result[1];
		Global.mySexo = result[3];
		
		initialised = true;
		// Subscribes before calling LoginFB so the reply is caught; the handler unsubscribes
		// itself.
		backend.OnSetFriends += HandleBackendOnLoginFB;
		backend.LoginFB(UserFBID, Global.myName);
	}
	
	public void FacebookPost(string message){
		Debug.Log("FacebookPost");
		debug.text = debug.text + "FacebookPost\n ";
		// The message needs a '#': the part before it and the part after it become the first two
		// postToFeed arguments, and without one messageResult[1] throws.
		string[] messageResult = message.Split ('#');
		string imgIcone = string.Empty;
		// Integer Random.Range leaves out its upper bound, so ico is 0, 1 or 2 and each icon is
		// equally likely.
		int ico = Random.Range(0,3);
		if(ico == 0){
			imgIcone = "icon1.png";
		}else if(ico == 1){
			imgIcone = "icon2.png";
		}else{
			imgIcone = "icon3.png";
		}
		Application.ExternalCall("postToFeed", messageResult[0], messageResult[1], imgIcone);
		debug.text = debug.text + "postToFeed\n ";
		if( Application.isEditor ){
			// In the editor the post is confirmed at once, which reaches
			// FacebookPost.FacebookPostCallbackOk.
			gameObject.SendMessage("SetFBPostToFeeFromJSOk", string.Empty);
		}
	}
	
	public void SetFBPostToFeeFromJSOk(string data) {
		Debug.Log("SetFBPostToFeeFromJSOk");
		debug.text = debug.text + "SetFBPostToFeeFromJSOk\n ";
		facebookPost.FacebookPostCallbackOk();
	}
	
	public void SetFBPostToFeeFromJSCancel(string data) {
		debug.text = debug.text + "SetFBPostToFeeFromJSCancel\n ";
		Debug.Log("SetFBPostToFeeFromJSCancel");
		facebookPost.FacebookPostCallbackCancel();
	}
	
	public void SetFBFriendsWhoPlayFromJS(string data) {
		// Friends who play arrive in the same JSON shape as the full list and replace it.
		SetFBFriendsFromJS(data);
	}
	
	public void SetFBFriendsWhoPlayUidOnlyFromJS(string data) {
		Global.friendsWhoPlay = data;
	}
	
	private void HandleBackendOnLoginFB(IDictionary data){
		backend.OnSetFriends -= HandleBackendOnLoginFB;
		Debug.Log("callback loginfb!!!!!!!!!!!!");
		StartCoroutine(home.GetUserInfoCallback());
	}
	
	public void ChangeFriendsFacebook(){
		backend.OnGetFriends += GetFriendsFacebookCallback;
		backend.GetFriendsFacebook(RaceInfo.level);
	}
	
	public void ChangeFriends(){		
		Debug.Log ("ChangeFriends getRecord?:"+Global.isFriendWithRecord+" "+Global.friendsInitialised+" "+Global.friendsInitialisedWithRecord);
		// Runs before page is reset, so the buttons destroyed are those of the page on screen.
		removeFriends();
		page = 0;
		
		// Uses the cached list if it is already loaded, otherwise requests it. More than 15
		// friends means more than one page, so the right arrow is enabled.
		if(Global.isFriendWithRecord){
			if(Global.friendsInitialisedWithRecord){
				if(Global.friendsWithRecord.Count > 15){
					selecaoFriendFacebook.btnDireita.gameObject.renderer.active = true;
					selecaoFriendFacebook.btnDireita.controlIsEnabled = true;
				}
				
				StartCoroutine(montaFriends());
			}else{
				ChangeFriendsFacebook();
			}
		}else{
			if(Global.friendsInitialised){
				if(Global.friends.Count > 15){
					selecaoFriendFacebook.btnDireita.gameObject.renderer.active = true;
					selecaoFriendFacebook.btnDireita.controlIsEnabled = true;
				}
				
				StartCoroutine(montaFriends());
			}else{
				GetFriends();
			}
		}
	}
	
	public void GetFriends(){
		removeFriends();
		// Only the first call asks the page for friends, and SetFBFriendsFromJS renders the reply;
		// later calls render the cached list from page 0.
		if(!Global.friendsInitialised){
			Application.ExternalCall("getFriends");

			if(Application.isEditor){
				gameObject.SendMessage("SetFBFriendsFromJS", "{\"data\":[{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"},{\"uid\":\"100000000002\",\"name\":\"Test Friend A\"},{\"uid\":\"100000000003\",\"name\":\"Test Friend B\"}]}");
			}				
		}else{
			page = 0;
			if(Global.friends.Count > 15){
				selecaoFriendFacebook.btnDireita.gameObject.renderer.active = true;
				selecaoFriendFacebook.btnDireita.controlIsEnabled = true;
			}
			
			StartCoroutine(montaFriends());
		}
	}

	private void GetFriendsFacebookCallback(List<object> list){
		backend.OnGetFriends -= GetFriendsFacebookCallback;

		ArrayList localFriends = new ArrayList();
		// Copies the backend's List<object> into an ArrayList, the type Global.friendsWithRecord
		// holds.
		for (int i = 0; i < list.Count; ++i) {
			localFriends.Add(list[i]);
		}

		Global.friendsWithRecord = localFriends;
		Global.friendsInitialisedWithRecord = true;
		if(Global.friendsWithRecord.Count > 15){
			selecaoFriendFacebook.btnDireita.gameObject.renderer.active = true;
			selecaoFriendFacebook.btnDireita.controlIsEnabled = true;
		}
		selecaoFriendFacebook.GetFriendsCallbackWithRecord();
		
		StartCoroutine(montaFriends());
	}
	
	public void SetFBFriendsFromJS(string data) {
		IDictionary<string, object> result = JSON.ParseJSON(data);
		
		// The reply is an object whose "data" array holds one dictionary per friend, with uid and
		// name.
		Global.friends = result["data"] as ArrayList;
		
		//ordena amigos por nome
		int i = 0;
		
		if(Global.friends.Count > 0){
			IDictionary dictSort = new Dictionary<string, object>();
			ArrayList arraySort = new ArrayList();
			i = 0;
			for (i=0;i<Global.friends.Count;++i){
				IDictionary<string, object> item = Global.friends[i] as IDictionary<string, object>;
				// Maps each name to the indices of its entries, in order, and collects the names. A
				// name seen twice has both entries, each sorted slot for it taking the next one.
				if(!dictSort.Contains(item["name"])) dictSort[item["name"]] = new Queue();
				((Queue)dictSort[item["name"]]).Enqueue(i);
				arraySort.Add(item["name"]);
			}
			// ArrayList.Sort orders the name strings with the default comparer.
			arraySort.Sort();
			ArrayList newArraySort = new ArrayList();
			i = 0;
			for (i=0;i<arraySort.Count;++i){
				int idx = (int)((Queue)dictSort[arraySort[i]]).Dequeue();
				newArraySort.Add(Global.friends[idx]);
			}
			Global.friends = newArraySort;
		}
		
		Global.friendsInitialised = true;

		selecaoFriendFacebook.GetFriendsCallback();
		if(Global.friends.Count > 15){
			selecaoFriendFacebook.btnDireita.gameObject.renderer.active = true;
			selecaoFriendFacebook.btnDireita.controlIsEnabled = true;
		}
		
		StartCoroutine(montaFriends());
	}
	
    public IEnumerator montaFriends () {
		
		yield return new WaitForSeconds( 0.3f);
		ArrayList localFriends;
		
		if(Global.isFriendWithRecord){
			localFriends = Global.friendsWithRecord;
		}else{
			localFriends = Global.friends;
		}
		
		// Shows page over pages: with 31 friends on page index 1 it reads "2/3", because 31/15f is
		// about 2.07 and rounds up to 3.
		txtPaginacao.Text = ""+(page+1)+"/"+Mathf.Ceil(localFriends.Count/15f);
		
		if(localFriends.Count <= 0){
			if(GameOptions.Instance.Language == GameOptions.LANGUAGE_PORTUGUESE){
				txtVazio.Text = "Nenhum amigo encontrado!";
			}else{
				txtVazio.Text = "No friends found!";
			}
			txtPaginacao.Text = string.Empty;
		}else{
			// Slot numbers start at page*15 and cover 15 cells in 3 rows of 5, so page 1 fills
			// slots 15 to 29. Each button is named friendPrefab plus its slot, so later calls can
			// reuse or remove it.
			int slot = this.page * 15;
			int titleYOffset = 0;
			//monta friends
			for(int tr = 0;tr<3;tr++){
				float titleXOffset = 0f;
				for(int td=0;td<5;td++){
					GameObject friendPrefab = GameObject.Find("friendPrefab"+slot);
					if(slot < localFriends.Count){
						IDictionary item = localFriends[slot] as IDictionary;
						string id = "" + item["uid"];
						string name = "" + item["name"];
						string tempo = string.Empty;	
						
						if(Global.isFriendWithRecord){
							tempo = "" + item["time"];
						}
						
						if(friendPrefab == null){
							friendPrefab = Instantiate(FriendPrefab.gameObject, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
							friendPrefab.name = "friendPrefab"+slot;
							friendPrefab.transform.parent = ContainerFriends.transform;
							// Position is set only when the button is created. The column step is
							// 25 plus 21.1 and the row step is 25 plus 27, so column 2 of row 1
							// sits at (92.2, -52, -4).
							friendPrefab.transform.localPosition = new Vector3((td*friendButtonWidth) + titleXOffset, -(titleYOffset + (tr * friendButtonHeight)), -4);
						}
						LoadFacebookAvatar avatar = friendPrefab.GetComponentInChildren<LoadFacebookAvatar>(); 
						
						// The slot number is passed as the list index that
						// LoadFacebookAvatar.mSelect uses to read this friend back.
						StartCoroutine(avatar.renderFriendButton (id, name, slot, tempo) );
					}else{
						// Slots past the end of the list lose any button left from a longer list.
						if(friendPrefab != null){
							Destroy(friendPrefab.gameObject);
						}
					}
						
					slot++;
					titleXOffset += 21.1f;
				}
				titleYOffset += 27;
			}
		}
    }
	
	public void removeFriends(){
		// Removes the 15 buttons named for the current page.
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
}
