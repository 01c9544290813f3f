/*
 * Plays the game's music and sound effects by name. Start checks the scene first. In race scenes
 * it schedules the intro jingle, loads the character's win, lose and jump clips plus a shared hurt
 * clip, and starts the city track silent. In the three menu scenes it only fades the track in when
 * music is on. Other code then calls playAudio with a clip name and fadeTrilha to raise or drop
 * the music, while Global.bEffect gates every playAudio call and RaceInfo.hasFinishedRace mutes
 * race sounds once the race is over.
 */
using UnityEngine;

public class AudioController : MonoBehaviour {
	
	
	public AudioSource BulletTime;
	public AudioSource BulletTimeOut;
	public AudioSource HitFloor;
	public AudioSource BeepIntro;
	public AudioSource BeepIntroGo;
	public AudioSource Crash;
	public AudioSource Lap;
    public AudioSource LastLap;
    public AudioSource Position1;
    public AudioSource Position2;
    public AudioSource Position3;
    public AudioSource Position4;
    public AudioSource Position5;
    public AudioSource VinhetaAntesContagem;
    
    public AudioSource BtnFinish;
    public AudioSource BtnNext;
    public AudioSource BtnPrev;
    public AudioSource Feedback;
    public AudioSource FeedbackOk;
    public AudioSource Achievement;
    
    
    /// <summary>
    /// These four are not set in the Inspector: Start creates them at runtime, and only in scenes
    /// other than gui, gui-hd-1 and guiFacebook, so they stay null in those menu scenes.
    /// </summary>
    AudioSource Win;
    AudioSource Loose;
    AudioSource Jump;
    AudioSource Hurt;

    /// <summary>
    /// Level music. In race scenes Start gives it a city clip and starts it at volume 0; fadeTrilha
    /// and the Final cases change its volume.
    /// </summary>
    public AudioSource Trilha;
    public AudioSource VinhetaInicial;
    /// <summary>
    /// Music for the post-race report; fadeTrilha targets it instead of Trilha once a race has
    /// finished.
    /// </summary>
    public AudioSource Report;
	
	// Use this for initialization
	void Start () {
        
        // The race branch runs in any scene whose name is none of the three menu scenes; names are
        // compared exactly, case included.
        if ( !Application.loadedLevelName.Equals( "gui" ) && !Application.loadedLevelName.Equals( "gui-hd-1" ) && !Application.loadedLevelName.Equals( "guiFacebook" ) )
        {
            // Used as a timer: delay 0.5 plus time 0.5 means the onComplete callback
            // PlayVinhetaInicial fires about one second after Start, and the jingle still passes
            // through playAudio's effect and race-finished checks.
            iTween.MoveTo( gameObject, iTween.Hash( "time", 0.5f, "delay", 0.5f, "onComplete", "PlayVinhetaInicial" ) );
        
            // Position callouts are set to half volume here rather than in the scene.
            Position1.volume = 0.5f;
            Position2.volume = 0.5f;
            Position3.volume = 0.5f;
            Position4.volume = 0.5f;
            Position5.volume = 0.5f;
            
            AudioClip con;

            // Clip paths are per character, built from Global.player; for example player 3 loads
            // Audios/Win3 from a Resources folder. The same AudioClip variable is reused for every
            // load.
            con = (AudioClip)Resources.Load( "Audios/Win"+Global.player );
            Win = gameObject.AddComponent("AudioSource") as AudioSource;
            Win.clip = con;
            Win.playOnAwake = false;

            con = (AudioClip)Resources.Load( "Audios/Lose"+Global.player );
            Loose = gameObject.AddComponent("AudioSource") as AudioSource;
            Loose.clip = con;
            Loose.playOnAwake = false;
            
            con = (AudioClip)Resources.Load( "Audios/Jump"+Global.player );
            Jump = gameObject.AddComponent("AudioSource") as AudioSource;
            Jump.clip = con;
            Jump.playOnAwake = false;

            // Hurt has one clip for all characters, with no Global.player suffix.
            con = (AudioClip)Resources.Load( "Audios/Hurt" );
            Hurt = gameObject.AddComponent("AudioSource") as AudioSource;
            Hurt.clip = con;
            Hurt.playOnAwake = false;

            // City music is chosen by race ID: 0 to 5 get saopaulo, 6 to 11 brasilia, 12 and up
            // riodejaneiro. For example, ID 8 fails both tests and so gets brasilia.
            if( RaceInfo.ID < 6 )
                con = (AudioClip)Resources.Load( "Audios/saopaulo" );
            else if( RaceInfo.ID >= 12 )
                con = (AudioClip)Resources.Load( "Audios/riodejaneiro" );
            else
                con = (AudioClip)Resources.Load( "Audios/brasilia" );

            Trilha.clip = con;
            Trilha.playOnAwake = false;
            // The track starts playing at volume 0, so it is already running and only needs a
            // volume fade through fadeTrilha to be heard.
            Trilha.volume = 0;
            
            Trilha.Play();
        }
        else if ( Global.bMusic )
        {
            // Menu scenes: the track keeps its scene settings and is faded to 0.7 over one second
            // after a one second delay; with music off nothing changes here.
            iTween.AudioTo( Trilha.gameObject,
                            iTween.Hash(        "delay", 1.0f,
                                                "volume", 0.7,
                                                "time", 1,
                                                "transition", "linear" ) );
        }
		
	}
    
