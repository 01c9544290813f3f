/*
 * Menu-scene audio. Start uses an iTween move as a one-second timer whose onComplete starts the
 * music, and playAudio plays button and feedback sounds by exact name. Unlike the race controller,
 * it does not read Global.bMusic or Global.bEffect.
 */
using UnityEngine;

public class AudioControllerGui : MonoBehaviour {
	
	
    public AudioSource Trilha;
    public AudioSource BtnFinish;
    public AudioSource BtnNext;
    public AudioSource BtnPrev;
    public AudioSource Feedback;
    public AudioSource FeedbackOk;
		
	// Use this for initialization
	void Start () {
        
        iTween.MoveTo( gameObject, iTween.Hash( "time", 0.5f, "delay", 0.5f, "onComplete", "PlayVinhetaInicial" ) );

	}
    
    public void PlayVinhetaInicial()
    {
        playAudio( "Trilha" );
    }
	
    public void playAudio( string strAudio )
    {
        switch( strAudio )
        {
            case "Trilha":
                // The track is started and faded to 0.7 over one second; unknown names fall
                // through and play nothing.
                iTween.AudioTo( Trilha.gameObject,
                                iTween.Hash(        "delay", 0.0f,
                                                   "volume", 0.7,
                                                   "time", 1,
                                                   "transition", "linear" ) );
                Trilha.Play();
                break;
            case "BtnFinish":
                BtnFinish.Play();
                break;
            case "BtnNext":
                BtnNext.Play();
                break;
            case "BtnPrev":
                BtnPrev.Play();
                break;
            case "Feedback":
                Feedback.Play();
                break;
            case "FeedbackOk":
                FeedbackOk.Play();
                break;
        }
    }
}
