/*
 * Checks the Hub scene by opening it on a fresh profile at a chosen tier, then clicking, sliding
 * and waiting as a player would. It asserts on music volume and fader alpha during the fade, on
 * which act buttons show or dim for each tier, on the stage lists and tips per act, on settings
 * locking the menu, and on what OK writes to the profile file. Each test starts again through
 * Game.Start, so none depends on another's state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class HubTests
{
    static void OpenHub( int tier )
    {
        Game.Start();
        // The tier must be set before Game.Open, because the hub's buttons are laid out in the
        // frame that Open runs.
        Game.Profile.currentTier = tier;
        Game.Open( "Hub" );
    }

    static List<string> StageLabels()
    {
        // Gives the label text of every object with a StageButton, in Engine.Objects order; it is
        // empty while no act is open.
        return Engine.Objects.Where( button => button.GetComponent<StageButton>() != null ).Select( button => button.transform.Find( "Label" ).GetComponent<UILabel>().text ).ToList();
    }

    [Fact]
    public void HubFadesInWithMusicRisingToProfileVolume()
    {
        OpenHub( 1 );
        // Set after opening, so the music rises toward 0.4; at 0.5 s, about halfway through the
        // fade, the volume is near 0.2 and the alpha near 0.5, hence the ranges.
        Game.Profile.musicVolume = 0.4f;
        Player.Wait( 0.5f );
        Assert.InRange( GameObject.Find( "Music" ).audio.volume, 0.1f, 0.3f );
        Assert.InRange( Game.At( "UI/Menu/Fader" ).GetComponent<UISlicedSprite>().alpha, 0.3f, 0.7f );

        // 1.1 s in all, past the end of the fade, so the volume has reached the profile value
        // exactly and the fader is clear.
        Player.Wait( 0.6f );
        Assert.Equal( 0.4f, GameObject.Find( "Music" ).audio.volume );
        Assert.Equal( 0.0f, Game.At( "UI/Menu/Fader" ).GetComponent<UISlicedSprite>().alpha );
        Assert.Equal( "Select stargazing location.", Game.Text( "UI/TutorialTip/TipLabel" ) );

        Game.Do( "click UI/Menu/BackButton" );
        Assert.Equal( "Title", Engine.SceneName );
    }

    [Fact]
    public void ActButtonsFollowTier()
    {
        // tier, then each act button: 1 enabled, 0 dimmed, -1 hidden
        int[][] cases = { new[] { 1, 1, -1, -1 }, new[] { 5, 0, 1, -1 }, new[] { 7, 1, 0, -1 }, new[] { 9, 0, 0, 1 }, new[] { 11, 1, 1, 1 } };
        foreach( int[] expected in cases )
        {
            OpenHub( expected[0] );
            for( int act = 1; act <= 3; ++act )
            {
                GameObject button = Game.At( "UI/Menu/Act" + act + "Button" );
                // Hidden outranks disabled: an inactive button counts as -1 whatever isEnabled
                // says. Tier 5, for example, gives Act1 dimmed, Act2 enabled and Act3 hidden.
                int state = !button.activeSelf ? -1 : button.GetComponent<UIButton>().isEnabled ? 1 : 0;
                Assert.Equal( expected[act], state );
                // A dimmed button also has its label drawn at a quarter alpha.
                if( state == 0 )
                    Assert.Equal( 0.25f, button.transform.Find( "Label" ).GetComponent<UILabel>().alpha );
            }
        }

        // The loop ended on tier 11, where the highlight is not playing; at tier 5 it plays and
        // sits at x = 0.
        Assert.False( GameObject.Find( "HighlightParticles" ).GetComponent<ParticleSystem>().isPlaying );
        OpenHub( 5 );
        Assert.Equal( 0.0f, GameObject.Find( "HighlightParticles" ).transform.position.x );
        Assert.True( GameObject.Find( "HighlightParticles" ).GetComponent<ParticleSystem>().isPlaying );
    }

    [Fact]
    public void ActListsItsStagesForTheTierAndClosesOnSecondPress()
    {
        OpenHub( 11 );
        Game.Do( "click UI/Menu/Act1Button" );
        Assert.Equal( new[] { "Looking East", "Looking South", "Looking West", "Looking North" }, StageLabels() );
        Assert.Equal( "Select viewing direction.", Game.Text( "UI/TutorialTip/TipLabel" ) );
        Game.Do( "click UI/Menu/Act2Button" );
        Assert.Equal( new[] { "Looking Up" }, StageLabels() );
        Game.Do( "click UI/Menu/Act3Button" );
        Assert.Equal( new[] { "Looking Low", "Looking Far" }, StageLabels() );
        // Pressing the open act a second time closes its list and restores the location tip.
        Game.Do( "click UI/Menu/Act3Button" );
        Assert.Empty( StageLabels() );
        Assert.Equal( "Select stargazing location.", Game.Text( "UI/TutorialTip/TipLabel" ) );
    }

    [Fact]
    public void CompletedStageIsDisabledBelowTierEleven()
    {
        OpenHub( 7 );
        // At tier 7 the only stage of act 1 is level 4, so marking it complete leaves one disabled
        // button, and a click only reports that.
        Game.Profile.SetLevelComplete( 4, true );
        Game.Do( "click UI/Menu/Act1Button" );
        Assert.Equal( new[] { "A New Family" }, StageLabels() );
        Assert.Equal( "Select a moment in time.", Game.Text( "UI/TutorialTip/TipLabel" ) );
        Assert.Contains( "disabled", Game.Do( "click UI/Menu/StageButton" ) );
        // A settings round trip re-enables menu buttons, but must leave the completed stage
        // disabled.
        Game.Do( "click UI/Menu/SettingsButton", "click UI/Settings/OKButton" );
        Assert.False( Game.Enabled( "UI/Menu/StageButton" ) );

        // At tier 11 a completed stage stays playable after the same round trip.
        OpenHub( 11 );
        Game.Profile.SetLevelComplete( 4, true );
        Game.Do( "click UI/Menu/Act1Button", "click UI/Menu/SettingsButton", "click UI/Settings/OKButton" );
        Assert.True( Game.Enabled( "UI/Menu/StageButton#4" ) );
    }

    [Fact]
    public void StageButtonFadesOutToThatLevel()
    {
        OpenHub( 11 );
        Game.Do( "click UI/Menu/Act3Button", "click UI/Menu/StageButton#2" );
        // The click only starts a fade; the scene changes once 1.1 s have passed, to the level the
        // button stands for.
        Assert.Equal( "Hub", Engine.SceneName );
        Player.Wait( 1.1f );
        Assert.Equal( "Stargazing", Engine.SceneName );
        Assert.Equal( 7, GameManager.LevelIndex );
        Assert.Equal( 4, Game.Stars( "Capricornus" ).Count );
    }

    [Fact]
    public void SettingsDisableActAndStageButtonsUntilClosed()
    {
        OpenHub( 1 );
        Game.Do( "click UI/Menu/Act1Button", "click UI/Menu/SettingsButton" );
        Assert.False( Game.Enabled( "UI/Menu/Act1Button" ) );
        Assert.False( Game.Enabled( "UI/Menu/StageButton" ) );
        Assert.False( Game.Enabled( "UI/Menu/BackButton" ) );

        Game.Do( "click UI/Settings/OKButton" );
        Assert.True( Game.Enabled( "UI/Menu/Act1Button" ) );
        Assert.True( Game.Enabled( "UI/Menu/StageButton" ) );
        Assert.True( Game.Enabled( "UI/Menu/BackButton" ) );
    }

    [Fact]
    public void SettingsSlidersApplyAtOnceAndOkSavesOnlyChanges()
    {
        OpenHub( 1 );
        Player.Wait( 1.1f );
        Game.Profile.currentTier = 2;
        Game.Do( "click UI/Menu/SettingsButton", "click UI/Settings/OKButton" );
        // The file still holds currentTier 0, not the 2 set in memory: OK with no slider moved
        // leaves the profile file unwritten.
        Assert.Contains( "<currentTier>0</currentTier>", System.IO.File.ReadAllText( Game.ProfilePath ) );

        // Sliders act before OK: music volume lands on the Music object and sound volume on the
        // main camera's AudioSource.
        Game.Do( "click UI/Menu/SettingsButton", "slide UI/Settings/MusicVolSlider 0.2", "slide UI/Settings/SoundsVolSlider 0.4" );
        Assert.Equal( 0.2f, GameObject.Find( "Music" ).audio.volume );
        Assert.Equal( 0.4f, Camera.main.audio.volume );
        // OK closes the panel and, now that values changed, writes them to the file.
        Game.Do( "click UI/Settings/OKButton" );
        Assert.False( Game.At( "UI/Settings" ).activeSelf );
        string saved = System.IO.File.ReadAllText( Game.ProfilePath );
        Assert.Contains( "<musicVolume>0.2</musicVolume>", saved );
        Assert.Contains( "<sfxVolume>0.4</sfxVolume>", saved );
    }
}
