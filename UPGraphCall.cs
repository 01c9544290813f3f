/*
 * Builds a form for a graph command with command, hash and version fields, an upfb_method flag
 * when post is true, and extra fields whose names are prefixed "up_". Complete waits on web and
 * parses its text with JSON.ParseJSON into response.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;

public class UPGraphCall {
	
	public IDictionary<string,object> response;
	
	public WWW web;
	
	public Coroutine complete;
	
	public bool completed;
	
    public UPGraphCall ( string cmd, string hash, string phash, IDictionary<string,object> fields, bool post ) {
        WWWForm form = new WWWForm();
        form.AddField("command", cmd);
        form.AddField("hash", hash);
		form.AddField("version", UPGraphConfig.version);
		if(post){
			form.AddField("upfb_method", "post");
		}
        
        if(fields != null){
			foreach(KeyValuePair<string, object> kvp in fields) {
				form.AddField( "up_" + kvp.Key, "" + kvp.Value);
			}
		}

    	Application.ExternalCall("requestUserData");
    }
	
	public IEnumerator Complete() {
		yield return web;
		completed = true;
		Debug.Log("UPGraphCall Complete " + web.text);
		response = JSON.ParseJSON(web.text);
	}
}