    void TrilhaFake()
    {
        Trilha.volume = 0;
    }

    public void fadeTrilha( bool onoff )
    {
        // After a finished race outside the menu scenes, fades the Report track instead of the
        // music. true fades to 0.7, false fades to 0, each over one second.
        if( RaceInfo.hasFinishedRace && !Application.loadedLevelName.Equals( "gui" ) && !Application.loadedLevelName.Equals( "gui-hd-1" ) && !Application.loadedLevelName.Equals( "guiFacebook" ) )
        {
            if( onoff )
            {
                iTween.AudioTo( Report.gameObject,
                            iTween.Hash(        "delay", 0.0f,
                                                "volume", 0.7,
                                                "time", 1,
                                                "transition", "linear" ) );
            }
            else
            {
                iTween.AudioTo( Report.gameObject,
                            iTween.Hash(        "delay", 0.0f,
                                                "volume", 0,
                                                "time", 1,
                                                "transition", "linear" ) );
            }
        }
        else
        {
            if( onoff )
            {
                iTween.AudioTo( Trilha.gameObject,
                            iTween.Hash(        "delay", 0.0f,
                                                "volume", 0.7,
                                                "time", 1,
                                                "transition", "linear" ) );
            }
            else
            {
                iTween.AudioTo( Trilha.gameObject,
                               iTween.Hash(        "delay", 0.0f,
                                                   "volume", 0,
                                                   "time", 1,
                                                   "transition", "linear" ) );
            }
        }
    }
	
