/*
 * Tracks live balls and drives the launchers. BallRegistry holds every ScoreCollider that has
 * started and not yet been destroyed. BaseController turns launchers on for a level, fires every
 * active one when Tab is pressed, and penalises a number-key press when no ball on that line is
 * inside its activation window. A wasted press plays the fail sound, resets the multiplier and
 * takes 100 from the run score.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;

public static class BallRegistry
{
	public static List<ScoreCollider> BallElements = new List<ScoreCollider>();

	public static void AddElement(ScoreCollider element)
	{
		// The Contains check keeps each ball in the list at most once.
		if (!BallElements.Contains(element))
			BallElements.Add(element);
	}
	public static void RemoveElement(ScoreCollider element)
	{
		if(BallElements.Contains(element))
			BallElements.Remove(element);
	}

	public static bool ActiveElementsOnLine(int ID)
	{
		// A line counts as hit only while a ball with that line number is active. Balls that are
		// still flying or already spent do not count.
		return BallElements.Any(x => x.EnableNumber == ID && x.Activation == true);
	}
}


public class BaseController : MonoBehaviour
{
	public LaunchScore[] Launchers;
	public AudioSource FailAudioSource;

	public void ClearLevel()
	{
		foreach (var item in Launchers)
        {
			item.gameObject.SetActive(false);
        }
	}

	public void EnableLauncher(int ID)
    {
		// The clock and the pending timings are set before activation, because activation runs
		// OnEnable, which starts the coroutine that uses them.
		Launchers[ID].SetEnableTimings();
		Launchers[ID].gameObject.SetActive(true);
    }

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Tab))
		{
			foreach (var item in Launchers.Where(x => x.gameObject.activeInHierarchy))
			{
				item.Launch();
			}
		}

		if (Input.GetKeyDown(KeyCode.Alpha1) && !BallRegistry.ActiveElementsOnLine(1))
            FailureDetected();
		if (Input.GetKeyDown(KeyCode.Alpha2) && !BallRegistry.ActiveElementsOnLine(2))
			FailureDetected();
		if (Input.GetKeyDown(KeyCode.Alpha3) && !BallRegistry.ActiveElementsOnLine(3))
			FailureDetected();
		if (Input.GetKeyDown(KeyCode.Alpha4) && !BallRegistry.ActiveElementsOnLine(4))
			FailureDetected();
		if (Input.GetKeyDown(KeyCode.Alpha5) && !BallRegistry.ActiveElementsOnLine(5))
			FailureDetected();
		if (Input.GetKeyDown(KeyCode.Alpha6) && !BallRegistry.ActiveElementsOnLine(6))
			FailureDetected();

	}


	private void FailureDetected()
	{
		FailAudioSource.Play();

		GameManagerScript.Instance.Multiplier.ResetMultiplier();
		GameManagerScript.Instance.AddScore(GameManagerScript.Instance.DataTemp.Level, -100);
	}
}
