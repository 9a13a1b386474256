using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene navigation handlers for menu buttons.
/// </summary>
public class StartScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void StartGame()
    {
        SceneManager.LoadScene("Final Map");
    }

    public void StopGame()
    {
        Application.Quit();
    }

    public void StartMenu()
    {
        SceneManager.LoadScene("StartScene");
    }
}
