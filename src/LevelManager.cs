/*
 * Sets up and ends each level. On Start and on every OnLoadLevel event, it picks a background and
 * decides the level. It disables all launchers, then enables this level's set and sets the target
 * score and music. After the music stops, it compares the run score with the target. ContinueFlag
 * 0 forces level 1 and then sets the flag to 1, so later setups use the saved level. Level 11
 * loads the Victory scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
	public BaseController LaunchControl;
	public AudioClip[] LevelAudioClips;
	public AudioClip CurrentAudio;
	public AudioSource AudioSourceElement;
	public AudioSource StartLevel;

	public UIManagerPlay UIManagerPlayElement;

	public BackgroundController Background;

	// Use this for initialization
	void Start ()
	{
		// Replaces any inspector value with this object's own AudioSource.
		AudioSourceElement = GetComponent<AudioSource>();
		AddListeners();
		SetupLevel();
	}

	private void CheckBeatLevel()
	{
		// The target is inclusive: on level 1, a score of exactly 300 passes.
		if(GameManagerScript.Instance.DataTemp.Score >= GameManagerScript.Instance.DataTemp.TargetScore)
		{
			// Only changes the level in memory; it reaches disk on a later SaveData.
			GameManagerScript.Instance.Data.Level++;
			UIManagerPlayElement.ShowSuccess();
		} else
		{
			UIManagerPlayElement.ShowFailure();
		}
	}

	void OnDestroy()
	{
		// The event is static, so the handler must be removed or it would keep firing on a
		// destroyed manager.
		RemoveListeners();
	}

	#region Listeners

	void AddListeners()
	{
		GameManagerScript.OnLoadLevel += OnLoadLevel;
	}

	void RemoveListeners()
	{
		GameManagerScript.OnLoadLevel -= OnLoadLevel;
	}

	void OnLoadLevel(int level)
	{
		SetupLevel();
	}

	#endregion

	void SetupLevel()
	{
		Background.NewBackground();
		StartLevel.Play();

        int _useLevel;
        // GetInt returns 0 for a missing key, so a first-ever run also starts at level 1.
        if (PlayerPrefs.GetInt("ContinueFlag") == 0)
        {
            PlayerPrefs.SetInt("ContinueFlag", 1);
            _useLevel = 1;
            GameManagerScript.Instance.Data.Level = 1;
            // Saves the reset level. Raising OnLoadLevel here would run SetupLevel again inside
            // this call, setting the level up twice.
            GameManagerScript.Instance.SaveData();
        }
        else
            _useLevel = GameManagerScript.Instance.Data.Level;

        GameManagerScript.Instance.DataTemp.Level = _useLevel;
        Debug.Log("LevelManager::SetupLevel > Setting up level: " + _useLevel);
        
		// Disabling every launcher first empties their queues. It also makes the following
		// SetActive(true) calls run OnEnable again, restarting their timing coroutines.
		LaunchControl.ClearLevel();
		GameManagerScript.Instance.DataTemp.Score = 0;
		GameManagerScript.Instance.Multiplier.ResetMultiplier();

		// Launcher numbers index LaunchControl.Launchers (0 to 5) and clip numbers index
		// LevelAudioClips (0 to 5). A level outside 1 to 11 enables nothing and keeps the previous
		// CurrentAudio. Case 11 requests the Victory scene, but the UI call and DelayPlay below
		// still run this frame.
		switch (_useLevel)
		{
			case 1:
				LaunchControl.EnableLauncher(0);
				GameManagerScript.Instance.DataTemp.TargetScore = 300;
				CurrentAudio = LevelAudioClips[0];
				break;
			case 2:
				LaunchControl.EnableLauncher(1);
				GameManagerScript.Instance.DataTemp.TargetScore = 150;
				CurrentAudio = LevelAudioClips[1];
				break;
			case 3:
				LaunchControl.EnableLauncher(0);
				LaunchControl.EnableLauncher(1);
				GameManagerScript.Instance.DataTemp.TargetScore = 650;
				CurrentAudio = LevelAudioClips[1];
				break;
			case 4:
				LaunchControl.EnableLauncher(0);
				LaunchControl.EnableLauncher(1);
				LaunchControl.EnableLauncher(2);
				GameManagerScript.Instance.DataTemp.TargetScore = 1800;
				CurrentAudio = LevelAudioClips[2];
				break;
			case 5:
				LaunchControl.EnableLauncher(0);
				LaunchControl.EnableLauncher(1);
				LaunchControl.EnableLauncher(2);
				LaunchControl.EnableLauncher(3);
				GameManagerScript.Instance.DataTemp.TargetScore = 22000;
				CurrentAudio = LevelAudioClips[3];
				break;
			case 6:
				LaunchControl.EnableLauncher(4);
				GameManagerScript.Instance.DataTemp.TargetScore = 24000;
				CurrentAudio = LevelAudioClips[4];
				break;
			case 7:
				LaunchControl.EnableLauncher(0);
				LaunchControl.EnableLauncher(4);
				GameManagerScript.Instance.DataTemp.TargetScore = 25500;
				CurrentAudio = LevelAudioClips[4];
				break;
			case 8:
				LaunchControl.EnableLauncher(0);
				LaunchControl.EnableLauncher(3);
				LaunchControl.EnableLauncher(4);
				GameManagerScript.Instance.DataTemp.TargetScore = 35000;
				CurrentAudio = LevelAudioClips[4];
				break;
			case 9:
				LaunchControl.EnableLauncher(5);
				LaunchControl.EnableLauncher(0);
				GameManagerScript.Instance.DataTemp.TargetScore = 36500;
				CurrentAudio = LevelAudioClips[5];
				break;
			case 10:
				LaunchControl.EnableLauncher(5);
				LaunchControl.EnableLauncher(1);
				LaunchControl.EnableLauncher(0);
				GameManagerScript.Instance.DataTemp.TargetScore = 40000;
				CurrentAudio = LevelAudioClips[5];
				break;
			case 11:
				SceneManager.LoadScene("Victory");
				break;
		}

		UIManagerPlayElement.OnLoadLevel(GameManagerScript.Instance.DataTemp.Level);
		StartCoroutine(DelayPlay());
	}

	IEnumerator DelayPlay()
	{
		// The half-second gap lets the StartLevel sound play before the level music begins.
		yield return new WaitForSeconds(0.5f);
		AudioSourceElement.clip = CurrentAudio;
		AudioSourceElement.Play();

		// Polls every 0.2 seconds. The level is judged as soon as the source stops playing, for
		// whatever reason.
		while (AudioSourceElement.isPlaying)
		{
			yield return new WaitForSeconds(0.2f);
		}

		CheckBeatLevel();
	}

}
