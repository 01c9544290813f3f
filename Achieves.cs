/*
 * Holds a user id and an achievements string as settable properties.
 */
using UnityEngine;

public class Achieves {
	
	public Achieves(){}

	public int userId {get; set;}
	
	public string achievements {get; set;}
}
