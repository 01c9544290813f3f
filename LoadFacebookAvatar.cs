/*
 * Fills one friend button. It loads and caches the friend's square profile picture, then writes a
 * shortened name and, in record mode, the formatted best time. Selecting the button copies that
 * friend's entry into the Global challenge fields and starts the challenge through
 * SelecaoFriendFacebook.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LoadFacebookAvatar : MonoBehaviour {
	public MeshRenderer meshFace;
	
	public SpriteText friendName;
	
	public SpriteText friendNameWithRecord;
	public SpriteText txtTempo;
	
	public int index = -1;
	
	public string id = string.Empty;
	public string tempo = string.Empty;
	
	private SelecaoFriendFacebook selecaoFriendFacebook;
	
	public IEnumerator renderFriendButton ( string pId, string pName, int pIndex, string pTempo ) {
		GameObject goPai = GameObject.Find("FacebookFriendsPainel");
		selecaoFriendFacebook = goPai.GetComponent<SelecaoFriendFacebook>();
		
		index = pIndex;
		id = pId;
		tempo = pTempo;
		
		if (Global.textures == null){
			Global.textures = new Dictionary<string, object>();	
		}
		
		// The loader is cached under the friend id only after its download finishes.
		if (!Global.textures.Contains(id)) {
			TextureLoader tex = new TextureLoader();
			tex.complete = StartCoroutine(tex.LoadTexture("https://graph.facebook.com/" + id + "/picture?type=square"));
			yield return tex.complete;
			Global.textures[id] = tex;
		}
		
		TextureLoader friendTex = Global.textures[id] as TextureLoader;
		meshFace.renderer.material.mainTexture = friendTex.texture;
		
		
		string nome = string.Empty;
		
		if(Global.isFriendWithRecord){
			// Names longer than 6 characters keep 5 and gain a dot, so "Roberto" becomes "ROBER.";
			// without a record, names longer than 12 keep 11 plus "...".
			nome = (pName.Length > 6)?  pName.Substring(0, 5) + "." : pName;
			nome = nome.ToUpper();
			
			friendNameWithRecord.Text = nome;
			txtTempo.Text = Utils.FormatTime(Convert.ToSingle(pTempo));
		}else{
			nome = (pName.Length > 12)?  pName.Substring(0, 11) + "..." : pName;
			nome = nome.ToUpper();
			
			friendName.Text = nome;
		}
	}
	
	public void mSelect(){
		// A label is filled only after the avatar is cached, so an empty label means the button is
		// still loading and the press is ignored.
		if( (Global.isFriendWithRecord && friendNameWithRecord.Text != string.Empty) || 
			(!Global.isFriendWithRecord && friendName.Text != string.Empty) )
		{
			TextureLoader friendTex = Global.textures[id] as TextureLoader;
			
			Global.friendTexture = friendTex.texture;
			
			IDictionary data;
			
			if(Global.isFriendWithRecord){
				// index is the friend's position in whichever list was shown when the button was
				// filled.
				data = Global.friendsWithRecord[index] as IDictionary;
			}else{
				data = Global.friends[index] as IDictionary;
			}
			
			Global.friendId = "" + data["uid"];
			Global.friendName = "" + data["name"];
			Global.friendTime = "" + data["time"];
			Global.friendCity = RaceInfo.level;
			
			Global.desafiouAlguem = true;
			
			selecaoFriendFacebook.Play();
		}
	}
}
