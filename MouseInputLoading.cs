using UnityEngine;

public class MouseInputLoading : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		if (SystemInfo.deviceModel == "iPhone" || SystemInfo.deviceModel == "iPod touch") {
			Global.platform = "iPhone";
			Global.destScene = "gui";
		}else{
			Global.platform = "ipad";
			Global.destScene = "gui-hd-1";
		}
	
	}
	void  Start (){
		if( Global.platform == "ipad"){
			gameObject.renderer.material.mainTexture = (Texture2D)Resources.Load("Atlas/m_LoadingHD",typeof(Texture2D));
		}
		#if UNITY_ANDROID 
			Global.device = "android";
		#else
			Global.device = "ipad";
		#endif 
		Google.analytics.logPageView("/"+Global.device+"/Loading/");
		iTween.MoveTo(gameObject,iTween.Hash("delay",0.5f,"onComplete", "ChangeScene"));
	}
	void ChangeScene(){
		Application.LoadLevel(LoadingInfo.nextScene ?? Global.destScene);
		LoadingInfo.nextScene = null;
	}
}
