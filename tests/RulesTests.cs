/*
 * Checks game rules outside the hub: level tiers and names read from the level files, a found
 * constellation naming the baby for later dialogue, stage goals, a replayed tier resetting its
 * levels, and frame, colour, sprite and viewport calculations. Most tests go through Game's
 * helpers, loading a scene on a fresh profile; the animation and viewport tests build their
 * objects directly and check numbers by hand.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void TierTableAndNamesComeFromTheLevelFiles()
    {
        Game.Start();
        XmlData data = Camera.main.GetComponent<XmlData>();
        Assert.Equal( 8, XmlData.NumLevels );
        Assert.Equal( new[] { 0 }, data.GetLevelsAtTier( 0 ) );
        Assert.Equal( new[] { 4 }, data.GetLevelsAtTier( 7 ) );
        Assert.Equal( new[] { 6 }, data.GetLevelsAtTier( 9 ) );
        // Level 0 appears only at tier 0, while tier 11 lists levels 1 to 7.
        Assert.Equal( new[] { 1, 2, 3, 4, 5, 6, 7 }, data.GetLevelsAtTier( 11 ) );
        Assert.Equal( "A New Family", data.GetNameOfLevel( 4, 7 ) );
        // A level asked for at a tier where it has no name gives an empty string, not null.
        Assert.Equal( string.Empty, data.GetNameOfLevel( 4, 5 ) );
    }

    [Fact]
    public void FoundConstellationNamesTheBabyForLaterDialogue()
    {
        Game.Stage( 5, 5 );
        Game.Find( "Lepus" );
        Assert.Equal( "Harry", Game.Profile.choiceBabyName );
        Game.Continue();

        // The next level is opened directly rather than through Stage, so its opening dialogue is
        // still showing and can be read.
        Game.Profile.currentTier = 7;
        GameManager.LevelIndex = 4;
        Game.Open( "Stargazing" );
        Assert.Equal( "Harry, shall we find one together?", Game.Text( "UI/Dialogue/Dialogue2" ) );
        Assert.Equal( "child", Game.At( "UI/Dialogue/SilhouetteLeft" ).GetComponent<UISprite>().spriteName );
        Game.Do( "click UI/Dialogue/ContinueButton" );
        Assert.False( Game.At( "UI/Dialogue" ).activeSelf );
    }

    [Theory]
    [InlineData( 2, 2, "Aries", "Pisces", "UI/Dialogue/Dialogue1", "Told you." )]
    [InlineData( 3, 3, "Lyra", "Aquila", "UI/Dialogue/Dialogue2", "Then it's yes?" )]
    public void StageEndsOnlyWhenItsGoalIsMet( int level, int tier, string first, string second, string side, string endLine )
    {
        // Level 2 asks for Pisces, and Aries is a wrong answer; level 3 asks for any two.
        Game.Stage( level, tier );
        Game.Find( first );
        Game.Continue();
        // After the first constellation the dialogue closes and the stage goes on; only the second
        // one brings the end line.
        Assert.False( Game.At( "UI/Dialogue" ).activeSelf );

        Game.Find( second );
        Game.Do( "click UI/Dialogue/ContinueButton" );
        Assert.Equal( endLine, Game.Text( side ) );
    }

    [Fact]
    public void ReplayedTierResetsItsLevelsOnlyWhenAllAreDone()
    {
        Game.Stage( 2, 11 );
        Game.Profile.storyComplete = true;
        for( int level = 3; level <= 7; ++level )
            Game.Profile.SetLevelComplete( level, true );
        Game.Find( "Pisces" );
        Game.Continue();
        Game.Find( "Aries" );
        Game.Continue();
        // Level 3 stays complete because level 1 is not yet done, so the tier is not reset.
        Assert.True( Game.Profile.IsLevelComplete( 2 ) );
        Assert.True( Game.Profile.IsLevelComplete( 3 ) );

        Game.Profile.SetLevelComplete( 1, true );
        Game.Open( "Stargazing" );
        Player.Wait( 1.1f );
        Game.Find( "Pisces" );
        Game.Continue();
        Game.Find( "Aries" );
        Game.Continue();
        // With levels 1 to 7 all done, finishing again resets them while the tier stays at 11.
        Assert.Equal( 11, Game.Profile.currentTier );
        Assert.False( Game.Profile.IsLevelComplete( 1 ) );
        Assert.False( Game.Profile.IsLevelComplete( 2 ) );
    }

    [Fact]
    public void AnimationLoopsOrHoldsItsLastFrame()
    {
        AnimData anim = new AnimData( "twinkle", new[] { 3, 4 }, 0.1f );
        // The first call steps from frame 3 to 4; without looping, the next call holds 4, and with
        // looping it wraps back to 3.
        Assert.Equal( 4, anim.GetNextFrame() );
        Assert.True( anim.GetIsAtLastFrame() );
        Assert.Equal( 4, anim.GetNextFrame() );
        anim.isLooping = true;
        Assert.Equal( 3, anim.GetNextFrame() );
    }

    [Fact]
    public void SkyIsShadedFromLowToHighColour()
    {
        Game.Start();
        Game.Open( "Stargazing" );
        Color[] colours = GameObject.Find( "Sky" ).GetComponent<MeshFilter>().sharedMesh.colors;
        // The low colour is at vertex 0, with alpha 1 from the constructor's default; vertex 1
        // carries the high colour, checked to 5 decimal places.
        Assert.Equal( new Color( 0.1f, 0.1f, 0.3f ), colours[0] );
        Assert.Equal( 0.05f, colours[1].b, 5 );
        Assert.Equal( 0.0f, colours[1].r, 5 );
    }

    [Fact]
    public void SpriteSheetShowsFramesInTurnAndMirrors()
    {
        Game.Start();
        AnimLookup star = GameObject.Find( "Star" ).GetComponent<AnimLookup>();
        Mesh mesh = star.GetComponent<MeshFilter>().mesh;
        HashSet<float> frames = new HashSet<float>();
        for( int frame = 0; frame < 20; ++frame )
        {
            Engine.RunFrame( Player.FrameTime );
            frames.Add( mesh.uv[0].x );
        }
        // Over 20 frames the first u coordinate takes only the values 0 and 0.5, so the sheet
        // shows its frames in turn.
        Assert.Equal( new HashSet<float> { 0.0f, 0.5f }, frames );

        star.FacingRight = false;
        // Facing left swaps the u coordinates, so the right-hand vertex gets the smaller u and the
        // image is mirrored.
        Assert.True( mesh.uv[1].x < mesh.uv[0].x );
    }

    [Fact]
    public void ViewportFitsItsCameraBetweenTwoTransforms()
    {
        Game.Start();
        GameObject view = new GameObject( "Viewport" );
        Camera camera = view.AddComponent<Camera>();
        UIViewport viewport = view.AddComponent<UIViewport>();
        viewport.topLeft = new GameObject( "TopLeft" ).transform;
        viewport.topLeft.position = new Vector3( -4.0f, 2.0f, 0.0f );
        viewport.bottomRight = new GameObject( "BottomRight" ).transform;
        viewport.bottomRight.position = new Vector3( 4.0f, -2.0f, 0.0f );
        Engine.RunFrame( Player.FrameTime );

        // The expected values are fractions of a 1280 by 720 screen: a viewport of 360 by 180
        // pixels starting at (460, 270).
        Assert.Equal( 460.0f / 1280.0f, camera.rect.x, 4 );
        Assert.Equal( 270.0f / 720.0f, camera.rect.y, 4 );
        Assert.Equal( 360.0f / 1280.0f, camera.rect.width, 4 );
        Assert.Equal( 0.25f, camera.rect.height, 4 );
        Assert.Equal( 0.25f, camera.orthographicSize, 4 );
    }
}
