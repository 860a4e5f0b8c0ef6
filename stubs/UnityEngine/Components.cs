// Stand-in for Unity's built-in assets and components (textures, sprites, audio, renderers,
// cameras, canvas groups, particles, animators, GUI): they hold their values and draw nothing.
// Also the SceneManagement API, which asks the host's scene table (Engine.SceneTable).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5, RGBA32 = 4, RGB24 = 3 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public int width { get; protected set; } = 1;
        public int height { get; protected set; } = 1;
        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        readonly Dictionary<(int, int), Color> _pixels = new Dictionary<(int, int), Color>();
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public void SetPixel(int x, int y, Color c) => _pixels[(x, y)] = c;
        public Color GetPixel(int x, int y) => _pixels.TryGetValue((x, y), out var c) ? c : Color.clear;
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Rect rect { get; set; } = new Rect(0, 0, 100, 100);
        public Texture2D texture { get; set; }
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / 100, rect.height / 100, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; } = "";
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public class AudioClip : Object { public float length { get; set; } = 1f; }
    public class Font : Object { }
    public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        public Material() { }
        public Material(Material source) { }
        public Material(Shader shader) { }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public void SetTextureOffset(string name, Vector2 offset) => _offsets[name] = offset;
        public Vector2 GetTextureOffset(string name) => _offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public void SetFloat(string name, float value) { }
        public void SetColor(string name, Color value) { }
    }

    public class Mesh : Object
    {
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] vertices { get; set; } = new Vector3[0];
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public Material material { get; set; } = new Material();
        public Material sharedMaterial { get => material; set => material = value; }
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
        public bool isVisible => enabled && gameObject.activeInHierarchy;
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public SpriteDrawMode drawMode { get; set; }
    }

    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }
    public class LineRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh mesh { get; set; } = new Mesh(); public Mesh sharedMesh { get => mesh; set => mesh = value; } }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1;
        public Font font { get; set; }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float aspect => (float)Screen.width / Screen.height;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }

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
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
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
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        public void Play() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) { }
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
    }

    public class AudioListener : Behaviour { public static float volume { get; set; } = 1; public static bool pause { get; set; } }

    public class ParticleSystem : Component
    {
        bool _playing;
        public bool isPlaying => _playing;
        public bool isStopped => !_playing;
        public void Play() => _playing = true;
        public void Play(bool withChildren) => _playing = true;
        public void Stop() => _playing = false;
        public void Stop(bool withChildren) => _playing = false;
        public void Clear() { }
        public bool IsAlive() => false;
        public bool IsAlive(bool withChildren) => false;
        public void Simulate(float t) { }
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public struct AnimatorStateInfo
    {
        internal string _name;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => _name == name;
    }

    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _params = new Dictionary<string, object>();
        public AnimatorUpdateMode updateMode { get; set; }
        public float speed { get; set; } = 1;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public List<string> Triggers { get; } = new List<string>();
        public void SetTrigger(string name) => Triggers.Add(name);
        public void ResetTrigger(string name) => Triggers.Remove(name);
        public void SetBool(string name, bool v) => _params[name] = v;
        public bool GetBool(string name) => _params.TryGetValue(name, out var v) && (bool)v;
        public void SetInteger(string name, int v) => _params[name] = v;
        public void SetFloat(string name, float v) => _params[name] = v;
        readonly List<StateMachineBehaviour> _behaviours = new List<StateMachineBehaviour>();

        /// <summary>Enters the state at once (there is no controller to blend with).</summary>
        public void Play(string state, int layer = -1, float t = 0)
        {
            Triggers.Add(state);
            var info = GetCurrentAnimatorStateInfo(0);
            foreach (var b in _behaviours.ToList()) b.OnStateEnter(this, info, 0);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { _name = Triggers.LastOrDefault(), normalizedTime = 1f };

        /// <summary>The state machine behaviour of that type, made on first use.</summary>
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            var b = _behaviours.OfType<T>().FirstOrDefault();
            if (b == null) _behaviours.Add(b = ScriptableObject.CreateInstance<T>());
            return b;
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string name) => Array.IndexOf(Names, name);
        public static string LayerToName(int layer) => layer >= 0 && layer < Names.Length ? Names[layer] : "";
        public static int GetMask(params string[] names) => names.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (m, i) => m | (1 << i));
    }

    public static class Resources
    {
        /// <summary>Assets by path; the host or a test registers them.</summary>
        public static Dictionary<string, Object> Registry { get; } = new Dictionary<string, Object>();
        public static T Load<T>(string path) where T : Object => Registry.TryGetValue(path, out var o) ? o as T : null;
        public static Object Load(string path) => Load<Object>(path);
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; }
        public static int depth { get; set; }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static bool Button(Rect position, string text) => false;
        public static bool Button(Rect position, string text, GUIStyle style) => false;
        public static void Box(Rect position, string text) { }
    }

    public class GUIStyleState { public Color textColor { get; set; } public Texture2D background { get; set; } }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivot) { }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "device-0001";
        public static string deviceModel => "StandIn";
        public static string operatingSystem => "Android OS";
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
        public int buildIndex => -1;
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
        public static Scene GetActiveScene() => new Scene(Engine.ActiveScene);
        public static bool SetActiveScene(Scene scene) { if (!scene.IsValid()) return false; Engine.ActiveScene = scene._data; return true; }
        public static Scene GetSceneAt(int index) => new Scene(Engine.Scenes[index]);
        public static Scene GetSceneByName(string name) => new Scene(Engine.Scenes.FirstOrDefault(s => s.Name == name));

        internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);
    }
}
