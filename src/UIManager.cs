using UnityEngine;
using AnimationOrTween;

/// <summary>
/// Central holder of UI group references on the main camera, and decides each frame which back and
/// settings buttons show.
/// </summary>
public class UIManager : MonoBehaviour
{
    // UI group references.
    public UIRoot       uiRoot;             // Root UI object.
    public OSD          osd;                // OSD group.
    public Dialogue     dialogue;           // Dialogue group.
    public Settings     settings;           // Settings group.
    public Popup        popup;              // Popup group.
    public TutorialTip  tutorialTip;        // Tutorial tip group.
    public Menu         menu;               // Menu group.
    public TitleScreen  title;              // Title screen group.
    public Credits      credits;            // Credits group.

    private GameManager m_gameManager;
    private bool        m_inDialogue;

	void Start ()
    {
        m_inDialogue = false;

        if( ProfileManager.ActiveProfileData != null )
        {
            // Without a profile, the camera keeps whatever volume it had.
            Camera.main.audio.volume = ProfileManager.ActiveProfileData.sfxVolume;
        }
	}

    void Awake()
    {
        // Disabled in Awake so they are hidden before any Start runs.
        if( popup )
            popup.gameObject.SetActive( false );

        if( tutorialTip )
            tutorialTip.gameObject.SetActive( false );

        m_gameManager = GetComponent<GameManager>();
    }
	
	/// <summary>
	/// Priority order: dialogue first, then the in-game OSD, then the menu. A scene is expected to
	/// have either osd or menu.
	/// </summary>
	void Update ()
    { 
        // Check whether we're in dialogue, which has priority over any other UI.
        if( m_inDialogue == true )
        {
            // Ensure the back and settings buttons are hidden during dialogue.
            if( osd != null )
            {
                // Done every frame during dialogue so no other path can show them again.
                osd.ShowBackButton( false );
                osd.ShowSettingsButton( false );
            }

            // Check whether the dialogue is finished.
            if( settings.gameObject.activeSelf == false && dialogue.DialogueFinished == true )
            {
                m_inDialogue = false;

                // Dialogue is hidden and its flag cleared before the stage completion check runs.
                osd.HideConstellationBox();
                dialogue.gameObject.SetActive( false );
                dialogue.DialogueFinished = false;
                
                m_gameManager.CheckStageCompletion();
            }
        }
        else if( osd != null )
        {
            // Dialogue group is not active.

            // Check whether to show the OSD at all.
            bool showOSD = settings.gameObject.activeSelf == false && 
                           popup.gameObject.activeSelf == false && 
                           osd.IsFading() == false;

            // Show back button if enabled.
            if( GameManager.LevelIndex == 0 )
                osd.ShowBackButton( false );
            else
                osd.ShowBackButton( showOSD );
                
            osd.ShowSettingsButton( showOSD );
        }
        else if( menu != null )
        {
            // Check whether to show the Menu at all.
            bool showMenu = settings.gameObject.activeSelf == false;

            // Show back button if enabled.
            menu.ShowBackButton( showMenu );
            menu.ShowSettingsButton( showMenu );
        }
    }

    public bool InDialogue
    {
        get { return m_inDialogue; }
        set { m_inDialogue = value; }
    }
}
