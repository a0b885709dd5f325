/*
 * Drives the play-scene HUD: it subscribes to GameManagerScript's static score, best-score and
 * level-load events in Start, drops them in OnDestroy, and rewrites the score, best, target and
 * level labels when they fire. PressButton maps UI button names to loading the menu scene or
 * toggling pause, which shows the pause panel and sets the shared
 * GameManagerScript.Instance.GameMode. PlayLevel asks the game manager to load the stored level
 * and hides the result panels. Button actions play their sound through one shared AudioSource.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManagerPlay : MonoBehaviour
{
    public string ReturnMenu = "MainMenu";

    public AudioClip Play;
    public AudioClip OK;
    public AudioClip Cancel;
    public AudioClip PanelChange;

    public AudioSource Source;

    public Text ScoreText;
    public Text BestScoreText;
    public Text NeedScoreText;
    public Text LevelText;

    public GameObject PausePanel;
    public GameObject SuccessPanel;
    public GameObject FailPanel;

    //Caching buttons
    private static Dictionary<string, int> buttonIndices;

    // Use this for initialization
    public void Start () {
        AddListeners();
    }

    private void OnDestroy(){
        // The events are static, so without this they would keep calling into this destroyed
        // component and its labels.
        RemoveListeners();
    }

    //Events
    private void AddListeners(){
        GameManagerScript.OnScoreChanged += OnScoreChanged;
        GameManagerScript.OnBestScoreChanged += OnBestScoreChanged;
        GameManagerScript.OnLoadLevel += OnLoadLevel;
    }

    private void RemoveListeners(){
        GameManagerScript.OnScoreChanged -= OnScoreChanged;
        GameManagerScript.OnBestScoreChanged -= OnBestScoreChanged;
        GameManagerScript.OnLoadLevel -= OnLoadLevel;
    }

    //Buttons
    public void PressButton(string button){
        switch (button){
            case "Return":
                LoadLevel(ReturnMenu);
                PlaySound(Cancel);
                break;

            //Game Buttons
            case "Pause":
                // Toggles: any mode other than Pause pauses, and a second press while paused
                // resumes Play.
                if (GameManagerScript.Instance.GameMode != GameManagerScript.GameModes.Pause){
                    PausePanel.SetActive(true);
                    GameManagerScript.Instance.GameMode = GameManagerScript.GameModes.Pause;

                    RectTransform rect = PausePanel.GetComponent<RectTransform>();
                    if (rect != null){
                        // The panel starts at zero scale so the tween grows it to full size over
                        // 0.5 seconds. Panels without a RectTransform just appear.
                        rect.localScale = Vector3.zero;
                        LeanTween.scale(rect, Vector3.one, 0.5f).tweenType = LeanTweenType.easeInOutElastic;
                    }

                    PlaySound(OK);
                        
                }
                else{
                    GameManagerScript.Instance.GameMode = GameManagerScript.GameModes.Play;
                    PausePanel.SetActive(false);
                    PlaySound(PanelChange);
                }
                break;
            
            case "Close":
                // Unlike the Pause toggle, this always resumes Play, whatever the current mode.
                GameManagerScript.Instance.GameMode = GameManagerScript.GameModes.Play;
                PlaySound(PanelChange);
                PausePanel.SetActive(false);
                break;
        }
    }

    private void PlaySound(AudioClip SFX){
        // Swapping the clip on the one source cuts off any sound still playing.
        Source.clip = SFX;
        Source.Play();
    }

    private void LoadLevel(string level){
        SceneManager.LoadScene(level);
    }

    //Events
    public void OnScoreChanged(int score){
        // Shows DataTemp.Score rather than the passed argument.
        UpdateScoreText(GameManagerScript.Instance.DataTemp.Score);

    }

    public void OnBestScoreChanged(int score){
        UpdateBestScoreText(score);
    }
    
    public void OnLoadLevel(int level){
        Debug.Log("UIManagerPlay.OnLoadLevel > Req " + level + ", actual " + GameManagerScript.Instance.DataTemp.Level );
        // A level load resets the shown score to 0 and looks up the best score by level number.
        UpdateScoreText(0);

        // With no stored best for this level, the best score shows 0.
        if (GameManagerScript.Instance.Data.BestScores.ContainsKey(level)){
            UpdateBestScoreText(GameManagerScript.Instance.Data.BestScores[level]);
        }
        else{
            UpdateBestScoreText(0);
        }
        UpdateNeedScoreText(GameManagerScript.Instance.DataTemp.TargetScore);

        LevelText.text = "LEVEL " + level;
    }

    //UI Update
    private void UpdateScoreText(int score){
        ScoreText.text = "SCORE: " + score;
    }
    private void UpdateBestScoreText(int score){
        BestScoreText.text = "BEST SCORE: " + score;
    }
    private void UpdateNeedScoreText(int score){
        NeedScoreText.text = "NEED SCORE: " + score;
    }

    public void PlayLevel(){
        // Requests the level stored in Data.Level. The HUD labels are refreshed by OnLoadLevel
        // when the manager raises that event.
        GameManagerScript.Instance.InvokeLoadLevel( GameManagerScript.Instance.Data.Level );

        SuccessPanel.SetActive(false);
        FailPanel.SetActive(false);

        PlaySound(OK);
    }

    public void ShowSuccess(){
        SuccessPanel.SetActive(true);
    }

    public void ShowFailure(){
        FailPanel.SetActive(true);
    }
}
