using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public float maxPlaytime = 900f;
    public float currentPlayTime = 0f;
    /// <summary>
    /// Percentage of the survival time elapsed; 450 of 900 seconds gives 50.
    /// </summary>
    public float repairState {
        get =>  ((currentPlayTime/maxPlaytime)*100);
    }

    public Text showRepairState;
    // Start is called before the first frame update
    void Start()
    {
        currentPlayTime = 0f;
    }

    // Update is called once per frame
    private void Update()
    {
        showRepairState.text = ((int) repairState) + "%";
        currentPlayTime += Time.deltaTime;
        // Reaching maxPlaytime wins the game by loading the win scene.
        if (currentPlayTime >= maxPlaytime)
        {
            SceneManager.LoadScene("WinScene");
        }
    }

}
