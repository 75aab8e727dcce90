using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class ReloadScene : MonoBehaviour
{
    // Start is called before the first frame update
    // Permet la déconnexion et le rechargement des scenes (rip singletons, musiques , etc..)
    private void Start()
    {
        Engine.Main.DisconnectSocket();
        DeleteAll();
        UnloadAllScenesExcept("#Reload");
        
        SceneManager.LoadScene(0);
    }

    // Update is called once per frame
    private void Update()
    {
        
    }

    public void DeleteAll()
    {
        GameObject[] allGameObjects = Object.FindObjectsByType<GameObject>();
        foreach (GameObject go in allGameObjects)
        {
            if (go.name != "[DOTween]" &&
                go.name != "~LeanTween")
            {
                Destroy(go);
            }
        }
    }
    
    private void UnloadAllScenesExcept(string sceneName)
    {
        int sceneCount = SceneManager.sceneCount;
        for (int i = 0; i < sceneCount; i++)
        {
            Scene currentScene = SceneManager.GetSceneAt(i);
            print(currentScene.name);

            if (currentScene.name != sceneName)
            {
                SceneManager.UnloadSceneAsync(currentScene);
            }
        }
    }
}
