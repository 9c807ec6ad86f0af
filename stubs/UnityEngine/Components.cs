// Stand-in for the Unity engine (UnityEngine): renderers, animator, audio, particles, camera, canvas,
// input, UI and event system. They keep their state; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class Texture2D : Object
    {
        /// <summary>
        /// Width and height are ignored; in Unity the texture is made at that size and reports it.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// All arguments are ignored and the sprite is empty, while Unity builds it from the given
        /// region of the texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(); }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, never null; Unity returns null for a shader it can't
        /// find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
    }

    public class Renderer : Behaviour
    {
        [SerializeField] Material rendererMaterial;
        [SerializeField] string sortingLayer = "Default";
        /// <summary>
        /// Here material is the very object sharedMaterial holds, made from a default shader when
        /// none is set; in Unity, reading material gives the renderer its own copy of the shared
        /// material.
        /// </summary>
        public Material material { get { return rendererMaterial ?? (rendererMaterial = new Material(Shader.Find("Sprites/Default"))); } set { rendererMaterial = value; } }
        public Material sharedMaterial { get { return rendererMaterial; } set { rendererMaterial = value; } }
        public string sortingLayerName { get { return sortingLayer; } set { sortingLayer = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite rendererSprite;
        [SerializeField] Color spriteColor = Color.white;
        [SerializeField] bool flipSpriteX;
        public Sprite sprite { get { return rendererSprite; } set { rendererSprite = value; } }
        public Color color { get { return spriteColor; } set { spriteColor = value; } }
        public bool flipX { get { return flipSpriteX; } set { flipSpriteX = value; } }
    }

    /// <summary>
    /// Parameters and states; clip events that the scene declares run on time after their clip starts. A clip is
    /// named by a trigger ("attack"), a state given to Play, a bool change ("visible=false"), or "from>trigger"
    /// for a trigger set while the state named from is current. Each trigger or played state becomes the current
    /// state.
    /// </summary>
    public class Animator : Behaviour
    {
        [Serializable]
        internal sealed class ClipEvent
        {
            internal string clip; internal float time; internal string function; internal string child; internal bool active;
        }

        static readonly Dictionary<int, string> hashes = new Dictionary<int, string>();
        [SerializeField] List<ClipEvent> clipEvents = new List<ClipEvent>();
        readonly List<(ClipEvent clipEvent, float due)> pending = new List<(ClipEvent, float)>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly HashSet<string> triggers = new HashSet<string>();

        public string currentState { get; private set; } = "";

        /// <summary>Host call: a clip event that calls a method by name on this object, at a time after the clip starts.</summary>
        public void AddClipEvent(string clip, float time, string function) { clipEvents.Add(new ClipEvent { clip = clip, time = time, function = function }); }
        /// <summary>Host call: a clip key that switches a child object on or off.</summary>
        public void AddClipEvent(string clip, float time, string childPath, bool active) { clipEvents.Add(new ClipEvent { clip = clip, time = time, child = childPath, active = active }); }

        public static int StringToHash(string name)
        {
            int hash = unchecked((int)2166136261);
            foreach (char ch in name) hash = unchecked((hash ^ ch) * 16777619);
            hashes[hash] = name;
            return hash;
        }

        public void SetBool(string name, bool value)
        {
            bool changed = GetBool(name) != value || !parameters.ContainsKey(name);
            parameters[name] = value;
            if (changed) Begin(name + "=" + (value ? "true" : "false"));
        }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && v is bool b && b; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        /// <summary>
        /// A trigger stays set from here on, as nothing removes it; Unity clears a trigger once a
        /// transition uses it.
        /// </summary>
        public void SetTrigger(string name) { triggers.Add(name); Enter(name); }
        public bool IsTriggerSet(string name) { return triggers.Contains(name); }
        public void Play(string stateName) { Enter(stateName); }
        public void Play(int stateNameHash) { Play(hashes.TryGetValue(stateNameHash, out var n) ? n : stateNameHash.ToString()); }

        void Enter(string state)
        {
            Begin(currentState + ">" + state);
            currentState = state;
            Begin(state);
        }

        void Begin(string clip)
        {
            pending.RemoveAll(p => p.clipEvent.clip == clip);
            foreach (var e in clipEvents.Where(e => e.clip == clip)) pending.Add((e, Time.time + e.time));
        }

        internal override void OnActivated() { pending.Clear(); }

        internal static void RunEvents()
        {
            foreach (var animator in Object.FindObjectsOfType<Animator>())
            {
                foreach (var p in animator.pending.OrderBy(p => p.due).ToList())
                {
                    if (Time.time < p.due - 1e-5f || !animator || !animator.enabled || !animator.gameObject.activeInHierarchy) continue;
                    animator.pending.Remove(p);
                    if (p.clipEvent.function != null) animator.gameObject.SendMessage(p.clipEvent.function);
                    else animator.transform.Find(p.clipEvent.child)?.gameObject.SetActive(p.clipEvent.active);
                }
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip sourceClip;
        [SerializeField] float sourceVolume = 1f;
        [SerializeField] bool sourceLoop;
        bool playing;
        float startedAt;

        public AudioClip clip { get { return sourceClip; } set { sourceClip = value; } }
        public float volume { get { return sourceVolume; } set { sourceVolume = Mathf.Clamp01(value); } }
        public bool loop { get { return sourceLoop; } set { sourceLoop = value; } }
        /// <summary>
        /// lastOneShot has no Unity counterpart; PlayOneShot only records its clip here, ignores
        /// the volume scale and leaves isPlaying unchanged.
        /// </summary>
        public AudioClip lastOneShot { get; private set; }
        public bool isPlaying { get { return playing && clip != null && (loop || Time.unscaledTime < startedAt + clip.length); } }
        public void Play() { playing = true; startedAt = Time.unscaledTime; }
        public void Stop() { playing = false; }
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) { lastOneShot = oneShot; }
    }

    /// <summary>Alive for its duration after it is spawned (activated) or played.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] float systemDuration = 1f;
        [SerializeField] bool emission = true;
        float startedAt;
        bool playing;

        public float duration { get { return systemDuration; } set { systemDuration = value; } }
        public bool enableEmission { get { return emission; } set { emission = value; } }
        public void Play() { playing = true; startedAt = Time.time; }
        public bool IsAlive(bool withChildren = true)
        {
            bool alive = playing && Time.time < startedAt + duration;
            // Only time since Play counts: looping, particles still alive past the duration and
            // enableEmission play no part, unlike Unity, where IsAlive stays true while the system
            // emits or has live particles.
            return alive || (withChildren && GetComponentsInChildren<ParticleSystem>().Any(p => p != this && p.IsAlive(false)));
        }
        /// <summary>
        /// Every activation restarts it, as if Unity's Play On Awake were always on.
        /// </summary>
        internal override void OnActivated() { Play(); }
    }

    /// <summary>
    /// No members: none of Unity's camera settings or projection is present.
    /// </summary>
    public class Camera : Behaviour
    {
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Component
    {
        [SerializeField] float groupAlpha = 1f;
        [SerializeField] bool groupInteractable = true;
        [SerializeField] bool groupBlocksRaycasts = true;
        public float alpha { get { return groupAlpha; } set { groupAlpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return groupInteractable; } set { groupInteractable = value; } }
        public bool blocksRaycasts { get { return groupBlocksRaycasts; } set { groupBlocksRaycasts = value; } }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>A keyboard whose held keys the host sets before each frame; axes and buttons as Unity's default input settings.</summary>
    public static class Input
    {
        static HashSet<KeyCode> requested = new HashSet<KeyCode>(), current = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();
        /// <summary>
        /// Nothing fills this list in this stub, so touchCount is always zero and no touch is ever
        /// reported, as on a device without a touchscreen.
        /// </summary>
        static readonly List<Touch> touchList = new List<Touch>();

        internal static void SetKeys(IEnumerable<KeyCode> keys) { requested = new HashSet<KeyCode>(keys); }
        internal static void BeginFrame() { previous = current; current = new HashSet<KeyCode>(requested); }

        public static bool GetKey(KeyCode key) { return current.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return current.Contains(key) && !previous.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !current.Contains(key) && previous.Contains(key); }

        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1 : 0);
                case "Vertical": return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1 : 0);
            }
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        /// <summary>
        /// Only these two buttons exist here, so other names from Unity's default input settings,
        /// such as Fire1, throw in this stub, while Unity answers them with a value.
        /// </summary>
        static KeyCode[] Button(string buttonName)
        {
            switch (buttonName)
            {
                case "Jump": return new[] { KeyCode.Space };
                case "Fire3": return new[] { KeyCode.LeftShift, KeyCode.Mouse2 };
            }
            throw new ArgumentException("Input Button " + buttonName + " is not setup.");
        }
        public static bool GetButtonDown(string buttonName) { return Button(buttonName).Any(GetKeyDown); }
        public static bool GetButtonUp(string buttonName) { return Button(buttonName).Any(GetKeyUp); }

        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int index) { return touchList[index]; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite imageSprite;
        public Sprite sprite { get { return imageSprite; } set { imageSprite = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string content = "";
        public string text { get { return content; } set { content = value; } }
    }

    public class Slider : Behaviour
    {
        [SerializeField] float max = 1f;
        [SerializeField] float current;
        public float maxValue { get { return max; } set { max = value; this.value = current; } }
        public float value { get { return current; } set { current = Mathf.Clamp(value, 0f, max); } }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        internal override void OnActivated() { current = this; }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (currentSelectedGameObject == selected) return;
            currentSelectedGameObject = selected;
            if (selected == null) return;
            // The previously selected object gets no deselect call, while Unity's event system
            // sends one.
            foreach (var handler in selected.GetComponents<ISelectHandler>()) handler.OnSelect(new BaseEventData(this));
        }
    }
}
