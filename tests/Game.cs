// Test helper: drives the game through the start's scenes and commands, as a player would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior( DisableTestParallelization = true )]

static class Game
{
    static Game()
    {
        // Each test process gets its own folder under the temp path, so the profile.xml that the
        // game writes, and that Start deletes, stays apart from any other run.
        Application.persistentDataPath = Path.Combine( Path.GetTempPath(), "stargazing-tests-" + Environment.ProcessId );
    }

    public static string ProfilePath { get { return Path.Combine( Application.persistentDataPath, "profile.xml" ); } }
    public static Profile Profile { get { return ProfileManager.ActiveProfileData; } }
    public static GameManager Manager { get { return Camera.main.GetComponent<GameManager>(); } }

    /// <summary>
    /// Starts at the title with no save file and a default profile.
    /// </summary>
    public static void Start()
    {
        // Both the active profile and its file are cleared before Player.Start, so no progress
        // from an earlier test carries into the next.
        if( Profile != null )
            ProfileManager.Erase( false );
        File.Delete( ProfilePath );
        GameManager.LevelIndex = 0;
        Player.Start();
    }

    public static void Open( string scene )
    {
        // One frame is run after loading, so the scene's scripts have started before the caller
        // reads them.
        Engine.LoadScene( scene );
        Engine.RunFrame( Player.FrameTime );
    }

    /// <summary>
    /// Opens a level at a tier, waits out the fade-in and reads the start dialogue through.
    /// </summary>
    public static void Stage( int level, int tier )
    {
        Start();
        Profile.currentTier = tier;
        GameManager.LevelIndex = level;
        Open( "Stargazing" );
        Player.Wait( 1.1f );
        Continue();
        // Sounds from the fade and the dialogue are dropped, so a test sees only the sounds that
        // its own actions made.
        Engine.PlayedSounds.Clear();
    }

    public static string Do( params string[] commands )
    {
        // Each command runs in turn, and their replies are joined into one string, which tests
        // search with Contains (for example "disabled").
        return string.Concat( commands.Select( Player.Run ) );
    }

    public static GameObject At( string path )
    {
        return Player.Find( path );
    }

    public static string Text( string path )
    {
        return At( path ).GetComponent<UILabel>().text;
    }

    public static bool Enabled( string path )
    {
        return At( path ).GetComponent<UIButton>().isEnabled;
    }

    public static void Continue()
    {
        // Continue is clicked until the panel is inactive, then one more frame lets the closing
        // take effect.
        while( At( "UI/Dialogue" ).activeSelf )
            Do( "click UI/Dialogue/ContinueButton" );
        Engine.RunFrame( Player.FrameTime );
    }

    public static List<StarBehaviour> Stars( string constellation )
    {
        // The order follows Engine.Objects; objects without a StarBehaviour are dropped before the
        // constellation name is read.
        return Engine.Objects.Select( star => star.GetComponent<StarBehaviour>() ).Where( star => star != null && star.ParentConstellation.Name == constellation ).ToList();
    }

    public static void Tap( StarBehaviour star )
    {
        // Taps where the main camera draws the star, so the hit goes through the same
        // screen-to-world path as a player's touch.
        Vector3 screen = Camera.main.WorldToScreenPoint( star.transform.position );
        Player.Tap( screen.x, screen.y );
    }

    public static void Find( string constellation )
    {
        foreach( StarBehaviour star in Stars( constellation ) )
            Tap( star );
    }

    public static int Count( string name )
    {
        return Engine.Objects.Count( gameObject => gameObject.name == name );
    }
}
