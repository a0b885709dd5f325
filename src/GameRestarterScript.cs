/*
 * Loads the scene at build index 0, which the constant names as the main menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameRestarterScript : MonoBehaviour {
    const int MAINMENU = 0;

    public void RestartGame()
    {
        Debug.Log("Restart game!");
        SceneManager.LoadScene(MAINMENU);
    }
}
