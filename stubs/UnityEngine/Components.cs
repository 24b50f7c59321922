// Stand-in for the Unity engine, which can't be had here: the components and assets the game's
// scripts use. Nothing is drawn and no sound is heard: each keeps the state the scripts set.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Orthographic camera: the screen shows orthographicSize world units above and below the
    /// camera's position, and as many per pixel across.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5.0f;
        public Rect rect = new Rect( 0.0f, 0.0f, 1.0f, 1.0f );

        public static Camera main { get { return Engine.MainCamera; } }

        float UnitsPerPixel { get { return orthographicSize * 2.0f / Screen.height; } }

        public Vector3 ScreenToWorldPoint( Vector3 position )
        {
            Vector3 camera = transform.position;
            return new Vector3( camera.x + ( position.x - Screen.width * 0.5f ) * UnitsPerPixel,
                                camera.y + ( position.y - Screen.height * 0.5f ) * UnitsPerPixel,
                                camera.z + position.z );
        }

        public Vector3 WorldToScreenPoint( Vector3 position )
        {
            Vector3 camera = transform.position;
            return new Vector3( Screen.width * 0.5f + ( position.x - camera.x ) / UnitsPerPixel,
                                Screen.height * 0.5f + ( position.y - camera.y ) / UnitsPerPixel,
                                position.z - camera.z );
        }
    }

    public class Collider : Behaviour
    {
    }

    public class Texture
    {
        public int width;
        public int height;
    }

    public class Material
    {
        public Texture mainTexture;
    }

    public class Mesh
    {
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        private Mesh m_mesh;

        /// <summary>
        /// This object's own copy of the shared mesh, made on first use.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if( m_mesh == null )
                    m_mesh = new Mesh { uv = (Vector2[])sharedMesh.uv.Clone(), colors = (Color[])sharedMesh.colors.Clone() };
                return m_mesh;
            }
        }
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
    }

    public class LineRenderer : Component
    {
        public Vector3[] positions = new Vector3[2];
        public Color startColor = new Color( 1.0f, 1.0f, 1.0f );
        public Color endColor = new Color( 1.0f, 1.0f, 1.0f );

        public void SetPosition( int index, Vector3 position )
        {
            positions[index] = position;
        }

        public void SetColors( Color start, Color end )
        {
            startColor = start;
            endColor = end;
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1.0f;

        public void Play()
        {
            Engine.PlayedSounds.Add( gameObject.name + " " + volume.ToString( "0.00" ) );
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class TextAsset
    {
        public string text;
    }

    [AttributeUsage( AttributeTargets.Class )]
    public class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage( AttributeTargets.Class )]
    public class RequireComponent : Attribute
    {
        public RequireComponent( Type type )
        {
        }
    }

    [AttributeUsage( AttributeTargets.Class )]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu( string menuName )
        {
        }
    }
}
