/*
 * Keeps one static Profile shared across scenes and stores it as XML under
 * Application.persistentDataPath. Awake fixes the file path once, and Start creates a default
 * profile if none exists yet. Load replaces the profile with the file's contents, or writes the
 * current profile when the file is missing, empty or unreadable; Save overwrites the file. Load
 * and Save are static but use the path set in Awake, so an instance must have woken before either
 * is called.
 */
using UnityEngine;

using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class ProfileManager : MonoBehaviour
{
    static Profile s_activeProfile;

    static string s_profileFilePath = null;

    void Start()
    {
        if( s_activeProfile == null )
            s_activeProfile = new Profile();
    }

    void Awake()
    {
        if( s_profileFilePath == null )
            s_profileFilePath = Path.Combine( Application.persistentDataPath, "profile.xml" );
    }

    void Update()
    {

    }

    public static void Load()
    {
        XmlSerializer xmlSerializer = new XmlSerializer( typeof( Profile ) );

        if( File.Exists( s_profileFilePath ) )
        {
            using( FileStream fileStream = new FileStream( s_profileFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, 16384 ) )
            {
                if( fileStream.CanRead && fileStream.Length > 0 )
                {
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    // With DTD processing off and no resolver, the reader does not fetch external
                    // content named in the file.
                    readerSettings.ProhibitDtd = true;
                    readerSettings.XmlResolver = null;

                    bool readable = true;
                    try
                    {
                        using( XmlReader xmlReader = XmlReader.Create( fileStream, readerSettings ) )
                            s_activeProfile = xmlSerializer.Deserialize( xmlReader ) as Profile;
                    }
                    catch( System.InvalidOperationException )
                    {
                        Debug.Log( "data could not be loaded" );
                        readable = false;
                    }

                    // An unreadable, empty or missing file is overwritten with the current
                    // profile, which may still be null here. The read stream is closed first so
                    // that Save can open the file for writing.
                    if( !readable || s_activeProfile == null )
                    {
                        fileStream.Close();
                        Save( false );
                    }
                    else
                        Debug.Log( "data loaded from " + s_profileFilePath );
                }
                else
                {
                    Debug.Log( "data could not be loaded" );
                    fileStream.Close();
                    Save( false );
                }

                fileStream.Close();
            }
        }
        else
        {
            Debug.Log( "no save file found" );
            Save( false );
        }
    }

    public static void Save( bool isProgressSave = true )
    {
        XmlSerializer xmlSerializer = new XmlSerializer( typeof( Profile ) );

        // FileMode.Create empties an existing file before writing.
        using( FileStream fileStream = new FileStream( s_profileFilePath, FileMode.Create, FileAccess.Write, FileShare.Write, 16384 ) )
        {
            if( fileStream.CanWrite )
            {
                // The repair saves in Load pass false, so they leave newProfile unchanged.
                if( isProgressSave )
                    s_activeProfile.newProfile = false;

                xmlSerializer.Serialize( fileStream, s_activeProfile );
                Debug.Log( "data saved to " + s_profileFilePath );
            }
            else
                Debug.Log( "data could not be saved" );

            fileStream.Close();
        }
    }

    public static void Erase( bool onlyGameData )
    {
        // Changes only the profile in memory; the file keeps its old contents until the next Save.
        s_activeProfile.Reset( onlyGameData );
    }

    public static Profile ActiveProfileData
    {
        get { return s_activeProfile; }
    }
}
