/*
 * Singleton that starts scene changes through a loading screen. LoadScene records the destination
 * in LoadingInfo.nextScene and shows the GUILoading on the object named Loading. When that
 * screen's hide event fires, it loads the scene named Loading.
 */
using UnityEngine;
 
public class SceneManager
{
    private static readonly SceneManager _instance;
    private string destScene;
 
    private bool firstScene = true;
 
    private SceneManager()
    {
    }
 
    static SceneManager()
    {
        _instance = new SceneManager();
    }
 
    public static SceneManager Instance
    {
        get
        {
            return _instance;
        }
    }

	public void LoadScene (string sceneName) {

		destScene = sceneName;
		LoadingInfo.nextScene = destScene;
        GUILoading guiLoading = GameObject.Find("Loading").GetComponent<GUILoading>();
        guiLoading.OnHide += new GUILoading.Hide(LoadNextApplication);
        guiLoading.Show();
        
    }
 
 
    private void LoadNextApplication()
    {
        Application.LoadLevel("Loading");
       
    }
    public bool IsFirstScene()
    {
        // Returns true on the first call only, and every later call gets false.
        bool firstSceneTemp = firstScene;
        if (this.firstScene)
            this.firstScene = false;
 
        return firstSceneTemp;
    }  
    
}
