/*
 * Singleton that holds saved progress (Data) and per-run values (DataTemp) and raises static
 * events for mode, score, best-score and level-load changes. Awake builds the save path, then
 * replaces Data with the saved file if one loads. Score gains flow from AddScore into Data. A new
 * best score writes the file and notifies listeners.
 */
using System;
using UnityEngine;

public class GameManagerScript : MonoBehaviour
{
    #region Singleton
    public static GameManagerScript Instance;
    #endregion

    #region Delegates
    public enum GameModes { Play, Pause }; 
    private GameModes _gameMode = GameModes.Play;
    
    public delegate void GameStateChanged(GameModes newMode);
    public static event GameStateChanged OnGameStateChanged;

    public delegate void ScoreChanged(int score);
    public static event ScoreChanged OnScoreChanged;

    public delegate void BestScoreChanged(int score);
    public static event BestScoreChanged OnBestScoreChanged;

    public delegate void LoadLevel(int level);
    public static event LoadLevel OnLoadLevel;

    #endregion

    private ScoreMultiplier _multiplier;

    public SceneData Data = new SceneData();
    public SceneDataTemp DataTemp = new SceneDataTemp();

    void Awake()
    {
        // A duplicate instance destroys its whole GameObject and returns before it can replace
        // Instance.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        // Init must run before LoadData, because loading reads Data.SavePath.
        Data.Init();
        LoadData();

        Application.runInBackground = true;
    }

    #region Events

    void Update()
    {
        switch (GameMode)
        {
            case GameModes.Play:
                break;
            case GameModes.Pause:
                break;
        }
    }

    #endregion

    #region Delegate Invokes

    public GameModes GameMode
    {
        get
        {
            return _gameMode;
        }
        set
        {
            // Handlers run before the field changes, so reading GameMode inside a handler still
            // returns the old mode.
            InvokeOnGameStateChanged(value);
            _gameMode = value;
        }
    }
    public void InvokeOnGameStateChanged(GameModes newMode)
    {
        //If the delegate is not null, call it sending our parameter (_gameMode)
        if (OnGameStateChanged != null)
        {
            OnGameStateChanged(newMode);
        }
    }

    public ScoreMultiplier Multiplier
    {
        get
        {
            // Looks up the first ScoreMultiplier in the scene on first use and caches it. If none
            // exists, null is returned and the search repeats on the next call.
            return _multiplier ?? (_multiplier = FindObjectOfType<ScoreMultiplier>());
        }
        set
        {
            _multiplier = value;
        }
    }

    /// <summary>
    /// Only gains count toward the lifetime total and best score. The best-score check compares
    /// the run total after this gain. Handlers receive the delta, not the new total.
    /// </summary>
    public void AddScore(int level, int score)
    {
        if (score > 0)
        {
            Data.ScoreTotal += score;
            Data.CheckBestScore(level, DataTemp.Score + score);
        }


        DataTemp.Score += score;
        // Penalties are clamped here. For example, 50 + (-100) = -50 becomes 0, while handlers
        // still receive -100.
        if (DataTemp.Score < 0)
            DataTemp.Score = 0;

        InvokeOnScoreChanged(score);

        Debug.Log("Adding score: " + score + " -> " + DataTemp.Score);
    }

    public void InvokeOnScoreChanged(int score)
    {
        //If the delegate is not null, call it sending our parameter (_score)
        if (OnScoreChanged != null)
        {
            OnScoreChanged(score);
        }
    }

    public void InvokeOnBestScoreChanged(int score)
    {
        // The file is written before listeners run, so every new best is on disk even if a handler
        // throws.
        SaveData();

        if (OnBestScoreChanged != null)
        {
            OnBestScoreChanged(score);
        }
    }

    public void InvokeLoadLevel(int level)
    {
        // Saving first persists any level change before listeners set up the new level.
        SaveData();

        if(OnLoadLevel != null)
        {
            OnLoadLevel(level);
        }
    }

    #endregion

    #region Save / Load

    #region Save
    public void SaveData()
    {
        // File.Create replaces any existing save file in full.
        SceneDataWriter.Save(Data.SavePath, Data);
    }

    #endregion

    #region Load
    public void LoadData()
    {
        var save = SceneDataWriter.Load<SceneData>(Data.SavePath);
        if (save != null)
            Data = save;
    }

    #endregion

    #endregion
}