    /// <summary>
    /// Plays a sound chosen by its exact name. Nothing plays when Global.bEffect is false, and a
    /// name with no matching case is ignored. Race sounds, meaning the cases from BulletTime to
    /// VinhetaInicial plus Jump and Hurt, are skipped once RaceInfo.hasFinishedRace is true. Win,
    /// Loose, their Final forms and the menu sounds are not gated that way.
    /// </summary>
    public void playAudio( string strAudio )
    {

        if( Global.bMusic )
        {
            
        }
        
        if( Global.bEffect )
        {
            // Before the pre-countdown jingle plays, the intro jingle is faded out over one second
            // so the two do not overlap. This fade runs even after the race is finished, where the
            // switch below then plays nothing.
            if( strAudio.Equals("VinhetaAntesContagem") )
            {
                iTween.AudioTo( VinhetaInicial.gameObject,
                                iTween.Hash( "delay", 0.0f,
                                             "volume", 0,
                                             "time", 1,
                                             "transition", "linear" ) );
            }
            
			switch( strAudio )
			{
				case "BulletTime":
                    if (!RaceInfo.hasFinishedRace)
					BulletTime.Play();
					break;
				case "BulletTimeOut":
                    if (!RaceInfo.hasFinishedRace)
					BulletTimeOut.Play();
					break;
				case "HitFloor":
                    if (!RaceInfo.hasFinishedRace)
					HitFloor.Play();
					break;
				case "BeepIntro":
                    if (!RaceInfo.hasFinishedRace)
					BeepIntro.Play();
					break;
				case "BeepIntroGo":
                    if (!RaceInfo.hasFinishedRace)
					BeepIntroGo.Play();
					break;
				case "Crash":
                    if (!RaceInfo.hasFinishedRace)
					Crash.Play();
					break;
				case "Lap":
                    if (!RaceInfo.hasFinishedRace)
					Lap.Play();
					break;
                case "LastLap":
                    if (!RaceInfo.hasFinishedRace)
                    LastLap.Play();
                    break;
                case "Position1":
                    if (!RaceInfo.hasFinishedRace)
                        Position1.Play();
                    break;
                case "Position2":
                    if (!RaceInfo.hasFinishedRace)
                        Position2.Play();
                    break;
                case "Position3":
                    if (!RaceInfo.hasFinishedRace)
                        Position3.Play();
                    break;
                case "Position4":
                    if (!RaceInfo.hasFinishedRace)
                        Position4.Play();
                    break;
                case "Position5":
                    if (!RaceInfo.hasFinishedRace)
                        Position5.Play();
                    break;
                case "VinhetaAntesContagem":
                    if (!RaceInfo.hasFinishedRace)
                        VinhetaAntesContagem.Play();
                    break;
                case "VinhetaInicial":
                    if (!RaceInfo.hasFinishedRace)
                        VinhetaInicial.Play();
                    break;
                case "WinFinal":
                    // Music fades to 0 in one second. With music on, Report starts at once and rises
                    // to volume 1 over two seconds after a two second delay.
                    iTween.AudioTo( Trilha.gameObject,
                                     iTween.Hash(   "delay", 0.0f,
                                                    "volume", 0,
                                                    "time", 1,
                                                    "transition", "linear" ) );
                    // Report only starts when both effects and music are on, because this whole
                    // switch sits inside the Global.bEffect check.
                    if( Global.bMusic )
                    {
                        iTween.AudioTo( Report.gameObject,
                                        iTween.Hash(        "delay", 2.0f,
                                                            "volume", 1,
                                                            "time", 2,
                                                            "transition", "linear" ) );
                        Report.Play();
                    }
                    // Win is one of the sources Start creates only in race scenes.
                    Win.Play();
                    break;
				case "Win":
					Win.Play();
					break;
                // Same music handoff as WinFinal, ending with the character's lose clip.
                case "LooseFinal":
                    iTween.AudioTo( Trilha.gameObject,
                                     iTween.Hash(   "delay", 0.0f,
                                                    "volume", 0,
                                                    "time", 1,
                                                    "transition", "linear" ) );
                    if( Global.bMusic )
                    {
                        iTween.AudioTo( Report.gameObject,
                                        iTween.Hash(        "delay", 2.0f,
                                                            "volume", 1,
                                                            "time", 2,
                                                            "transition", "linear" ) );
                        Report.Play();
                    }
                    Loose.Play();
                    break;
                case "Loose":
                    Loose.Play();
                    break;
				case "Jump":
                    if (!RaceInfo.hasFinishedRace)
					Jump.Play();
					break;
				case "Hurt":
                    if (!RaceInfo.hasFinishedRace)
					Hurt.Play();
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
                case "Achievement":
                    Achievement.Play();
                    break;
			}
        }
    }
    
    /// <summary>
    /// Target of the iTween onComplete set up in Start; routing through playAudio keeps the effects
    /// and finished-race checks.
    /// </summary>
    public void PlayVinhetaInicial()
    {
        playAudio( "VinhetaInicial" );
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
