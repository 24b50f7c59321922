/*
 * Runs the stage-select hub. Start caches components, places the edge buttons, sets the act
 * buttons from the profile's tier and begins a fade-in that raises the music from silence.
 * Pressing an act builds a column of stage buttons from the levels XmlData lists for the tier, or
 * clears it on a second press of the same act. FadeToStage starts a fade-out that Update finishes
 * by loading the "Stargazing" scene. Update also disables every act and stage button while
 * settings is open and restores them once it closes.
 */
using UnityEngine;
using AnimationOrTween;
using System.Collections.Generic;

public class Menu : MonoBehaviour
{
    /// <summary>
    /// Instantiated once per listed stage; it needs UIButton and StageButton components and
    /// children named "Label" (with a UILabel) and "Background".
    /// </summary>
    public GameObject stageButtonPrefab;

    /// <summary>
    /// Its UISlicedSprite alpha is driven by both fades: 1 is fully covered and 0 is clear.
    /// </summary>
    public GameObject fader;
    /// <summary>
    /// Length in seconds of each fade, and the divisor for its alpha.
    /// </summary>
    public float fadeTime;

    /// <summary>
    /// Moved to x -5.5, 0 or 5.5 to mark act 1, 2 or 3.
    /// </summary>
    private ParticleSystem m_highlightParticles;

    private AudioSource m_music;

    private UIManager m_uiManager;
    private XmlData m_xmlData;

    private UIButton m_backButton;
    private UIButton m_settingsButton;

    private UIButton m_act1Button;
    private UIButton m_act2Button;
    private UIButton m_act3Button;

    /// <summary>
    /// Buttons shown for the act in m_actButtonActive; destroyed and cleared before a new act's
    /// buttons are built.
    /// </summary>
    private List<UIButton> m_stageButtons;
    /// <summary>
    /// Act (1-3) whose stage buttons are showing, or 0 when none are.
    /// </summary>
    private int m_actButtonActive;

    /// <summary>
    /// Stage index being faded to; -1 means no fade-out. A value of 0 or more takes priority over
    /// the fade-in in Update.
    /// </summary>
    private int m_fadeToStage;
    private bool m_fadingIn;
    /// <summary>
    /// Shared by both fades, so FadeToStage during a fade-in restarts the countdown from fadeTime.
    /// </summary>
    private float m_fadeTimer;

