// Stand-in for the Unity engine, which can't be had here: the scene, its frames and the messages
// Unity sends to scripts, plus the static services the scripts call. The start (host/) builds the
// scenes, runs the frames and sets the input through the entries marked "for the start".
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        static Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        static Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        static List<GameObject> s_objects = new List<GameObject>();
        static int s_suspendWake;
        static string s_pendingScene;

        /// <summary>
        /// For the start: the sounds played since it last cleared the list, with their volume.
        /// </summary>
        public static List<string> PlayedSounds = new List<string>();

        public static string SceneName { get; private set; }
        public static Camera MainCamera { get; private set; }
        public static IEnumerable<GameObject> Objects { get { return s_objects.ToArray(); } }

        /// <summary>
        /// For the start: the code that builds a scene when Application.LoadLevel asks for it.
        /// </summary>
        public static void RegisterScene( string name, Action builder )
        {
            s_builders[name] = builder;
        }

        /// <summary>
        /// For the start: replaces the scene at once. The new scene's objects wake, in the order they
        /// were made, once all are built.
        /// </summary>
        public static void LoadScene( string name )
        {
            foreach( GameObject gameObject in Objects )
                MarkDestroyed( gameObject );
            MainCamera = null;
            SceneName = name;

            ++s_suspendWake;
            s_builders[name]();
            --s_suspendWake;

            foreach( GameObject gameObject in Objects )
                WakeComponents( gameObject );
        }

        /// <summary>
        /// For the start: one frame of the given length. Pending Starts run first, then Update and
        /// LateUpdate on active, enabled scripts; a requested scene loads at the end, and then it
        /// returns true.
        /// </summary>
        public static bool RunFrame( float seconds )
        {
            Time.deltaTime = seconds;

            // Objects made during Start start in the same frame, before any Update.
            for( bool started = true; started; )
            {
                started = false;
                foreach( Behaviour behaviour in Behaviours() )
                {
                    if( !behaviour.m_started && behaviour.enabled && behaviour.gameObject.activeInHierarchy )
                    {
                        behaviour.m_started = started = true;
                        Call( behaviour, "Start" );
                    }
                }
            }

            foreach( Behaviour behaviour in Behaviours() )
            {
                if( behaviour.m_started )
                    Call( behaviour, "Update" );
            }

            foreach( Behaviour behaviour in Behaviours() )
            {
                if( behaviour.m_started )
                    Call( behaviour, "LateUpdate" );
            }

            Input.EndFrame();

            string scene = s_pendingScene;
            s_pendingScene = null;
            if( scene != null )
                LoadScene( scene );
            return scene != null;
        }

        /// <summary>
        /// For the start: takes an object and its children out of the scene, so that it becomes a
        /// prefab that only Instantiate copies into the scene.
        /// </summary>
        public static void MakePrefab( GameObject gameObject )
        {
            s_objects.Remove( gameObject );
            gameObject.m_inScene = false;
            foreach( Transform child in gameObject.transform.m_children )
                MakePrefab( child.gameObject );
        }

        internal static void RequestScene( string name )
        {
            s_pendingScene = name;
        }

        internal static void Add( GameObject gameObject )
        {
            s_objects.Add( gameObject );
            gameObject.m_inScene = true;
        }

        internal static void Remove( GameObject gameObject )
        {
            gameObject.transform.parent = null;
            MarkDestroyed( gameObject );
        }

        static void MarkDestroyed( GameObject gameObject )
        {
            gameObject.m_destroyed = true;
            s_objects.Remove( gameObject );
            foreach( Component component in gameObject.m_components )
                component.m_destroyed = true;
            foreach( Transform child in gameObject.transform.m_children )
                MarkDestroyed( child.gameObject );
        }

        /// <summary>
        /// Wakes the scripts of an object, and of its children, that are active in the scene and have
        /// not woken yet.
        /// </summary>
        internal static void Wake( GameObject gameObject )
        {
            if( s_suspendWake > 0 || !gameObject.m_inScene || !gameObject.activeInHierarchy )
                return;

            WakeComponents( gameObject );
            foreach( Transform child in gameObject.transform.m_children.ToArray() )
                Wake( child.gameObject );
        }

        static void WakeComponents( GameObject gameObject )
        {
            foreach( Component component in gameObject.m_components.ToArray() )
            {
                if( gameObject.activeInHierarchy && !gameObject.m_destroyed && !component.m_awoken )
                {
                    component.m_awoken = true;
                    if( MainCamera == null && component is Camera )
                        MainCamera = (Camera)component;
                    Call( component, "Awake" );
                }
            }
        }

        internal static GameObject Instantiate( GameObject original, Vector3 position, Quaternion rotation )
        {
            ++s_suspendWake;
            GameObject copy = Copy( original, null );
            --s_suspendWake;

            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Wake( copy );
            return copy;
        }

        /// <summary>
        /// Copies an object, its children and every field of its components below Component.
        /// </summary>
        static GameObject Copy( GameObject original, Transform parent )
        {
            GameObject copy = new GameObject( original.name );
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.rotation = original.transform.rotation;
            copy.SetActive( original.activeSelf );

            foreach( Component component in original.m_components )
            {
                Component clone = (Component)Activator.CreateInstance( component.GetType() );
                for( Type type = component.GetType(); type != typeof( Component ); type = type.BaseType )
                {
                    foreach( FieldInfo field in type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
                        field.SetValue( clone, field.GetValue( component ) );
                }
                clone.m_gameObject = copy;
                copy.m_components.Add( clone );
            }

            foreach( Transform child in original.transform.m_children )
                Copy( child.gameObject, copy.transform );

            return copy;
        }

        /// <summary>
        /// The scripts that get frame messages: awoken, enabled, on active objects.
        /// </summary>
        static List<Behaviour> Behaviours()
        {
            List<Behaviour> behaviours = new List<Behaviour>();
            foreach( GameObject gameObject in s_objects )
            {
                if( gameObject.activeInHierarchy )
                {
                    foreach( Component component in gameObject.m_components )
                    {
                        if( component is MonoBehaviour && component.m_awoken )
                            behaviours.Add( (Behaviour)component );
                    }
                }
            }

            return behaviours;
        }

        internal static void Call( Component component, string methodName )
        {
            if( component.m_destroyed || ( component is Behaviour && !( (Behaviour)component ).enabled && methodName != "Awake" ) )
                return;
            if( !component.m_gameObject.activeInHierarchy && methodName != "Awake" )
                return;

            Type componentType = component.GetType();
            string key = componentType.FullName + "." + methodName;
            MethodInfo method;
            if( !s_methods.TryGetValue( key, out method ) )
            {
                for( Type type = componentType; method == null && type != null; type = type.BaseType )
                    method = type.GetMethod( methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null );
                s_methods[key] = method;
            }

            if( method == null )
                return;

            try
            {
                method.Invoke( component, null );
            }
            catch( TargetInvocationException exception )
            {
                ExceptionDispatchInfo.Capture( exception.InnerException ).Throw();
            }
        }
    }

    public static class Application
    {
        static string s_persistentDataPath;

        public static void LoadLevel( string name )
        {
            Engine.RequestScene( name );
        }

        public static void OpenURL( string url )
        {
            Console.WriteLine( "open URL " + url );
        }

        /// <summary>
        /// The save folder: by default Stargazing under the user's local application data
        /// (~/.local/share/Stargazing); the start may set another.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if( s_persistentDataPath == null )
                    s_persistentDataPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create ), "Stargazing" );
                Directory.CreateDirectory( s_persistentDataPath );
                return s_persistentDataPath;
            }
            set { s_persistentDataPath = value; }
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    /// <summary>
    /// The start sets the mouse; the axes are how far it moved since the last frame.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static Touch[] touches = new Touch[0];

        static bool[] s_mouseButtons = new bool[3];
        static Vector3 s_lastMousePosition;

        public static int touchCount { get { return touches.Length; } }

        public static bool GetMouseButton( int button )
        {
            return s_mouseButtons[button];
        }

        public static float GetAxis( string axisName )
        {
            Vector3 move = mousePosition - s_lastMousePosition;
            return axisName == "Mouse X" ? move.x : axisName == "Mouse Y" ? move.y : 0.0f;
        }

        /// <summary>
        /// For the start: where the mouse is and which buttons are held for the next frame.
        /// </summary>
        public static void SetMouse( Vector3 position, bool leftButton, bool rightButton )
        {
            mousePosition = position;
            s_mouseButtons[0] = leftButton;
            s_mouseButtons[1] = rightButton;
        }

        internal static void EndFrame()
        {
            s_lastMousePosition = mousePosition;
        }
    }

    public static class Debug
    {
        public static void Log( object message )
        {
            Console.WriteLine( message );
        }

        public static void LogError( object message )
        {
            Console.WriteLine( "error: " + message );
        }
    }

    public static class Random
    {
        static System.Random s_random = new System.Random();

        public static float Range( float min, float max )
        {
            return min + (float)s_random.NextDouble() * ( max - min );
        }
    }

    public static class Mathf
    {
        public static float Max( float a, float b )
        {
            return Math.Max( a, b );
        }

        public static float Min( float a, float b )
        {
            return Math.Min( a, b );
        }
    }
}
