// Stand-in for Unity's built-in assets and components (textures, sprites, audio, renderers,
// cameras, canvas groups, particles, GUI): they hold their values and draw nothing; a GUI button
// is pressed by the finger, a particle system lives for its duration, an animator plays the
// controller handed to it (named states, transitions).
// Also the SceneManagement API, which asks the host's scene table (Engine.SceneTable).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5, RGBA32 = 4, RGB24 = 3 }

    public class Texture : Object
    {
        public int width { get; protected set; } = 1;
        public int height { get; protected set; } = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// Format and mipChain are ignored here; Unity creates the texture in that format, with
        /// mipmaps if asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>
        /// SetPixel and Apply do nothing in this stub, so no pixels are kept; in Unity, SetPixel
        /// writes the color into the texture's pixel data and Apply uploads it.
        /// </summary>
        public void SetPixel(int x, int y, Color c) { }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Rect rect { get; set; } = new Rect(0, 0, 100, 100);
        /// <summary>
        /// These bounds sit at the origin and assume 100 pixels per unit, so a 100 by 100 rect
        /// gives a 1 by 1 box; Unity uses the sprite's own pixels-per-unit and pivot.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / 100, rect.height / 100, 0));
    }

    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; } = "";
        /// <summary>
        /// Here bytes re-encodes text as UTF-8; Unity returns the asset file's raw bytes.
        /// </summary>
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public class AudioClip : Object { public float length { get; set; } = 1f; }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        public Material() { }
        public Color color { get; set; } = Color.white;
        public void SetTextureOffset(string name, Vector2 offset) => _offsets[name] = offset;
        public Vector2 GetTextureOffset(string name) => _offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
    }

    public class Mesh : Object
    {
        public Vector2[] uv { get; set; } = new Vector2[0];
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public Material material { get; set; } = new Material();
        /// <summary>
        /// These bounds are the transform's position and lossy scale, not the drawn mesh or sprite
        /// that Unity measures.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh mesh { get; set; } = new Mesh(); }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Unity's main is the first enabled camera tagged MainCamera; this stub does not check
        /// that the camera is enabled.
        /// </summary>
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
        public float orthographicSize { get; set; } = 5f;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// This mapping is always orthographic and ignores the camera's rotation, unlike Unity.
        /// With orthographicSize 5 on a 1920 by 1080 screen, the view is 10 high and about 17.8
        /// wide, and the screen center maps to the camera's x and y.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var h = orthographicSize * 2;
            var w = h * aspect;
            var c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * w, c.y + (p.y / Screen.height - 0.5f) * h, p.z + c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var h = orthographicSize * 2;
            var w = h * aspect;
            var c = transform.position;
            return new Vector3(((p.x - c.x) / w + 0.5f) * Screen.width, ((p.y - c.y) / h + 0.5f) * Screen.height, p.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));
        /// <summary>
        /// The ray always points along world forward, whatever the camera's rotation; Unity builds
        /// it from the camera's orientation.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(p), Vector3.forward);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Here isPlaying stays true until Stop or Pause; in Unity, a non-looping source stops by
        /// itself when its clip ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
    }

    /// <summary>Plays for its duration (seconds of game time) from each Play, then is dead.</summary>
    public class ParticleSystem : Component
    {
        bool _playing;
        float _startedAt;
        public float duration { get; set; } = 1f;
        public bool isPlaying => _playing && Time.time - _startedAt < duration;
        public void Play() { _playing = true; _startedAt = Time.time; }
        public void Play(bool withChildren) => Play();
        public void Stop() => _playing = false;
        public void Stop(bool withChildren) => _playing = false;
        public bool IsAlive() => isPlaying;
        public bool IsAlive(bool withChildren) => isPlaying;
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public struct AnimatorStateInfo
    {
        internal string _name;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => _name == name;
    }

    /// <summary>
    /// What an Animator plays, in place of an animator controller asset: named states, each a set
    /// length, the first one the entry; and transitions from a state once a parameter holds (a
    /// trigger, or a bool of the given value), at the state's end, or both. The host's scene table
    /// or a test builds it.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<(string Name, float Length)> _states = new List<(string, float)>();
        internal readonly List<(string From, string To, string Parameter, bool Value, bool AtEnd)> _transitions = new List<(string, string, string, bool, bool)>();

        public RuntimeAnimatorController State(string name, float length)
        {
            _states.Add((name, length));
            return this;
        }

        public RuntimeAnimatorController Transition(string from, string to, string parameter = null, bool value = true, bool atEnd = false)
        {
            _transitions.Add((from, to, parameter, value, atEnd));
            return this;
        }
    }

    /// <summary>
    /// Plays its controller after each frame's Update: it enters the entry state when it starts or
    /// comes back from being inactive, raises its behaviours' OnStateUpdate with the state's
    /// normalizedTime (which goes on past 1 while the state lasts), then takes the first transition
    /// whose condition holds (using up its trigger) and raises OnStateEnter. Without a controller it
    /// stays in no state.
    /// </summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        readonly HashSet<string> _triggers = new HashSet<string>();
        readonly List<StateMachineBehaviour> _behaviours = new List<StateMachineBehaviour>();
        (string Name, float Length) _state;
        float _time;
        int _tickedFrame = -1;

        public AnimatorUpdateMode updateMode { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public void SetTrigger(string name) => _triggers.Add(name);
        public void SetBool(string name, bool v) => _bools[name] = v;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
            => new AnimatorStateInfo { _name = _state.Name, normalizedTime = _state.Length > 0 ? _time / _state.Length : 1f };

        /// <summary>The state machine behaviour of that type, made on first use.</summary>
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            var b = _behaviours.OfType<T>().FirstOrDefault();
            if (b == null) _behaviours.Add(b = ScriptableObject.CreateInstance<T>());
            return b;
        }

        static readonly List<Animator> _animators = new List<Animator>();

        public Animator() => _animators.Add(this);
        internal override void OnRemoved() => _animators.Remove(this);

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            Engine.Resetting += _animators.Clear;
            Engine.AfterUpdate += () =>
            {
                foreach (var animator in _animators.Where(x => x.runtimeAnimatorController != null && x.isActiveAndEnabled).ToList()) animator.Tick();
            };
        }

        void Tick()
        {
            var controller = runtimeAnimatorController;
            if (controller._states.Count == 0) return;
            var resumed = _tickedFrame == Engine.FrameCount - 1 && _state.Name != null;
            _tickedFrame = Engine.FrameCount;
            if (!resumed)
            {
                Enter(controller._states[0]);
                return;
            }
            _time += updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            var info = GetCurrentAnimatorStateInfo(0);
            foreach (var b in _behaviours.ToList()) b.OnStateUpdate(this, info, 0);
            foreach (var t in controller._transitions.Where(x => x.From == _state.Name))
            {
                var held = t.Parameter == null || (_bools.TryGetValue(t.Parameter, out var v) ? v : _triggers.Contains(t.Parameter)) == t.Value;
                if (!held || (t.AtEnd && info.normalizedTime < 1f)) continue;
                if (t.Parameter != null) _triggers.Remove(t.Parameter);
                Enter(controller._states.First(x => x.Name == t.To));
                return;
            }
        }

        void Enter((string Name, float Length) state)
        {
            _state = state;
            _time = 0;
            var info = GetCurrentAnimatorStateInfo(0);
            foreach (var b in _behaviours.ToList()) b.OnStateEnter(this, info, 0);
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "vsPlayer", "Hidden", "vsDefault", "Gimmick", "Zone" };
        public static int NameToLayer(string name) => Array.IndexOf(Names, name);
        public static string LayerToName(int layer) => layer >= 0 && layer < Names.Length ? Names[layer] : "";
    }

    public static class Resources
    {
        /// <summary>Assets by path; the host or a test registers them.</summary>
        public static Dictionary<string, Object> Registry { get; } = new Dictionary<string, Object>();
        public static T Load<T>(string path) where T : Object => Registry.TryGetValue(path, out var o) ? o as T : null;
        public static Object Load(string path) => Load<Object>(path);
    }

    /// <summary>
    /// IMGUI: draws nothing; a Button is pressed in the frame the finger lifts inside its rect
    /// (GUI space: y from the top, scaled by GUIUtility.ScaleAroundPivot until matrix is set).
    /// </summary>
    public static class GUI
    {
        static Matrix4x4 _matrix;
        internal static Vector2 _scale = Vector2.one, _pivot;
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get => _matrix; set { _matrix = value; _scale = Vector2.one; } }
        public static int depth { get; set; }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static bool Button(Rect position, string text) => Button(position, text, null);

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            if (!Input.GetMouseButtonUp(0)) return false;
            var p = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            return position.Contains(new Vector2(_pivot.x + (p.x - _pivot.x) / _scale.x, _pivot.y + (p.y - _pivot.y) / _scale.y));
        }
    }

    public class GUIStyleState { public Color textColor { get; set; } public Texture2D background { get; set; } }

    public class GUIStyle
    {
        public GUIStyle() { }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivot)
        {
            GUI._scale = new Vector2(GUI._scale.x * scale.x, GUI._scale.y * scale.y);
            GUI._pivot = pivot;
        }
    }

}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly Engine.SceneData _data;
        internal Scene(Engine.SceneData data) { _data = data; }
        public string name => _data?.Name;
        public bool isLoaded => _data != null && _data.Loaded;
        public int handle => _data?.Handle ?? 0;
        public bool IsValid() => _data != null;
        public GameObject[] GetRootGameObjects() => _data == null ? new GameObject[0] : Engine.Roots(_data).ToArray();
        public static bool operator ==(Scene a, Scene b) => a._data == b._data;
        public static bool operator !=(Scene a, Scene b) => a._data != b._data;
        public override bool Equals(object o) => o is Scene s && s._data == _data;
        public override int GetHashCode() => _data?.Handle ?? 0;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        public static int sceneCount => Engine.Scenes.Count;
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.LoadScene(sceneName, mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.LoadScene(sceneName, mode);
        public static AsyncOperation UnloadSceneAsync(string sceneName) => Engine.UnloadScene(sceneName);
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Engine.UnloadScene(scene.name);
        public static Scene GetSceneByName(string name) => new Scene(Engine.Scenes.FirstOrDefault(s => s.Name == name));

        internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);
    }
}
