/*
 * Loads level data from the XML text assets in levelXMLs, where a file's list position is the
 * stage index that LoadLevelData and GetNameOfLevel use. The first Start builds a static table
 * mapping tiers 0-11 to the ID elements of the levels marked for each tier. That table outlives
 * this component, and GetLevelsAtTier returns it to Menu, which passes those IDs back as stage
 * indexes. LoadLevelData parses one file: it creates star objects, appends to the caller's lists
 * and ends by pushing camera size, targets, Mars and horizon to GameManager.
 */
using UnityEngine;
using AnimationOrTween;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

public class XmlData : MonoBehaviour
{
    /// <summary>
    /// Each file must have a Level element; only that element's direct children are read.
    /// </summary>
    public List<TextAsset> levelXMLs;

    private GameManager m_gameManager;

    /// <summary>
    /// Static, so the count survives scene loads; NumLevels returns 0 until an Awake has set it.
    /// </summary>
    private static int s_numLevels = 0;

    /// <summary>
    /// Null until the first Start, then 12 lists indexed by tier 0 to 11.
    /// </summary>
    private static List<List<int>> s_levelsAtTier = null;
            
    // Use this for initialization
    void Start ()
    {
        // Only the first Start builds the table; later instances reuse it even if their levelXMLs
        // differ.
        if( s_levelsAtTier == null )
        {
            // Setup lookup container.
            s_levelsAtTier = new List<List<int>>( 12 );

            // A Tier value outside 0-11 throws ArgumentOutOfRangeException when it is used as an
            // index below.
            for( int i = 0; i <= 11; i++ )
            {
                s_levelsAtTier.Add( new List<int>() );
            }

            // Cache which levels are at which tiers.
            foreach( var xml in levelXMLs )
            {
                // Load the XML.
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, LoadXml fetches no external DTDs or entities.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml( xml.text );

                // Stays -1 if the Level has no ID element, and -1 is then stored for each of its
                // tiers.
                int index = -1;
                List<int> tiers = new List<int>();

                // Parse the level's contents.
                XmlNodeList levelNode = xmlDoc.GetElementsByTagName( "Level" );
                XmlNodeList levelNodeChildren = levelNode[0].ChildNodes;
                foreach( XmlNode levelContentNode in levelNodeChildren )
                {
                    // Get the tier requirements.
                    if( levelContentNode.Name == "ID" )
                    {
                        index = int.Parse( levelContentNode.InnerText );
                    }
                    else if( levelContentNode.Name == "Tier" )
                    {
                        // Store the tier.
                        tiers.Add( int.Parse( levelContentNode.InnerText ) );
                    }
                }

                // Add the index to the lookup table.
                foreach( int tier in tiers ) 
                {
                    // A level with Tier 2 and Tier 5 elements and ID 3 puts 3 in both
                    // s_levelsAtTier[2] and s_levelsAtTier[5]. A repeated Tier value adds the ID
                    // twice.
                    s_levelsAtTier[ tier ].Add( index );
                }
            }
        }
    }

    void Awake()
    {
        // Unity runs Awake before Start, so GameManager is cached before any level is loaded.
        m_gameManager = GetComponent<GameManager>();

        // An empty levelXMLs leaves the count at 0, so later Awakes check again.
        if( s_numLevels == 0 )
            LoadNumLevels();
    }

    // Update is called once per frame
    void Update ()
    {
	}

    private void LoadNumLevels()
    {
        s_numLevels = levelXMLs.Count;
    }

    /// <summary>
    /// Parses levelXMLs[stage] and fills the caller's lists by appending, never clearing. Speaker
    /// IDs and lines are appended in pairs, so index i of startSpeakers belongs to index i of
    /// startDialogue, and likewise for the end lists. Elements gated by tier are applied only when
    /// their tier equals the profile's currentTier.
    /// </summary>
    public void LoadLevelData
    (
        int stage,
        List<Constellation> constellations,
        GameObject starObjTemplate,
        GameObject smallStarObjTemplate,
        SkyBehaviour sky,
        List<int> startSpeakers,
        List<string> startDialogue,
        List<int> endSpeakers,
        List<string> endDialogue
    )
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml( levelXMLs[stage].text );

        // Defaults apply when the matching element is missing or, for tier-gated values, when no
        // element matches the current tier.
        float orthoSize = 8.0f;
        int constellationsToComplete = 0;
        // Left empty, GameManager's RequiredConstellation is not assigned.
        string requiredConstellation = string.Empty;
        bool showMarsInTier = false;
        float horizonY = 0.0f;
        
