// Stand-in for the Unity engine, which can't be had here: the objects, components and transforms
// that the game's scripts use, and no more. It draws nothing and plays no sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        internal bool m_destroyed;

        public static void Destroy( Object obj )
        {
            // Only a GameObject can be passed here, since the cast throws InvalidCastException for
            // a component, while Unity's Destroy also takes components.
            Engine.Remove( (GameObject)obj );
        }

        public static Object Instantiate( Object original )
        {
            GameObject source = (GameObject)original;
            return Engine.Instantiate( source, source.transform.position, source.transform.rotation );
        }

        public static Object Instantiate( Object original, Vector3 position, Quaternion rotation )
        {
            return Engine.Instantiate( (GameObject)original, position, rotation );
        }

        // A destroyed object compares equal to null and tests false, as in Unity.
        static bool IsNull( Object obj )
        {
            return (object)obj == null || obj.m_destroyed;
        }

        public static implicit operator bool( Object obj )
        {
            return !IsNull( obj );
        }

        public static bool operator ==( Object a, Object b )
        {
            return ReferenceEquals( a, b ) || ( IsNull( a ) && IsNull( b ) );
        }

        public static bool operator !=( Object a, Object b )
        {
            return !( a == b );
        }

        public override bool Equals( object other )
        {
            return base.Equals( other );
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal bool m_inScene;

        private Transform m_transform;
        private bool m_active = true;

        public GameObject( string name )
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            Engine.Add( this );
        }

        public static GameObject Find( string name )
        {
            foreach( GameObject gameObject in Engine.Objects )
            {
                // The whole name is compared, so a name with '/' never matches a path here, unlike
                // Unity, which reads it as a path.
                if( gameObject.name == name && gameObject.activeInHierarchy )
                    return gameObject;
            }

            return null;
        }

        public Transform transform { get { return m_transform; } }
        public bool activeSelf { get { return m_active; } }
        public bool activeInHierarchy
        {
            get { return m_active && ( m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy ); }
        }

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public void SetActive( bool value )
        {
            m_active = value;
            if( value )
                Engine.Wake( this );
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.m_gameObject = this;
            m_components.Add( component );
            Engine.Wake( this );
            return component;
        }

        public T GetComponent<T>()
        {
            foreach( Component component in m_components )
            {
                if( component is T found )
                    return found;
            }

            return default( T );
        }

        /// <summary>
        /// Calls the named method, private ones included, on each script of this object that has it.
        /// </summary>
        public void SendMessage( string methodName )
        {
            foreach( Component component in m_components.ToArray() )
                Engine.Call( component, methodName );
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken;
        internal bool m_started;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so changing it calls no OnEnable or OnDisable, as Unity's property
        /// does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>
    /// Position without rotation or scale from the parents: a child's position is its parent's plus
    /// its local position.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3( 1.0f, 1.0f, 1.0f );
        public Quaternion rotation = Quaternion.identity;

        internal List<Transform> m_children = new List<Transform>();

        private Transform m_parent;

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if( m_parent != null )
                    m_parent.m_children.Remove( this );
                // localPosition is kept, so the world position moves with the new parent, where
                // Unity's parent setter keeps the world position.
                m_parent = value;
                if( value != null )
                    value.m_children.Add( this );
            }
        }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }

        /// <summary>
        /// Finds a child by name, or by a path of names joined by '/', whether active or not.
        /// </summary>
        public Transform Find( string name )
        {
            Transform found = this;
            foreach( string part in name.Split( '/' ) )
            {
                found = found.m_children.Find( child => child.gameObject.name == part );
                if( found == null )
                    return null;
            }

            return found;
        }

        public void Translate( float x, float y, float z )
        {
            // Adds to localPosition with no regard to rotation, where Unity by default moves along
            // the object's own axes.
            localPosition = localPosition + new Vector3( x, y, z );
        }

        public void Translate( Vector3 translation )
        {
            localPosition = localPosition + translation;
        }
    }
}
