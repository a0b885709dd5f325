/*
 * Shrinks this object's x and y scale by 0.025 every 0.01 seconds until x is no longer positive.
 */
using UnityEngine;

public class IndicatorRingScript : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        InvokeRepeating("ScaleDown", 0.0f, 0.01f);
	}

    void ScaleDown ()
    {
        if (GetComponentInParent<Transform>().localScale.x > 0.0f)
            GetComponentInParent<Transform>().localScale -= new Vector3(0.025f, 0.025f, 0.0f);
    }
}
