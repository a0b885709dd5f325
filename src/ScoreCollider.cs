/*
 * A ball. On start it registers itself, tints its own material copy, tweens to MidPoint and shows
 * the numeral for its line. Touching a HitPoint activates it: the highlight appears, it tweens to
 * Target, and a half-second window opens. Pressing its key in the window scores and removes it;
 * otherwise DelayDestroy penalises and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScoreCollider : MonoBehaviour
{
	public GameObject ShowHighlight;
	public bool Activation;

	public GameObject Target;
	public GameObject MidPoint;
	public MeshRenderer MeshRendererElement;
	public GameObject[] RefNumbers;

	public AudioClip SuccessSFX;
	public AudioClip FailureSFX;
	public AudioSource AudioSourceElement;

	Material _ownMaterial;
	public float BaseScore = 1000;
	public KeyCode KeyCodeCheck = KeyCode.Alpha1;
	public Color MeshColor = Color.white;

	public int EnableNumber = 1;

	void Start()
	{
		BallRegistry.AddElement(this);

		AudioSourceElement = GetComponent<AudioSource>();
		// A private copy lets each ball have its own colour without tinting the shared material;
		// OnDestroy frees it.
		_ownMaterial = new Material(MeshRendererElement.material);
		MeshRendererElement.material = _ownMaterial;
		MeshRendererElement.material.color = MeshColor;

        LeanTween.move(this.gameObject, MidPoint.transform, 0.5f);
        RefNumbers[EnableNumber - 1].SetActive(true);
    }

	void OnDestroy()
	{
		BallRegistry.RemoveElement(this);
		Destroy(_ownMaterial);
	}

	void Update()
	{
		if (!Activation)
			return;

		// Decays by 200 per second only while active. Within the half-second window, that costs at
		// most about 100 of the default 1000.
		BaseScore -= 200 * Time.deltaTime;
		if (BaseScore <= 0f)
			BaseScore = 0f;

		if (Input.GetKeyDown(KeyCodeCheck))
		{
			// Level adds 10% per level above 1 and the multiplier adds 100% per point. For
			// example, 900 at level 3 with multiplier 1 gives 900 × 1.2 × 2 = 2160.
			float _addAmount = BaseScore * (((GameManagerScript.Instance.Data.Level - 1) / 10.0f) + 1.0f) * (GameManagerScript.Instance.Multiplier.Multiplier + 1.0f);
			GameManagerScript.Instance.AddScore(GameManagerScript.Instance.DataTemp.Level, (int)_addAmount);
			GameManagerScript.Instance.Multiplier.AddMultiplier();


			LeanTween.scale(this.gameObject, new Vector3(0.0f, 0.0f, 0.0f), 0.25f);
			AudioSourceElement.clip = SuccessSFX;
			AudioSourceElement.Play();

			Activation = false;
			// Stopping coroutines cancels DelayDestroy, so a hit ball is never also penalised.
			StopAllCoroutines();
			Destroy(this.gameObject, 0.25f);
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		// Activation works for both solid collisions and trigger contacts with a HitPoint.
		if (collision.gameObject.tag != "HitPoint")
			return;

		Activate();
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "HitPoint")
			Activate();
	}

	void Activate()
	{
		ShowHighlight.SetActive(true);
		Activation = true;
		LeanTween.move(this.gameObject, Target.transform, 0.5f);

		StartCoroutine(DelayDestroy());
	}

	IEnumerator DelayDestroy()
	{
		yield return new WaitForSeconds(0.5f);
		AudioSourceElement.clip = FailureSFX;
		AudioSourceElement.Play();

		GameManagerScript.Instance.Multiplier.ResetMultiplier();
		Activation = false;
		GameManagerScript.Instance.AddScore(GameManagerScript.Instance.DataTemp.Level, -100);

		yield return new WaitForSeconds(0.2f);
		if(this.gameObject != null)
			Destroy(this.gameObject);
	}
}