        XmlNodeList levelNode = xmlDoc.GetElementsByTagName( "Level" );
        XmlNodeList levelNodeChildren = levelNode[0].ChildNodes;
        foreach( XmlNode levelContentNode in levelNodeChildren )
        {
            // Get the size of the orthographic camera.
            if( levelContentNode.Name == "Size" )
            {
                // InvariantCulture makes "7.5" read as 7.5 whatever the device's locale.
                orthoSize = float.Parse( levelContentNode.InnerText, CultureInfo.InvariantCulture );
            }
            else if( levelContentNode.Name == "ShowMarsInTier" )
            {
                int tier = int.Parse( levelContentNode.InnerText );

                // Any ShowMarsInTier element matching the current tier turns Mars on.
                if( tier == ProfileManager.ActiveProfileData.currentTier )
                {
                    showMarsInTier = true;
                }
            }
            else if( levelContentNode.Name == "HorizonY" )
            {
                horizonY = float.Parse( levelContentNode.InnerText, CultureInfo.InvariantCulture );
            }
            // Set the sky colour.
            else if( levelContentNode.Name == "BaseColour" )
            {
                // A missing channel stays 0. A BaseColour with only r 0.2 becomes Color(0.2, 0,
                // 0), and Color's three-argument form sets alpha to 1.
                float r = 0.0f, g = 0.0f, b = 0.0f;

                XmlNodeList colourNode = levelContentNode.ChildNodes;
                foreach( XmlNode colourNodeInner in colourNode )
                {
                    if( colourNodeInner.Name == "r" )
                    {
                        r = float.Parse( colourNodeInner.InnerText, CultureInfo.InvariantCulture );
                    }
                    if( colourNodeInner.Name == "g" )
                    {
                        g = float.Parse( colourNodeInner.InnerText, CultureInfo.InvariantCulture );
                    }
                    if( colourNodeInner.Name == "b" )
                    {
                        b = float.Parse( colourNodeInner.InnerText, CultureInfo.InvariantCulture );
                    }
                }

                sky.lowSkyColour = new Color( r, g, b );
            }
            else if( levelContentNode.Name == "TopColour" )
            {
                float r = 0.0f, g = 0.0f, b = 0.0f;

                XmlNodeList colourNode = levelContentNode.ChildNodes;
                foreach( XmlNode colourNodeInner in colourNode )
                {
                    if( colourNodeInner.Name == "r" )
                    {
                        r = float.Parse( colourNodeInner.InnerText, CultureInfo.InvariantCulture );
                    }
                    if( colourNodeInner.Name == "g" )
                    {
                        g = float.Parse( colourNodeInner.InnerText, CultureInfo.InvariantCulture );
                    }
                    if( colourNodeInner.Name == "b" )
                    {
                        b = float.Parse( colourNodeInner.InnerText, CultureInfo.InvariantCulture );
                    }
                }

                sky.highSkyColour = new Color( r, g, b );
            }
            // Get how many constellations to complete.
            else if( levelContentNode.Name == "TargetConstellations" )
            {
                // Check the tier requirement.
                int tier = int.Parse( levelContentNode.Attributes.Item( 0 ).Value );
                if( tier == ProfileManager.ActiveProfileData.currentTier )
                {
                    // If this stays 0, every constellation in the list must be completed (see the
                    // end of this method).
                    constellationsToComplete = int.Parse( levelContentNode.InnerText );
                }
            }
            // Get the target constellation.
            else if( levelContentNode.Name == "TargetConstellation" )
            {
                // Check the tier requirement.
                int tier = int.Parse( levelContentNode.Attributes.Item( 0 ).Value );
                if( tier == ProfileManager.ActiveProfileData.currentTier )
                {
                    requiredConstellation = levelContentNode.InnerText;
                }
            }
            // Get dialogue blocks.
            else if( levelContentNode.Name == "DialogueBlock" )
            {
                // Check the tier requirement.
                int tier = int.Parse( levelContentNode.Attributes.Item( 0 ).Value );
                if( tier == ProfileManager.ActiveProfileData.currentTier )
                {
                    XmlNodeList dialogueNode = levelContentNode.ChildNodes;
                    foreach( XmlNode dialogueNodeInner in dialogueNode )
                    {
                        if( dialogueNodeInner.Name == "StartDialogue" )
                        {
                            // The first attribute holds the speaker ID.
                            startSpeakers.Add( int.Parse( dialogueNodeInner.Attributes.Item( 0 ).Value ) );

                            string dialogue = dialogueNodeInner.InnerText;
                            // Replace swaps every occurrence of the uppercase text "NAME" for the
                            // profile's chosen name.
                            dialogue = dialogue.Replace( "NAME", ProfileManager.ActiveProfileData.choiceBabyName );
                            startDialogue.Add( dialogue );
                        }
                        else if( dialogueNodeInner.Name == "EndDialogue" )
                        {
                            endSpeakers.Add( int.Parse( dialogueNodeInner.Attributes.Item( 0 ).Value ) );

                            string dialogue = dialogueNodeInner.InnerText;
                            dialogue = dialogue.Replace( "NAME", ProfileManager.ActiveProfileData.choiceBabyName );
                            endDialogue.Add( dialogue );
                        }
                    }
                }
            }
            // Parse each constellation in the level.
            else if( levelContentNode.Name == "Constellation" )
            {
                // Built from the element's first attribute.
                Constellation constellation = new Constellation( levelContentNode.Attributes.Item( 0 ).Value );
                // A constellation without AnswerEndsStage ends the stage when answered.
                bool answerEndsStage = true;

                // Parse each member of the list.
                XmlNodeList listNodeChildren = levelContentNode.ChildNodes;
                foreach( XmlNode listNodeContent in listNodeChildren )
                {
                    // Parse stars.
                    if( listNodeContent.Name == "Star" )
                    {
                        string starName = string.Empty;
                        if( listNodeContent.Attributes.Item( 0 ) != null )
                        {
                            starName = listNodeContent.Attributes.Item( 0 ).Value;
                        }

                        XmlNodeList starNode = listNodeContent.ChildNodes;
                        float starX = 0.0f, starY = 0.0f;
                        List<string> starNeighbours = new List<string>();
                        StarBehaviour starLink = null;
                        // Default scale for constellation stars; minor stars default to 0.4.
                        float size = 0.5f;

                        foreach( XmlNode starNodeContent in starNode )
                        {
                            if( starNodeContent.Name == "posX" )
                            {
                                starX = float.Parse( starNodeContent.InnerText, CultureInfo.InvariantCulture );
                            }
                            else if( starNodeContent.Name == "posY" )
                            {
                                starY = float.Parse( starNodeContent.InnerText, CultureInfo.InvariantCulture );
                            }
                            else if( starNodeContent.Name == "neighbour" )
                            {
                                starNeighbours.Add( starNodeContent.InnerText );
                            }
                            else if( starNodeContent.Name == "link_star" )
                            {
                                string constellationName = starNodeContent.Attributes.Item( 0 ).Value;

                                // Resolved through GameManager by name; if the constellation is
                                // not found, an error is logged and the star stays unlinked.
                                Constellation linkConstellation = m_gameManager.GetConstellationByName( constellationName );
                                if( linkConstellation != null )
                                {
                                    starLink = linkConstellation.GetStarByID( int.Parse( starNodeContent.InnerText ) );
                                }
                                else
                                {
                                    Debug.LogError( "Linked constellation not found" );
                                }
                            }
                            else if( starNodeContent.Name == "size" )
                            {
                                size = float.Parse( starNodeContent.InnerText, CultureInfo.InvariantCulture );
                            }
                        }

                        // Every star is placed at z -1 and scaled uniformly in x and y by size.
                        GameObject newStar = Instantiate( starObjTemplate, new Vector3( starX, starY, -1.0f ), starObjTemplate.transform.rotation ) as GameObject;
                        newStar.transform.localScale = new Vector3( size, size, 1 );
                        newStar.SetActive( true );

                        // Get the star behaviour script and add it to the star list in the constellation
                        StarBehaviour starBehaviour = newStar.GetComponent<StarBehaviour>();
                        // Added before its neighbours are resolved, so neighbour lookups run
                        // against this star and those parsed before it.
                        constellation.AddStar( starBehaviour );

                        // Set additional properties.
                        starBehaviour.ID = int.Parse( starName );

                        foreach( string neighbour in starNeighbours ) 
                        {
                            int neighbourId = int.Parse( neighbour );
                            starBehaviour.AddNeighbour( constellation.GetStarByID( neighbourId ) );
                        }

                        if( starLink != null )
                        {
                            // The link runs both ways, so each star's LinkedStar points at the
                            // other; a later link to the same star overwrites the earlier one.
                            starBehaviour.LinkedStar = starLink;
                            starLink.LinkedStar = starBehaviour;
                        }
                    }
                    // Parse the dialogue for this constellation.
                    else if( listNodeContent.Name == "DialogueBlock" )
                    {
                        // Check the tier requirement.
                        int tier = int.Parse( listNodeContent.Attributes.Item( 0 ).Value );
                        if( tier == ProfileManager.ActiveProfileData.currentTier )
                        {
                            XmlNodeList dialogueNode = listNodeContent.ChildNodes;
                            foreach( XmlNode dialogueNodeInner in dialogueNode )
                            {
                                // Each child's first attribute gives the slot passed to
                                // SetDialogue.
                                int dialogueIndex = int.Parse( dialogueNodeInner.Attributes.Item( 0 ).Value );

                                string dialogue = dialogueNodeInner.InnerText;
                                dialogue = dialogue.Replace( "NAME", ProfileManager.ActiveProfileData.choiceBabyName );

                                constellation.SetDialogue( dialogueIndex, dialogue );
                            }
                        }
                    }
                    // Check whether answering this constellation ends the stage.
                    else if( listNodeContent.Name == "AnswerEndsStage" )
                    {
                        // bool.Parse accepts "true" or "false" in any letter case and throws on
                        // other text.
                        answerEndsStage = bool.Parse( listNodeContent.InnerText );
                    }
                }

                constellation.AnswerEndsStage = answerEndsStage;
                // Run after every Star child has been added, so the bounds include all of them.
                constellation.RecalculateBorderBounds();

                constellations.Add( constellation );
            }
            else if( levelContentNode.Name == "MinorStars" )
            {
                // Parse each member of the list.
                XmlNodeList listNodeChildren = levelContentNode.ChildNodes;
                // Minor stars are only instantiated; they join no constellation and no caller
                // list.
                foreach( XmlNode listNodeContent in listNodeChildren )
                {
                    // Parse stars.
                    if( listNodeContent.Name == "Star" )
                    {
                        XmlNodeList starNode = listNodeContent.ChildNodes;
                        float starX = 0.0f, starY = 0.0f;
                        float size = 0.4f;

                        foreach( XmlNode starNodeContent in starNode )
                        {
                            if( starNodeContent.Name == "posX" )
                            {
                                starX = float.Parse( starNodeContent.InnerText, CultureInfo.InvariantCulture );
                            }
                            else if( starNodeContent.Name == "posY" )
                            {
                                starY = float.Parse( starNodeContent.InnerText, CultureInfo.InvariantCulture );
                            }
                            else if( starNodeContent.Name == "size" )
                            {
                                size = float.Parse( starNodeContent.InnerText, CultureInfo.InvariantCulture );
                            }
                        }

                        GameObject newStar = Instantiate( smallStarObjTemplate, new Vector3( starX, starY, -1.0f ), smallStarObjTemplate.transform.rotation ) as GameObject;
                        newStar.transform.localScale = new Vector3( size, size, 1 );
                        newStar.SetActive( true );
                    }
                }
            }
        }

