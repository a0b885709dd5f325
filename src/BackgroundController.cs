using UnityEngine;

public class BackgroundController : MonoBehaviour
{
	public GameObject[] Backgrounds;
	public Vector3 Rotation = new Vector3(0, 15, 0);

	// Use this for initialization
	void Start () {
		NewBackground();
	}

	public void NewBackground()
	{
		foreach(var item in Backgrounds)
		{
			item.SetActive(false);
		}

		// The integer Random.Range excludes its upper bound, so any entry can be chosen. Needs at
		// least one background.
		Backgrounds[Random.Range(0, Backgrounds.Length)].SetActive(true);
	}
	
	// Update is called once per frame
	void Update () {
		transform.Rotate(Rotation * Time.deltaTime);
	}
}
