/*
 * Prepares the track scene at start. Objects tagged "pista" get mesh colliders, "River" gets
 * texture animation if present, and two page views are logged with the device and race id. Named
 * decoration objects are then removed or, in the other branch, a "Chafaris" prefab is spawned at
 * each "chafaris" marker.
 */
using UnityEngine;

public class AddMeshCollider : MonoBehaviour {

    public GameObject[] addObj;
	
    // Use this for initialization
    void Start()
    {
			addObj = GameObject.FindGameObjectsWithTag("pista");
			foreach (GameObject a in addObj)
			{
				a.AddComponent("MeshCollider");
			}
			
			GameObject track = GameObject.Find("River");
			
            if(track)
            	track.AddComponent("TextureAnimMar");
				
			Google.analytics.logPageView("/"+Global.device + "/Gameplay/");

			Google.analytics.logPageView("/"+Global.device + "/Gameplay/"+RaceInfo.ID);
			
			bool device = false;
			
			if (Application.platform == RuntimePlatform.IPhonePlayer){
				
				switch (iPhoneSettings.generation)
				{
					case iPhoneGeneration.iPhone:
						device = true;
						break;
					
					case iPhoneGeneration.iPhone3G:
						device = true;
						break;
					case iPhoneGeneration.iPhone3GS:
						device = true;
						break;
					case iPhoneGeneration.iPodTouch1Gen:
						device = true;
						break;
					
					case iPhoneGeneration.iPodTouch2Gen:
						device = true;
						break;
					case iPhoneGeneration.iPodTouch3Gen:
						device = true;
						break;
				}
			}
			
			// The markers are gathered before the branch so both branches can use them.
			addObj = GameObject.FindGameObjectsWithTag("chafaris");
			
			device = true;
			if(device){
				GameObject chafaris = GameObject.Find("8Flores");
				if(chafaris){
					Destroy(chafaris);
				}
				chafaris = GameObject.Find("8Gramas");
				if(chafaris){
					Destroy(chafaris);
				}
				chafaris = GameObject.Find("2Arbustos");
				if(chafaris){
					Destroy(chafaris);
				}
				chafaris = GameObject.Find("4Hidrante");
				if(chafaris){
					Destroy(chafaris);
				}
			}else{
				GameObject preFabChafaris = Resources.Load("Chafaris") as GameObject;
				foreach (GameObject a in addObj)
				{
					// Each copy takes the marker's position, rotation and scale.
					GameObject b = Instantiate(preFabChafaris, a.transform.position, Quaternion.identity) as GameObject;
			        b.transform.rotation = a.transform.rotation;
			        b.transform.localScale = a.transform.localScale;
				}
			}

		// Markers are destroyed in either branch once they are no longer needed.
		foreach (GameObject a in addObj)
		{
				Destroy(a.gameObject);
		}
    }
}
