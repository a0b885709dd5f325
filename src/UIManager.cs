/*
 * Main menu controller. It loads the saved volume into the slider and mixer, and saves each slider
 * change. It dispatches button names from UI events to start a new game or continue, through
 * ContinueFlag, which LevelManager reads. It also quits and switches between the main and settings
 * panels.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class UIManager : MonoBehaviour
{
	public enum Panels
	{
		Main = 0,
		Settings = 1
	}

	public enum Buttons
	{
		VolumeUp = 0,
		VolumeDown = 1,
		Settings = 2,
		Play = 3,
		Exit = 4,
		Back = 5
	}

	public AudioClip Play;
	public AudioClip OK;
	public AudioClip Cancel;
	public AudioClip PanelChange;
	public AudioSource Source;

	public string PlayScene = "NoteGenerator";

	public AudioMixer Mixer;
	public Slider VolumeSlider;

	public GameObject PanelMain;
	public GameObject PanelSettings;

	// Use this for initialization
	void Start()
	{
		GetVolume();
	}

	void SetVolume(float volume)
	{
		VolumeSlider.value = volume;

		// Maps slider 0 to 1 linearly onto -80 to 0 dB; for example, 0.5 gives -40 dB.
		float decible = (volume - 1) * 80;
		// "Volume" must be an exposed parameter on the mixer for this to take effect.
		Mixer.SetFloat("Volume", decible);
	}

	void GetVolume()
	{
		// With no saved value, volume starts at full (0 dB).
		float volume = 1;
		if (PlayerPrefs.HasKey("Volume"))
			volume = PlayerPrefs.GetFloat("Volume");

		SetVolume(volume);
	}

	void SaveVolume(float volume)
	{
		PlayerPrefs.SetFloat("Volume", volume);
		PlayerPrefs.Save();
	}

	public void ChangedVolume(float newVolume)
	{
		SetVolume(newVolume);
		SaveVolume(newVolume);
	}

	public void PressButton(string button)
	{
		// Names not listed here are ignored.
		switch (button)
		{
			case "Play":
                // Flag 0 makes LevelManager restart at level 1 and reset the saved level; Continue
                // keeps the saved level.
                SetContinueFlag(0);
				PlaySound(Play);
				LoadLevel(PlayScene);
				break;
            case "Continue":
                SetContinueFlag(1);
                PlaySound(Play);
                LoadLevel(PlayScene);
                break;
            case "Quit":
				PlaySound(Cancel);
				Application.Quit();
				break;
			case "Settings":
				ChangePanel(Panels.Settings);
				PlaySound(PanelChange);
				break;
			case "Back":
				ChangePanel(Panels.Main);
				PlaySound(PanelChange);
				break;
		}
	}

	void ChangePanel(Panels panel)
	{
		switch (panel)
		{
			case Panels.Main:
				PanelSettings.SetActive(false);
				PanelMain.SetActive(true);
				break;
			case Panels.Settings:
				PanelSettings.SetActive(true);
				PanelMain.SetActive(false);
				break;
		}
	}

	void PlaySound(AudioClip SFX)
	{
		Source.clip = SFX;
		Source.Play();
	}

	void LoadLevel(string level)
	{
		SceneManager.LoadScene(level);
	}

    void SetContinueFlag(int flagValue)
    {
        PlayerPrefs.SetInt("ContinueFlag", flagValue);
    }
}
