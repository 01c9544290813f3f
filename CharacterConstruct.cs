/*
 * Sets up the NPCs for Global.levelActive. For each entry of that level's vNPC, the matching NPC
 * object moves to the level's transform, and its children named with a leading digit 1 to 4 are
 * destroyed unless that digit equals the NPC index plus one. NPC 0 thus keeps only "1" children.
 */
using UnityEngine;

public class CharacterConstruct : MonoBehaviour {
	
	public GameObject[] vNPCGO;

    [System.Serializable]
    public class NPCLevel
    {
        public int[] vNPC;
		public Transform[] vTransform;
    }

    public NPCLevel[] vNPCLevel;
	
	public GameObject carObj;
	
	private int i;
	
	// Use this for initialization
	void Start () 
	{   
        
		i = 0;
		while (i < vNPCLevel[Global.levelActive].vNPC.Length)
		{
			
			vNPCGO[i].gameObject.transform.position = vNPCLevel[Global.levelActive].vTransform[i].position;
			
			foreach (Transform child in vNPCGO[i].GetComponentsInChildren<Transform>()) 
			{
				
				string nameD = child.gameObject.name.Substring(0,1);
				if(child.name != this.vNPCGO[i].gameObject.name && child.gameObject.name != "todos_inimigos"){
					
					
					if(nameD == "1" || nameD == "2" || nameD == "3" || nameD == "4"){
						if(nameD == "1" && i != 0){
							Destroy(child.gameObject);
						}else if(nameD == "2" && i != 1){
							Destroy(child.gameObject);
						}else if(nameD == "3" && i != 2){
							Destroy(child.gameObject);
						}else if(nameD == "4" && i != 3){
							Destroy(child.gameObject);
						}
						
					}
				}
			}
			i++;
		}
	}
	
}
