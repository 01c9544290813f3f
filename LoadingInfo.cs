/// <summary>
/// Holds the destination scene name that SceneManager.LoadScene records before loading.
/// </summary>
public class LoadingInfo
{
    public static string nextScene;
}
