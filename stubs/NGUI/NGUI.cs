// Stand-in for the NGUI interface library, which can't be had here: the widgets the game's scripts
// use, keeping the state they set. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public int activeHeight = 720;
}

public class UIWidget : MonoBehaviour
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    public Pivot pivot = Pivot.Center;
    public float alpha = 1.0f;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;

    /// <summary>
    /// The printed size of the text in line heights: a character is half a line height wide, and
    /// y is the number of lines.
    /// </summary>
    public Vector2 relativeSize
    {
        get
        {
            string[] lines = text.Split( '\n' );
            int longest = 0;
            foreach( string line in lines )
                longest = System.Math.Max( longest, line.Length );
            return new Vector2( longest * 0.5f, lines.Length );
        }
    }
}

/// <summary>
/// The sprite sheet that sprites take their pieces from.
/// </summary>
public class UIAtlas
{
    public class Sprite
    {
        public string name;
        public Rect outer;
    }

    public List<Sprite> spriteList = new List<Sprite>();
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;

    /// <summary>
    /// The atlas entry named by spriteName, or null.
    /// </summary>
    public UIAtlas.Sprite sprite
    {
        get { return atlas.spriteList.Find( entry => entry.name == spriteName ); }
    }
}

public class UISlicedSprite : UISprite
{
}

/// <summary>
/// A disabled button takes no click.
/// </summary>
public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
}

/// <summary>
/// Setting the value to a new one sends functionName to eventReceiver.
/// </summary>
public class UISlider : MonoBehaviour
{
    public GameObject eventReceiver;
    public string functionName;

    private float m_value = 1.0f;

    public float sliderValue
    {
        get { return m_value; }
        set
        {
            float clamped = System.Math.Clamp( value, 0.0f, 1.0f );
            if( clamped != m_value )
            {
                m_value = clamped;
                if( eventReceiver != null )
                    eventReceiver.SendMessage( functionName );
            }
        }
    }
}

public static class NGUITools
{
    /// <summary>
    /// Instantiates the prefab as a child of parent, at the parent's origin and unit scale.
    /// </summary>
    public static GameObject AddChild( GameObject parent, GameObject prefab )
    {
        GameObject child = (GameObject)Object.Instantiate( prefab );
        child.transform.parent = parent.transform;
        child.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
        child.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
        return child;
    }

    public static void Destroy( Object obj )
    {
        Object.Destroy( obj );
    }
}

/// <summary>
/// Scales its object from 'from' to 'to' over duration seconds, then turns itself off.
/// </summary>
public class TweenScale : MonoBehaviour
{
    public Vector3 from = new Vector3( 1.0f, 1.0f, 1.0f );
    public Vector3 to = new Vector3( 1.0f, 1.0f, 1.0f );
    public float duration = 1.0f;

    private float m_time;

    void Update()
    {
        m_time += Time.deltaTime;
        float t = System.Math.Min( m_time / duration, 1.0f );
        transform.localScale = from + ( to - from ) * t;
        if( t >= 1.0f )
            enabled = false;
    }
}
