/*
 * Combo multiplier. Each hit adds MultiplierSpeed while the value is at most 4, then holds it for
 * 0.5 seconds. After that it drains at one per second down to 0, and ResetMultiplier drops it at
 * once.
 */
using UnityEngine;

public class ScoreMultiplier : MonoBehaviour {

	public float Multiplier = 0.0f;
	public float Delay = 0.0f;
	public float MultiplierSpeed = 1.0f;

	void Update ()
	{
		if(Delay > 0)
        {
			Delay -= Time.deltaTime;
        } else
        {
			Delay = 0.0f;
			if(Multiplier > 0.0f)
            {
				Multiplier -= Time.deltaTime;
            }
			else
            {
				Multiplier = 0.0f;
            }
        }
	}

	public void AddMultiplier()
    {
		// The cap check comes before adding, so the value can exceed 4 by one step; with default
		// speed, 4 becomes 5.
		if (Multiplier <= 4.0f)
		{
			Multiplier += MultiplierSpeed;
		}
		Delay = 0.5f;
	}

	public void ResetMultiplier()
    {
		Multiplier = 0.0f;
    }
}
