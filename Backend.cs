/*
 * Connects the game to a web backend: each public call builds a WWWForm, stores its result handler
 * in a shared callback field, then starts a coroutine that posts to url plus a script name and
 * waits for the reply or the timeout. RetrieveData hands a parsed JSON object to the handler;
 * GetData and GetDataAllData hand a parsed JSON list, and GetData also checks ranking achievements
 * first. A failed or timed-out request turns Global.isOnline and PlayerInfo.Instance.isLogged off.
 * Best track times and achievement flags are kept in PlayerPrefs keyed by user id, and a
 * successful non-Facebook login re-sends every stored time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System;

public class Backend : MonoBehaviour {
	
	/// <summary>
	/// Set by Login or LoginFB and read by LoginResult, which saves it as the player's nickname
	/// only when the server reports status 1.
	/// </summary>
	private string loggedUserNickname;

	/// <summary>
	/// Compared in SetTime with how many track times are stored; that loop checks 18 keys (three
	/// prefixes, indexes 0 to 5), so only values from 0 to 18 can match and trigger the global-time
	/// upload.
	/// </summary>
	public int totalTracks;
	
	public int loggedUserId;

	public Achievements achievements;

	/// <summary>
	/// Best stored time per track, indexed by the number after the dash in the track name, so
	/// "df-4" writes dfTimes[4]; each array needs room for every index SetTime receives.
	/// </summary>
	public float[] spTimes;
	public float[] dfTimes;
	public float[] rjTimes;
	/// <summary>
	/// Sum of all stored best track times, refreshed from the "_global" key at the end of each
	/// SetTime.
	/// </summary>
	public float globalTimes;

	/// <summary>
	/// Seconds, as counted by timer, that a request coroutine waits before treating the request as
	/// failed.
	/// </summary>
	public float timeout = 10f;
	public string url = "http://backend.example/link237/";
	/// <summary>
	/// One timer for all requests: FixedUpdate adds to it while canRollTimer is true and zeroes it
	/// otherwise, and each coroutine clears canRollTimer and resets timer to 0 when it finishes.
	/// </summary>
	private float timer = 0;
	private bool canRollTimer = false;
	public NetMessages messages;
	
	/// <summary>
	/// Counters for the times UpdatePlayerDataOnLogin re-sends and the OnSetTime replies
	/// HandleOnSetTime has seen; OnUpdatePlayerData fires when the second reaches the first.
	/// </summary>
	private int totalPlayerTracks = 0;
	private int currentTrackSeted = 0;

	/// <summary>
	/// Wires the private handlers that Connect and SendEmail route replies to; Awake runs once per
	/// component, so the += on OnPrivateSendEmail adds CheckSendEmail only once.
	/// </summary>
	void Awake(){
		OnPrivateConnect = CheckConnectionResult;
		OnPrivateSendEmail += CheckSendEmail;
	}

	/// <summary>
	/// Most methods use messages without a null check, so they need Start to have found the
	/// "BackendMessages" object; Connect is the only method that checks it first.
	/// </summary>
	void Start () {
		GameObject msgObject = GameObject.Find("BackendMessages");
		messages = msgObject.GetComponent<NetMessages>();
	}
	
	/// <summary>
	/// List replies (rankings, times, friends) use GetDataDelegate; single-object replies use
	/// RetrieveDataDelegate.
	/// </summary>
	public delegate void GetDataDelegate(List<object> data);
	public delegate void RetrieveDataDelegate(IDictionary data);
	
	public event GetDataDelegate OnGetGlobalRanking;
	public event GetDataDelegate OnGetRanking;
	public event GetDataDelegate OnGetAllTimes;
	public event GetDataDelegate OnGetReportTimes;
	public event RetrieveDataDelegate OnRetrieveData;
	public event RetrieveDataDelegate OnLogin;
	public event RetrieveDataDelegate OnSetTime;
	public event RetrieveDataDelegate OnConnect;
	public event RetrieveDataDelegate OnSendEmail;
	public event RetrieveDataDelegate OnSendAchievements;
	public event RetrieveDataDelegate OnSendUdid;
	public event RetrieveDataDelegate OnSetFriends;

	public event GetDataDelegate OnGetFriends;

	/// <summary>
	/// Hold the handler for the next request; each request method overwrites them with = rather
	/// than +=, and the coroutine copies the value when it starts.
	/// </summary>
	private event GetDataDelegate RankingCallbackEvent;
	private event GetDataDelegate AllTimesCallbackEvent;

	private event RetrieveDataDelegate RetrieveDataCallback;

	private event RetrieveDataDelegate OnPrivateConnect;
	private event RetrieveDataDelegate OnPrivateLogin;
	private event RetrieveDataDelegate OnPrivateSendEmail;

	public event RetrieveDataDelegate OnUpdatePlayerData;

	/// <summary>
	/// Inside FixedUpdate, Time.deltaTime returns the fixed step, so timer grows by that step per
	/// physics tick.
	/// </summary>
	void FixedUpdate(){
		if(canRollTimer){
			timer += Time.deltaTime;
		} else {
			timer = 0;
		}
	}

	/// <summary>
	/// The "_hasSendUdid" flag is keyed by the current player ID and set only after a successful
	/// send, so a failed send is tried again on the next call.
	/// </summary>
	public void SendUdid () {
		if(!PlayerPrefs.HasKey(PlayerInfo.Instance.ID + "_hasSendUdid")){
			string udid = SystemInfo.deviceUniqueIdentifier;
			WWWForm form = new WWWForm();
			
			form.AddField("udid", udid);
			
			StartCoroutine("SendHideUdid", new object[] {
				form
			});
		} else {
			Debug.Log("Ja mandou UDID antes.");
		}
	}

	/// <summary>
	/// The reply goes to CheckConnectionResult through OnPrivateConnect, which sets Global.isOnline
	/// from the status field and then raises OnConnect.
	/// </summary>
	public void Connect(){
		if(messages){
			messages.ShowMessage(AlertMessages.Connecting());
		}
		
		string script = "CheckConnection.aspx";
		
		WWWForm form = new WWWForm();
		
		form.AddField("none","none");

		// Copies OnPrivateConnect's current handlers into the shared slot; RetrieveData reads this
		// slot as soon as StartCoroutine runs it up to its first yield.
		RetrieveDataCallback = OnPrivateConnect;

		StartCoroutine("RetrieveData", new object[] {
			form, 
			script
		});
	}

	/// <summary>
	/// Needs Global.isOnline, unlike LoginFB, which posts without checking it.
	/// </summary>
	public void Login(string nickname){
		if(Global.isOnline){
			messages.ShowMessage(AlertMessages.Loading());
			
			string script = "LoginIos2.aspx";
			
			string udid = SystemInfo.deviceUniqueIdentifier;

			string platform = Global.platform;

			WWWForm form = new WWWForm();
			
			form.AddField("ios_udid", udid);
			form.AddField("nickname", nickname);
			form.AddField("platform", platform);
			
			loggedUserNickname = nickname;
			
			// Assigned rather than added so repeated logins never stack LoginResult, which also
			// removes itself when it runs.
			OnPrivateLogin = LoginResult;

			RetrieveDataCallback = OnPrivateLogin;

			StartCoroutine("RetrieveData", new object[] {
				form,
				script
			});
		} else {
			messages.ShowConnectMessage();
			Debug.Log("Eh preciso estar conectado para efetuar o login.");
		}
	}

	public void LoginFB(string fbUid, string name){
		// LoginResult checks this value to choose SetFBFriends over re-sending stored track times
		// after a successful login.
		Global.platform = "facebook";

		string script = "LoginFB.aspx";

		string platform = Global.platform;

		WWWForm form = new WWWForm();

		form.AddField("fb_uid", fbUid);
		form.AddField("name", name);
		form.AddField("platform", platform);
		
		loggedUserNickname = name;
		
		OnPrivateLogin = LoginResult;
		
		RetrieveDataCallback = OnPrivateLogin;
		
		StartCoroutine("RetrieveData", new object[] {
			form,
			script
		});
	}

	/// <summary>
	/// No online or login check; the reply goes through GetData, so it is also checked for ranking
	/// achievements before OnGetFriends receives it.
	/// </summary>
	public void GetFriendsFacebook(string level){
		Debug.Log("GetFriendsFacebook");
		string script = "FBTrackFriends.aspx";

		WWWForm form = new WWWForm();

		form.AddField("id", PlayerInfo.Instance.ID);
		form.AddField("track", level);
		
		RankingCallbackEvent = OnGetFriends;

		StartCoroutine("GetData", new object[]{
			form,
			script
		});
	}

	/// <summary>
	/// Called from LoginResult for Facebook logins with the new id and Global.friendsWhoPlay.
	/// </summary>
	void SetFBFriends (int userId, string fbFriends) {
		string script = "SetFriends.aspx";
		
		WWWForm form = new WWWForm();
		
		form.AddField("uid", userId);
		form.AddField("fb_friends", fbFriends);

		// SetFriendsResult removes itself when the reply arrives, so each call adds it for one
		// reply; the assignment below copies external OnSetFriends subscribers too.
		OnSetFriends += SetFriendsResult;
		
		RetrieveDataCallback = OnSetFriends;

		StartCoroutine("RetrieveData", new object[]{
			form,
			script
		});
	}

	/// <summary>
	/// Posts the same friends form as SetFBFriends but as its own coroutine: parameters[0] is the
	/// user id and parameters[1] the friends text, both sent via ToString, with no timeout and no
	/// callback.
	/// </summary>
	public IEnumerator SetFBFriendsDirect(object[] parameters) {
		string script = "SetFriends.aspx";

		WWWForm form = new WWWForm();

		form.AddField("uid", parameters[0].ToString());
		form.AddField("fb_friends", parameters[1].ToString());
		
		WWW www = new WWW(url + script, form);
		
		// Yielding the WWW makes Unity resume the coroutine when the download ends, so the loop
		// body normally runs once.
		while(!www.isDone){
			yield return www;
		}
		
		if(www.isDone && string.IsNullOrEmpty(www.error)){
			
		} else {
			Debug.Log("Erro de conexao: " + www.error + " :" + timer);
			messages.ShowConnectMessage();
			yield break;
		}
	}
		


	/// <summary>
	/// Falls back to the locally saved player id, or creates id 0 when none is saved, and marks the
	/// session offline and logged out.
	/// </summary>
	public void OfflineMode(){
		Global.isOnline = false;
		PlayerInfo.Instance.isLogged = false;
		
		if(!PlayerPrefs.HasKey("player")){
			PlayerPrefs.SetInt("player", 0);
			PlayerInfo.Instance.ID = 0;
			PlayerPrefs.Save();
		} else {
			PlayerInfo.Instance.ID = PlayerPrefs.GetInt("player");
			
			if(PlayerPrefs.HasKey("nickname")){
				// CheckConnectionResult marks the player logged in whenever this key exists, so
				// deleting it keeps a later successful Connect from doing that.
				PlayerPrefs.DeleteKey("nickname");
				PlayerPrefs.Save();
			}
		}
		
		Debug.Log("Modo offline ativado.");
	}

	/// <summary>
	/// The reply reaches CheckSendEmail via OnPrivateSendEmail, which shows the success or error
	/// alert before raising OnSendEmail.
	/// </summary>
	public void SendEmail(string email, int pdfId, int languageId){
		string script = "EmailSender.aspx";
		if(Global.isOnline && PlayerInfo.Instance.isLogged){
			messages.ShowMessage(AlertMessages.Sending());
			
			WWWForm form = new WWWForm();
			
			form.AddField("email", email);
			form.AddField ("pdf_id", pdfId);
			form.AddField("language_id", languageId);
			
			RetrieveDataCallback = OnPrivateSendEmail;

			StartCoroutine("RetrieveData", new object[] {
				form, 
				script
			});
		} else {
			messages.ShowConnectMessage();
			Debug.Log("Eh preciso estar conectado para enviar o email.");
		}
	}
	
	void CheckSendEmail(IDictionary data){
		string success = data["status"].ToString();
		// The status is compared as text, so only a value printing as "1" counts as sent.
		if(success == "1"){
			messages.ShowMessage(AlertMessages.EmailSent(), true);
		} else {
			messages.ShowMessage(AlertMessages.EmailSentError(), true);
		}
		
		if(OnSendEmail != null){
			OnSendEmail(data);
		}
	}

	/// <summary>
	/// Posts to the same TrackRanking script as GetRanking but delivers the list to
	/// OnGetReportTimes subscribers instead.
	/// </summary>
	public void GetReportTimes(int userId, string trackName){
		
		messages.ShowMessage(AlertMessages.Loading());
		
		string script = "TrackRanking.aspx";
		
		if(Global.isOnline && PlayerInfo.Instance.isLogged){
			WWWForm form = new WWWForm();
			
			form.AddField("id", userId);
			form.AddField ("track", trackName);
			
			RankingCallbackEvent = OnGetReportTimes;

			StartCoroutine("GetData",new object[]{
				form,
				script
			});
		} else {
			messages.ShowConnectMessage();
		}
	}

	/// <summary>
	/// Encodes the time's text as Base64 and, at the sixth character, inserts one of three random
	/// three-character markers before it. If time prints as "12.5", Base64 gives "MTIuNQ==" and the
	/// result is "MTIuN=0kQ==", "MTIuN=0hQ==" or "MTIuN=0jQ==". A time text of three characters or
	/// fewer, such as "5", encodes to only four characters, so no marker is added.
	/// </summary>
	string ConvertToBase64(float time){
		byte[] encbuff = System.Text.Encoding.ASCII.GetBytes(time.ToString());
		string time64 = Convert.ToBase64String(encbuff);
		
		string finalTime = string.Empty;	
		
		int count = 0;
		
		foreach(char c in time64){
			count += 1;
			
			if(count == 6){
				// Random.Range with int arguments excludes the upper bound, so randomLetter is 0,
				// 1 or 2 and exactly one branch runs.
				int randomLetter = UnityEngine.Random.Range(0, 3);
				if(randomLetter == 0){
					finalTime = finalTime + "=0k" + c;
				}
				if(randomLetter == 1){
					finalTime = finalTime + "=0h" + c;
				}
				if(randomLetter == 2){
					finalTime = finalTime + "=0j" + c;
				}
			} else {
				finalTime += c;
			}
		}	
		
		return finalTime;	
	}

	/// <summary>
	/// Records a race locally, then uploads it. trackName must look like "sp-3": the part before
	/// the dash picks the times array and the part after it, parsed as an int, is the index.
	/// </summary>
	public void SetTime(
		int userId,
		string trackName,
		float raceTime,
		string character
		){
		messages.ShowMessage(AlertMessages.Loading());

		string achieveTrack = trackName.Split('-')[0];
		int subTrack = Convert.ToInt32(trackName.Split('-')[1]);
		
		float globalTime;

		// Keeps the lowest time per user and track; with 40.0 stored and raceTime 42.5 the stored
		// value stays 40.0.
		if(!PlayerPrefs.HasKey(userId.ToString() + "_" + trackName)){
			PlayerPrefs.SetFloat(userId.ToString() + "_" + trackName, raceTime);
		} else {
			if(PlayerPrefs.GetFloat(userId.ToString() + "_" + trackName) > raceTime){
				PlayerPrefs.SetFloat(userId.ToString() + "_" + trackName, raceTime);
			}
		}
		
		PlayerPrefs.SetString(userId + "_character", character);

		PlayerPrefs.Save();

		string[] levels = new string[3];
		levels[0] = "sp";
		levels[1] = "df";
		levels[2] = "rj";

		int totalTracksDone = 0;
		
		globalTime = 0;
		
		// Recomputes the global total from scratch over sp, df and rj indexes 0 to 5, counting
		// each stored time once.
		for(int i = 0; i < levels.Length; i++){
			for(int b = 0; b < 6; b++){
				if(PlayerPrefs.HasKey(userId + "_" + levels[i] + "-" + b)){
					globalTime += PlayerPrefs.GetFloat(userId + "_" + levels[i] + "-" + b);
					totalTracksDone++;
				}
			}
		}
		
		PlayerPrefs.SetFloat(userId + "_global", globalTime);
		PlayerPrefs.Save();

		// The global time is uploaded only when every expected track has a stored time; otherwise
		// the global top-100 check is turned off.
		if(totalTracksDone == totalTracks){
			if(Global.isOnline && PlayerInfo.Instance.isLogged){
				string scriptGlobal = "SetTimeGlobal.aspx";
				
				WWWForm formGlobal = new WWWForm();
				
				formGlobal.AddField("id", userId);
				formGlobal.AddField ("time", ConvertToBase64(PlayerPrefs.GetFloat(userId + "_global")));
				
				RetrieveDataCallback = OnSetTime;
				
				StartCoroutine("RetrieveData", new object[] {
					formGlobal,
					scriptGlobal
				});
				
				Global.canCheckGlobalTop100Achieve = true;
			} else {
				messages.ShowConnectMessage();
			}
		} else {
			Global.canCheckGlobalTop100Achieve = false;
		}
		
		if(Global.isOnline && PlayerInfo.Instance.isLogged){
			string script = "SetTime.aspx";
			
			WWWForm form = new WWWForm();
			
			form.AddField("id", userId);
			form.AddField ("track", trackName);
			// The server receives this race's raceTime even when it is slower than the stored
			// best, while the arrays below read the stored best.
			form.AddField("time", ConvertToBase64(raceTime));
			form.AddField("play_character", character);
			
			// Both uploads in this method deliver their replies to OnSetTime subscribers as they
			// were when each upload started.
			RetrieveDataCallback = OnSetTime;

			StartCoroutine("RetrieveData", new object[] {
				form, 
				script
			});

			
		} else {
			messages.ShowConnectMessage();
		}
		
		// Any other prefix leaves the arrays unchanged; the index must be in range for the chosen
		// array.
		switch(achieveTrack){
			case "sp":
				spTimes[subTrack] = PlayerPrefs.GetFloat(userId + "_" + trackName);
				break;
			case "df":
				dfTimes[subTrack] = PlayerPrefs.GetFloat(userId + "_" + trackName);
				break;
			case "rj":
				rjTimes[subTrack] = PlayerPrefs.GetFloat(userId + "_" + trackName);
				break;
		}
		
		globalTimes = PlayerPrefs.GetFloat(userId + "_global");
	}
	
	/// <summary>
	/// Marks one achievement as unlocked in achievements.locks and stores all lock entries in
	/// PlayerPrefs as one comma-separated string under "{userId}_achieves". With three names and
	/// locks "0","0","0", achieveId 1 yields "0,1,0".
	/// </summary>
	public void SetLocalAchievement(int userId, int achieveId){
		string s = string.Empty;
		if(PlayerPrefs.HasKey(userId.ToString() + "_achieves")){
			s = PlayerPrefs.GetString(userId.ToString() + "_achieves");
			
			// The saved string overwrites locks entry by entry, so local state matches what was
			// saved before the new unlock is applied.
			string[] achieves = s.Split(new char[]{','});
			
			for(int a = 0; a < achieves.Length; a++){
				achievements.locks[a] = achieves[a];
			}
		} else {
			// With nothing saved yet, the current locks are written out first, one entry per name
			// with no trailing comma.
			for(int i = 0; i < achievements.names.Length; i++){
				if(i < achievements.names.Length -1){
					s = s + achievements.locks[i].ToString() + ",";
				} else {
					s += achievements.locks[i].ToString();
				}
			}
			PlayerPrefs.SetString(userId + "_achieves", s);
		}
		
		achievements.locks[achieveId] = "1";
		
		s = string.Empty;
		for(int i = 0; i < achievements.names.Length; i++){
			if(i < achievements.names.Length -1){
				s = s + achievements.locks[i].ToString() + ",";
			} else {
				s += achievements.locks[i].ToString();
			}
		}
		// Written but not flushed to disk here; SendAchievements calls PlayerPrefs.Save before
		// reading it.
		PlayerPrefs.SetString(userId + "_achieves", s);
	}
	
	/// <summary>
	/// PlayerPrefs.Save runs first so the string built by SetLocalAchievement is persisted before
	/// it is read and posted.
	/// </summary>
	public void SendAchievements(int userId){
		PlayerPrefs.Save();
		if(Global.isOnline && PlayerInfo.Instance.isLogged){
			
			messages.ShowMessage(AlertMessages.Loading());
			
			string script = "SetAchievements.aspx";
			string s = PlayerPrefs.GetString(userId + "_achieves");
			
			WWWForm form = new WWWForm();
			
			form.AddField("user_id", userId);
			form.AddField("achievements", s);
			
			RetrieveDataCallback = OnSendAchievements;

			StartCoroutine("RetrieveData", new object[]{
				form, 
				script
			});
		} else {
			messages.ShowConnectMessage();
		}
	}
	
	/// <summary>
	/// Unlocks ranking achievements when the logged player's own row is in the top 100. Rows with
	/// position 0 become placeholders with id 0, and the id checks below never match id 0, so they
	/// are ignored.
	/// </summary>
	void CheckRankingAchievements(List<object> list, bool isGlobalRanking){
		if(isGlobalRanking){
			List<GlobalPlayer> players = new List<GlobalPlayer>();
			
			foreach(IDictionary player in list){
				if(Convert.ToInt32(player["position"]) != 0){
					players.Add(
						new GlobalPlayer() {
							id = Convert.ToInt32(player["id"]),
							nickname = player["nickname"].ToString(),
							position = Convert.ToInt32(player["position"]),
							time = (float)Convert.ToDouble(player["time"]),
							totalPlayers = Convert.ToInt32(player["totalPlayers"])
						}
					);
				} else {
					players.Add(
						new GlobalPlayer() {
							id = 0,
							nickname = string.Empty,
							position = 0,
							time = 0,
							totalPlayers = 0
						}
					);
				}
			}
			
			foreach(GlobalPlayer p in players){
				// The player's own row with a nonzero id and a position of at most 100 unlocks
				// GLOBAL_RANKING_100.
				if(p.id == PlayerInfo.Instance.ID && p.id != 0 && p.position <= 100){
					GameAchievements.Instance.UnlockAchievement(GameAchievements.GLOBAL_RANKING_100);
				}
			}
		} else {
			List<Player> players = new List<Player>();
			
			foreach(IDictionary player in list){
				if(Convert.ToInt32(player["position"]) != 0){
					players.Add(
						new Player() {
							id = Convert.ToInt32(player["id"]),
							nickname = player["nickname"].ToString(),
							position = Convert.ToInt32(player["position"]),
							time = (float)Convert.ToDouble(player["time"]),
							totalTrackPlayers = Convert.ToInt32(player["totalTrackPlayers"]),
							track = player["track"].ToString()
						}
					);
				} else {
					players.Add(
						new Player() {
							id = 0,
							nickname = string.Empty,
							position = 0,
							time = 0,
							totalTrackPlayers = 0,
							track = string.Empty
						}
					);
				}
			}
			
			foreach(Player p in players){
				if(p.id == PlayerInfo.Instance.ID && p.id != 0){
					// The track text is tested for "sp", then "df", then "rj", and the first
					// contained prefix decides which achievement a position from 1 to 100 unlocks.
					if(p.track.IndexOf("sp") != -1){
						if(p.position > 0 && p.position <= 100){
							GameAchievements.Instance.UnlockAchievement(GameAchievements.RANKING_SP);
						}
					} else if(p.track.IndexOf("df") != -1){
						if(p.position > 0 && p.position <= 100){
							GameAchievements.Instance.UnlockAchievement(GameAchievements.RANKING_DF);
						}
					} else if(p.track.IndexOf("rj") != -1){
						if(p.position > 0 && p.position <= 100){
							GameAchievements.Instance.UnlockAchievement(GameAchievements.RANKING_RJ);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Requires only Global.isOnline, not a login; the list goes through GetDataAllData, which
	/// skips the ranking-achievement check.
	/// </summary>
	public void GetAllTracksTimes(int userId){
		string script = "AllTracksTimes.aspx";
		if(Global.isOnline){
			WWWForm form = new WWWForm();
			
			form.AddField("user_id", userId);
			
			AllTimesCallbackEvent = OnGetAllTimes;

			StartCoroutine("GetDataAllData", new object[] {
				form,
				script
			});
		} else {
			messages.ShowConnectMessage();
		}
	}
	
	/// <summary>
	/// Same script as GetReportTimes; the list is checked for track-ranking achievements in GetData
	/// before OnGetRanking receives it.
	/// </summary>
	public void GetRanking(int userId, string trackName){
		
		messages.ShowMessage(AlertMessages.Loading());
		
		string script = "TrackRanking.aspx";
		
		if(Global.isOnline && PlayerInfo.Instance.isLogged){
			WWWForm form = new WWWForm();
			
			form.AddField("id", userId);
			form.AddField ("track", trackName);
			
			RankingCallbackEvent = OnGetRanking;
			
			StartCoroutine("GetData",new object[]{
				form,
				script
			});
		} else {
			messages.ShowConnectMessage();
			Debug.Log("Eh preciso estar conectado para acessar o ranking.");
		}
	}

	/// <summary>
	/// Global rows carry a "totalPlayers" field, which GetData uses to treat this reply as a global
	/// ranking.
	/// </summary>
	public void GetGlobalRanking(int userId){
		
		messages.ShowMessage(AlertMessages.Loading());
		
		string script = "TrackRankingGlobal.aspx";
		
		if(Global.isOnline && PlayerInfo.Instance.isLogged){
			WWWForm form = new WWWForm();
			
			form.AddField("id", userId);
			
			RankingCallbackEvent = OnGetGlobalRanking;

			StartCoroutine("GetData",new object[]{
				form,
				script
			});
		} else {
			messages.ShowConnectMessage();
		}
	}
	
	/// <summary>
	/// After a non-Facebook login, re-sends every locally stored track time for the saved player id
	/// through SetTime, and raises OnUpdatePlayerData once all OnSetTime replies have been counted.
	/// </summary>
	void UpdatePlayerDataOnLogin(){		
		string[] prefixes = new string[3];
		prefixes[0] = "sp";
		prefixes[1] = "df";
		prefixes[2] = "rj";

		if(Global.isOnline && PlayerInfo.Instance.isLogged && PlayerPrefs.GetInt("player") > 0){
			// Each login counts its own re-sent times.
			totalPlayerTracks = currentTrackSeted = 0;
			// Drops a handler left from an earlier login before counting starts, so it is never
			// subscribed twice.
			OnSetTime -= HandleOnSetTime;
			for(int p = 0; p < prefixes.Length; p++){
				for(int i = 0; i < 6; i++){
					if(PlayerPrefs.HasKey(PlayerPrefs.GetInt("player") + "_" + prefixes[p] + "-" + i)){
						// Once, with the first time re-sent, before SetTime hands OnSetTime on.
						if(totalPlayerTracks <= currentTrackSeted) OnSetTime += HandleOnSetTime;
						totalPlayerTracks += 1;
						// SetTime keeps the lower of stored and passed times, so re-sending the
						// stored value leaves it unchanged while uploading it again.
						SetTime(PlayerPrefs.GetInt("player"), prefixes[p] + "-" + i, PlayerPrefs.GetFloat(PlayerPrefs.GetInt("player") + "_" + prefixes[p] + "-" + i), PlayerPrefs.GetString(PlayerInfo.Instance.ID + "_character"));
					}
				}
			}
		}
	}

	/// <summary>
	/// Counts each OnSetTime reply; when the count reaches the number of re-sent times it
	/// unsubscribes and forwards the last reply to OnUpdatePlayerData.
	/// </summary>
	void HandleOnSetTime(IDictionary data){
		currentTrackSeted += 1;

		if(currentTrackSeted >= totalPlayerTracks){
			OnSetTime -= HandleOnSetTime;

			if(OnUpdatePlayerData != null){
				OnUpdatePlayerData(data);
			}
		}
	}  

	//--- Generic Coroutine ---
	IEnumerator RetrieveData (object[] parameters) {
		// Generic request for object replies: posts parameters[0] as the form to url plus
		// parameters[1], then hands the parsed JSON dictionary to the handler stored in
		// RetrieveDataCallback.
		string script = (string)parameters[1]; 
		// Copied now because the next request method overwrites the shared field; this request
		// still reaches the handler chosen for it.
		RetrieveDataDelegate callback = RetrieveDataCallback;

		WWW www = new WWW(url + script, (WWWForm)parameters[0]);
		
		canRollTimer = true;
		
		// Gives up once timer passes timeout; with timeout at 10 that is about ten seconds of
		// physics ticks.
		while(!www.isDone && timer <= timeout){
			yield return null;
		}
		
		if(www.isDone && string.IsNullOrEmpty(www.error) && timer <= timeout){
			
		} else {
			// Any error or timeout marks the game offline and logged out, so later calls that
			// check these flags show the connect message instead of posting.
			Global.isOnline = false;
			PlayerInfo.Instance.isLogged = false;
			Debug.Log("Erro de conexao: " + www.error + " :" + timer);
			messages.ShowConnectMessage();
			canRollTimer = false;
			timer = 0;
			yield break;
		}
		
		canRollTimer = false;
		
		string response = www.text;
		
		// The reply is expected to be a JSON object; handlers read fields such as "status" from
		// it.
		IDictionary search = (IDictionary)Json.Deserialize(response);

		messages.HideMessage();

		if(callback != null){
			callback(search);
		}

		timer = 0;
	}
	
	//--- Generic Coroutine ---
	IEnumerator GetData(object[] parameters)
	{
		string script = (string)parameters[1]; 
		// Captured at start, like RetrieveData's callback, so a later ranking request does not
		// redirect this reply.
		GetDataDelegate callback = RankingCallbackEvent;
		
		WWW www = new WWW(url + script , (WWWForm)parameters[0]);
		
		canRollTimer = true;
		
		while(!www.isDone && timer <= timeout){
			yield return null;
		}
		
		if(www.isDone && string.IsNullOrEmpty(www.error) && timer <= timeout){
			
		} else {
			Global.isOnline = false;
			PlayerInfo.Instance.isLogged = false;
			Debug.Log("Erro de conexao: " + www.error + " :" + timer);
			messages.ShowConnectMessage();
			canRollTimer = false;
			timer = 0;
			yield break;
		}
		
		canRollTimer = false;
		
		string response = www.text;
		
		bool isGlobalRanking = false;
		
		// Track rows carry "totalTrackPlayers", which does not contain "totalPlayers", so only
		// global replies set this flag.
		if(response.IndexOf("totalPlayers") != -1){
			isGlobalRanking = true;
		}
		
		var list = (List<object>)MiniJSON.Json.Deserialize(response);
		
		// Achievements are checked before the subscribers see the list.
		CheckRankingAchievements(list, isGlobalRanking);
		
		messages.HideMessage();
		
		if(callback != null){
			callback(list);
		}

		timer = 0;
	}
	
	IEnumerator SendHideUdid (object[] parameters) {
		// Unlike the other request coroutines, this one never sets canRollTimer, so timer only
		// advances here while another request is running.
		WWW www = new WWW(url + "SetDeviceUdid.aspx", (WWWForm)(parameters[0]));

		while(!www.isDone && timer <= timeout){
			yield return www;
		}
		
		if(www.isDone && string.IsNullOrEmpty(www.error)){
			
		} else {
			yield break;
		}
		
		Debug.Log(www.text);

		// Set only after success, which stops SendUdid from posting again for this player ID.
		PlayerPrefs.SetInt(PlayerInfo.Instance.ID + "_hasSendUdid", 1);
	}
	
	IEnumerator GetDataAllData(object[] parameters)
	{
		// Same request and failure handling as GetData, but without the achievement check and with
		// AllTimesCallbackEvent read when the reply arrives rather than when the request starts.
		string script = (string)parameters[1]; 
		
		WWW www = new WWW(url + script , (WWWForm)parameters[0]);
		
		canRollTimer = true;
		
		while(!www.isDone && timer <= timeout){
			yield return null;
		}
		
		if(www.isDone && string.IsNullOrEmpty(www.error) && timer <= timeout){
			
		} else {
			Global.isOnline = false;
			PlayerInfo.Instance.isLogged = false;
			Debug.Log("Erro de conexao: " + www.error + " :" + timer);
			messages.ShowConnectMessage();
			canRollTimer = false;
			timer = 0;
			yield break;
		}
		
		canRollTimer = false;
		
		string response = www.text;
		
		var list = (List<object>)MiniJSON.Json.Deserialize(response);
		
		messages.HideMessage();
		
		if(AllTimesCallbackEvent != null){
			AllTimesCallbackEvent(list);
		}

		timer = 0;
	}
	
	//--------------------------------------------------
	//-----------------CALLBACK FUNCTIONS---------------
	//--------------------------------------------------
	void CheckConnectionResult(IDictionary search){
		// Status "1" marks the game online, and marks the player logged in if a nickname is saved;
		// any other status marks it offline. OnConnect subscribers get the reply either way.
		string connectionStatus = search["status"].ToString();
		if(connectionStatus == "1"){
			Global.isOnline = true;
			if(PlayerPrefs.HasKey("nickname")){
				PlayerInfo.Instance.isLogged = true;
			}
		} else {
			Global.isOnline = false;
			Debug.Log("Nao Conectou.");
		}
		
		if(OnConnect != null){
			OnConnect(search);
		}
	}
	
	/// <summary>
	/// Handles both login scripts' replies. Status 1 stores the id and nickname in PlayerInfo and
	/// PlayerPrefs, then sets Facebook friends or re-sends stored times; status 0 shows the
	/// invalid-user alert and a negative status the general error. Any other status, such as 2,
	/// only logs the player out. OnLogin always gets the reply last.
	/// </summary>
	void LoginResult(IDictionary search){
		OnPrivateLogin -= LoginResult;

		int statusResponse = Convert.ToInt32(search["status"]);
		int id = Convert.ToInt32(search["userId"]);
		
		if(statusResponse == 1){
			loggedUserId = id;
			PlayerInfo.Instance.isLogged = true;
			PlayerInfo.Instance.ID = id;
			PlayerInfo.Instance.nickname = loggedUserNickname;
			PlayerPrefs.SetInt("player", id);
			PlayerPrefs.SetString("nickname", loggedUserNickname);
			
			PlayerPrefs.Save();

			if(Global.platform == "facebook"){
				SetFBFriends(id, Global.friendsWhoPlay);
			} else {
				UpdatePlayerDataOnLogin();
			}
		} else {
			PlayerInfo.Instance.isLogged = false;
			Debug.Log("Nao logado.");
		}
		
		if(statusResponse < 0){
			messages.ShowMessage(AlertMessages.GeneralError(), true);
		}
		if(statusResponse == 0){
			messages.ShowMessage(AlertMessages.InvalidUser(), true);
		}
		
		if(OnLogin != null){
			OnLogin(search);
		}
	}

	/// <summary>
	/// Runs once per SetFBFriends call and only removes itself.
	/// </summary>
	void SetFriendsResult(IDictionary search){
		OnSetFriends -= SetFriendsResult;
	}

	void DispatchLogin(IDictionary search){
		OnUpdatePlayerData -= DispatchLogin;
	}
	
	/// <summary>
	/// Reads the "code" field of a SetTime reply as an int.
	/// </summary>
	public void SetTimeResult(IDictionary search){
		int statusResponse = Convert.ToInt32(search["code"]);
		
		if(statusResponse == 1){
		} else {
		}
	}
	
	/// <summary>
	/// Converts each row of a track-ranking reply into a Player; every row must carry id, nickname,
	/// position, time, totalTrackPlayers and track.
	/// </summary>
	public void RankingResult(List<object> list){
		List<Player> players = new List<Player>();
		
		foreach(IDictionary player in list){
			players.Add(
				new Player() {
					id = Convert.ToInt32(player["id"]),
					nickname = player["nickname"].ToString(),
					position = Convert.ToInt32(player["position"]),
					time = (float)Convert.ToDouble(player["time"]),
					totalTrackPlayers = Convert.ToInt32(player["totalTrackPlayers"]),
					track = player["track"].ToString()
				}
			);
		}
		
		foreach(Player p in players){
		}
	}
	
	/// <summary>
	/// Converts global-ranking rows into Player objects, reading the same fields as RankingResult,
	/// including totalTrackPlayers and track.
	/// </summary>
	public void GlobalRankingResult(List<object> list){
		List<Player> players = new List<Player>();
		
		foreach(IDictionary player in list){
			players.Add(
				new Player() {
					id = Convert.ToInt32(player["id"]),
					nickname = player["nickname"].ToString(),
					position = Convert.ToInt32(player["position"]),
					time = (float)Convert.ToDouble(player["time"]),
					totalTrackPlayers = Convert.ToInt32(player["totalTrackPlayers"]),
					track = player["track"].ToString()
				}
			);
		}
		
		foreach(Player p in players){
		}
	}
	//--------------------------------------------------
	//-------------END CALLBACK FUNCTIONS---------------
	//--------------------------------------------------
}
