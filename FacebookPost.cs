/*
 * Drives the post-race publish screen. It shows the race message with the player's picture, and
 * also the friend's picture when a challenge is set. It then sends the message through UPGraph,
 * which answers through FacebookPostCallbackOk or FacebookPostCallbackCancel. Cancelling and a
 * successful post both fade in loadingBackground, and once that is shown the screen moves to the
 * congratulations, achievements or report page. Enter must run before publishing so that the
 * message to send is filled in.
 */
using UnityEngine;

public class FacebookPost : MonoBehaviour {
	public UIButton btnPublicar;
	public UIButton btnCancelar;
	
	public SpriteText txtFeedback;
	public SpriteText txtPost;

	/// <summary>
	/// Blocks repeat posts while one is pending: it is set when a post is sent and cleared by
	/// either callback.
	/// </summary>
	private bool submited = false;
	public MeshRenderer meshFace;
	public MeshRenderer meshFaceFriend;
	
	public LoadingBackground loadingBackground;
	public ReportScreen reportScreen;
	
	public UIPanelManager pagesManager;
	
	private Backend backend;
	public UPGraph graph;
	private AudioController audioController;
	
	/// <summary>
	/// Holds the text that is actually sent; UPGraph.FacebookPost splits it on '#' into two parts.
	/// </summary>
	private string sMessage = string.Empty;
	
	
	void Start(){
		backend = GameObject.Find("Backend").GetComponent<Backend>();
		GameObject go = GameObject.Find("AudioContainer");
		audioController = go.GetComponent<AudioController>();
		
		//renderiza foto do corredor
		meshFace.renderer.material.mainTexture = Global.userTextures;
		
		Debug.Log("DESAFIOU: "+Global.desafiouAlguem);
		
		// LoadFacebookAvatar.mSelect sets Global.desafiouAlguem; the text box is narrower when the
		// friend's picture is also shown.
		if(Global.desafiouAlguem){
			txtPost.maxWidth = 162.2423f;
			meshFaceFriend.enabled = true;
			meshFaceFriend.renderer.material.mainTexture = Global.friendTexture;
		}else{
			meshFaceFriend.enabled = false;
			txtPost.maxWidth = 185.7555f;
		}
		
		AddEvents();
	}
	
	private void AddEvents(){
		btnPublicar.AddInputDelegate(BtnPublicarInput);
		btnCancelar.AddInputDelegate(BtnCancelarInput);
	}
	
	public void Enter(){
		ShowPublicarFacebook();
	}
	
	
	private void BtnCancelarInput(ref POINTER_INFO prt){
		if(prt.evt==POINTER_INFO.INPUT_EVENT.PRESS){
			// ShowReport runs once the loading background is shown and then unsubscribes itself,
			// so the page change happens once.
			loadingBackground.OnShow -= ShowReport;
			loadingBackground.OnShow += ShowReport;
	        loadingBackground.Enter(0.5f);
		}
	}
	
	
	private void BtnPublicarInput(ref POINTER_INFO prt){
		if(prt.evt==POINTER_INFO.INPUT_EVENT.PRESS){
			mPublishFacebook();
		}
	}
	
	
	private void ShowReport(){
		loadingBackground.OnShow -= ShowReport;
		
		//mata as abas antigas, caso exista
		reportScreen.EnablePistaBeforeReport();
		
		//voa pra tela de report
		if(GameRaces.Instance.RacesCleared()){
			pagesManager.BringIn("Congratulations");
			audioController.playAudio("Achievement");
		}else if(GameAchievements.Instance.isAchievementsCleared()){
			pagesManager.BringIn("Achievements");
			audioController.playAudio("Achievement");
		}else{
			pagesManager.BringIn("ReportScreen");
			reportScreen.Enter();
		}
	}
	
	private void ShowPublicarFacebook(){
		loadingBackground.OnShow -= ShowPublicarFacebook;
		// The shown text and the sent text come from the two GetFacebookPost variants, so sMessage
		// is overwritten after the label is set.
		sMessage = AlertMessages.GetFacebookPost(false);

		txtPost.Text = sMessage;
		txtFeedback.Text = string.Empty;
		
		sMessage = AlertMessages.GetFacebookPost(true);
	}
	
	private void mPublishFacebook(){
		if(!submited){
			if(GameOptions.Instance.Language == GameOptions.LANGUAGE_PORTUGUESE){
				txtFeedback.Text = "Postando no seu mural...";
			}else{
				txtFeedback.Text = "Posting on your wall...";
			}
			
			graph.FacebookPost(sMessage);
			submited = true;
		}
	}
	
	public void FacebookPostCallbackCancel(){
		if(GameOptions.Instance.Language == GameOptions.LANGUAGE_PORTUGUESE){
			txtFeedback.Text = string.Empty;
		}else{
			txtFeedback.Text = string.Empty;
		}
		submited = false;
	}
	
	public void FacebookPostCallbackOk(){
		if(GameOptions.Instance.Language == GameOptions.LANGUAGE_PORTUGUESE){
			txtFeedback.Text = "Postado";
		}else{
			txtFeedback.Text = "Posted!";
		}
		submited = false;
		loadingBackground.OnShow -= ShowReport;
		loadingBackground.OnShow += ShowReport;
		loadingBackground.Enter(0.5f);
	}
}
