// Stand-in for the Unity engine: materials, textures, animation, audio and physics kept as values.
// Nothing is rendered, animated, played or simulated; the scripts read back what they set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width, height;
        public override string ToString() { return name + " " + width + "x" + height; }

        /// <summary>A PNG's size comes from its header (IHDR); any other bytes give no texture.</summary>
        internal static Texture2D FromPng(string name, byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return null;
            int w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            int h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return new Texture2D(w, h) { name = name };
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
        public override string ToString() { return name; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        public Material(string name = "Material") { this.name = name; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public void SetTexture(string property, Texture t) { textures[property] = t; }
        public Texture GetTexture(string property) { textures.TryGetValue(property, out Texture t); return t; }
        public void SetTextureOffset(string property, Vector2 v) { offsets[property] = v; }
        public Vector2 GetTextureOffset(string property) { offsets.TryGetValue(property, out Vector2 v); return v; }
        public void SetTextureScale(string property, Vector2 v) { scales[property] = v; }
        public Vector2 GetTextureScale(string property) { return scales.TryGetValue(property, out Vector2 v) ? v : Vector2.one; }

        public override string ToString()
        {
            string text = name;
            foreach (string p in textures.Keys.Union(offsets.Keys).Union(scales.Keys))
                text += " " + p + "=" + GetTexture(p)?.name + " offset" + GetTextureOffset(p) + " scale" + GetTextureScale(p);
            return text;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = new Material[0];
        /// <summary>
        /// Gives the shared array entry itself, while Unity's material getter first makes a copy
        /// for this renderer.
        /// </summary>
        public Material material { get { return materials[0]; } set { materials[0] = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public string lastTrigger, playing;
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public void SetTrigger(string name) { lastTrigger = name; }
        public void Play(string stateName, int layer = -1, float normalizedTime = 0) { playing = stateName; }
    }

    public class AnimationClip : Object
    {
        public AnimationClip(string name) { this.name = name; }
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        public AnimationClip clip;
        public int playCount;
        public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; }
        public AnimationClip GetClip(string name) { clips.TryGetValue(name, out AnimationClip c); return c; }
        /// <summary>
        /// Always returns true and only counts the call, while Unity returns false when there is no
        /// default clip to play.
        /// </summary>
        public bool Play() { playCount++; return true; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public AudioClip lastPlayed;
        public void Play() { PlayOneShot(clip); }

        /// <summary>Prints the clip with the volume and pitch the source has when the frame's sound is mixed (the next frame).</summary>
        public void PlayOneShot(AudioClip clip)
        {
            lastPlayed = clip;
            Engine.Post(() => Console.WriteLine(FormattableString.Invariant($"[Audio] {clip.name} volume {volume} pitch {pitch}")));
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic, useGravity = true;
        public Vector3 velocity;
    }

    public class Camera : Behaviour { }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject { get; private set; }
        public ContactPoint[] contacts { get; private set; }
        public Collision(GameObject other, Vector3 point)
        {
            gameObject = other;
            contacts = new[] { new ContactPoint { point = point } };
        }
    }

    public static class Resources
    {
        /// <summary>Reads Resources/PATH.png beside the program as a texture.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            // Only a Texture2D request with a matching .png file gives a result; Unity loads any
            // asset type from its Resources folders.
            if (!File.Exists(file) || !typeof(T).IsAssignableFrom(typeof(Texture2D))) return null;
            return Texture.FromPng(path, File.ReadAllBytes(file)) as T;
        }
    }

    /// <summary>A real HTTP GET; the client honours the machine's proxy settings (HTTP_PROXY).</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> request;

        public WWW(string url)
        {
            this.url = url;
            request = client.GetByteArrayAsync(url);
        }

        public string url { get; private set; }
        public bool isDone { get { return request.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return request.IsFaulted ? request.Exception.InnerException.Message : null; } }
        public byte[] bytes { get { return request.IsCompletedSuccessfully ? request.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        /// <summary>As Unity does, bytes that are no image give an 8x8 question-mark texture.</summary>
        public Texture2D texture { get { return Texture.FromPng(url, bytes) ?? new Texture2D(8, 8) { name = "?" }; } }
        /// <summary>The download holds nothing that outlives it here.</summary>
        public void Dispose() { }
    }
}
