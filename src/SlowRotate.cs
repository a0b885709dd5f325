using UnityEngine;

public class SlowRotate : MonoBehaviour {

	public Vector3 RotationAmount = Vector3.zero;

    // Update is called once per frame
    void Update () {
		// Scaled by frame time, so the amount is degrees per second on each axis.
		transform.Rotate (RotationAmount * Time.deltaTime);		
	}
}
