/*
 * Singleton holding the music, sound effect and language settings; each Turn method sets the
 * matching Global flag and an on or off string.
 */
using UnityEngine;

public class GameOptions
{
	private GameOptions()
	{		
	}
	
	private static readonly GameOptions _instance = new GameOptions();
	public static GameOptions Instance { get { return _instance;  } }
	
	private string music = "on";
	private string sfx = "on";
	
	public static readonly string LANGUAGE_PORTUGUESE = "pt";
	public static readonly string LANGUAGE_ENGLISH = "en";
	
	
	private string language = "pt";
	
	
	public string Music
	{
		get { return music; }
	}
	
	public string SFX
	{
		get { return sfx; }
	}
	
	public string Language
	{
		get { return language; }
	}
	
	public void TurnMusicOn()
	{
		Global.bMusic = true;
		music = "on";
	}
	
	public void TurnMusicOff()
	{
		Global.bMusic = false;
		music = "off";
	}
	
	public void TurnSFXOn()
	{
		Global.bEffect = true;
		sfx = "on";
	}
	
	public void TurnSFXOff()
	{
		Global.bEffect = false;
		sfx = "off";
	}
	
	public void SetLanguage(string language)
	{
		this.language = language;
		// ExternalCall runs the changeLang JavaScript function in the page hosting the web player,
		// passing the new language code.
		Application.ExternalCall("changeLang", this.language); 
	}
}
