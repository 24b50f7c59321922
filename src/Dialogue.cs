/*
 * Shows a two-sided conversation one queued line at a time. Each line appears in either the left
 * or the right speech panel, with only that side's silhouette visible, and a click plays at the
 * active profile's sound-effect volume. QueueDialogue appends to two parallel lists and shows a
 * line at once only when it is the sole entry. AdvanceDialogue, called directly or through the
 * continue button, drops the head and shows the next line, setting DialogueFinished once the queue
 * empties. SetCharacters picks the silhouette sprites, either from a story stage and tier or from
 * two explicit characters.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dialogue : MonoBehaviour {
	
	/// <summary>
	/// Left-side characters handled by SetCharacters are the C_ values, FATHER and CHILD;
	/// right-side ones are the J_ values and FRIEND. Any other value sets that side's alpha to 0.
	/// </summary>
	public enum SilhouetteCharacter
	{
		NO_CHARACTER = -1,

		J_CHILD,
		J_YOUNG,
		J_HONEYMOON,
		J_OLD,
		C_YOUNG,
		C_HONEYMOON,
		C_OLD,
		FATHER,
		FRIEND,
		CHILD,

		NUM_CHARACTERS
	};
	
	UILabel m_dialogue1;
	UILabel m_dialogue2;
	UISlicedSprite m_backing1;
	UISlicedSprite m_backing2;
	UISprite m_silouette1;
	UISprite m_silouette2;

	/// <summary>
	/// Parallel queues: index i of each list holds one line's speaker and text, and entry 0 is the
	/// line on screen. Speaker 0 uses the left panel and 1 the right; any other number is queued
	/// but shows nothing.
	/// </summary>
	List<int> m_queuedSpeakers;
	List<string> m_queuedDialogueText;

	bool m_dialogueFinished;
	public bool DialogueFinished
	{
		get{return m_dialogueFinished;}
		set{m_dialogueFinished = value;}
	}

	/// <summary>
	/// Runs after Awake, so the child lookups are done before the object hides itself; it stays
	/// hidden until the first line is displayed.
	/// </summary>
	void Start () {
		gameObject.SetActive(false);
		m_queuedSpeakers = new List<int>();
		m_queuedDialogueText = new List<string>();
		m_dialogueFinished = false;
	}
	
	void Awake()
	{
		m_dialogue1 = transform.Find("Dialogue1").GetComponent<UILabel>();
		m_dialogue2 = transform.Find("Dialogue2").GetComponent<UILabel>();
		m_backing1 = transform.Find("Backing1").GetComponent<UISlicedSprite>();
		m_backing2 = transform.Find("Backing2").GetComponent<UISlicedSprite>();
		m_silouette1 = transform.Find("SilhouetteLeft").GetComponent<UISprite>();
		m_silouette2 = transform.Find("SilhouetteRight").GetComponent<UISprite>();
	}
	
	void Update () {
	
	}
	
	void DisplayDialogue1(string text)
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
			
		m_dialogue1.text = text;
		m_dialogue1.gameObject.SetActive(true);
		m_backing1.gameObject.SetActive(true);
		m_dialogue2.gameObject.SetActive(false);
		m_backing2.gameObject.SetActive(false);
		// The backing grows with the label: label scale times its relative size gives its height
		// in UI units, plus 20 of padding. A label scaled 24 with a relative height of 3 gives
		// 24*3+20 = 92.
		float height = m_dialogue1.transform.localScale.y * m_dialogue1.relativeSize.y + 20;
		
		m_backing1.transform.localScale = new Vector3(m_backing1.transform.localScale.x, height, m_backing1.transform.localScale.z);
		m_silouette1.gameObject.SetActive(true);
		m_silouette2.gameObject.SetActive(false);

		m_backing1.audio.volume = ProfileManager.ActiveProfileData.sfxVolume;
		m_backing1.audio.Play();
	}
	
	void DisplayDialogue2(string text)
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
			
		m_dialogue2.text = text;
		m_dialogue2.gameObject.SetActive(true);
		m_backing2.gameObject.SetActive(true);
		m_dialogue1.gameObject.SetActive(false);
		m_backing1.gameObject.SetActive(false);
		float height = m_dialogue2.transform.localScale.y * m_dialogue2.relativeSize.y + 20;
		m_backing2.transform.localScale = new Vector3(m_backing2.transform.localScale.x, height, m_backing2.transform.localScale.z);
		
		m_silouette2.gameObject.SetActive(true);
		m_silouette1.gameObject.SetActive(false);

		m_backing2.audio.volume = ProfileManager.ActiveProfileData.sfxVolume;
		m_backing2.audio.Play();
	}

	void OnContinueButton()
	{
		AdvanceDialogue();
	}

	public void QueueDialogue(int speaker, string text)
	{
		m_queuedSpeakers.Add((int)speaker);
		m_queuedDialogueText.Add(text);

		// A count of 1 means the queue was empty before this call, so the new line is shown now;
		// later lines wait for AdvanceDialogue.
		if (m_queuedSpeakers.Count == 1)
		{
			if (m_queuedSpeakers[0] == 0)
				DisplayDialogue1(m_queuedDialogueText[0]);
			else if (m_queuedSpeakers[0] == 1)
				DisplayDialogue2(m_queuedDialogueText[0]);
		}
	}

	public void AdvanceDialogue()
	{
		// Requires at least one queued line; on an empty list RemoveAt(0) throws.
		m_queuedSpeakers.RemoveAt(0);
		m_queuedDialogueText.RemoveAt(0);

		if (m_queuedSpeakers.Count > 0)
		{
			if (m_queuedSpeakers[0] == 0)
				DisplayDialogue1(m_queuedDialogueText[0]);
			else if (m_queuedSpeakers[0] == 1)
				DisplayDialogue2(m_queuedDialogueText[0]);
		}
		else
		{
			m_dialogueFinished = true;
		}
	}

	/// <summary>
	/// Maps a stage and tier to a character pair, and any tier above 10 hides both sides whatever
	/// the stage. For example stage 2 with tier 2 pairs C_YOUNG with FRIEND, stage 4 with tier 5
	/// pairs CHILD with J_YOUNG, and stages outside 0-7 hide both.
	/// </summary>
	public void SetCharacters(int stage, int tier)
	{
		if (tier > 10)
		{
			SetCharacters(SilhouetteCharacter.NO_CHARACTER, SilhouetteCharacter.NO_CHARACTER);
		}
		else
		{
			switch (stage)
			{
			case 0:
				SetCharacters(SilhouetteCharacter.FATHER, SilhouetteCharacter.J_CHILD);
				break;
			case 1:
				SetCharacters(SilhouetteCharacter.C_YOUNG, SilhouetteCharacter.J_YOUNG);
				break;
			case 2:
				if (tier == 2 && stage == 2)
					SetCharacters(SilhouetteCharacter.C_YOUNG, SilhouetteCharacter.FRIEND);
				else
					SetCharacters(SilhouetteCharacter.C_YOUNG, SilhouetteCharacter.J_YOUNG);
				break;
			case 3:
				SetCharacters(SilhouetteCharacter.C_YOUNG, SilhouetteCharacter.J_YOUNG);
				break;
			case 4:
				if (tier > 4)
					SetCharacters(SilhouetteCharacter.CHILD, SilhouetteCharacter.J_YOUNG);
				else
					SetCharacters(SilhouetteCharacter.C_YOUNG, SilhouetteCharacter.J_YOUNG);
				break;
			case 5:
				SetCharacters(SilhouetteCharacter.C_HONEYMOON, SilhouetteCharacter.J_HONEYMOON);
				break;
			case 6:
			case 7:
				SetCharacters(SilhouetteCharacter.C_OLD, SilhouetteCharacter.J_OLD);
				break;
			default:
				SetCharacters(SilhouetteCharacter.NO_CHARACTER, SilhouetteCharacter.NO_CHARACTER);
				break;
			}
		}
	}

	public void SetCharacters(SilhouetteCharacter charLeft, SilhouetteCharacter charRight)
	{
		switch (charLeft)
		{
		case SilhouetteCharacter.C_YOUNG:
			m_silouette1.spriteName = "her1";
			break;
		case SilhouetteCharacter.C_HONEYMOON:
			m_silouette1.spriteName = "her2";
			break;
		case SilhouetteCharacter.C_OLD:
			m_silouette1.spriteName = "her3";
			break;
		case SilhouetteCharacter.FATHER:
			m_silouette1.spriteName = "father";
			break;
		case SilhouetteCharacter.CHILD:
			m_silouette1.spriteName = "child";
			break;
		default:
			m_silouette1.alpha = 0;
			break;
		}
		
		switch (charRight)
		{
		case SilhouetteCharacter.J_CHILD:
			m_silouette2.spriteName = "him0";
			break;
		case SilhouetteCharacter.J_YOUNG:
			m_silouette2.spriteName = "him1";
			break;
		case SilhouetteCharacter.J_HONEYMOON:
			m_silouette2.spriteName = "him2";
			break;
		case SilhouetteCharacter.J_OLD:
			m_silouette2.spriteName = "him3";
			break;
		case SilhouetteCharacter.FRIEND:
			m_silouette2.spriteName = "friend";
			break;
		default:
			m_silouette2.alpha = 0;
			break;
		}
		
		// Each silhouette is scaled to its current sprite's outer rectangle so it draws at that
		// sprite's size; a hidden side keeps whatever sprite it last had.
		m_silouette1.transform.localScale = new Vector3 (m_silouette1.sprite.outer.width, m_silouette1.sprite.outer.height, 1);				
		m_silouette2.transform.localScale = new Vector3 (m_silouette2.sprite.outer.width, m_silouette2.sprite.outer.height, 1);
	}
}
