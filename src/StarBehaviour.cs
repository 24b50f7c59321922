/*
 * Controls one clickable star in a constellation. A click selects the star, and a linked star too
 * if one is set. Selecting joins the star to each already selected neighbour through its parent
 * Constellation, checks for completion, restarts the hint timer and plays a sound. AddNeighbour
 * keeps neighbour links two-way, and LockedIn recolours the star's lines and turns off highlights.
 * Awake builds the lists so neighbours can be added before Start runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarBehaviour : MonoBehaviour
{
    GameManager m_gameManager;
    UIManager m_uiManager;
    AnimLookup m_animScript;
    GameObject m_selection;

    int m_id;
    List<StarBehaviour> m_neighbours;
    List<GameObject> m_lineConnections;
    Constellation m_parentConstellation;

    StarBehaviour m_linkedStar;

    bool m_lockedIn;

    void Start()
    {
        m_gameManager = Camera.main.GetComponent<GameManager>();
        m_uiManager = Camera.main.GetComponent<UIManager>();

        m_animScript = GetComponent<AnimLookup>();
        // Idle animation on frames 0 and 1 at a speed drawn at random for each star.
        m_animScript.RegisterAnimation( "idle", new int[]{ 0, 1 }, Random.Range( 0.1f, 0.2f ) );
        m_animScript.PlayAnimation( "idle", true );

        m_selection = transform.Find( "Highlight" ).gameObject;

        m_id = -1;

        m_lockedIn = false;
    }

    void Awake()
    {
        m_neighbours = new List<StarBehaviour>();
        m_lineConnections = new List<GameObject>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnMouseDown()
    {
        if( !m_uiManager.InDialogue )
        {
            if( m_uiManager.settings == null || !m_uiManager.settings.gameObject.activeSelf )
            {
                // SetStarActive returns at once when the highlight is already on, and the collider
                // is off while selected, so this click path only ever selects.
                SetStarActive( !m_selection.activeSelf );

                if( m_linkedStar )
                    m_linkedStar.SetStarActive( !m_linkedStar.Selection.activeSelf );
            }
        }
    }

    public void SetStarActive( bool isActive )
    {
        if( !m_lockedIn && !m_selection.activeSelf )
        {
            EnableSelection( isActive );

            // Without a highlight, the star's lines are destroyed.
            if( !m_selection.activeSelf )
            {
                RemoveLineConnections();
            }
            else
            {
                // Adds one connection for each neighbour already selected; for example, if two of
                // three neighbours are lit, two connections are added.
                foreach( StarBehaviour starObject in m_neighbours )
                {
                    if( m_selection.activeSelf && starObject.Selection.activeSelf )
                        m_parentConstellation.AddConnection( this, starObject );
                }

                m_parentConstellation.CheckCompletion();
            }

            if( isActive )
            {
                m_gameManager.StartHintTimer();

                // Effects play at half the profile's effects volume.
                GameObject soundPlayer = GameObject.Find( "KalimbaHit" );
                soundPlayer.audio.volume = ProfileManager.ActiveProfileData.sfxVolume * 0.5f;
                soundPlayer.audio.Play();
            }
        }
    }

    public void AddNeighbour( StarBehaviour neighbourStar )
    {
        // Only stars of the same constellation are linked. A duplicate returns before the mutual
        // call, which stops the two stars from calling each other without end.
        if( neighbourStar.ParentConstellation == ParentConstellation )
        {
            foreach( StarBehaviour starObject in m_neighbours )
            {
                if( starObject == neighbourStar )
                    return;
            }

            m_neighbours.Add( neighbourStar );

            neighbourStar.AddNeighbour( this );
        }
    }

    public void AddLineConnection( GameObject lineObject )
    {
        m_lineConnections.Add( lineObject );
    }

    public void RemoveLineConnections()
    {
        foreach( GameObject lineObject in m_lineConnections )
            Destroy( lineObject );

        m_lineConnections.Clear();
    }

    public int GetNumActiveConnections()
    {
        return m_lineConnections.Count;
    }

    public void EnableSelection( bool enable )
    {
        m_selection.SetActive( enable );
        // While highlighted the collider is off, so the star receives no OnMouseDown.
        collider.enabled = ( !enable );
    }

    public GameObject Selection                 { get { return m_selection; } }

    public int ID                               { get { return m_id; } set { m_id = value; } }
    public Constellation ParentConstellation    { get { return m_parentConstellation; } set { m_parentConstellation = value; } }
    public StarBehaviour LinkedStar             { set { m_linkedStar = value; } }
    /// <summary>
    /// The value is stored, but lines are recoloured and highlights removed whatever value is
    /// passed.
    /// </summary>
    public bool LockedIn
    {
        set 
        {
            m_lockedIn = value;

            foreach( GameObject lineObject in m_lineConnections )
            {
                // Lines already destroyed test false and are skipped.
                if( lineObject )
                {
                    Color colour = new Color( 0.5f, 0.5f, 0.75f, 0.75f );
                    lineObject.GetComponent<LineRenderer>().SetColors( colour, colour );
                }
            }

            EnableSelection( false );

            if( m_linkedStar )
                m_linkedStar.EnableSelection( false );
        }
    }
    public List<StarBehaviour> NeighbourStars   { get { return m_neighbours; } }
}
