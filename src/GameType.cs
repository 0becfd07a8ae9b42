using UnityEngine;
using UnityEngine.SceneManagement;

public class GameType : MonoBehaviour
{
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        // Reads the same data.json that GameManager later reads.
        string path = System.IO.Path.Combine(Application.dataPath, "data.json");

        if (System.IO.File.Exists(path))
        {
            string json = System.IO.File.ReadAllText(path);

            JsonInfo info = JsonUtility.FromJson<JsonInfo>(json);
            // gameType must name a scene in the build. When the file is missing, the current scene
            // stays.
            SceneManager.LoadScene(info.gameType);
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
