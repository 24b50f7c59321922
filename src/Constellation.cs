/*
 * Tracks one star pattern the player must find. It holds the member stars, the line objects drawn
 * between them, and the glow objects added on completion. AddStar and AddConnection build it up,
 * and SetDialogue queues the lines to be spoken. RecalculateBorderBounds should run once the stars
 * are placed, because CheckCompletion later passes the resulting rectangle to the on-screen
 * display. CheckCompletion fires once, when every star's selection object is active. It then locks
 * the stars in, plays a sound, recolours the lines, and hands dialogue to the UI. The per-frame
 * Update afterwards removes glows whose scale tween has stopped and dims the lines once dialogue
 * is no longer showing.
 */
using UnityEngine;
using System.Collections.Generic;

public class Constellation
{
    //Systems
    private GameManager m_gameManager;
    private UIManager m_uiManager;

    //Runtime data
    private string m_name;
    private List<StarBehaviour> m_stars;
    private List<GameObject> m_lines;
    private List<GameObject> m_glows;
    private bool m_completed;
    private bool m_dimmed;
    private Rect m_borderExtent;
    private bool m_answerEndsStage;
    private List<int> m_dialogueSpeakers;
    private List<string> m_dialogueText;
    
    //Stage-specific data
    private float m_hintTimer;

    //Constructor
    public Constellation(string name)
    {
        // Both managers are looked up on the main camera when the object is built, so that camera
        // must exist and carry them.
        m_gameManager = Camera.main.GetComponent<GameManager>();
        m_uiManager = Camera.main.GetComponent<UIManager>();

        m_name = name;
        m_stars = new List<StarBehaviour>();
        m_lines = new List<GameObject>();
        m_glows = new List<GameObject>();
        m_completed = false;
        m_dimmed = false;
        m_borderExtent = new Rect(0f, 0f, 0f, 0f);
        m_dialogueSpeakers = new List<int>();
        m_dialogueText = new List<string>();
        m_answerEndsStage = true;
    }

    //Methods
    public void Update()
    {
        //If completed, wait until stars lock in before fading the lines
        if (m_completed)
        {
            // At most one finished glow is removed per call. The break is required because
            // removing from the list invalidates the foreach enumerator.
            foreach (GameObject glow in m_glows)
            {
                if (!glow.GetComponent<TweenScale>().enabled)
                {
                    GameObject.Destroy(glow);
                    m_glows.Remove(glow);
                    break;
                }
            }

            // While dialogue is shown the lines keep the bright completion colour. Afterwards they
            // are set to a half-transparent blue.
            if (!m_dimmed && !m_uiManager.InDialogue)
            {
                foreach (GameObject line in m_lines)
                {
                    LineRenderer lineRenderer = line.GetComponent<LineRenderer>();
                    Color c = new Color(0.5f, 0.5f, 1.0f, 0.5f);
                    lineRenderer.SetColors(c, c);
                }
            }
        }
    }

    public void AddConnection(StarBehaviour star1, StarBehaviour star2)
    {
        // Each line is shared by both stars it joins and is also kept here, so ClearLines can
        // destroy every line in one pass.
        GameObject newLine = GameObject.Instantiate(m_gameManager.linePrefab) as GameObject;
        newLine.SetActive(true);
        newLine.GetComponent<LineRenderer>().SetPosition(0, star1.transform.position);
        newLine.GetComponent<LineRenderer>().SetPosition(1, star2.transform.position);

        star1.AddLineConnection(newLine);
        star2.AddLineConnection(newLine);

        m_lines.Add(newLine);
    }

    public void AddStar(StarBehaviour newStar)
    {
        m_stars.Add(newStar);
        newStar.ParentConstellation = this;
    }

