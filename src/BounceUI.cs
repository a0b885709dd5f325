/*
 * Pulses an object's uniform scale between MinScale and MaxScale at Speed units per second,
 * reversing at each bound. It can also spin the object about Z at Speed degrees per second.
 */
using UnityEngine;

public class BounceUI : MonoBehaviour
{
	public enum Directions
	{
		In = 0,
		Out = 1
	}
	public float MaxScale = 4.0f;
	public float MinScale = 2.0f;
	public float Speed = 10.0f;
	public bool DoRotate = true;
	public Directions Direction = Directions.Out;

	private float _lastScale = 2.0f;

	void Start()
	{
		// Starting Out places the scale at MaxScale, so the first frame clamps it and turns it In.
		// With the defaults it first shrinks from 4 toward 2.
		if (Direction == Directions.Out)
			_lastScale = MaxScale;
		else
			_lastScale = MinScale;
	}

	void Update()
	{
		AdjustScale();
		gameObject.transform.localScale = new Vector3(_lastScale, _lastScale, _lastScale);

		if (DoRotate)
			gameObject.transform.Rotate(new Vector3(0, 0, Speed * Time.deltaTime));
	}

	void AdjustScale()
	{
		switch (Direction)
		{
			case Directions.Out:
				_lastScale += Speed * Time.deltaTime;
				if (_lastScale > MaxScale)
				{
					_lastScale = MaxScale;
					Direction = Directions.In;
				}
				break;
			case Directions.In:
				_lastScale -= Speed * Time.deltaTime;
				if (_lastScale < MinScale)
				{
					_lastScale = MinScale;
					Direction = Directions.Out;
				}
				break;
		}
	}
}
