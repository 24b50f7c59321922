/*
 * Shows one tutorial hint at a time and steps through short chains of hints as matching gameplay
 * events arrive. Other code calls DisplayTip to show a hint and SendTipEvent to report an event.
 * Once per frame, Update compares the latest event with the current tip and moves on where a chain
 * continues.
 */
using UnityEngine;

public class TutorialTip : MonoBehaviour {
	
	public enum TipID
	{
		TIP_NONE = -1,
		
		TIP_CONNECT,
		TIP_CAMERAZOOM,
		TIP_CAMERAPAN,

		TIP_DISCOVERALL,
		TIP_FINDPISCES,
		TIP_FINDTWO,
		TIP_FINDONE,
		TIP_FINDMARS,
		TIP_NAMEBABY,
		TIP_FINDCRUX,

		TIP_HUBSELECTLOC,
		TIP_HUBSELECTYEAR,
		TIP_HUBSELECTDIRECTION,

		NUM_TIPS
	};
	
	public enum TipEvent
	{
		EVENT_NONE = -1,
		
		EVENT_ZOOMIN,
		EVENT_ZOOMOUT,
		EVENT_PAN,
		EVENT_CONSTELLATIONFOUND,
		
		NUM_EVENTS
	};

	UILabel m_tipLabel;
	TipID m_currentTip;
	TipEvent m_lastEvent;
		
	void Start () {
	
	}
	
	void Awake()
	{
		m_tipLabel = transform.Find("TipLabel").GetComponent<UILabel>();
		m_currentTip = TipID.TIP_NONE;
		m_lastEvent = TipEvent.EVENT_NONE;
	}
	
	/// <summary>
	/// Chains: CAMERAZOOM advances to CAMERAPAN on a zoom-in, CAMERAPAN to CONNECT on a pan, and
	/// FINDTWO to FINDONE when a constellation is found. Every other tip stays until something else
	/// replaces it.
	/// </summary>
	void Update () {
		switch (m_currentTip)
		{
		case TipID.TIP_CONNECT:
			break;
		case TipID.TIP_CAMERAZOOM:
			if (m_lastEvent == TipEvent.EVENT_ZOOMIN)
			{
				DisplayTip(TipID.TIP_CAMERAPAN);
			}
			break;
		case TipID.TIP_CAMERAPAN:
			if (m_lastEvent == TipEvent.EVENT_PAN)
			{
				DisplayTip(TipID.TIP_CONNECT);
			}
			break;
		case TipID.TIP_FINDTWO:
			if (m_lastEvent == TipEvent.EVENT_CONSTELLATIONFOUND)
			{
				DisplayTip(TipID.TIP_FINDONE);
			}
			break;
		default:
			break;
		}
		
		// The event is cleared each frame, so it counts only against the tip showing at this
		// Update. An event that does not match is dropped, and if several arrive within one frame
		// only the last is seen.
		m_lastEvent = TipEvent.EVENT_NONE;
	}
	
	public void DisplayTip(TipID tipID)
	{
		gameObject.SetActive(true);
		m_currentTip = tipID;
		switch (tipID)
		{
		case TipID.TIP_CONNECT:
			m_tipLabel.text = "Touch stars in sequence to connect them.";
			break;
		case TipID.TIP_CAMERAZOOM:
			m_tipLabel.text = "Zoom in or out with a pinching motion.";
			break;
		case TipID.TIP_CAMERAPAN:
			m_tipLabel.text = "Drag to pan the view when zoomed in.";
			break;
		case TipID.TIP_DISCOVERALL:
			m_tipLabel.text = "Discover all constellations.";
			break;
		case TipID.TIP_FINDPISCES:
			m_tipLabel.text = "Find the constellation Pisces.";
			break;
		case TipID.TIP_FINDTWO:
			m_tipLabel.text = "Discover two constellations.";
			break;
		case TipID.TIP_FINDONE:
			m_tipLabel.text = "Discover one constellation.";
			break;
		case TipID.TIP_FINDMARS:
			m_tipLabel.text = "Find the constellation containing Mars.";
			break;
		case TipID.TIP_NAMEBABY:
			m_tipLabel.text = "Find a constellation to help name the baby.";
			break;
		case TipID.TIP_FINDCRUX:
			m_tipLabel.text = "Find Crux, the Southern Cross.";
			break;
		case TipID.TIP_HUBSELECTLOC:
			m_tipLabel.text = "Select stargazing location.";
			break;
		case TipID.TIP_HUBSELECTYEAR:
			m_tipLabel.text = "Select a moment in time.";
			break;
		case TipID.TIP_HUBSELECTDIRECTION:
			m_tipLabel.text = "Select viewing direction.";
			break;
		default:
			// Unknown IDs, including TIP_NONE, show a dash.
			m_tipLabel.text = "-";
			break;
		}
	}
	
	public void SendTipEvent(TipEvent tipEvent)
	{
		m_lastEvent = tipEvent;
	}
}
