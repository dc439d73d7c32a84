/*
 * Stand-in for the Unity engine, not the engine itself: its value types, materials, renderers,
 * audio and settings, with no drawing and no sound behind them.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }
    }

    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    /// <summary>
    /// Shader properties by name; an unset property reads as zero.
    /// </summary>
    public class Material : Object
    {
        /// <summary>
        /// Unity's Material has no parameterless constructor and needs a shader or another
        /// material; this one starts empty.
        /// </summary>
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Color GetColor(string property) { return colors.GetValueOrDefault(property); }
        public void SetColor(string property, Color value) { colors[property] = value; }
        public float GetFloat(string property) { return floats.GetValueOrDefault(property); }
        public void SetFloat(string property, float value) { floats[property] = value; }
        public Vector4 GetVector(string property) { return vectors.GetValueOrDefault(property); }
        public void SetVector(string property, Vector4 value) { vectors[property] = value; }
    }

    public class SpriteRenderer : Component
    {
        public Color color;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Camera : Component
    {
        public Color backgroundColor;

        public static Camera main
        {
            // Returns the first active camera in scene order, with no check of the MainCamera tag
            // that Unity's Camera.main requires.
            get { return FindObjectOfType<Camera>(); }
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        /// <summary>
        /// No sound device here: the clip set last is the one playing.
        /// </summary>
        public void Play()
        {
        }
    }

    public static class Application
    {
        public static int targetFrameRate;
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    /// <summary>
    /// Kept in memory only; Engine.Reset empties it.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key) { return ints.GetValueOrDefault(key); }
        public static void SetInt(string key, int value) { ints[key] = value; }
    }
}
