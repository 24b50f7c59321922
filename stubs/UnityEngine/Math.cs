// Stand-in for the Unity engine, which can't be had here: the value types the game's scripts use.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2( float x, float y )
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude { get { return (float)Math.Sqrt( x * x + y * y ); } }

        public static float Distance( Vector2 a, Vector2 b )
        {
            return ( a - b ).magnitude;
        }

        public static Vector2 operator +( Vector2 a, Vector2 b ) { return new Vector2( a.x + b.x, a.y + b.y ); }
        public static Vector2 operator -( Vector2 a, Vector2 b ) { return new Vector2( a.x - b.x, a.y - b.y ); }
        public static implicit operator Vector3( Vector2 v ) { return new Vector3( v.x, v.y, 0.0f ); }
        public static implicit operator Vector2( Vector3 v ) { return new Vector2( v.x, v.y ); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3( float x, float y, float z )
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public void Scale( Vector3 scale )
        {
            x *= scale.x;
            y *= scale.y;
            z *= scale.z;
        }

        public static Vector3 operator +( Vector3 a, Vector3 b ) { return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z ); }
        public static Vector3 operator -( Vector3 a, Vector3 b ) { return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z ); }
        public static Vector3 operator *( Vector3 a, float d ) { return new Vector3( a.x * d, a.y * d, a.z * d ); }
    }

    public struct Quaternion
    {
        /// <summary>
        /// Only w is held here, where Unity's Quaternion also has x, y and z; identity sets w to 1,
        /// as Unity's identity does.
        /// </summary>
        public float w;

        public static Quaternion identity { get { return new Quaternion { w = 1.0f }; } }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color( float r, float g, float b, float a = 1.0f )
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color Lerp( Color a, Color b, float t )
        {
            t = Math.Clamp( t, 0.0f, 1.0f );
            return new Color( a.r + ( b.r - a.r ) * t, a.g + ( b.g - a.g ) * t, a.b + ( b.b - a.b ) * t, a.a + ( b.a - a.a ) * t );
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect( float x, float y, float width, float height )
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 center { get { return new Vector2( x + width * 0.5f, y + height * 0.5f ); } }

        public static bool operator ==( Rect a, Rect b ) { return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height; }
        public static bool operator !=( Rect a, Rect b ) { return !( a == b ); }
        public override bool Equals( object other ) { return other is Rect && this == (Rect)other; }
        public override int GetHashCode() { return HashCode.Combine( x, y, width, height ); }
    }
}
