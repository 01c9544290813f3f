/*
 * Picks each text between a Portuguese and an English literal on every call, so a language change
 * in GameOptions shows in the next message; any language other than LANGUAGE_PORTUGUESE gets
 * English. GetFacebookPost reads RaceInfo and Global at the moment it is called.
 */
using UnityEngine;

/// <summary>
/// Message texts in the current language (GameOptions.Instance.Language).
/// </summary>
public class AlertMessages {
	static string Text(string portuguese, string english){
		return GameOptions.Instance.Language == GameOptions.LANGUAGE_PORTUGUESE ? portuguese : english;
	}

	public static string Connecting(){ return Text("Conectando...", "Connecting..."); }
	public static string Loading(){ return Text("Carregando...", "Loading..."); }
	public static string Sending(){ return Text("Enviando...", "Sending..."); }
	public static string EmailSent(){ return Text("E-mail enviado!", "E-mail sent!"); }
	public static string EmailSentError(){ return Text("Erro ao enviar o e-mail.", "Could not send the e-mail."); }
	public static string GeneralError(){ return Text("Ocorreu um erro. Tente novamente.", "Something went wrong. Please try again."); }
	public static string InvalidUser(){ return Text("Usuário inválido.", "Invalid user."); }
	public static string NewWallpaper(){ return Text("Novo wallpaper liberado!", "New wallpaper unlocked!"); }
	public static string NewPapertoy(){ return Text("Novo papertoy liberado!", "New papertoy unlocked!"); }

	/// <summary>
	/// The race post. forPost joins title and body with '#' (UPGraph.FacebookPost splits on it);
	/// otherwise with a line break for display.
	/// </summary>
	public static string GetFacebookPost(bool forPost){
		string title = Text("Corri na pista " + RaceInfo.level + "!", "I raced on track " + RaceInfo.level + "!");
		string body = Text("Meu tempo: ", "My time: ") + Utils.FormatTime(RaceInfo.raceTime);
		if(Global.desafiouAlguem){
			float friendTime;
			body += Text(". Desafiei ", ". I challenged ") + Global.friendName;
			// Global.friendTime is text; when it does not parse, the friend's name stays and the
			// bracketed time is left out.
			if(float.TryParse(Global.friendTime, out friendTime)) body += " (" + Utils.FormatTime(friendTime) + ")";
		}
		return title + (forPost ? "#" : "\n") + body;
	}
}
