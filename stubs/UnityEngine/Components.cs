// Stand-in for Unity's built-in components and assets: Animator (named states whose normalizedTime
// grows one per second), AudioSource and ParticleSystem (play/stop state), Camera, colliders,
// renderers, and the asset types Sprite, Font, AudioClip, Material, Texture. Nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// <summary>The state the animator enters when its object is enabled (set by the scene).</summary>
        public string entryState = "Idle";
        public float speed = 1f;
        string state = "Idle";
        float stateTime;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        void OnEnable() { Play(entryState); }
        void Update() { stateTime += Time.deltaTime * speed; }

        /// <summary>Moves to the state named like the trigger ("Base Layer.&lt;trigger&gt;") at time 0.</summary>
        public void SetTrigger(string trigger) { Play(trigger); }
        public void ResetTrigger(string trigger) { }
        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName.StartsWith("Base Layer.") ? stateName.Substring("Base Layer.".Length) : stateName;
            stateTime = normalizedTime;
        }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) ? (int)v : 0; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) ? (float)v : 0f; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo(state, stateTime); }

        /// <summary>A stable 32-bit FNV-1a hash of the text.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return (int)h;
            }
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        public AnimatorStateInfo(string state, float normalizedTime) { this.state = state; this.normalizedTime = normalizedTime; }
        public float normalizedTime { get; }
        public int nameHash { get { return fullPathHash; } }
        public int fullPathHash { get { return Animator.StringToHash("Base Layer." + state); } }
        public int shortNameHash { get { return Animator.StringToHash(state ?? ""); } }
        public float length { get { return 1f; } }
        public bool IsName(string name) { return name == state || name == "Base Layer." + state; }
    }

    public class AudioClip : Object
    {
        /// <summary>Seconds; 0 means it plays until stopped.</summary>
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute, playOnAwake = true;
        public float volume = 1f, pitch = 1f, time;
        bool playing;

        public bool isPlaying { get { return playing && live; } }
        public void Play() { playing = true; time = 0; }
        public void Stop() { playing = false; time = 0; }
        public void Pause() { playing = false; }
        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        public void PlayOneShot(AudioClip oneShot) { }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
        void Update()
        {
            if (!playing || clip == null || clip.length <= 0) return;
            time += Time.deltaTime;
            if (time >= clip.length) { if (loop) time -= clip.length; else Stop(); }
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>A looping system plays until stopped; otherwise it ends after duration seconds.</summary>
        public bool loop = true;
        public float duration = 5f;
        float playedFor;
        bool playing;

        public bool isPlaying { get { return playing; } }
        public bool isStopped { get { return !playing; } }
        public int particleCount { get { return playing ? 1 : 0; } }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { playing = true; playedFor = 0; }
        public void Stop() { playing = false; }
        public void Stop(bool withChildren) { playing = false; }
        public void Pause() { playing = false; }
        public void Clear() { playedFor = 0; }
        public void Clear(bool withChildren) { Clear(); }
        void Update()
        {
            if (!playing || loop) return;
            playedFor += Time.deltaTime;
            if (playedFor >= duration) playing = false;
        }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        /// <summary>Half the screen height in world units.</summary>
        public float orthographicSize = 1f;
        public float depth;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.CompareTag("MainCamera")) return c;
                return FindObjectOfType<Camera>();
            }
        }

        /// <summary>Orthographic mapping: the screen centre is the camera's position.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) / unit + Screen.width / 2f, (w.y - c.y) / unit + Screen.height / 2f, w.z);
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material material { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public class Sprite : Object { }
    public class Font : Object { }
    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
    }
    public class Texture : Object
    {
        public int width, height;
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
}
