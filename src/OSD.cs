/*
 * Runs the stage's on-screen overlay: back and settings buttons pinned near the screen edges, a
 * box with a name label framing a constellation, and a full-screen fader. The fader fades the
 * scene and its music in on start, and out again before the Hub level loads. Update advances
 * whichever fade is running, FadeBackToHub starts the fade-out, and IsFading reports whether
 * either fade is in progress. The back button either fades straight out or asks for confirmation
 * through the UIManager's popup.
 */
using UnityEngine;

public class OSD : MonoBehaviour {
	public GameObject fader;
	public float fadeTime;
	
	private UIManager m_uiManager;
	
	private UISlicedSprite m_box;
	private UILabel m_name;
	private UIButton m_backButton;
	private UIButton m_settingsButton;
	
	private AudioSource m_music;
	
	private float m_fadeTimer;
	private bool m_fadingIn;
	private bool m_fadingOut;
	
	public UILabel ConstellationName
	{
		get{return m_name;}
	}

	void Start () 
	{
		m_uiManager = Camera.main.GetComponent<UIManager>();
		m_box = transform.Find("Box").GetComponent<UISlicedSprite>();
		m_name = transform.Find("Name").GetComponent<UILabel>();
		m_box.gameObject.SetActive(false);
		m_name.gameObject.SetActive(false);
		
		m_backButton = transform.Find("BackButton").GetComponent<UIButton>();
		m_settingsButton = transform.Find("SettingsButton").GetComponent<UIButton>();
		
		// UI units per screen pixel. With an active height of 720 on a 1080-pixel screen this is
		// 0.667, so on a 1920-wide screen the buttons sit at x = ±0.49*1920*0.667 ≈ ±627, just
		// inside each edge.
		float uiHeight = Camera.main.GetComponent<UIManager>().uiRoot.activeHeight;
		float pixelsToWorld = uiHeight / Screen.height;
			
		Vector3 pos = m_backButton.transform.localPosition;
		pos.x = -0.49f * Screen.width * pixelsToWorld;
		m_backButton.transform.localPosition = pos;
		
		pos = m_settingsButton.transform.localPosition;
		pos.x = 0.49f * Screen.width * pixelsToWorld;
		m_settingsButton.transform.localPosition = pos;
		
		fader.SetActive(true);
		m_fadeTimer = fadeTime;
		m_fadingIn = true;
		m_fadingOut = false;
		
		// Music starts silent and is raised by the fade-in in Update.
		m_music = GameObject.Find("Music").GetComponent<AudioSource>();
		m_music.volume = 0.0f;
		m_music.Play();
	}
	
	void Update () 
	{
		if (m_fadingIn)
		{
			m_fadeTimer = m_fadeTimer - Time.deltaTime;
			// The timer counts down from fadeTime, so alpha falls from 1 to 0 while the music
			// rises. With fadeTime 2, after 0.5 s alpha is 0.75 and the music plays at a quarter
			// of the profile volume.
			float lerpVal = m_fadeTimer / fadeTime;
			fader.GetComponent<UISlicedSprite>().alpha = lerpVal;
			m_music.volume = (1.0f-lerpVal) * ProfileManager.ActiveProfileData.musicVolume;
			
			if (m_fadeTimer <= 0.0f)
			{
				m_fadingIn = false;
				fader.SetActive(false);
				m_music.volume = ProfileManager.ActiveProfileData.musicVolume;
			}
		}
		else if (m_fadingOut)
		{
			m_fadeTimer = m_fadeTimer - Time.deltaTime;
			// Reverse ramp: alpha climbs from 0 to 1 and the music falls to silence; the fader
			// stays active over the scene until the Hub level loads.
			float lerpVal = (fadeTime - m_fadeTimer) / fadeTime;
			fader.GetComponent<UISlicedSprite>().alpha = lerpVal;
			m_music.volume = (1.0f-lerpVal) * ProfileManager.ActiveProfileData.musicVolume;

			if (m_fadeTimer <= 0.0f)
			{
				m_fadingOut = false;
				Application.LoadLevel("Hub");
			}
		}
	}
	
	void OnBackButton()
	{
		Camera.main.audio.Play();
		// The throbbing highlight, switched on by HighlightBackButton, means leaving is expected,
		// so no confirmation is asked. Otherwise the confirm popup's OK button calls
		// FadeBackToHub.
		if (m_backButton.transform.Find("ThrobSprite").gameObject.activeSelf)
		{
			FadeBackToHub();
		}
		else
		{
			m_uiManager.popup.Display(Popup.PopupID.POPUP_CONFIRMBACK);
		}
	}
	
