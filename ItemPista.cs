/*
 * One track entry in the track-selection menu. Init reads the track's star requirement and id from
 * GameRaces, marks earned stars, and locks or unlocks the entry for the current game mode. The
 * entry whose name holds a 1 also fills the shared PanelDescription. Pressing an unlocked entry
 * selects it in RaceInfo. Pressing its main button also brings in a loading screen, whose OnShow
 * moves the menu to character selection.
 */
using UnityEngine;

public class ItemPista : MonoBehaviour {
	
	public UIPanelManager 	guiManager;
	public PanelDescription panelDescription;
	
	public UIStateToggleBtn btn;
	public UIStateToggleBtn background;
	public UIStateToggleBtn circleID;
	
	public int 	ID;		
	public string pistaName;		
	public bool pistaEnabled;
	public int 	starsRequirements = 2;
	public GameObject requirements;
	public SpriteText requirementsTxt;
	
	public int[] times;
	public UIButton[] stars;
	
	private bool bDebugUnlockAll = false;
	
	// TIME TRIAL
    public float bestTime;
    public float yourBestTime;	
    public int rankPosition;
    public int playerCount;
	
	LoadingBackground loadingBackground;
	
	// Use this for initialization
	void Start () {
		// Created in Start, so updateInfo depends on Start having run before Init.
		times = new int[3];
		
		GameObject go = GameObject.Find("LoadingBackground");
		loadingBackground = go.GetComponent<LoadingBackground>();
	}
	
	public void Init(){
		disableStarsEvents();
		unMarkStars();
		markStars();
		starsRequirements = GameRaces.Instance.GetRace(pistaName).requirements;
		ID = GameRaces.Instance.GetRace(pistaName).id;
		
		if(Global.gameModes == "timeTrial"){
			TimeTrialState();
		}
		
		if(Global.gameModes == "grandPrix"){
			GrandPrixState();
		}
		
		// Any name containing the digit 1, such as Pista1 or Pista12, refreshes the panel.
		if(this.gameObject.name.IndexOf("1") != -1) {
			updateInfo();
		}
	}
	
	void Update() {
	}
	
	/// <summary>
	/// The track unlocks only when the previous track is enabled and the player's total stars reach
	/// the requirement; for example, 4 stars against a requirement of 5 stays locked.
	/// </summary>
	bool IsPistaEnabled(){
		
		if(GameRaces.Instance.isPreviousEnabled(pistaName)){
			
			if(PlayerInfo.Instance.stars >= starsRequirements) {
				pistaEnabled = true;
			}else{
				pistaEnabled = false;
			}		
		}else{
			pistaEnabled = false;
		}
		
		return pistaEnabled;
	}
	
	/// <summary>
	/// Hooks onStarInput onto each star, which turns every star event into NO_CHANGE, so the stars
	/// only display.
	/// </summary>
	void disableStarsEvents(){
		for(int i=0;i<stars.Length;i++){
			stars[i].AddInputDelegate(onStarInput);
		}
	}
	
	/// <summary>
	/// Lights the first stars up to the saved count. With 2 stars, stars[0] and stars[1] go to
	/// state 1, and the third keeps the 0 set by unMarkStars.
	/// </summary>
	void markStars(){		
		
		int quantity = PlayerInfo.Instance.GetPistaStars(pistaName);
		
		if(quantity>0) {
			for(int i=0;i<quantity;i++){
				stars[i].SetState(1);
			}		
		}
	}
	
	void unMarkStars(){
		for(int i=0;i<3;i++){
			stars[i].SetState(0);
		}
	}
	
	void enableButton(){
		
		Utils.HideObject(requirements);
		ShowStars();
		
		btn.SetToggleState("normal");
		circleID.SetToggleState("normal");

		// Removing both handlers before adding one leaves each control with only the enable
		// handler, however many times Init runs.
		btn.RemoveInputDelegate(onBtnDisableInput);
		btn.RemoveInputDelegate(onBtnEnableInput);
		btn.AddInputDelegate(onBtnEnableInput);
		
		background.RemoveInputDelegate(onBtnDisableInput);
		background.RemoveInputDelegate(onBtnEnableInput);
		background.AddInputDelegate(onBtnEnableInput);
		
		circleID.RemoveInputDelegate(onBtnDisableInput);
		circleID.RemoveInputDelegate(onBtnEnableInput);
		circleID.AddInputDelegate(onBtnEnableInput);
		
	}
	
