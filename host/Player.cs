// The start's player: the typed commands, turned into what Unity would deliver (clicks, taps, mouse
// drags, slider moves, frames), and `look`, what a player would see.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Player
{
    public const float FrameTime = 1.0f / 30.0f;

    /// <summary>
    /// Registers the scenes, opens the title at 1280x720 and runs its first frame.
    /// </summary>
    public static void Start()
    {
        Screen.width = 1280;
        Screen.height = 720;
        Scenes.Register();
        Engine.LoadScene( "Title" );
        Engine.RunFrame( FrameTime );
    }

    /// <summary>
    /// Runs one command, then a frame; returns what it has to say.
    /// </summary>
    public static string Run( string line )
    {
        string[] words = line.Trim().Split( ' ', System.StringSplitOptions.RemoveEmptyEntries );
        if( words.Length == 0 )
            return string.Empty;

        string rest = line.Trim().Substring( words[0].Length ).Trim();
        string reply = string.Empty;
        switch( words[0] )
        {
            case "look": reply = Look(); break;
            case "click": reply = Click( rest ); break;
            case "tap": Tap( Number( words, 1 ), Number( words, 2 ) ); break;
            case "drag": Move( words, false ); break;
            case "zoom": Move( words, true ); break;
            case "slide": reply = Slide( rest.Substring( 0, rest.LastIndexOf( ' ' ) ), Number( words, words.Length - 1 ) ); break;
            case "wait": Wait( Number( words, 1 ) ); break;
            default: reply = "unknown command: " + words[0] + " (look, click, tap, drag, zoom, slide, wait)\n"; break;
        }

        // A scene that has just loaded runs its first frame too, so that its scripts have started.
        if( Engine.RunFrame( FrameTime ) )
            Engine.RunFrame( FrameTime );
        return reply;
    }

    static float Number( string[] words, int index )
    {
        return float.Parse( words[index], CultureInfo.InvariantCulture );
    }

    public static void Wait( float seconds )
    {
        for( int frame = 0; frame < (int)( seconds / FrameTime + 0.5f ); ++frame )
            Engine.RunFrame( FrameTime );
    }

    /// <summary>
    /// A click reaches a button only when it is active and enabled, as NGUI does.
    /// </summary>
    public static string Click( string path )
    {
        GameObject target = Find( path );
        UIButton button = target == null ? null : target.GetComponent<UIButton>();
        if( button == null )
            return "no button at " + path + "\n";
        if( !target.activeInHierarchy || !button.isEnabled )
            return path + " is " + ( button.isEnabled ? "hidden" : "disabled" ) + "\n";

        target.SendMessage( "OnClick" );
        return string.Empty;
    }

    /// <summary>
    /// A press and release at screen pixel x, y: the star whose enabled collider lies under it gets
    /// OnMouseDown, and InputManager sees the press.
    /// </summary>
    public static void Tap( float x, float y )
    {
        Input.SetMouse( new Vector3( x, y, 0.0f ), true, false );
        foreach( GameObject star in Engine.Objects )
        {
            Collider collider = star.GetComponent<Collider>();
            if( star.activeInHierarchy && collider != null && collider.enabled )
            {
                float radius = star.transform.localScale.x * 0.5f * Screen.height / ( Camera.main.orthographicSize * 2.0f );
                if( Vector2.Distance( Camera.main.WorldToScreenPoint( star.transform.position ), new Vector2( x, y ) ) <= radius )
                {
                    star.SendMessage( "OnMouseDown" );
                    break;
                }
            }
        }
        Engine.RunFrame( FrameTime );
        Input.SetMouse( Input.mousePosition, false, false );
        Engine.RunFrame( FrameTime );
    }

    /// <summary>
    /// drag (left button) or zoom (right button, the pinch's stand-in) from X1 Y1 to X2 Y2 over ten
    /// frames, then lets go.
    /// </summary>
    static void Move( string[] words, bool rightButton )
    {
        Vector2 from = new Vector2( Number( words, 1 ), Number( words, 2 ) );
        Vector2 to = new Vector2( Number( words, 3 ), Number( words, 4 ) );
        for( int step = 0; step <= 10; ++step )
        {
            Vector2 at = from + new Vector2( ( to.x - from.x ) * step / 10.0f, ( to.y - from.y ) * step / 10.0f );
            Input.SetMouse( at, !rightButton, rightButton );
            Engine.RunFrame( FrameTime );
        }
        Input.SetMouse( to, false, false );
    }

    public static string Slide( string path, float value )
    {
        GameObject target = Find( path );
        UISlider slider = target == null ? null : target.GetComponent<UISlider>();
        if( slider == null )
            return "no slider at " + path + "\n";
        if( !target.activeInHierarchy )
            return path + " is hidden\n";

        slider.sliderValue = value;
        return string.Empty;
    }

    /// <summary>
    /// The object at a path of names from the scene root joined by '/'; NAME#N is the N-th of
    /// several children with one name.
    /// </summary>
    public static GameObject Find( string path )
    {
        GameObject found = null;
        foreach( string part in path.Split( '/' ) )
        {
            string[] nameAndIndex = part.Split( '#' );
            int wanted = nameAndIndex.Length > 1 ? int.Parse( nameAndIndex[1] ) : 1;
            found = Children( found ).FindAll( child => child.name == nameAndIndex[0] ).Find( child => --wanted == 0 );
            if( found == null )
                return null;
        }

        return found;
    }

    static List<GameObject> Children( GameObject parent )
    {
        List<GameObject> children = new List<GameObject>();
        foreach( GameObject gameObject in Engine.Objects )
        {
            Transform up = gameObject.transform.parent;
            if( parent == null ? up == null : up == parent.transform )
                children.Add( gameObject );
        }

        return children;
    }

    public static string PathOf( GameObject gameObject )
    {
        Transform parent = gameObject.transform.parent;
        List<GameObject> named = Children( parent == null ? null : parent.gameObject ).FindAll( child => child.name == gameObject.name );
        string name = named.Count > 1 ? gameObject.name + "#" + ( named.IndexOf( gameObject ) + 1 ) : gameObject.name;
        return parent == null ? name : PathOf( parent.gameObject ) + "/" + name;
    }

    /// <summary>
    /// What a player would see now, and the sounds played since the last look.
    /// </summary>
    public static string Look()
    {
        StringBuilder text = new StringBuilder( "scene " + Engine.SceneName + "\n" );
        int lines = 0, minorStars = 0;
        foreach( GameObject gameObject in Engine.Objects )
        {
            if( !gameObject.activeInHierarchy )
                continue;

            string path = PathOf( gameObject );
            UILabel label = gameObject.GetComponent<UILabel>();
            UIButton button = gameObject.GetComponent<UIButton>();
            UISlider slider = gameObject.GetComponent<UISlider>();
            UISprite sprite = gameObject.GetComponent<UISprite>();
            StarBehaviour star = gameObject.GetComponent<StarBehaviour>();
            ParticleSystem particles = gameObject.GetComponent<ParticleSystem>();
            if( label != null && label.text.Length > 0 )
                text.Append( "label " + path + ": " + label.text.Replace( "\n", "\\n" ) + "\n" );
            if( button != null )
                text.Append( "button " + path + ( button.isEnabled ? "" : " (disabled)" ) + "\n" );
            if( slider != null )
                text.Append( "slider " + path + " " + Format( slider.sliderValue ) + "\n" );
            if( sprite != null && sprite.spriteName != null && sprite.alpha > 0.0f )
                text.Append( "silhouette " + path + " " + sprite.spriteName + "\n" );
            if( sprite != null && ( gameObject.name == "Fader" || gameObject.name == "Box" ) )
                text.Append( gameObject.name.ToLower() + " at " + Format( gameObject.transform.localPosition ) + " size " + Format( gameObject.transform.localScale ) + " alpha " + Format( sprite.alpha ) + "\n" );
            if( gameObject.name.StartsWith( "Backing" ) && sprite != null )
                text.Append( "backing " + path + " size " + Format( gameObject.transform.localScale ) + "\n" );
            if( gameObject.name == "ThrobSprite" )
                text.Append( "throb " + path + "\n" );
            if( particles != null && particles.isPlaying )
                text.Append( "highlight at " + Format( gameObject.transform.position ) + "\n" );
            if( star != null && star.Selection != null )
            {
                string state = star.ParentConstellation.Completed ? " locked in" : star.Selection.activeSelf ? " selected" : "";
                text.Append( "star at " + Format( Camera.main.WorldToScreenPoint( star.transform.position ) ) + state + "\n" );
            }
            if( gameObject.name == "StarGlow" )
                text.Append( "glow at " + Format( Camera.main.WorldToScreenPoint( gameObject.transform.position ) ) + "\n" );
            lines += gameObject.GetComponent<LineRenderer>() != null ? 1 : 0;
            minorStars += gameObject.name == "SmallStar" ? 1 : 0;
            if( gameObject.name == "Planet" )
                text.Append( "planet Mars shown\n" );
        }

        text.Append( "lines " + lines + ", minor stars " + minorStars + "\n" );
        Camera camera = Camera.main;
        text.Append( "camera at " + Format( camera.transform.position ) + " size " + Format( camera.orthographicSize ) + "\n" );
        GameObject music = GameObject.Find( "Music" );
        if( music != null )
            text.Append( "music volume " + Format( music.audio.volume ) + "\n" );
        foreach( string sound in Engine.PlayedSounds )
            text.Append( "played " + sound + "\n" );
        Engine.PlayedSounds.Clear();
        return text.ToString();
    }

    static string Format( float value )
    {
        return value.ToString( "0.##", CultureInfo.InvariantCulture );
    }

    static string Format( Vector3 value )
    {
        return Format( value.x ) + "," + Format( value.y );
    }
}
