/*
 * Holds the player's progress and settings as public fields that XmlSerializer writes and reads,
 * with the completion array sized from XmlData.NumLevels. Reset clears progress and, unless
 * onlyProgress is set, restores music volume to 0.5 and effects volume to 1.0. The level accessors
 * index the array directly, so indexes must lie in [0, NumLevels).
 */
using System.Xml.Serialization;

public class Profile
{
    public bool newProfile;

    public bool[] levelsCompleted;

    public int currentTier;

    public bool storyComplete;

    public string choiceBabyName;

    public float musicVolume;

    public float sfxVolume;

    public Profile()
    {
        levelsCompleted = new bool[ XmlData.NumLevels ];
        Reset( false );
	}

    public void Reset( bool onlyProgress )
    {
        // Stays true until a progress save through ProfileManager clears it.
        newProfile = true;

        if( levelsCompleted != null )
        {
            int numLevels = levelsCompleted.Length;
            for( int index = 0; index < numLevels; ++index )
                levelsCompleted[ index ] = false;
        }

        currentTier = 0;

        storyComplete = false;

        choiceBabyName = string.Empty;

        if( !onlyProgress )
        {
            musicVolume = 0.5f;

            sfxVolume = 1.0f;
        }
    }

    public void SetLevelComplete( int levelIndex, bool complete )
    {
        levelsCompleted[ levelIndex ] = complete;
    }

    public bool IsLevelComplete( int levelIndex )
    {
        return levelsCompleted[ levelIndex ];
    }
}
