/*
 * Per-run values kept only in memory: current score, score needed to pass, and the level being
 * played.
 */
using UnityEngine;

public class SceneDataTemp
{
    public int Score;
    public int TargetScore;
    public int Level = 1;
}
