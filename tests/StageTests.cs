/*
 * Exercises the Stargazing scene end to end through the Game, Player and Engine helpers: reading a
 * level file, tapping stars, completing constellations, dialogue, hints, camera limits, tips and
 * leaving for the Hub. Most tests start with Game.Stage and its two integers. Others start from
 * Game.Start and Game.Open to go through the intro dialogue the way a player does. Time moves only
 * through Player.Wait, Engine.RunFrame or a "wait" command, so timed effects are checked after
 * known amounts of simulated time. Shared static state such as GameManager.LevelIndex,
 * Game.Profile and the current culture is set directly where a test needs it.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests
{
    [Fact]
    public void LevelFileSetsUpTheStage()
    {
        // A locale that writes decimals with a comma reads the same level files.
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        // The culture must be in place before the level is read, because parsing happens inside
        // Game.Open.
        CultureInfo.CurrentCulture = comma;
        Game.Start();
        Game.Open( "Stargazing" );
        // Restored right after loading so the comma culture does not carry on into later code on
        // this thread.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        StarBehaviour[] stars = Game.Stars( "Triangulum" ).ToArray();
        Assert.NotNull( stars[0].Selection );
        Assert.Equal( new Vector3( -4.0f, 1.0f, -1.0f ), stars[0].transform.position );
        Assert.Equal( 0.5f, stars[0].transform.localScale.x );
        Assert.Equal( 0.7f, stars[1].transform.localScale.x );
        // Order matters: star 0 lists star 1 before star 2.
        Assert.Equal( new[] { stars[1], stars[2] }, stars[0].NeighbourStars );
        Assert.Equal( 2, Game.Count( "SmallStar" ) );
        // Of the two small stars, the one found last in Engine.Objects is expected at scale 0.3.
        Assert.Equal( 0.3f, Engine.Objects.Last( star => star.name == "SmallStar" ).transform.localScale.x );

        SkyBehaviour sky = GameObject.Find( "Sky" ).GetComponent<SkyBehaviour>();
        Assert.Equal( new Color( 0.1f, 0.1f, 0.3f ), sky.lowSkyColour );
        Assert.Equal( -6.0f, GameObject.Find( "Horizon" ).transform.position.y );
        // The level opened here has no planet, while the stage loaded below does, so the planet
        // object depends on the stage.
        Assert.Null( GameObject.Find( "Planet" ) );
        Assert.Equal( 8.0f, Camera.main.orthographicSize );
        Assert.Equal( "See those three bright stars? Tap each one.", Game.Text( "UI/Dialogue/Dialogue1" ) );
        Assert.Equal( "father", Game.At( "UI/Dialogue/SilhouetteLeft" ).GetComponent<UISprite>().spriteName );
        Assert.Equal( "him0", Game.At( "UI/Dialogue/SilhouetteRight" ).GetComponent<UISprite>().spriteName );

        Game.Stage( 7, 10 );
        Assert.NotNull( GameObject.Find( "Planet" ) );
        // Stages differ in starting camera size: 8 for the level opened above, 6 here.
        Game.Stage( 2, 2 );
        Assert.Equal( 6.0f, Camera.main.orthographicSize );
    }

    [Fact]
    public void TappingStarsSelectsThemAndDrawsLines()
    {
        Game.Stage( 1, 1 );
        StarBehaviour[] pegasus = Game.Stars( "Pegasus" ).ToArray();
        StarBehaviour[] andromeda = Game.Stars( "Andromeda" ).ToArray();

        // A single tap selects a star and plays one sound, but draws no line until a second star
        // is chosen.
        Game.Tap( pegasus[0] );
        Assert.True( pegasus[0].Selection.activeSelf );
        Assert.Equal( new[] { "KalimbaHit 0.50" }, Engine.PlayedSounds );
        Assert.Equal( 0, Game.Count( "Line" ) );

        // A neighbour from another constellation is refused, so no line can be drawn from Pegasus
        // into Andromeda this way.
        pegasus[0].AddNeighbour( andromeda[1] );
        Assert.DoesNotContain( andromeda[1], pegasus[0].NeighbourStars );
        // This second tap leaves Andromeda's first star selected and draws exactly one line,
        // counted as one active connection on the first Pegasus star.
        Game.Tap( pegasus[1] );
        Assert.True( andromeda[0].Selection.activeSelf );
        Assert.Equal( 1, Game.Count( "Line" ) );
        Assert.Equal( 1, pegasus[0].GetNumActiveConnections() );

        // A tap given in screen coordinates through Player, unlike Game.Tap, which targets a star
        // object; three stars end up selected across the two constellations.
        Player.Tap( 1200.0f, 100.0f );
        Assert.Equal( 3, Game.Stars( "Pegasus" ).Concat( Game.Stars( "Andromeda" ) ).Count( star => star.Selection.activeSelf ) );

        // With the settings panel open, taps on stars are ignored.
        Game.Do( "click UI/OSD/SettingsButton" );
        Game.Tap( pegasus[2] );
        Assert.False( pegasus[2].Selection.activeSelf );
        Game.Do( "click UI/Settings/OKButton" );
        // Raising InDialogue by hand also blocks star selection, even with no dialogue on screen.
        Camera.main.GetComponent<UIManager>().InDialogue = true;
        Game.Tap( pegasus[2] );
        Assert.False( pegasus[2].Selection.activeSelf );
    }

    [Fact]
    public void FindingAConstellationLocksItInAndPlaysItsDialogue()
    {
        Game.Stage( 3, 3 );
        StarBehaviour[] lyra = Game.Stars( "Lyra" ).ToArray();
        Game.Tap( lyra[0] );
        Game.Tap( lyra[1] );
        Assert.Equal( 1, Game.Count( "Line" ) );

        // Finding Cygnus marks it complete, plays the drum roll, gives glows to its four stars and
        // leaves three lines. The earlier Lyra line is gone, since the count is three and the Lyra
        // stars are deselected.
        Game.Find( "Cygnus" );
        Assert.True( Game.Manager.GetConstellationByName( "Cygnus" ).Completed );
        Assert.Contains( "DrumRoll 1.00", Engine.PlayedSounds );
        Assert.Equal( 4, Game.Count( "StarGlow" ) );
        Assert.Equal( 3, Game.Count( "Line" ) );
        Assert.All( lyra, star => Assert.False( star.Selection.activeSelf ) );
        Assert.Equal( "Cygnus", Game.Text( "UI/OSD/Name" ) );
        Assert.Equal( "Cygnus, the swan.", Game.Text( "UI/Dialogue/Dialogue2" ) );

        // Taps are ignored while the found constellation's dialogue is up.
        Game.Tap( lyra[2] );
        Assert.False( lyra[2].Selection.activeSelf );
        // The glows have all faded after 1.2 seconds.
        Player.Wait( 1.2f );
        Assert.Equal( 0, Game.Count( "StarGlow" ) );
    }

    [Fact]
    public void NameBoxIsPlacedAroundTheConstellation()
    {
        // Stage 0 holds Triangulum, the three-star constellation used for the box layout.
        Game.Stage( 0, 0 );
        Game.Find( "Triangulum" );
        Assert.True( Game.At( "UI/OSD/Box" ).activeSelf );
        Transform box = Game.At( "UI/OSD/Box" ).transform;
        // The name label sits on the box's lower edge: centre y 45 minus half the height, 207 / 2
        // = 103.5, gives −58.5, with x matching the box centre −45.
        Assert.Equal( new Vector3( 297.0f, 207.0f, 1.0f ), box.localScale );
        Assert.Equal( new Vector3( -45.0f, 45.0f, 0.0f ), box.localPosition );
        Assert.Equal( new Vector3( -45.0f, -58.5f, 0.0f ), Game.At( "UI/OSD/Name" ).transform.localPosition );
    }

    [Fact]
    public void CompletionNeedsEveryStarAndHintsOfferTheNextOne()
    {
        Game.Stage( 0, 0 );
        StarBehaviour[] stars = Game.Stars( "Triangulum" ).ToArray();
        Constellation triangulum = stars[0].ParentConstellation;
        Game.Tap( stars[0] );
        Game.Tap( stars[1] );
        Assert.False( triangulum.Completed );
        // Two of Triangulum's three stars selected gives 2 / 3 complete.
        Assert.Equal( 2.0f / 3.0f, triangulum.GetCompletionFraction() );
        // The hint target is the only one of the three stars not yet selected.
        Assert.Equal( stars[2], triangulum.FindAvailableConnectedStar() );

        // No hint glow after 7.5 seconds of waiting, but one 0.6 seconds later, so the hint
        // appears somewhere between 7.5 and 8.1 seconds.
        Player.Wait( 7.5f );
        Assert.Equal( 0, Game.Count( "StarGlow" ) );
        Player.Wait( 0.6f );
        Assert.Equal( stars[2].transform.position, GameObject.Find( "StarGlow" ).transform.position );
    }

    [Fact]
    public void DialogueShowsOneLineAtATimeOnTheSpeakersSide()
    {
        // Starts from the title so the intro dialogue runs as it does for a player.
        Game.Start();
        Game.Open( "Stargazing" );
        Assert.True( Game.At( "UI/Dialogue/SilhouetteLeft" ).activeSelf );
        Assert.False( Game.At( "UI/Dialogue/Dialogue2" ).activeSelf );
        Assert.Equal( 44.0f, Game.At( "UI/Dialogue/Backing1" ).transform.localScale.y );
        // Game.Do reports a click on a disabled button by returning text that contains "disabled".
        Assert.Contains( "disabled", Game.Do( "click UI/OSD/SettingsButton" ) );

        // Each press of Continue shows the next line and the silhouette on the speaker's side,
        // hiding the other side.
        Game.Do( "click UI/Dialogue/ContinueButton" );
        Assert.Equal( "Like joining the dots?", Game.Text( "UI/Dialogue/Dialogue2" ) );
        Assert.False( Game.At( "UI/Dialogue/Dialogue1" ).activeSelf );
        Assert.True( Game.At( "UI/Dialogue/SilhouetteRight" ).activeSelf );
        Assert.False( Game.At( "UI/Dialogue/SilhouetteLeft" ).activeSelf );

        // After the last line the dialogue closes and InDialogue clears, but the settings button
        // works again only after a further second.
        Game.Do( "click UI/Dialogue/ContinueButton" );
        Assert.False( Game.At( "UI/Dialogue" ).activeSelf );
        Assert.False( Camera.main.GetComponent<UIManager>().InDialogue );
        Player.Wait( 1.0f );
        Assert.True( Game.Enabled( "UI/OSD/SettingsButton" ) );
        // The back button stays off on the intro stage, matching the last test on leaving.
        Assert.False( Game.Enabled( "UI/OSD/BackButton" ) );
    }

    [Fact]
    public void FinishingAStageSavesAdvancesTheTierAndFadesToHub()
    {
        Game.Stage( 0, 0 );
        Game.Find( "Triangulum" );
        // The first Continue moves to the closing line, and the second ends the stage.
        Game.Continue();
        Assert.Equal( "One day you will know them all.", Game.Text( "UI/Dialogue/Dialogue1" ) );
        Game.Continue();
        Assert.Equal( 1, Game.Profile.currentTier );
        Assert.False( Game.Profile.newProfile );
        // Progress is written to the profile file at once, as XML with a currentTier element.
        Assert.Contains( "<currentTier>1</currentTier>", File.ReadAllText( Game.ProfilePath ) );
        // The fade to the Hub takes under 1.1 seconds.
        Player.Wait( 1.1f );
        Assert.Equal( "Hub", Engine.SceneName );
    }

    [Fact]
    public void FinalTierShowsFinishedStoryAndAReplayHighlightsBack()
    {
        // These stage numbers are the last tier, so completing it raises the tier to 11 and sets
        // storyComplete.
        Game.Stage( 7, 10 );
        Game.Find( "Capricornus" );
        Game.Continue();
        Game.Continue();
        Assert.Equal( "Congratulations", Game.Text( "UI/Popup/HeaderLabel" ) );
        // The final popup offers OK only.
        Assert.False( Game.At( "UI/Popup/CancelButton" ).activeSelf );
        Assert.Equal( 11, Game.Profile.currentTier );
        Assert.True( Game.Profile.storyComplete );
        Game.Do( "click UI/Popup/OKButton" );
        Player.Wait( 1.1f );
        Assert.Equal( "Hub", Engine.SceneName );

        // LevelIndex is static and picks the level for the next Game.Open, so this replays an
        // earlier level.
        GameManager.LevelIndex = 1;
        Game.Open( "Stargazing" );
        // The wait lets the fade-in finish before the first find.
        Player.Wait( 1.1f );
        Game.Find( "Pegasus" );
        Game.Continue();
        // After only one of the level's two constellations, the back button does not throb yet.
        Assert.False( Game.At( "UI/OSD/BackButton/ThrobSprite" ).activeSelf );
        Game.Find( "Andromeda" );
        Game.Continue();
        Player.Wait( 0.1f );
        // Once both are found on a replay, the back button throbs after 0.1 seconds instead of
        // showing a popup.
        Assert.True( Game.At( "UI/OSD/BackButton/ThrobSprite" ).activeSelf );
        Assert.False( Game.At( "UI/Popup" ).activeSelf );
        Game.Do( "click UI/OSD/BackButton" );
        Player.Wait( 1.1f );
        Assert.Equal( "Hub", Engine.SceneName );
    }

    [Fact]
    public void BackAsksBeforeLeavingAndIsOffOnTheIntro()
    {
        Game.Stage( 1, 1 );
        // Back asks first, and Cancel keeps the player in the Stargazing scene even after the fade
        // time.
        Game.Do( "click UI/OSD/BackButton" );
        Assert.Equal( "Exit Stage", Game.Text( "UI/Popup/HeaderLabel" ) );
        Game.Do( "click UI/Popup/CancelButton" );
        Player.Wait( 1.1f );
        Assert.Equal( "Stargazing", Engine.SceneName );
        // Game.Do runs its commands in order, so one call can open the popup and confirm it.
        Game.Do( "click UI/OSD/BackButton", "click UI/Popup/OKButton" );
        Player.Wait( 1.1f );
        Assert.Equal( "Hub", Engine.SceneName );

        Game.Stage( 0, 0 );
        // The intro stage disables Back.
        Assert.Contains( "disabled", Game.Do( "click UI/OSD/BackButton" ) );
    }

    [Fact]
    public void CameraZoomsAndPansWithinTheLevelAndAdvancesTips()
    {
        Game.Stage( 1, 1 );
        Assert.Equal( "Zoom in or out with a pinching motion.", Game.Text( "UI/TutorialTip/TipLabel" ) );
        // This first gesture leaves the size at 8, the same size the zoom back out returns to at
        // the end.
        Game.Do( "zoom 740 360 640 360" );
        Assert.Equal( 8.0f, Camera.main.orthographicSize );
        // The wider gesture zooms in to size 3, which also advances the tip from zooming to
        // panning.
        Game.Do( "zoom 740 360 1040 360" );
        Assert.Equal( 3.0f, Camera.main.orthographicSize );
        Assert.Equal( "Drag to pan the view when zoomed in.", Game.Text( "UI/TutorialTip/TipLabel" ) );

        // Dragging left moves the camera right, and the tip then moves on to connecting stars.
        Game.Do( "drag 640 360 400 360" );
        Assert.True( Camera.main.transform.position.x > 1.0f );
        Assert.Equal( "Touch stars in sequence to connect them.", Game.Text( "UI/TutorialTip/TipLabel" ) );
        // Ten long drags push well past the edge to show the clamp.
        for( int drag = 0; drag < 10; ++drag )
            Game.Do( "drag 1200 100 100 700" );
        // Orthographic size is half the view height, so at size 3 in a 16:9 view half the width is
        // 3 × 16 / 9 ≈ 5.33, and the centre may reach at most 14.3 − 5.33 ≈ 8.97. Vertically the
        // upper limit is 8.8 − 3 = 5.8.
        Assert.InRange( Camera.main.transform.position.x, 0.0f, 14.3f - 3.0f * 16.0f / 9.0f );
        Assert.InRange( Camera.main.transform.position.y, -8.0f, 8.8f - 3.0f );
        float edge = Camera.main.transform.position.x;
        // At the clamped edge, a drag the other way still moves the camera back.
        Game.Do( "drag 640 360 700 360" );
        Assert.True( Camera.main.transform.position.x < edge );

        // Zooming back out to 8 also re-centres the camera at the origin.
        Game.Do( "zoom 1040 360 740 360" );
        Assert.Equal( 8.0f, Camera.main.orthographicSize );
        Assert.Equal( new Vector3( 0.0f, 0.0f, -10.0f ), Camera.main.transform.position );
    }

    [Fact]
    public void TipsFollowTierAndGoalAndHideDuringDialogue()
    {
        // Each row holds the two Stage arguments and the tip expected on that stage.
        string[][] cases =
        {
            new[] { "0", "0", "Touch stars in sequence to connect them." },
            new[] { "2", "2", "Find the constellation Pisces." },
            new[] { "7", "10", "Find the constellation containing Mars." },
            new[] { "5", "5", "Find a constellation to help name the baby." },
            new[] { "4", "4", "Discover one constellation." },
            new[] { "3", "3", "Discover two constellations." },
            new[] { "3", "11", "Discover all constellations." },
        };
        foreach( string[] expected in cases )
        {
            Game.Stage( int.Parse( expected[0] ), int.Parse( expected[1] ) );
            Assert.Equal( expected[2], Game.Text( "UI/TutorialTip/TipLabel" ) );
        }

        // Finding a constellation hides the tip while its dialogue is shown.
        Game.Find( "Lyra" );
        Assert.False( Game.At( "UI/TutorialTip" ).activeSelf );
        Game.Continue();

        TutorialTip tip = Camera.main.GetComponent<UIManager>().tutorialTip;
        // Driving the tip directly: a "find two" tip plus one found event becomes the "find one"
        // tip after a single frame.
        tip.DisplayTip( TutorialTip.TipID.TIP_FINDTWO );
        tip.SendTipEvent( TutorialTip.TipEvent.EVENT_CONSTELLATIONFOUND );
        Engine.RunFrame( Player.FrameTime );
        Assert.Equal( "Discover one constellation.", Game.Text( "UI/TutorialTip/TipLabel" ) );

        // No tip on any frame of the fade-in, once its dialogue is read, or of the fade-out.
        Game.Start();
        Game.Profile.currentTier = 3;
        GameManager.LevelIndex = 3;
        Game.Open( "Stargazing" );
        Game.Continue();
        // The loop runs frame by frame while the OSD fades, and no tip may show on any of those
        // frames.
        for( ; Camera.main.GetComponent<UIManager>().osd.IsFading(); Engine.RunFrame( Player.FrameTime ) )
            Assert.False( Game.At( "UI/TutorialTip" ).activeSelf );
        Game.Do( "wait 0.1", "click UI/OSD/BackButton", "click UI/Popup/OKButton" );
        // The label keeps its text even while the tip is hidden.
        Assert.Equal( "Discover two constellations.", Game.Text( "UI/TutorialTip/TipLabel" ) );
        // Frames run until the scene changes, so each frame of the fade-out is checked.
        for( ; Engine.SceneName == "Stargazing"; Engine.RunFrame( Player.FrameTime ) )
            Assert.False( Game.At( "UI/TutorialTip" ).activeSelf );
    }
}