	// Use this for initialization
	void Start ()
    {
        m_highlightParticles = GameObject.Find("HighlightParticles").GetComponent<ParticleSystem>();

        m_uiManager = Camera.main.GetComponent<UIManager>();
        m_xmlData = Camera.main.GetComponent<XmlData>();

        m_backButton = transform.Find("BackButton").GetComponent<UIButton>();
        m_settingsButton = transform.Find("SettingsButton").GetComponent<UIButton>();

        // Place the back and settings buttons at the screen edges by hand
        float uiHeight = Camera.main.GetComponent<UIManager>().uiRoot.activeHeight;
        // UI units per screen pixel. With activeHeight 720 and a 1920x1080 screen this gives
        // 0.667, so the buttons land at x = ±0.49 × 1920 × 0.667 ≈ ±627, near the left and right
        // edges.
        float pixelSize = uiHeight / Screen.height;

        Vector3 pos = m_backButton.transform.localPosition;
        pos.x = -0.49f * Screen.width * pixelSize;
        m_backButton.transform.localPosition = pos;

        pos = m_settingsButton.transform.localPosition;
        pos.x = 0.49f * Screen.width * pixelSize;
        m_settingsButton.transform.localPosition = pos;

        m_act1Button = transform.Find("Act1Button").GetComponent<UIButton>();
        m_act2Button = transform.Find("Act2Button").GetComponent<UIButton>();
        m_act3Button = transform.Find("Act3Button").GetComponent<UIButton>();

        // Created before ActivateActButtons, which iterates it.
        m_stageButtons = new List<UIButton>();

        ActivateActButtons();

        m_actButtonActive = 0;

        m_fadingIn = true;
        m_fadeToStage = -1;
        // The fade-in starts with the timer full, which gives alpha 1 (fully covered) and music
        // volume 0.
        m_fadeTimer = fadeTime;

        fader.SetActive( true );

        m_music = GameObject.Find("Music").GetComponent<AudioSource>();
        m_music.volume = 0.0f;
        m_music.Play();

        // The tip asking for a location is shown first; OnActButtonPressed swaps it once an act is
        // picked.
        m_uiManager.tutorialTip.DisplayTip( TutorialTip.TipID.TIP_HUBSELECTLOC );
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Handle fading
        if( m_fadeToStage >= 0 )
        {
            // Fade-out branch, entered only after FadeToStage.
            m_fadeTimer -= Time.deltaTime;

            // Alpha rises from 0 to 1 as the timer runs down. With fadeTime 2 and 0.5 s left,
            // alpha is 0.75 and the music is at 0.25 of the profile's volume.
            float alpha = (fadeTime - m_fadeTimer) / fadeTime;
            fader.GetComponent<UISlicedSprite>().alpha = alpha;
            m_music.volume = ( 1.0f - alpha ) * ProfileManager.ActiveProfileData.musicVolume;

            if( m_fadeTimer <= 0.0f )
            {
                // LevelIndex is set before the scene loads. Resetting m_fadeToStage stops this
                // branch from running again.
                GameManager.LevelIndex = m_fadeToStage;
                m_fadeToStage = -1;

                Application.LoadLevel( "Stargazing" );
            }
        }
        else if( m_fadingIn == true )
        {
            m_fadeTimer -= Time.deltaTime;

            // Alpha falls from 1 to 0. With fadeTime 2 and 1.5 s left, alpha is 0.75 and the music
            // is at 0.25 of the profile's volume.
            float alpha = m_fadeTimer / fadeTime;
            fader.GetComponent<UISlicedSprite>().alpha = alpha;
            m_music.volume = ( 1.0f - alpha ) * ProfileManager.ActiveProfileData.musicVolume;

            if( m_fadeTimer <= 0.0f )
            {
                m_fadingIn = false;
                // The last frame can push the timer below zero, for example to -0.1 with fadeTime
                // 2, giving alpha -0.05 and volume above the profile setting, so both are set to
                // their end values here.
                fader.GetComponent<UISlicedSprite>().alpha = 0.0f;
                m_music.volume = ProfileManager.ActiveProfileData.musicVolume;
            }
        }

        // Settings open: every act and stage button is disabled, and re-enabled once settings
        // closes, save completed stages below tier 11.
        if( m_uiManager.settings.gameObject.activeSelf == true )
        {
            // If settings is active, disable all buttons
            if( m_act1Button.isEnabled == true || m_act2Button.isEnabled == true || m_act3Button.isEnabled == true )
            {
                // Any enabled act button means this disabling has not happened yet, so it runs
                // once per opening of settings.
                m_act1Button.isEnabled = false;
                m_act1Button.transform.Find("Label").GetComponent<UILabel>().alpha = 0.25f;
                m_act2Button.isEnabled = false;
                m_act2Button.transform.Find("Label").GetComponent<UILabel>().alpha = 0.25f;
                m_act3Button.isEnabled = false;
                m_act3Button.transform.Find("Label").GetComponent<UILabel>().alpha = 0.25f;

                foreach( UIButton button in m_stageButtons )
                {
                    button.isEnabled = false;
                }
            }
        }
        else if( m_uiManager.settings.gameObject.activeSelf == false && 
                 ( m_act1Button.isEnabled == false && m_act2Button.isEnabled == false && m_act3Button.isEnabled == false ) )
        {
            // If settings isn't active, enable all buttons
            ActivateActButtons();

            // ActivateActButtons has enabled every stage button, so completed stages are disabled
            // again, as when the list was built.
            foreach( UIButton button in m_stageButtons )
            {
                // stageIndex was assigned when the button was built in OnActButtonPressed.
                int stage = button.GetComponent<StageButton>().stageIndex;

                // Tier 11 and above keeps every stage enabled, the same rule used when the buttons
                // are built.
                if( ProfileManager.ActiveProfileData.currentTier < 11 && ProfileManager.ActiveProfileData.IsLevelComplete( stage ) == true )
                {
                    button.isEnabled = false;
                }
            }
        }
	}

