[System.Serializable]
public class MouseInputLoading : UnityEngine.MonoBehaviour {
	
	public virtual void  Start (){

		var eventGUI		= 	gameObject;
		
		// The tween carries no position, so it serves as a 0.5 second timer that then calls
		// ChangeScene.
		var ht = new Boo.Lang.Hash();
		ht.Add("delay", 0.5f);
        ht.Add("onComplete", "ChangeScene");
        iTween.MoveTo( eventGUI, ht );
        
	}
	
	public virtual void ChangeScene (){
		UnityEngine.Application.LoadLevel(Global.destScene);
	}

	public virtual void  Main (){}
}
