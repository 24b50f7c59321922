/*
 * Lets the player set music and sound-effect volumes with two sliders. The sliders write straight
 * into the active profile and the live audio sources, and OK saves the profile only if a slider
 * moved.
 */
using UnityEngine;

public class Settings : MonoBehaviour {
	private UISlider m_musicSlider;
	private UISlider m_soundsSlider;
	
	private AudioSource m_music;

	/// <summary>
	/// Set by either slider handler; decides whether OK saves.
	/// </summary>
	private bool m_changesMade;

	void Start () {
		// Awake has already found the sliders; without a profile they keep their default values.
		if (ProfileManager.ActiveProfileData != null)
		{
			m_musicSlider.sliderValue = ProfileManager.ActiveProfileData.musicVolume;
			m_soundsSlider.sliderValue = ProfileManager.ActiveProfileData.sfxVolume;
		}

		m_changesMade = false;
	}
	
	void Awake()
	{
		m_musicSlider = transform.Find("MusicVolSlider").GetComponent<UISlider>();
		m_soundsSlider = transform.Find("SoundsVolSlider").GetComponent<UISlider>();
		m_music = GameObject.Find("Music").GetComponent<AudioSource>();
	}
	
	void Update () {
	
	}
	
	void OnMusicSliderChange()
	{
		if (m_musicSlider != null)
		{
			if (ProfileManager.ActiveProfileData != null)
			{
				ProfileManager.ActiveProfileData.musicVolume = m_musicSlider.sliderValue;
			}
			if (m_music)
			{
				m_music.volume = m_musicSlider.sliderValue;
			}

			m_changesMade = true;
		}
	}

	void OnSoundsSliderChange()
	{
		if (m_musicSlider != null)
		{
			if (ProfileManager.ActiveProfileData != null)
			{
				ProfileManager.ActiveProfileData.sfxVolume = m_soundsSlider.sliderValue;
			}
			if (Camera.main.audio)
			{
				Camera.main.audio.volume = m_soundsSlider.sliderValue;
			}

			m_changesMade = true;
		}
	}

	void OnOKButton()
	{
		if (ProfileManager.ActiveProfileData != null)
		{
			// Reapplies the stored effect volume so the confirming click plays at the chosen
			// level.
			Camera.main.audio.volume = ProfileManager.ActiveProfileData.sfxVolume;
		}
		Camera.main.audio.Play();

		if (m_changesMade)
		{
			ProfileManager.Save(false);
		}

		gameObject.SetActive(false);
	}
}