    /// <summary>
    /// Picks the act buttons for the profile's tier and moves the highlight over the act to play.
    /// Tiers 0-4: only act 1, with acts 2 and 3 hidden. Tiers 5-6: act 2, with act 1 dimmed and act
    /// 3 hidden. Tier 7: act 1, with act 2 dimmed. Tiers 8-10: act 3. Any other tier, including 11:
    /// all three enabled and the highlight stopped. Because every case enables at least one act
    /// button, Update's restore step runs only once after settings closes.
    /// </summary>
    private void ActivateActButtons()
    {
        // Without profile data, only the stage-button loop at the end runs.
        if( ProfileManager.ActiveProfileData != null )
        {
            // Checked first so a highlight that is already running is left alone when Update calls
            // this again.
            if( !m_highlightParticles.isPlaying )
            {
                m_highlightParticles.Play();
            }

            switch( ProfileManager.ActiveProfileData.currentTier )
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    {
                        m_act1Button.isEnabled = true;
                        m_act1Button.transform.Find("Label").GetComponent<UILabel>().alpha = 1.0f;
                        // Later acts are hidden with SetActive rather than dimmed; nothing in this
                        // class reactivates them.
                        m_act2Button.gameObject.SetActive(false);
                        m_act3Button.gameObject.SetActive(false);

                        // The same positions are used by OnAct1ButtonPressed, OnAct2ButtonPressed
                        // and OnAct3ButtonPressed.
                        m_highlightParticles.transform.position = new Vector3( -5.5f, -2.0f, 1.0f );
                    } break;
                case 5:
                case 6:
                    {
                        m_act1Button.isEnabled = false;
                        m_act1Button.transform.Find("Label").GetComponent<UILabel>().alpha = 0.25f;
                        m_act2Button.isEnabled = true;
                        m_act2Button.transform.Find("Label").GetComponent<UILabel>().alpha = 1.0f;
                        m_act3Button.gameObject.SetActive(false);

                        m_highlightParticles.transform.position = new Vector3( 0.0f, -2.0f, 1.0f );
                    } break;
                case 7:
                    {
                        m_act1Button.isEnabled = true;
                        m_act1Button.transform.Find("Label").GetComponent<UILabel>().alpha = 1.0f;
                        m_act2Button.isEnabled = false;
                        m_act2Button.transform.Find("Label").GetComponent<UILabel>().alpha = 0.25f;
                        m_act3Button.gameObject.SetActive(false);

                        m_highlightParticles.transform.position = new Vector3( -5.5f, -2.0f, 1.0f );
                    } break;
                case 8:
                case 9:
                case 10:
                    {
                        m_act1Button.isEnabled = false;
                        m_act1Button.transform.Find("Label").GetComponent<UILabel>().alpha = 0.25f;
                        m_act2Button.isEnabled = false;
                        m_act2Button.transform.Find("Label").GetComponent<UILabel>().alpha = 0.25f;
                        m_act3Button.isEnabled = true;
                        m_act3Button.transform.Find("Label").GetComponent<UILabel>().alpha = 1.0f;

                        m_highlightParticles.transform.position = new Vector3( 5.5f, -2.0f, 1.0f );
                    } break;
                // Also reached for negative tiers.
                default:
                    {
                        m_act1Button.isEnabled = true;
                        m_act1Button.transform.Find("Label").GetComponent<UILabel>().alpha = 1.0f;
                        m_act2Button.isEnabled = true;
                        m_act2Button.transform.Find("Label").GetComponent<UILabel>().alpha = 1.0f;
                        m_act3Button.isEnabled = true;
                        m_act3Button.transform.Find("Label").GetComponent<UILabel>().alpha = 1.0f;

                        m_highlightParticles.Stop();
                    } break;
            }
        }

