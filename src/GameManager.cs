/*
 * Runs one star-joining level. Start fetches the sibling UIManager, XmlData and InputManager, has
 * XmlData fill the constellation and dialogue lists for the static level index, then sizes the
 * camera through InputManager. Each frame, Update queues the start dialogue once, picks a tutorial
 * tip from the tier and the level goals, and, once CheckStageCompletion has flagged the level,
 * records progress in the shared profile, may advance the tier, and saves. Start passes
 * m_maxOrthoSize to InputManager right after LoadLevelData, so the MaxOrthoSize setter must run
 * before or during that call. Stars call StartHintTimer, and eight seconds later a glow marks a
 * star to try next.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
	public GameObject starPrefab;
	public GameObject smallStarPrefab;
	public GameObject linePrefab;
	public GameObject starGlowPrefab;
	/// <summary>
	/// Finishing every level of a tier at or below this value raises currentTier, so the tier can
	/// reach finalTier + 1, which Update treats as the end of the story.
	/// </summary>
	public int finalTier;

	UIManager m_uiManager;
	XmlData m_xmlData;
	InputManager m_inputManager;
	GameObject m_planet;
	GameObject m_horizon;

	List<Constellation> m_constellations;
	List<int> m_startDialogueSpeakers;
	List<string> m_startDialogue;
	List<int> m_endDialogueSpeakers;
	List<string> m_endDialogue;

	float m_maxOrthoSize;
	bool m_playStartDialogue;
	bool m_levelComplete;
	int m_constellationsToComplete;
	string m_requiredConstellation;

	bool m_waitingForExit;
	bool m_completionProcessed;

	float m_hintTimer;

	/// <summary>
	/// Static so it outlives scene loads; it must be set through LevelIndex before Start reads it.
	/// </summary>
	static int s_levelIndex = 0;

	void Start()
	{
		starPrefab.SetActive(false);

		m_uiManager = GetComponent<UIManager>();
		m_xmlData = GetComponent<XmlData>();
		m_inputManager = GetComponent<InputManager>();
		m_planet = GameObject.Find( "Planet" );
		// Stays hidden until ShowMars is called.
		m_planet.SetActive(false);
		m_horizon = GameObject.Find( "Horizon" );

		m_constellations = new List<Constellation>();
		m_startDialogueSpeakers = new List<int>();
		m_startDialogue = new List<string>();
		m_endDialogueSpeakers = new List<int>();
		m_endDialogue = new List<string>();

		// if we reached here without having loaded data, do so now
		if( ProfileManager.ActiveProfileData == null )
			ProfileManager.Load();

		// Speaker and line lists are parallel: entry i of each list forms one dialogue line, and
		// both lists are indexed together later.
		m_xmlData.LoadLevelData( s_levelIndex, m_constellations, starPrefab, smallStarPrefab,
								 GameObject.Find( "Sky" ).GetComponent<SkyBehaviour>(),
								 m_startDialogueSpeakers, m_startDialogue,
								 m_endDialogueSpeakers, m_endDialogue );

		m_inputManager.UpdateViewAreaSize( m_maxOrthoSize );

		// Queuing is put off to Update, which first checks that the dialogue component exists.
		m_playStartDialogue = (m_startDialogueSpeakers.Count > 0);

		m_uiManager.dialogue.SetCharacters( s_levelIndex, ProfileManager.ActiveProfileData.currentTier );

		m_levelComplete = false;
		m_waitingForExit = false;
		m_completionProcessed = false;

		m_hintTimer = 0.0f;
	}

	void Update()
	{
		if( m_playStartDialogue && m_uiManager.dialogue )
		{
			for( int index = 0; index < m_startDialogueSpeakers.Count; ++index )
				m_uiManager.dialogue.QueueDialogue( m_startDialogueSpeakers[index], m_startDialogue[index] );

			// While InDialogue is true, tips are hidden, stars ignore clicks and completion
			// handling waits.
			m_uiManager.InDialogue = true;

			m_playStartDialogue = false;
		}

		if( m_uiManager.tutorialTip )
		{
			// A tip is only chosen while none is showing and no dialogue or screen fade runs, so
			// this branch picks again each time a tip closes.
			if( !m_uiManager.tutorialTip.gameObject.activeSelf && !m_uiManager.InDialogue && !m_uiManager.osd.IsFading() )
			{
				// Tier 0 and tier 1 tips take priority over level goals. For example, at tier 2, a
				// required "Capricornus" gives TIP_FINDMARS, while a goal of 3 with no required
				// constellation gives TIP_DISCOVERALL.
				int currentTier = ProfileManager.ActiveProfileData.currentTier;

				if( currentTier == 0 )
					m_uiManager.tutorialTip.DisplayTip( TutorialTip.TipID.TIP_CONNECT );
				else if( currentTier == 1 )
					m_uiManager.tutorialTip.DisplayTip( TutorialTip.TipID.TIP_CAMERAZOOM );
				else if( m_requiredConstellation != null )
				{
					// first level condition
					if( m_requiredConstellation == "Pisces" )
						m_uiManager.tutorialTip.DisplayTip( TutorialTip.TipID.TIP_FINDPISCES );
					// final level condition
					else if( m_requiredConstellation == "Capricornus" )
						m_uiManager.tutorialTip.DisplayTip( TutorialTip.TipID.TIP_FINDMARS );
				}
				else if( m_constellationsToComplete == 1 )
				{
					if( s_levelIndex == 5 )
						m_uiManager.tutorialTip.DisplayTip( TutorialTip.TipID.TIP_NAMEBABY );
					else
						m_uiManager.tutorialTip.DisplayTip( TutorialTip.TipID.TIP_FINDONE );
				}
				else if( m_constellationsToComplete == 2 )
				{
					m_uiManager.tutorialTip.DisplayTip( TutorialTip.TipID.TIP_FINDTWO );
				}
				else
				{
					m_uiManager.tutorialTip.DisplayTip( TutorialTip.TipID.TIP_DISCOVERALL );
				}
			}
			else if( m_uiManager.tutorialTip.gameObject.activeSelf )
			{
				// Hiding an open tip here lets the branch above choose a tip again once the
				// dialogue or fade ends.
				if( m_uiManager.InDialogue || m_uiManager.osd.IsFading() )
					m_uiManager.tutorialTip.gameObject.SetActive( false );
			}
		}

		// m_completionProcessed limits this block to one run per level, and the other checks make
		// it wait until end dialogue, fades and popups have all finished.
		if( !m_completionProcessed && !m_waitingForExit && !m_uiManager.osd.IsFading() &&
			m_levelComplete && !m_uiManager.InDialogue && !m_uiManager.popup.gameObject.activeSelf )
		{
			ProfileManager.ActiveProfileData.SetLevelComplete( s_levelIndex, true );

			// The tier counts as done only if every level listed for it is marked complete,
			// including the one just set.
			List<int> levelsForCurrentTier = m_xmlData.GetLevelsAtTier(ProfileManager.ActiveProfileData.currentTier);
			bool allLevelsComplete = true;
			foreach( int levelIndex in levelsForCurrentTier )
			{
				if( !ProfileManager.ActiveProfileData.IsLevelComplete( levelIndex ) )
				{
					allLevelsComplete = false;
					break;
				}
			}

			if( allLevelsComplete )
			{
				// With finalTier 3, finishing tier 3 raises currentTier to 4, so the branch below
				// shows the finished-story popup. Above finalTier the tier stops rising.
				if( ProfileManager.ActiveProfileData.currentTier <= finalTier )
				{
					++ProfileManager.ActiveProfileData.currentTier;
				}

				// reset levels for new tier
				List<int> levelsForNewTier = m_xmlData.GetLevelsAtTier(ProfileManager.ActiveProfileData.currentTier);
				foreach( int levelIndex in levelsForNewTier )
				{
					ProfileManager.ActiveProfileData.SetLevelComplete( levelIndex, false );
				}
			}

			// A player who already finished the story is only pointed to the back button; the
			// first pass beyond finalTier shows the popup and sets storyComplete; otherwise the
			// screen fades back to the hub.
			if( ProfileManager.ActiveProfileData.storyComplete )
			{
				m_uiManager.osd.HighlightBackButton();
				m_waitingForExit = true;
			}
			else if( ProfileManager.ActiveProfileData.currentTier > finalTier )
			{
				m_uiManager.popup.Display( Popup.PopupID.POPUP_FINISHEDSTORY );
				ProfileManager.ActiveProfileData.storyComplete = true;
			}
			else
				m_uiManager.osd.FadeBackToHub();

			// A progress save also clears the profile's newProfile flag.
			ProfileManager.Save( true );

			m_completionProcessed = true;
		}

		// hint system
		bool giveHint = false;
		// The timer counts down only while positive and gives a hint on the single frame it
		// crosses zero; it stays idle until StartHintTimer arms it again.
		if( m_hintTimer > 0.0f )
		{
			m_hintTimer -= Time.deltaTime;
			if( m_hintTimer <= 0.0f )
			{
				giveHint = true;
			}
		}

		// Constellations more than half complete get the hint first; once a glow is placed,
		// giveHint is false and the later constellations are only updated.
		foreach( Constellation constellation in m_constellations )
		{
			constellation.Update();

			// hint system
			if( giveHint && constellation.GetCompletionFraction() > 0.5f )
			{
				StarBehaviour hintStar = constellation.FindAvailableConnectedStar();
				if( hintStar != null )
				{
					GameObject glowObject = Instantiate( starGlowPrefab, hintStar.transform.position, starGlowPrefab.transform.rotation ) as GameObject;
					constellation.AddGlowToList( glowObject );
					giveHint = false;
					StartHintTimer();
				}
			}
		}

		// Fallback: the first constellation with any progress that has a free star gets the glow.
		// If none does, the hint is dropped until the timer is restarted.
		if( giveHint )
		{
			foreach( Constellation constellation in m_constellations )
			{
				if( constellation.GetCompletionFraction() > 0.0f )
				{
					StarBehaviour hintStar = constellation.FindAvailableConnectedStar();
					if( hintStar != null )
					{
						GameObject glowObject = Instantiate( starGlowPrefab, hintStar.transform.position, starGlowPrefab.transform.rotation ) as GameObject;
						constellation.AddGlowToList( glowObject );
						giveHint = false;
						StartHintTimer();
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Linear search; the first constellation whose name matches wins, and null is returned when
	/// none matches.
	/// </summary>
	public Constellation GetConstellationByName( string name )
	{
		foreach( Constellation constellation in m_constellations )
		{
			if( constellation.Name == name )
				return constellation;
		}

		return null;
	}

	/// <summary>
	/// The level ends when the completed count reaches the goal or the required constellation is
	/// done, but only if some completed constellation has AnswerEndsStage. For example, with a goal
	/// of 2 and two completed constellations that lack it, the flag stays false and later calls
	/// check again.
	/// </summary>
	public void CheckStageCompletion()
	{
		// early out
		if( m_levelComplete )
			return;

		int constellationsComplete = 0;
		bool forceComplete = false;
		bool foundEndGoal = false;
		foreach( Constellation constellation in m_constellations )
		{
			if( constellation.Completed )
			{
				// press on if this is the final condition
				if( constellation.Name == m_requiredConstellation )
					forceComplete = true;
				// end stage if we get the right answer
				if( constellation.AnswerEndsStage )
					foundEndGoal = true;
					
				++constellationsComplete;
			}
			
		}

		// check number completed
		if( constellationsComplete >= m_constellationsToComplete || forceComplete )
		{
			if( foundEndGoal )
			{
				// End dialogue is queued here, and Update holds back the completion bookkeeping
				// until InDialogue clears.
				if( m_endDialogueSpeakers.Count > 0 )
				{
					for( int dialoguIndex = 0; dialoguIndex < m_endDialogueSpeakers.Count; ++dialoguIndex )
						m_uiManager.dialogue.QueueDialogue( m_endDialogueSpeakers[dialoguIndex], m_endDialogue[dialoguIndex] );
					m_uiManager.InDialogue = true;
				}
				m_levelComplete = true;
			}
		}
	}

	public void ShowMars()
	{
		m_planet.SetActive(true);
	}

	public void SetHorizonHeight( float yPos )
	{
		// x is fixed at 0 and z at -2; only the height varies.
		m_horizon.transform.position = new Vector3( 0.0f, yPos, -2.0f );
	}

	public void ClearSelections()
	{
		foreach( Constellation constellation in m_constellations )
		{
			// Completed constellations keep their selections and lines.
			if( !constellation.Completed )
			{
				constellation.ClearSelections();
				constellation.ClearLines();
			}
		}
	}

	public void StartHintTimer()
	{
		// Eight seconds between hints.
		m_hintTimer = 8.0f;
	}

	public static int LevelIndex
	{
		get { return s_levelIndex; }
		set { s_levelIndex = value; }
	}

	/// <summary>
	/// Write-only setters that let level loading supply these settings.
	/// </summary>
	public float MaxOrthoSize
	{
		set { m_maxOrthoSize = value; }
	}

	public int ConstellationsToComplete
	{
		set { m_constellationsToComplete = value; }
	}

	public string RequiredConstellation
	{
		set { m_requiredConstellation = value; }
	}
}
