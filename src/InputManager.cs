/*
 * Turns touch and mouse input into zoom and pan for the orthographic main camera by changing its
 * size and moving this object's transform. Two touches or the right mouse button zoom: the size at
 * the start of the gesture is scaled by the ratio of the current finger spacing (or cursor
 * distance from the screen centre) to the starting one, then clamped between minOrthoSizeZoomed
 * and the level's starting size. One touch or the left button pans, but only after a small warm-up
 * drag, and the pan is clamped to the world rectangle captured by UpdateViewAreaSize. All input is
 * ignored while the screen fades or settings are open. UpdateViewAreaSize must run before any
 * gesture, because zoom and pan both read the sizes and bounds it sets.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    UIManager m_uiManager;

    /// <summary>
    /// Lowest orthographic size allowed; a smaller size means a closer view.
    /// </summary>
    public float minOrthoSizeZoomed;

    float m_initialScreenSize;  // filled in in UpdateViewAreaSize
    /// <summary>
    /// Also refreshed on every frame without zoom input, so each gesture scales from the size it
    /// began at.
    /// </summary>
    float m_lastScreenSize;     // filled in in UpdateViewAreaSize

    bool m_zooming;
    /// <summary>
    /// Spacing at the start of the gesture; zoom divides by it.
    /// </summary>
    float m_initialPinchSize;

    /// <summary>
    /// Pan goes from idle, to warming (start point recorded), to panning once the drag passes the
    /// threshold.
    /// </summary>
    bool m_panWarming;
    bool m_panning;
    Vector2 m_lastTouchPosition;

    /// <summary>
    /// World coordinates of the screen's corners at the starting size, used as the pan and zoom-out
    /// limits.
    /// </summary>
    Vector3 m_worldBoundBottomLeft;
    Vector3 m_worldBoundTopRight;

    void Start()
    {
        m_uiManager = GetComponent<UIManager>();

        m_zooming = false;
        m_initialPinchSize = 0.0f;

        m_panWarming = false;
        m_panning = false;
    }

    void Update()
    {
        if( !m_uiManager.osd.IsFading() )
        {
            if( m_uiManager.settings == null || !m_uiManager.settings.gameObject.activeSelf )
            {
                // The right mouse button stands in for a pinch, using the cursor's distance from
                // the screen centre as the spacing.
                if( Input.touchCount == 2 || Input.GetMouseButton( 1 ) )
                {
                    Vector2 screenCentre = new Vector2( Screen.width * 0.5f, Screen.height * 0.5f );

                    // start of zoom
                    if( !m_zooming )
                    {
                        m_zooming = true;

                        // 0 is possible in and calculations are made by reciprocal
                        if( Input.touchCount == 2 )
                            m_initialPinchSize = Vector2.Distance( Input.touches[0].position, Input.touches[1].position );
                        else
                            m_initialPinchSize = Vector2.Distance( new Vector2( Input.mousePosition.x, Input.mousePosition.y ), screenCentre );

                        // Distance is never negative, so this flip has no effect; a zero start
                        // distance is measured again on the next frame.
                        if( m_initialPinchSize < 0.0f )
                            m_initialPinchSize = -m_initialPinchSize;
                        if( m_initialPinchSize == 0.0f )
                            m_zooming = false;
                    }
                    else
                    {
                        // If nothing moved, changedSizes stays false and the camera size is left
                        // unchanged this frame.
                        float pinchSize = m_initialPinchSize;
                        bool changedSizes = false;

                        // if any of the touches was moved, there is change
                        if( Input.touchCount == 2 &&
                            ( Input.touches[0].deltaPosition.magnitude > 0.0f || Input.touches[1].deltaPosition.magnitude > 0.0f ) )
                        {
                            pinchSize = Vector2.Distance( Input.touches[0].position, Input.touches[1].position );
                            changedSizes = true;
                        }
                        else if( Input.GetMouseButton( 1 ) )
                        {
                            if( Input.GetAxis( "Mouse X" ) != 0 || Input.GetAxis( "Mouse Y" ) != 0 )
                            {
                                pinchSize = Vector2.Distance( new Vector2( Input.mousePosition.x, Input.mousePosition.y ), screenCentre );
                                changedSizes = true;
                            }
                        }

                        // 0 is possible in and calculations are made by reciprocal
                        if( pinchSize < 0.0f )
                            pinchSize = -m_initialPinchSize;

                        if( changedSizes )
                        {
                            // For example, a starting spacing of 200 px that grows to 400 px gives
                            // a zoom of 2. With m_lastScreenSize 10, the size becomes 5 before
                            // clamping, so spreading the fingers zooms in.
                            float zoom = pinchSize / m_initialPinchSize;

                            // The size before this change tells whether this frame zoomed in or
                            // out.
                            float prevOrthoSize = Camera.main.orthographicSize;
                            Camera.main.orthographicSize = Mathf.Max( minOrthoSizeZoomed, m_lastScreenSize / zoom );
                            Camera.main.orthographicSize = Mathf.Min( m_initialScreenSize, Camera.main.orthographicSize );
                            Debug.Log( "pinch: " + pinchSize + " zoom: " + zoom + ", size: " + Camera.main.orthographicSize );

                            // if zooming out, make sure that the view remains constant also in the X axis
                            if( Camera.main.orthographicSize > prevOrthoSize )
                            {
                                // Taken from the bottom-left corner's coordinates; it equals the
                                // screen's width-to-height ratio when the view was centred on the
                                // origin at capture time.
                                float screenAspectRatio = m_worldBoundBottomLeft.x / m_worldBoundBottomLeft.y;
                                Vector3 camPos = transform.position;
                                // A positive left or bottom overlap, or a negative right or top
                                // overlap, means the wider view now passes that bound, and the
                                // camera is shifted back by that amount. The top bound has an
                                // extra unit of room.
                                float overlapLeft    = m_worldBoundBottomLeft.x - ( camPos.x - Camera.main.orthographicSize * screenAspectRatio );
                                float overlapRight   = m_worldBoundTopRight.x - ( camPos.x + Camera.main.orthographicSize * screenAspectRatio );
                                float overlapBottom  = m_worldBoundBottomLeft.y - ( camPos.y - Camera.main.orthographicSize );
                                float overlapTop     = m_worldBoundTopRight.y + 1.0f - ( camPos.y + Camera.main.orthographicSize );

                                // Left is checked before right, and bottom before top, so at most
                                // one shift per axis is applied.
                                if( overlapLeft > 0.0f )
                                    transform.Translate( overlapLeft, 0.0f, 0.0f );
                                else if( overlapRight < 0.0f )
                                    transform.Translate( overlapRight, 0.0f, 0.0f );

                                if( overlapBottom > 0.0f )
                                    transform.Translate( 0, overlapBottom, 0.0f );
                                else if( overlapTop < 0.0f )
                                    transform.Translate( 0.0f, overlapTop, 0.0f );

                                // Tells the tutorial tip which gesture was used.
                                m_uiManager.tutorialTip.SendTipEvent(TutorialTip.TipEvent.EVENT_ZOOMOUT);
                            }
                            else
                            {
                                m_uiManager.tutorialTip.SendTipEvent(TutorialTip.TipEvent.EVENT_ZOOMIN);
                            }

                            // While a dialogue shows the constellation name away from centre,
                            // zooming or panning moves the name to the local position (0, 300, 0).
                            if( m_uiManager.InDialogue && m_uiManager.osd.ConstellationName.gameObject.activeSelf )
                            {
                                if( m_uiManager.osd.ConstellationName.transform.localPosition.x != 0 )
                                    m_uiManager.osd.ConstellationName.transform.localPosition = new Vector3( 0, 300, 0 );
                            }
                        }
                    }
                }
                else
                {
                    // Ending the gesture stores the current size as the base for the next pinch.
                    m_zooming = false;
                    m_lastScreenSize = Camera.main.orthographicSize;
                }

                // needs to be both conditions - if touch count becomes 0, we still need to check we weren't zooming
                if( !m_zooming && ( Input.touchCount == 1 || Input.GetMouseButton( 0 ) ) )
                {
                    if( !m_panning )
                    {
                        // get start point
                        Vector2 panPosition;
                        // A single touch is used when present; otherwise the mouse position is
                        // used.
                        if( Input.touchCount == 1 )
                            panPosition = Input.touches[0].position;
                        else
                            panPosition = new Vector2( Input.mousePosition.x, Input.mousePosition.y );

                        // check to see if warm-up period has completed
                        if( m_panWarming )
                        {
                            // calculate threshold for touch movement
                            float pixelMoveThreshold = Screen.height * 0.01f;
                    
                            // if enough movement has been detected, start panning
                            if( Vector2.Distance( m_lastTouchPosition, panPosition ) > pixelMoveThreshold )
                            {
                                m_panning = true;
                                m_panWarming = false;
                            }
                        }
                        else
                        {
                            // The start point stays put through the warm-up, so slow drags add up.
                            m_panWarming = true;
                            m_lastTouchPosition = panPosition;
                        }            
                    }
                    else
                    {
                        // Defaults to the previous point, so with no movement nothing is
                        // translated.
                        Vector2 touchPosition = m_lastTouchPosition;
                        bool changedPositions = false;

                        // check for changes from last frame
                        if( Input.touchCount == 1 && Input.touches[0].deltaPosition.magnitude > 0 )
                        {
                            touchPosition = Input.touches[0].position;
                            changedPositions = true;
                        }
                        else if( Input.GetMouseButton( 0 ) )
                        {
                            if( Input.GetAxis( "Mouse X" ) != 0 || Input.GetAxis( "Mouse Y" ) != 0 )
                            {
                                touchPosition = new Vector2( Input.mousePosition.x, Input.mousePosition.y );
                                changedPositions = true;
                            }
                        }

                        if( changedPositions )
                        {
                            // Start minus end moves the view against the finger, so the sky
                            // follows the drag.
                            Vector3 worldStart = Camera.main.ScreenToWorldPoint( m_lastTouchPosition );
                            Vector3 worldEnd = Camera.main.ScreenToWorldPoint( touchPosition );
                            Vector3 worldMove = ( worldStart - worldEnd );

                            // view area
                            float zoomRatio = Camera.main.orthographicSize / m_initialScreenSize;
                            float horizViewRange = m_worldBoundTopRight.x - m_worldBoundBottomLeft.x;
                            float vertViewRange = m_worldBoundTopRight.y - m_worldBoundBottomLeft.y;
                            // On each axis, a move is applied in full if the view edge stays
                            // inside the bound. Otherwise it is applied at 20% while that edge is
                            // still inside, and not at all once the edge has reached the bound.
                            // Upward moves may go 0.8 units past the top bound at full speed, but
                            // the 20% step stops at the bound itself.
                            float viewLeft = transform.position.x - horizViewRange * 0.5f * zoomRatio;
                            float viewRight = transform.position.x + horizViewRange * 0.5f * zoomRatio;
                            float viewTop = transform.position.y + vertViewRange * 0.5f * zoomRatio;
                            float viewBottom = transform.position.y - vertViewRange * 0.5f * zoomRatio;

                            // for X

                            if( ( worldMove.x < 0 && viewLeft + worldMove.x >= m_worldBoundBottomLeft.x  ||
                                  worldMove.x > 0 && viewRight + worldMove.x <= m_worldBoundTopRight.x ) )
                            {
                                // full movement possible
                                transform.Translate( new Vector3( worldMove.x, 0.0f, 0.0f ) );
                            }
                            else if( ( worldMove.x < 0 && viewLeft > m_worldBoundBottomLeft.x  ||
                                       worldMove.x > 0 && viewRight < m_worldBoundTopRight.x ) )
                            {
                                // partial movement possible
                                transform.Translate( new Vector3( worldMove.x * 0.2f, 0.0f, 0.0f ) );
                            }

                            // for Y

                            // the top boundary is higher as we can see over the horizon

                            if( ( worldMove.y < 0 && viewBottom + worldMove.y > m_worldBoundBottomLeft.y  ||
                                  worldMove.y > 0 && viewTop + worldMove.y < m_worldBoundTopRight.y + 0.8f ) )
                            {
                                // full movement possible
                                transform.Translate( new Vector3( 0.0f, worldMove.y, 0.0f ) );
                            }
                            else if( ( worldMove.y < 0 && viewBottom > m_worldBoundBottomLeft.y  ||
                                       worldMove.y > 0 && viewTop < m_worldBoundTopRight.y ) )
                            {
                                // partial movement possible
                                transform.Translate( new Vector3( 0.0f, worldMove.y * 0.2f, 0.0f ) );
                            }

                            // The reference point only advances after a move, so each step is
                            // measured from the last position that was applied.
                            m_lastTouchPosition = touchPosition;

                            m_uiManager.tutorialTip.SendTipEvent(TutorialTip.TipEvent.EVENT_PAN);

                            if( m_uiManager.InDialogue && m_uiManager.osd.ConstellationName.gameObject.activeSelf )
                            {
                                if( m_uiManager.osd.ConstellationName.transform.localPosition.x != 0 )
                                    m_uiManager.osd.ConstellationName.transform.localPosition = new Vector3( 0, 300, 0 );
                            }
                        }
                    }
                }
                else
                {
                    // Releasing, or starting a zoom, resets the pan state, so the next drag warms
                    // up again.
                    m_panning = false;
                    m_panWarming = false;
                }
            }
        }
    }

    public void UpdateViewAreaSize( float orthoSize )
    {
        // Sets the camera, the starting size and the gesture base size to one value.
        m_lastScreenSize = m_initialScreenSize = Camera.main.orthographicSize = orthoSize;

        // bounds of viewable area
        m_worldBoundBottomLeft = Camera.main.ScreenToWorldPoint( new Vector3( 0, 0, 0 ) );
        // The corners are taken at the camera's current position and the size just set, so they
        // mark the fully zoomed-out view.
        m_worldBoundTopRight = Camera.main.ScreenToWorldPoint( new Vector3( Screen.width, Screen.height, 0 ) );
    }
}
