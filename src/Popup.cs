/*
 * Shows a modal message box whose text and buttons depend on a PopupID, and acts on that
 * remembered ID when OK or Cancel is pressed. Display records the ID and fills the labels; each
 * button hides the popup first and then dispatches on the stored ID.
 */
using UnityEngine;

public class Popup : MonoBehaviour {
	
	public enum PopupID
	{
		POPUP_NONE = -1,
		
		POPUP_FINISHEDSTORY,
		POPUP_CONFIRMBACK,
		POPUP_ERASESTORYDATA,

		NUM_POPUPS
	};
	
	PopupID m_currentPopupType = PopupID.POPUP_NONE;
	
	UIManager m_uiManager;
	
	UILabel m_headerText;
	UILabel m_messageText;
	UIButton m_cancelButton;
		
	void Start () {
	
	}
	
	void Awake()
	{
		m_headerText = transform.Find("HeaderLabel").GetComponent<UILabel>();
		m_messageText = transform.Find("BodyLabel").GetComponent<UILabel>();
		m_cancelButton = transform.Find("CancelButton").GetComponent<UIButton>();
		m_uiManager = Camera.main.GetComponent<UIManager>();
	}
	
	void Update () {
	
	}
	
	void OnOKButton()
	{
		Camera.main.audio.Play();
		
		// disable self
		gameObject.SetActive(false);
		
		// look at the last id we displayed to see what our OK button needs to do
		switch (m_currentPopupType)
		{
		case PopupID.POPUP_FINISHEDSTORY:
			// go back to hub
			m_uiManager.osd.FadeBackToHub();
			break;
		case PopupID.POPUP_CONFIRMBACK:
			m_uiManager.osd.FadeBackToHub();
			break;
		case PopupID.POPUP_ERASESTORYDATA:
			// erase data
			ProfileManager.Erase(true);
			// The erased profile is saved before the level index is reset and the title level
			// loads.
			ProfileManager.Save(false);
			GameManager.LevelIndex = 0;
			Application.LoadLevel("Title");
			break;
		default:
			break;
		}
	}
	
	void OnCancelButton()
	{
		Camera.main.audio.Play();
		
		// disable self
		gameObject.SetActive(false);
		
		switch (m_currentPopupType)
		{
		case PopupID.POPUP_ERASESTORYDATA:
			// Undoes the button lock that Display applies for the erase prompt, since cancelling
			// leaves the title screen in place.
			m_uiManager.title.EnableButtons(true);
			break;
		default:
			break;
		}
	}
	
	public void Display(PopupID popupType)
	{
		gameObject.SetActive(true);
		m_currentPopupType = popupType;
		
		switch (popupType)
		{
		case PopupID.POPUP_FINISHEDSTORY:
			m_headerText.text = "Congratulations";
			m_messageText.text = "Our story is complete.\n\nAll skies are now unlocked with additional constellation trivia.";
			// Only OK is offered for this message.
			m_cancelButton.gameObject.SetActive(false);
			break;
		case PopupID.POPUP_CONFIRMBACK:
			m_headerText.text = "Exit Stage";
			m_messageText.text = "Return to stage selection? Current stage progress will be lost.";
			break;
		case PopupID.POPUP_ERASESTORYDATA:
			m_headerText.text = "Reset Game Data";
			m_messageText.text = "Reset all game progress?";
			m_uiManager.title.EnableButtons(false);
			break;
		default:
			// Unknown IDs keep the previous header and show a placeholder body.
			m_messageText.text = "...";
			break;
		}
	}
}
