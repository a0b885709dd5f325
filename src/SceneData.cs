/*
 * Saved progress: lifetime score total, current level, best score per level and the save file
 * path. CheckBestScore stores a level's first score or any higher one, and each store asks
 * GameManagerScript to save and notify listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SceneData
{
    public int ScoreTotal;
    public int Level = 1;
    public Dictionary<int, int> BestScores = new Dictionary<int, int>();

    public string SavePath;

    public void Init()
    {
        // Points to stats.dat under Unity's per-user persistentDataPath.
        SavePath = Application.persistentDataPath + "/stats.dat";
    }

    public void CheckBestScore(int level, int score)
    {
        if (!BestScores.ContainsKey(level))
        {
            // A level's first recorded score always counts as a new best, however small.
            BestScores.Add(level, score);
            UpdatedBestScore(score);
        }
        else
        {
            if (BestScores[level] < score)
            {
                BestScores[level] = score;
                UpdatedBestScore(score);
            }
        }
    }

    private void UpdatedBestScore(int score)
    {
        GameManagerScript.Instance.InvokeOnBestScoreChanged(score);
    }
}
