using UnityEngine;

/// <summary>
/// Track select panel, the grandparent of every ItemPista.
/// </summary>
public class SelecaoPista : MonoBehaviour {

	void Start(){
		foreach(ItemPista item in GetComponentsInChildren<ItemPista>()){
			item.Init();
		}
	}

	// Turns the track list off before the next panel comes in.
	public void DesativaTexturas(){
		Utils.HideObject(gameObject);
	}
}
