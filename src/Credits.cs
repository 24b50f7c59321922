/*
 * Handles the credits panel's buttons: OK plays the main camera's audio, hides the panel and
 * re-enables the title buttons that were disabled when credits opened, and the other button opens
 * a web page.
 */
using UnityEngine;
using AnimationOrTween;

public class Credits : MonoBehaviour
{
    private UIManager m_uiManager;

	// Use this for initialization
	void Start ()
    {
        m_uiManager = Camera.main.GetComponent<UIManager>();
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    private void OnOKButton()
    {
        Camera.main.audio.Play();
        gameObject.SetActive( false );
        m_uiManager.title.EnableButtons( true );
    }

    private void OnWebsiteButton()
    {
        Application.OpenURL( "http://studio.example" );
    }
}
