/*
 * Data for one mark segment; lastIndex starts at -1.
 */
using UnityEngine;

[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (MeshRenderer))]
public class MarkSection {
	public Vector3 pos;
	public Vector3 normal;
	public Vector3 posl, posr;	
	public float intensity;	public int lastIndex = -1;
}