        // This enables completed stages too; Update disables them again after calling this.
        foreach( UIButton button in m_stageButtons )
        {
            button.isEnabled = true;
        }
    }

    private void OnBackButton()
    {
        Camera.main.audio.Play();
        Application.LoadLevel( "Title" );
    }

    private void OnSettingsButton()
    {
        Camera.main.audio.Play();
        m_uiManager.settings.gameObject.SetActive( true );
    }

    /// <summary>
    /// The highlight is moved before the stage list is toggled, so it marks the pressed act even
    /// when that press clears the list.
    /// </summary>
    private void OnAct1ButtonPressed()
    {
        m_highlightParticles.transform.position = new Vector3( -5.5f, -2.0f, 1.0f );
        m_highlightParticles.Play();

        OnActButtonPressed( 1 );
    }

    private void OnAct2ButtonPressed()
    {
        m_highlightParticles.transform.position = new Vector3( 0.0f, -2.0f, 1.0f );
        m_highlightParticles.Play();

        OnActButtonPressed( 2 );
    }

    private void OnAct3ButtonPressed()
    {
        m_highlightParticles.transform.position = new Vector3( 5.5f, -2.0f, 1.0f );
        m_highlightParticles.Play();

        OnActButtonPressed( 3 );
    }

    /// <summary>
    /// Toggles the stage list for an act. If no buttons are showing, or a different act is pressed,
    /// the old buttons are destroyed and a new column is built; pressing the showing act again
    /// clears it. If an act has no matching stages the list stays empty, so pressing it again
    /// rebuilds instead of clearing.
    /// </summary>
    private void OnActButtonPressed( int act )
    {
        if( m_stageButtons.Count == 0 || act != m_actButtonActive )
        {
            // Destroy any stage buttons currently showing
            if( m_stageButtons.Count > 0 )
            {
                foreach( UIButton stageButton in m_stageButtons )
                {
                    NGUITools.Destroy( stageButton.gameObject );
                }
                m_stageButtons.Clear();
            }

            // Generate stage buttons
            int tier = ProfileManager.ActiveProfileData.currentTier;
            List<int> stages = Camera.main.GetComponent<XmlData>().GetLevelsAtTier( tier );

            // Column x for each act: act 1 gives -320, act 2 gives 0 and act 3 gives 320.
            float xPos = 320 * (act - 2);
            float yPos = 50.0f;

            // Act 1 takes stages 1-4, act 2 only stage 5 and act 3 stages 6 and up; stage 0 never
            // gets a button.
            foreach( int stage in stages )
            {
                // Skip stage 0 and any stage that doesn't belong to the selected act
                if( stage == 0 || (act == 1 && stage > 4) || (act == 2 && stage != 5) || (act == 3 && stage < 6) )
                {
                    continue;
                }

                UIButton stageButton = NGUITools.AddChild( gameObject, stageButtonPrefab ).GetComponent<UIButton>();
                // x and y are set locally; z is read from the new button's own position.
                stageButton.transform.localPosition = new Vector3( xPos, yPos, stageButton.transform.position.z );

                string label = m_xmlData.GetNameOfLevel( stage, tier );

                stageButton.transform.Find("Label").GetComponent<UILabel>().text = label;

                // Buttons stack upward. With a Background y scale of 60, they sit at y = 50, 115,
                // 180 and so on.
                yPos += stageButton.transform.Find("Background").localScale.y + 5.0f;

                // Read by StageButton's click and by Update's re-disable loop.
                stageButton.GetComponent<StageButton>().stageIndex = stage;

                stageButton.gameObject.SetActive( true );

                // If the stage is complete, disable the button
                // Always enable all buttons on the last tier
                if( tier < 11 && ProfileManager.ActiveProfileData.IsLevelComplete( stage ) == true )
                {
                    stageButton.isEnabled = false;
                }

                m_stageButtons.Add( stageButton );
            }

            // Recorded after building, so the next press of this act takes the clearing branch.
            m_actButtonActive = act;

            // Tier 11 and above shows the direction tip; lower tiers show the year tip.
            if( tier >= 11 )
            {
                m_uiManager.tutorialTip.DisplayTip( TutorialTip.TipID.TIP_HUBSELECTDIRECTION );
            }
            else
            {
                m_uiManager.tutorialTip.DisplayTip( TutorialTip.TipID.TIP_HUBSELECTYEAR );
            }
        }
        else
        {
            // Destroy any stage buttons currently showing
            foreach( UIButton stageButton in m_stageButtons )
            {
                NGUITools.Destroy( stageButton.gameObject );
            }
            m_stageButtons.Clear();
            // Setting 0 means the next act press, even for the same act, builds again.
            m_actButtonActive = 0;

            m_uiManager.tutorialTip.DisplayTip( TutorialTip.TipID.TIP_HUBSELECTLOC );
        }
    }

    /// <summary>
    /// UIManager.Update calls this every frame, so the value is written only when it changes.
    /// </summary>
    public void ShowBackButton( bool show )
    {
        if( m_backButton.isEnabled != show )
            m_backButton.isEnabled = show;
    }

    public void ShowSettingsButton( bool show )
    {
        if( m_settingsButton.isEnabled != show )
            m_settingsButton.isEnabled = show;
    }

    /// <summary>
    /// Starts the fade-out to a stage. Update then takes the fader to opaque and the music to
    /// silence over fadeTime, sets GameManager.LevelIndex and loads "Stargazing". A negative stage
    /// only shows the fader, because Update ignores values below 0.
    /// </summary>
    public void FadeToStage( int stage )
    {
        m_fadeToStage = stage;
        m_fadeTimer = fadeTime;

        fader.SetActive( true );
    }
}