    /// <summary>
    /// Finds the axis-aligned box around all star positions. The first star seeds min and max, and
    /// each later star widens the box. With no stars, all four values stay 0.
    /// </summary>
    public void RecalculateBorderBounds()
    {
        float minX = 0.0f, minY = 0.0f, maxX = 0.0f, maxY = 0.0f;
        bool firstStar = false;

        foreach(StarBehaviour star in m_stars)
        {
            if(!firstStar)
            {
                minX = maxX = star.transform.position.x;
                minY = maxY = star.transform.position.y;

                firstStar = true;
            }
            else
            {
                if (star.transform.position.x < minX)
                    minX = star.transform.position.x;

                if (star.transform.position.x > maxX)
                    maxX = star.transform.position.x;

                if (star.transform.position.y < minY)
                    minY = star.transform.position.y;

                if (star.transform.position.y > maxY)
                    maxY = star.transform.position.y;
            }
        }

        //Calc bounds and add an extra border
        float extentX = minX - 0.30f;
        // Adds 0.3 units of padding on every side. The rectangle's y is the top edge. For stars
        // spanning x 1 to 3 and y 2 to 5, the result is (0.7, 5.3, 2.6, 3.6).
        float extentY = maxY + 0.30f;
        float extentW = maxX - minX + 0.60f;
        float extentH = maxY - minY + 0.60f;

        m_borderExtent = new Rect(extentX, extentY, extentW, extentH);
    }
    public void CheckCompletion()
    {
        // Completion can happen only once, and an empty constellation never completes.
        if (m_completed || m_stars == null || m_stars.Count == 0)
            return;

        foreach (StarBehaviour star in m_stars)
        {
            if (!star.Selection.activeSelf)
                return;
        }


        // Locks every star and spawns a glow at each one. Update later removes each glow after its
        // TweenScale component disables itself.
        foreach (StarBehaviour star in m_stars)
        {
            star.LockedIn = true;
            m_glows.Add(GameObject.Instantiate(m_gameManager.starGlowPrefab, star.transform.position, m_gameManager.starGlowPrefab.transform.rotation) as GameObject);
        }

        m_completed = true;

        // Looks up the sound object by name on every completion and sets its volume from the
        // active profile first.
        GameObject drumSound = GameObject.Find("DrumRoll");
        drumSound.audio.volume = ProfileManager.ActiveProfileData.sfxVolume;
        drumSound.audio.Play();

        m_gameManager.ClearSelections();

        foreach (GameObject line in m_lines)
        {
            LineRenderer lineRenderer = line.GetComponent<LineRenderer>();
            Color c = new Color(0.75f, 0.75f, 1.0f);
            lineRenderer.SetColors(c, c);
        }

        //Advanced Stage: Intro - Set baby name
        if (ProfileManager.ActiveProfileData.currentTier == 5
            && GameManager.LevelIndex == 5)
        {
            // Only on tier 5, level 5, the name of the completed constellation chooses a value
            // stored in the profile. Any name not listed falls to the default.
            switch(m_name)
            {
                case "Orion": ProfileManager.ActiveProfileData.choiceBabyName = "Ryan"; break;
                case "Lepus": ProfileManager.ActiveProfileData.choiceBabyName = "Harry"; break;
                case "Columba": ProfileManager.ActiveProfileData.choiceBabyName = "Collette"; break;
                case "Caelum": ProfileManager.ActiveProfileData.choiceBabyName = "Callum"; break;
                case "Eridanus": ProfileManager.ActiveProfileData.choiceBabyName = "Erin"; break;
                case "Fornax": ProfileManager.ActiveProfileData.choiceBabyName = "Nichola"; break;
                case "Horologium": ProfileManager.ActiveProfileData.choiceBabyName = "Holly"; break;
                case "Reticulum": ProfileManager.ActiveProfileData.choiceBabyName = "Richard"; break;
                default: ProfileManager.ActiveProfileData.choiceBabyName = "Emily"; break;
            }
        }

        // Uses the border rectangle from the most recent RecalculateBorderBounds call. Without
        // one, it is the zero rectangle set in the constructor.
        m_uiManager.osd.DisplayConstellationBox(m_name, m_borderExtent);
        m_uiManager.tutorialTip.SendTipEvent(TutorialTip.TipEvent.EVENT_CONSTELLATIONFOUND);

        AddDialogue();
    }

    /// <summary>
    /// Linear search by ID. An unknown ID logs an error and returns null.
    /// </summary>
    public StarBehaviour GetStarByID(int id)
    {
        foreach (StarBehaviour star in m_stars)
        {
            if (star.ID == id)
            {
                return star;
            }
        }

        Debug.LogError("Star with this ID not found!");
        return null;
    }

    /// <summary>
    /// Speakers and texts go into two parallel lists, so index i of one always pairs with index i
    /// of the other.
    /// </summary>
    public void SetDialogue(int speaker, string text)
    {
        m_dialogueSpeakers.Add(speaker);
        m_dialogueText.Add(text);
    }

    /// <summary>
    /// Queues every stored line in the order it was added and then marks the UI as in dialogue.
    /// With no lines, it logs an error but still sets that flag.
    /// </summary>
    private void AddDialogue()
    {
        if (m_dialogueSpeakers.Count == 0)
            Debug.LogError("No dialogue data found for constellation!");

        for (int i = 0; i < m_dialogueSpeakers.Count; ++i)
        {
            m_uiManager.dialogue.QueueDialogue(m_dialogueSpeakers[i], m_dialogueText[i]);
        }

        m_uiManager.InDialogue = true;
    }

    public void ClearSelections()
    {
        foreach (StarBehaviour star in m_stars)
        {
            star.EnableSelection(false);
        }
    }

    /// <summary>
    /// Destroys the line objects and empties the list. The stars each keep their own reference to
    /// these lines.
    /// </summary>
    public void ClearLines()
    {
        foreach (GameObject line in m_lines)
        {
            GameObject.Destroy(line);
        }
        m_lines.Clear();
    }

    //Stage-specific functions
    public float GetCompletionFraction()
    {
        // Counts stars whose selection object is active. For 3 of 4 selected, the result is 0.75.
        int counter = 0;

        foreach (StarBehaviour star in m_stars)
        {
            if (star.Selection.activeSelf)
                ++counter;
        }

        float fraction = (float)counter / (float)m_stars.Count;
        return fraction;
    }

    /// <summary>
    /// Returns the first unselected neighbour of any selected star, in list order. Returns null if
    /// no selected star has an unselected neighbour.
    /// </summary>
    public StarBehaviour FindAvailableConnectedStar()
    {
        foreach (StarBehaviour star in m_stars)
        {
            if (star.Selection.activeSelf)
            {
                foreach (StarBehaviour neighbour in star.NeighbourStars)
                {
                    if (!neighbour.Selection.activeSelf)
                        return neighbour;
                }
            }
        }

        return null;
    }

    //Getters and Setters
    public string Name { get { return m_name; } }
    /// <summary>
    /// Becomes true inside CheckCompletion and is never reset here.
    /// </summary>
    public bool Completed { get { return m_completed; } }
    public bool AnswerEndsStage { get { return m_answerEndsStage; } set { m_answerEndsStage = value; } }

    //Multi-method functions
    public void AddGlowToList(GameObject newGlowObj)
    {
        // Adds a glow created elsewhere so that Update destroys it too, once its TweenScale
        // component is no longer enabled.
        m_glows.Add(newGlowObj);
    }
}
