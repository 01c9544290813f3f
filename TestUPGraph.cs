/*
 * MonoBehaviour that only holds a UPGraph reference and a UPGraphCall field.
 */
using UnityEngine;
using System.Security.Cryptography;

public class TestUPGraph : MonoBehaviour {
	
	public UPGraph graph;
	
	private UPGraphCall posting;
}
