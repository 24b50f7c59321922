/*
 * Tests the Title scene and the profile saved behind it: the default file written at start, the
 * play button's label and where it leads, the credits and erase popups, and how the profile
 * survives reloading, empty or malformed files and Reset. Tests usually change Game.Profile, write
 * it with ProfileManager.Save and reopen Title, so the screen reflects the stored values.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class TitleTests
{
    [Fact]
    public void StartWritesDefaultProfileAndOffersNewGame()
    {
        Game.Start();

        // Starting writes a profile file even before anything is played, and a new profile hides
        // Erase.
        Assert.True( File.Exists( Game.ProfilePath ) );
        Assert.Equal( "New\nGame", Game.Text( "UI/Title/PlayButton/Label" ) );
        Assert.False( Game.At( "UI/Title/EraseButton" ).activeSelf );
        Assert.Equal( "idle", GameObject.Find( "Star" ).GetComponent<AnimLookup>().ActiveAnimName );
    }

    [Fact]
    public void PlayOpensIntroStageForNewProfileAndHubOtherwise()
    {
        Game.Start();
        Game.Do( "click UI/Title/PlayButton" );
        Assert.Equal( "Stargazing", Engine.SceneName );
        // A new profile goes to the intro stage, level index 0, whose constellation is Triangulum.
        Assert.Equal( 0, GameManager.LevelIndex );
        Assert.Equal( "Triangulum", Game.Stars( "Triangulum" )[0].ParentConstellation.Name );

        // Once the profile is saved, reopening Title shows Continue and Erase, and Play leads to
        // the Hub instead.
        ProfileManager.Save( true );
        Game.Open( "Title" );
        Assert.Equal( "Continue", Game.Text( "UI/Title/PlayButton/Label" ) );
        Assert.True( Game.At( "UI/Title/EraseButton" ).activeSelf );
        Game.Do( "click UI/Title/PlayButton" );
        Assert.Equal( "Hub", Engine.SceneName );
    }

    [Fact]
    public void CreditsDisableTitleButtonsUntilOk()
    {
        Game.Start();
        Game.Do( "click UI/Title/CreditsButton" );
        Assert.True( Game.At( "UI/Credits" ).activeSelf );
        // While credits are open, the title buttons are disabled and clicks on them are refused.
        Assert.False( Game.Enabled( "UI/Title/PlayButton" ) );
        Assert.Contains( "disabled", Game.Do( "click UI/Title/PlayButton" ) );

        StringWriter output = new StringWriter();
        TextWriter console = System.Console.Out;
        // The website button is checked through console output. The writer is restored before
        // asserting, so a failed assertion cannot leave the console redirected.
        System.Console.SetOut( output );
        Game.Do( "click UI/Credits/WebsiteButton" );
        System.Console.SetOut( console );
        Assert.Contains( "open URL http://studio.example", output.ToString() );

        Game.Do( "click UI/Credits/OKButton" );
        Assert.False( Game.At( "UI/Credits" ).activeSelf );
        Assert.True( Game.Enabled( "UI/Title/PlayButton" ) );
        // OK closes the credits and re-enables the title buttons.
        Assert.True( Game.Enabled( "UI/Title/CreditsButton" ) );
    }

    [Fact]
    public void EraseAsksThenClearsProgressButKeepsVolumes()
    {
        Game.Start();
        Game.Profile.currentTier = 4;
        Game.Profile.musicVolume = 0.2f;
        ProfileManager.Save( true );
        Game.Open( "Title" );

        Game.Do( "click UI/Title/EraseButton" );
        Assert.Equal( "Reset Game Data", Game.Text( "UI/Popup/HeaderLabel" ) );
        // The erase popup disables the title buttons, and Cancel keeps the tier at 4.
        Assert.False( Game.Enabled( "UI/Title/PlayButton" ) );
        Game.Do( "click UI/Popup/CancelButton" );
        Assert.False( Game.At( "UI/Popup" ).activeSelf );
        Assert.True( Game.Enabled( "UI/Title/PlayButton" ) );
        Assert.Equal( 4, Game.Profile.currentTier );

        // Confirming resets progress and saves it at once, while the music volume of 0.2 stays.
        Game.Do( "click UI/Title/EraseButton", "click UI/Popup/OKButton" );
        Assert.Equal( "New\nGame", Game.Text( "UI/Title/PlayButton/Label" ) );
        Assert.Equal( 0, Game.Profile.currentTier );
        Assert.Equal( 0.2f, Game.Profile.musicVolume );
        Assert.Contains( "<currentTier>0</currentTier>", File.ReadAllText( Game.ProfilePath ) );
    }

    [Fact]
    public void ProfileFileSurvivesRestartAndEmptyOrBrokenFileIsReplaced()
    {
        Game.Start();
        Game.Profile.currentTier = 3;
        Game.Profile.SetLevelComplete( 2, true );
        ProfileManager.Save( true );
        // The in-memory tier is changed after saving, so reading 3 back proves Title reloads from
        // the file.
        Game.Profile.currentTier = 0;
        Game.Open( "Title" );
        Assert.Equal( 3, Game.Profile.currentTier );
        Assert.True( Game.Profile.IsLevelComplete( 2 ) );
        Assert.False( Game.Profile.newProfile );

        // An empty file is replaced, and the rewritten file still carries tier 3 from the loaded
        // profile.
        File.WriteAllText( Game.ProfilePath, string.Empty );
        Game.Open( "Title" );
        Assert.Contains( "<currentTier>3</currentTier>", File.ReadAllText( Game.ProfilePath ) );

        // A truncated, unclosed document is also replaced rather than read.
        File.WriteAllText( Game.ProfilePath, "<Profile><currentTier>3" );
        Game.Open( "Title" );
        Assert.Contains( "<currentTier>3</currentTier>", File.ReadAllText( Game.ProfilePath ) );
    }

    [Fact]
    public void ResetKeepsVolumesOnlyWhenAsked()
    {
        Profile profile = new Profile();
        profile.sfxVolume = 0.3f;
        profile.currentTier = 6;
        // Reset(true) clears progress but keeps volumes, while Reset(false) also restores the
        // default volumes of 1.0 for effects and 0.5 for music.
        profile.Reset( true );
        Assert.Equal( 0.3f, profile.sfxVolume );
        Assert.Equal( 0, profile.currentTier );
        profile.Reset( false );
        Assert.Equal( 1.0f, profile.sfxVolume );
        Assert.Equal( 0.5f, profile.musicVolume );
    }
}