        // Always assigned, so a level without Size gets 8.
        m_gameManager.MaxOrthoSize = orthoSize;

        if( requiredConstellation != string.Empty )
        {
            m_gameManager.RequiredConstellation = requiredConstellation;
        }

        if( constellationsToComplete > 0 )
        {
            m_gameManager.ConstellationsToComplete = constellationsToComplete;
        }
        else
        {
            // Counts the caller's whole list after parsing; a level with three constellations and
            // no matching TargetConstellations needs all 3.
            m_gameManager.ConstellationsToComplete = constellations.Count;
        }

        if( showMarsInTier == true )
        {
            m_gameManager.ShowMars();
        }

        // Always set; the default is 0.
        m_gameManager.SetHorizonHeight( horizonY );
    }

    /// <summary>
    /// Returns the cached list itself, so changes a caller makes alter the shared table. A tier
    /// outside 0-11 throws, and calling this before any Start has built the table fails on null.
    /// </summary>
    public List<int> GetLevelsAtTier( int tier )
    {
        return s_levelsAtTier[tier];
    }

    /// <summary>
    /// Re-parses the file on every call. Each Name element's first attribute is compared with tier;
    /// the last match wins, and an empty string comes back when none matches.
    /// </summary>
    public string GetNameOfLevel( int levelIndex, int tier )
    {
        string label = string.Empty;

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml( levelXMLs[levelIndex].text );

        XmlNodeList levelNode = xmlDoc.GetElementsByTagName( "Level" );
        XmlNodeList levelNodeChildren = levelNode[0].ChildNodes;

        foreach( XmlNode levelContentNode in levelNodeChildren )
        {
            if( levelContentNode.Name == "Name" && int.Parse( levelContentNode.Attributes.Item( 0 ).Value ) == tier )
            {
                label = levelContentNode.InnerText;
            }
        }

        if( label != string.Empty )
        {
            return label;
        }

        return label;
    }

    /// <summary>
    /// Read-only view of the static count set in Awake.
    /// </summary>
    public static int NumLevels
    {
        get { return s_numLevels; }
    }

}
