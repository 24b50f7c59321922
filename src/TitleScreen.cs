/*
 * Sets up the title screen: loads profiles, labels the play button "New Game" or "Continue", hides
 * erase for a new profile, places the erase button and starts the star's idle animation. Play
 * sends a new profile straight to "Stargazing" and others to "Hub". Opening credits disables these
 * buttons; Credits turns them back on when its OK button is pressed.
 */
using UnityEngine;
using AnimationOrTween;

public class TitleScreen : MonoBehaviour
{
    private UIManager m_uiManager;

    private UIButton m_playButton;
    private UIButton m_eraseButton;
    private UIButton m_creditsButton;

	// Use this for initialization
	void Start ()
    {
        // ActiveProfileData is read just below, so profiles must be loaded first.
        ProfileManager.Load();

        m_playButton = transform.Find("PlayButton").GetComponent<UIButton>();
        m_eraseButton = transform.Find("EraseButton").GetComponent<UIButton>();
        m_creditsButton = transform.Find("CreditsButton").GetComponent<UIButton>();

        if( ProfileManager.ActiveProfileData.newProfile == true )
        {
            m_playButton.transform.Find("Label").GetComponent<UILabel>().text = "New\nGame";
            // A new profile has nothing to erase, so the erase button is hidden.
            m_eraseButton.gameObject.SetActive( false );
        }
        else
        {
            m_playButton.transform.Find("Label").GetComponent<UILabel>().text = "Continue";
        }

        // Treat the larger screen dimension as the width when positioning the erase button.
        var width = Screen.width;
        var height = Screen.height;

        if( Screen.height > Screen.width )
        {
            width = Screen.height;
            height = Screen.width;
        }

        m_uiManager = Camera.main.GetComponent<UIManager>();

        float activeHeight = m_uiManager.uiRoot.activeHeight;
        // The scale comes from the shorter side. On a 1080x1920 portrait screen with activeHeight
        // 720, width becomes 1920 and pixelSize 0.667, placing the button at x = -512.
        float pixelSize = activeHeight / height;

        Vector3 pos = m_eraseButton.transform.localPosition;
        pos.x = -width * pixelSize * 0.4f;
        m_eraseButton.transform.localPosition = pos;

        // Animate the star
        var star = GameObject.Find( "Star" ).GetComponent<AnimLookup>();
        // The random value is drawn once each time the title screen starts.
        star.RegisterAnimation( "idle", new int[] { 0, 1 }, Random.Range( 0.1f, 0.2f ) );
        star.PlayAnimation( "idle", true );
    }
	
	// Update is called once per frame
	void Update ()
    {
	}

    /// <summary>
    /// Only existing profiles go through the hub.
    /// </summary>
    private void OnPlayButton()
    {
        if( ProfileManager.ActiveProfileData.newProfile == true )
        {
            Application.LoadLevel( "Stargazing" );
        }
        else
        {
            Application.LoadLevel( "Hub" );
        }
    }

    private void OnEraseDataButton()
    {
        m_uiManager.popup.Display( Popup.PopupID.POPUP_ERASESTORYDATA );
    }

    private void OnCreditsButton()
    {
        m_uiManager.credits.gameObject.SetActive( true );
        m_uiManager.title.EnableButtons( false );
    }

    /// <summary>
    /// Erase is included even when it is hidden.
    /// </summary>
    public void EnableButtons( bool enable )
    {
        m_playButton.isEnabled = enable;
        m_eraseButton.isEnabled = enable;
        m_creditsButton.isEnabled = enable;
    }
}
