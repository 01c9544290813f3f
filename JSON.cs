/*
 * Parses JSON text into nested Dictionary<string,object> and ArrayList values, and keeps every
 * scalar as a string. It walks the characters once. The current object is kept in root and the
 * current array in list, with a stack of parent containers that is pushed on each opening bracket
 * and popped on each closing one.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class JSON {
	
	public JSON(){
		
	}
	
	public static IDictionary<string,object> ParseJSON(string json) {
		IDictionary<string,object> root = new Dictionary<string,object>();
		ArrayList stack = new ArrayList();
		ArrayList list = new ArrayList();
		const char quote = '"';
		bool inquote = false;
		bool isvalue = false;
		string tokened = String.Empty;
		string named = String.Empty;
		bool inlist = false;
		
		// Skips the first and last characters, so the text must be a single object in braces.
		// Whitespace outside strings becomes part of keys or values, and escapes are not handled.
		// Example: {"data":[{"uid":"1"}]} gives data mapped to a list that holds one dictionary
		// with uid "1".
		for(int i = 1 ; i < json.Length-1 ; i++) {
			char c = json[i];
			
			if(c == quote) {
				if(inquote) {
					inquote = false;
					// isvalue makes an empty quoted string "" count as a value even though tokened
					// is empty.
					isvalue = true;
				}
				else {
					inquote = true;
					tokened = String.Empty;
				}
			}
			else if(inquote) {
				tokened += c;
			}
			else if(c == '{') {
				if(inlist) {
					root = new Dictionary<string,object>();
					list.Add(root);
					stack.Add(list);
					inlist = false;
				}
				else {
					root[named] = new Dictionary<string,object>();
					stack.Add(root);
					root = root[named] as Dictionary<string,object>;
					named = String.Empty;
				}
			}
			else if(c == '[') {
				if(inlist) {
					ArrayList nlist = new ArrayList();
					list.Add(nlist);
					stack.Add(list);
					list = nlist;
				}
				else {
					list = new ArrayList();
					stack.Add(root);
					root[named] = list;
					named = String.Empty;
				}
				inlist = true;
			}
			else if(c == ']' || c == '}') {
				if(isvalue || tokened != String.Empty) {
					if(inlist) {
						Debug.Log("quotedString " + tokened);
						list.Add(tokened);
					}
					else {
						root[named] = tokened;
						named = String.Empty;
					}
					isvalue = false;
					tokened = String.Empty;
				}
				object lroot = stack[stack.Count-1];
				stack.RemoveAt(stack.Count-1);
				if(lroot is IDictionary) {
					root = lroot as IDictionary<string,object>;
					inlist = false;
				}
				else {
					list = lroot as ArrayList;
					inlist = true;
				}
			}
			else if(c == ':') {
				named = tokened;
				isvalue = false;
				tokened = String.Empty;
			}
			else if(c == ',') {
				if(isvalue || tokened != String.Empty) {
					if(inlist) {
						list.Add(tokened);
					}
					else {
						root[named] = tokened;
						named = String.Empty;
					}
					isvalue = false;
					tokened = String.Empty;
				}
			}
			else {
				tokened += c;
			}
		}
		if(isvalue || tokened != String.Empty) {
			if(inlist) {
				list.Add(tokened);
			}
			else {
				root[named] = tokened;
				named = String.Empty;
			}
			isvalue = false;
		}
		return root;
	}

}