	void disableButton(){
		
		// The star requirement is shown only when stars are the missing condition; a track locked
		// because the previous one is disabled hides it.
		if(PlayerInfo.Instance.stars < starsRequirements) {
			Utils.ShowObject(requirements);
		}else{
			Utils.HideObject(requirements);			
		}
		
		HideStars();
		
		requirementsTxt.Text = starsRequirements.ToString();
		
		btn.SetToggleState("disabled");
		background.SetToggleState("enabled");
		circleID.SetToggleState("disabled");

		btn.RemoveInputDelegate(onBtnDisableInput);
		btn.RemoveInputDelegate(onBtnEnableInput);
		btn.AddInputDelegate(onBtnDisableInput);
		
		background.RemoveInputDelegate(onBtnDisableInput);
		background.RemoveInputDelegate(onBtnEnableInput);
		background.AddInputDelegate(onBtnDisableInput);
		
		circleID.RemoveInputDelegate(onBtnDisableInput);
		circleID.RemoveInputDelegate(onBtnEnableInput);
		circleID.AddInputDelegate(onBtnDisableInput);		
	}
	
	void onStarInput(ref POINTER_INFO prt){
		prt.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
	}
	
	void updateInfo(){
		RaceInfo.UpdateTimes();
		
		times[0] = RaceInfo.firstStarRequirement;
		times[1] = RaceInfo.secondStarRequirement;
		times[2] = RaceInfo.thirdStarRequirement;

		unMarkStars();
		markStars();
		panelDescription.UpdateData(times);	

		panelDescription.playerTime.Text = Utils.FormatTime(bestTime);
		panelDescription.playerBestTime.Text = Utils.FormatTime(yourBestTime);
		
		// Shown as position and player count, for example 3/120.
		panelDescription.rankingPosition.Text = rankPosition.ToString() + "/" + playerCount;
	}
	
	void onBtnEnableInput(ref POINTER_INFO prt){
		
		UIStateToggleBtn obj = prt.targetObj as UIStateToggleBtn;
		
		if(prt.evt == POINTER_INFO.INPUT_EVENT.PRESS){
			
			// Pressing the background or the id circle only selects the track and refreshes the
			// panel. Pressing the main button also stores the level name and opens the loading
			// screen.
			if(obj.name == "Background" || obj.name == "Id"){
				background.SetState(0);
				RaceInfo.ID = ID;
				updateInfo();
			}else{
				background.SetState(0);
					
				RaceInfo.level = pistaName;
				RaceInfo.ID = ID;
				
				updateInfo();
						
				// GotoSelecaoChar runs when the loading screen raises OnShow after Enter(0.5f),
				// and unsubscribes itself there so it runs only once.
				loadingBackground.OnShow += GotoSelecaoChar;
				loadingBackground.Enter(0.5f);
			}
		}
		
		if(prt.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF){
			OnOut();
		}
		
		// A tap on the background resets its state and is then swallowed with NO_CHANGE.
		if(prt.evt == POINTER_INFO.INPUT_EVENT.TAP){			
			if(obj.name == "Background"){
				Debug.Log ("TAP");
				background.SetState(0);
				prt.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
			}
		}
		
	}
	
	void GotoSelecaoChar() {
		
		// SelecaoPista sits on the grandparent of this entry's transform.
		SelecaoPista selecaoPista = this.transform.parent.transform.parent.gameObject.GetComponent<SelecaoPista>();
		selecaoPista.DesativaTexturas();
		
		loadingBackground.OnShow -= GotoSelecaoChar;
								
		guiManager.BringIn("SelecaoChar");				
		
	}
	
	/// <summary>
	/// Any input on a locked entry restores the locked look and is swallowed.
	/// </summary>
	void onBtnDisableInput(ref POINTER_INFO prt){
		
		btn.SetToggleState("disabled");
		background.SetToggleState("enabled");
		circleID.SetToggleState("disabled");
		
		prt.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
	}
	
	void HideStars(){
		for(int i=0;i<3;i++){
			Utils.HideObject(stars[i].gameObject);
		}
	}
	
	void ShowStars(){
		for(int i=0;i<3;i++){
			Utils.ShowObject(stars[i].gameObject);
		}		
	}
	
	// We are over an item
	void OnOver(){
		btn.SetState(1);
		background.SetState(0);
		circleID.SetState(1);
	}
	
	// we left an item
	void OnOut(){
		btn.SetState(0);
		background.SetState(0);
		circleID.SetState(0);
	}
	
	void TimeTrialState(){
		
		if(IsPistaEnabled()) {
			enableButton();
		}else{
			disableButton();
		}
		// Time trial shows no stars or star requirement, so both are hidden after the lock state
		// is set, overriding what disableButton showed.
		HideStars();
		Utils.HideObject(requirements);
	}
	
	void GrandPrixState(){
		
		if(IsPistaEnabled()) {
			enableButton();
		}else {
			// When bDebugUnlockAll is set, locked tracks open in grand prix only.
			if(bDebugUnlockAll) {
				enableButton();
			}else {
				disableButton();
			}
		}
	}	
}