	void OnSettingsButton()
	{
		Camera.main.audio.Play();
		m_uiManager.settings.gameObject.SetActive(true);
	}
	
	public void DisplayConstellationBox(string constellationName, Rect boxExtent)
	{
		float uiHeight = Camera.main.GetComponent<UIManager>().uiRoot.activeHeight;
		float pixelsToWorld = uiHeight / Screen.height;
	
		m_box.gameObject.SetActive(true);
		m_name.gameObject.SetActive(true);
		
		Debug.Log("world box x: "+boxExtent.x+", y: "+boxExtent.y+"(width: "+boxExtent.width+", height: "+boxExtent.height+")");
		
		// Two points are projected: one below the box centre by the box height, and the box's x/y
		// corner. Twice their horizontal and vertical distances, once in UI units, give the drawn
		// box's width and height.
		Vector3 screenCentre = Camera.main.WorldToScreenPoint(new Vector3(boxExtent.center.x, boxExtent.center.y-boxExtent.height, 1.0f));
		Debug.Log("screen centre x: "+screenCentre.x +", y: "+ screenCentre.y);
		Vector3 screenHalfDim = Camera.main.WorldToScreenPoint(new Vector3(boxExtent.x, boxExtent.y, 1.0f));
		
		screenCentre.Scale(new Vector3(pixelsToWorld, pixelsToWorld, 1.0f));
		screenHalfDim.Scale(new Vector3(pixelsToWorld, pixelsToWorld, 1.0f));
		
		float width = (screenCentre.x - screenHalfDim.x) * 2.0f;
		float height = (screenHalfDim.y - screenCentre.y) * 2.0f;
		
		Debug.Log("screen width: "+width+", height: "+height);
		
		float screenHeight = Screen.height * pixelsToWorld;
		float screenWidth = Screen.width * pixelsToWorld;
		
		// Screen coordinates start at the bottom-left, so half the screen is subtracted to place
		// the box relative to the centre.
		m_box.transform.localPosition = new Vector3 (screenCentre.x-screenWidth*0.5f, screenCentre.y-screenHeight*0.5f, 0);

		m_box.transform.localScale = new Vector3(width, height, 1);
		
		m_name.text = constellationName;
		// The label hangs from the box's lower edge with a top pivot, then shifts sideways just
		// enough to keep its full width within half the screen width either side.
		m_name.transform.localPosition = (m_box.transform.localPosition) - new Vector3(0, m_box.transform.localScale.y*0.5f, 0);
		m_name.pivot = UIWidget.Pivot.Top;
		float leftX = m_name.transform.localPosition.x-(m_name.relativeSize.x*0.5f)*m_name.transform.localScale.x;
		float rightX = m_name.transform.localPosition.x+(m_name.relativeSize.x*0.5f)*m_name.transform.localScale.x;
		if (leftX < -screenWidth*0.5f)
		{
			float offset = -(leftX+screenWidth*0.5f);
			m_name.transform.localPosition = m_name.transform.localPosition + new Vector3(offset, 0, 0);
		}
		else if (rightX > screenWidth*0.5f)
		{
			float offset = rightX-screenWidth*0.5f;
			m_name.transform.localPosition = m_name.transform.localPosition - new Vector3(offset, 0, 0);
		}
		
		float bottomY = m_name.transform.localPosition.y-m_name.relativeSize.y*m_name.transform.localScale.y;
		// If the label would drop below the screen, it moves to the box's upper edge and hangs
		// upward instead.
		if (bottomY < -screenHeight*0.5f)
		{
			m_name.transform.localPosition = m_box.transform.localPosition + new Vector3(0, m_box.transform.localScale.y*0.5f, 0);
			m_name.pivot = UIWidget.Pivot.Bottom;
		}
	}
	
	public void HideConstellationBox()
	{
		m_box.gameObject.SetActive(false);
		m_name.gameObject.SetActive(false);
	}
		
	public void ShowBackButton(bool show)
	{
		if (m_backButton.isEnabled != show)
			m_backButton.isEnabled = show;
	}
	
	public void ShowSettingsButton(bool show)
	{
		if (m_settingsButton.isEnabled != show)
			m_settingsButton.isEnabled = show;
	}
	
	public void HighlightBackButton()
	{
		m_backButton.transform.Find("ThrobSprite").gameObject.SetActive(true);
	}

	public void FadeBackToHub()
	{
		// Repeat calls during a fade-out are ignored, so the timer is not restarted.
		if (!m_fadingOut)
		{
			fader.SetActive(true);
			m_fadingOut = true;
			m_fadeTimer = fadeTime;
		}
	}
	
	public bool IsFading()
	{
		return (m_fadingIn || m_fadingOut);
	}
}
