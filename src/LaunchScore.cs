/*
 * Spawns balls on a schedule. SetEnableTimings copies Timings, which are milliseconds after
 * StartTime, and stamps the clock. OnEnable starts a coroutine that launches once for each due
 * timing, and OnDisable empties the queue and stops it. Launch places each new ball at
 * CreationPoint and hands it the colour, path points, key and line number.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LaunchScore : MonoBehaviour
{
	public GameObject Prefab;
	public GameObject CreationPoint;
    public GameObject MidPoint;
    public GameObject Target;
	public Transform ScoreParent;
	public Color SetColor;

	public int EnableNumber = 1;
	public KeyCode KeyPress = KeyCode.Alpha0;
	[SerializeField]
	public List<float> Timings = new List<float>();

    public System.DateTime StartTime;
	private List<float> _remaining = new List<float>();

	public void SetEnableTimings()
	{
		// Uses the wall clock, so Time.timeScale does not delay or speed up launches.
		StartTime = DateTime.Now;
        _remaining = new List<float>(Timings);
	}

    public void OnEnable()
    {
		Debug.Log("LaunchScore::OnEnable > " + EnableNumber + "- Enabled Timings");
        StartCoroutine(Timing());
    }

    public void OnDisable()
    {
        _remaining.Clear();
        StopAllCoroutines();
    }

	public void Launch()
	{
		Debug.Log("Launching ...");

        GameObject NewPrefab = Instantiate(Prefab);
		NewPrefab.transform.position = CreationPoint.transform.position;
		// Assigning parent keeps the world position, so the ball stays at the creation point.
		NewPrefab.transform.parent = ScoreParent;

        ScoreCollider _score = NewPrefab.GetComponent<ScoreCollider>();
        _score.MeshColor = SetColor;
		_score.Target = Target;
		_score.MidPoint = MidPoint;
		_score.KeyCodeCheck = KeyPress;
		_score.EnableNumber = EnableNumber;
	}

    private IEnumerator Timing()
    {
		Debug.Log("LaunchScore::Timing > " + EnableNumber + "- Found Timings " + _remaining.Count);

        double diff;
		while (Application.isPlaying)
		{
			yield return new WaitForEndOfFrame();
            diff = DateTime.Now.Subtract(StartTime).TotalMilliseconds;

            List<float> stillRemaining = new List<float>(_remaining);
            // A timing is due once elapsed time exceeds it minus one millisecond. For example,
            // 1500 fires on the first frame after 1499 ms. Iterating the old list while removing
            // from the copy avoids changing the enumerated list. Equal timings each launch,
            // because each Remove drops only one copy.
            foreach (var item in _remaining.Where(x => x < (diff + 1)))
            {
				stillRemaining.Remove(item);
				Launch();
            }
            _remaining = stillRemaining;
        }
    }
}
