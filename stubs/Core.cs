// Stand-in for the Unity engine's transforms, application, device, logging, PlayerPrefs,
// Resources, JsonUtility, audio and small components. Written from what src/ calls; it is not
// Unity's code. Sounds, URLs and log lines go to the host, which prints them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal List<Transform> _children = new List<Transform>();
        [SerializeField] Vector3 _localPosition;
        [SerializeField] Vector3 _localScale = Vector3.one;

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Transform parent { get => _parent; set => SetParent(value); }

        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        /// <summary>
        /// This stub has no rotation, so only scale and position are applied; Unity's
        /// TransformPoint also applies rotation.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var d = p - position;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p == _parent) return;
            bool wasActive = gameObject.activeInHierarchy;
            var world = position;
            var scale = lossyScale;
            DetachFromParent();
            _parent = p;
            if (p != null) p._children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                var ps = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            if (wasActive != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !wasActive);
        }

        internal void DetachFromParent()
        {
            _parent?._children.Remove(this);
            _parent = null;
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t._children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 _sizeDelta = new Vector2(100, 100);
        [SerializeField] Vector2 _pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 _anchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }
        public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
        public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }

        /// <summary>Stretched anchors take their share of the parent's size, plus sizeDelta.</summary>
        internal Vector2 size
        {
            get
            {
                if (_anchorMin == _anchorMax || !(_parent is RectTransform p)) return _sizeDelta;
                var ps = p.size;
                return new Vector2(ps.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x, ps.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
            }
        }

        public Rect rect
        {
            get { var s = size; return new Rect(-_pivot.x * s.x, -_pivot.y * s.y, s.x, s.y); }
        }

        internal Rect worldRect
        {
            get
            {
                var r = rect;
                var min = TransformPoint(new Vector3(r.xMin, r.yMin));
                var max = TransformPoint(new Vector3(r.xMax, r.yMax));
                return new Rect(Math.Min(min.x, max.x), Math.Min(min.y, max.y), Math.Abs(max.x - min.x), Math.Abs(max.y - min.y));
            }
        }
    }

    public struct RaycastHit2D
    {
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// This stub always gives null, whereas Unity returns the enabled camera tagged MainCamera
        /// when there is one.
        /// </summary>
        public static Camera main => null;
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The stub ignores cam and tests the point against the world rect directly, whereas Unity
        /// projects the point through the camera when one is given.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            rect.worldRect.Contains(screenPoint);

        /// <summary>
        /// The stub ignores cam and always returns true, whereas Unity returns false when the point
        /// cannot be projected onto the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }

    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() => UI.LayoutGroup.RunAll();
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public sealed class LineRenderer : Behaviour
    {
        public int positionCount;
        [SerializeField] Vector3[] _positions = new Vector3[0];
        public void SetPositions(Vector3[] positions) { _positions = positions.ToArray(); }
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] float _duration = 1f;
        public MainModule main => new MainModule(this);
        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public float duration { get => _system._duration; set => _system._duration = value; }
        }
    }

    public class Texture2D : Object
    {
        /// <summary>
        /// The stub ignores the width and height and holds no pixels.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public sealed class Sprite : Object
    {
        /// <summary>
        /// The stub ignores the texture, rect and pivot, whereas Unity builds the sprite from them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public sealed class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        /// <summary>The mixer group the sound reaches the mixer through; at -80 dB it is muted.</summary>
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        /// <summary>
        /// In this stub isPlaying stays true after Play, whereas Unity's turns false once a
        /// non-looping clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }
        public void Play()
        {
            if (clip == null) return;
            isPlaying = true;
            Print();
        }

        internal bool muted => outputAudioMixerGroup != null
            && outputAudioMixerGroup.audioMixer.GetFloat(outputAudioMixerGroup.volumeParameter, out var volume) && volume <= -80f;

        internal void Print() => Debug.Log((loop ? "[music] " : "[sound] ") + clip.name + (muted ? " (muted)" : ""));
    }

    public sealed class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        /// <summary>Reads Resources/&lt;path&gt;.* beside the program as a TextAsset.</summary>
        public static Object Load(string path)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, path + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = path };
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English, French, German, Russian, Spanish }
    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Settable here so that a test can make the device unreachable.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>The folder the host keeps the saved data in.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");
        /// <summary>
        /// The stub returns a fixed value, whereas Unity reads the version and identifier from the
        /// player settings.
        /// </summary>
        public static string version => "1.0";
        public static string identifier => "com.example.wordbubbles";
        public static bool isPlaying => true;
        internal static bool quitRequested;
        /// <summary>
        /// The stub only sets a flag and logs, whereas Unity closes the player.
        /// </summary>
        public static void Quit() { quitRequested = true; Debug.Log("[quit]"); }
        /// <summary>
        /// The stub logs the URL, whereas Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("[open url] " + url);
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in device";
        public static string operatingSystem => Environment.OSVersion.ToString();
        /// <summary>
        /// The stub reports Linux whatever the real system is, and its device model is fixed.
        /// </summary>
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Linux;
    }

    public static class Handheld
    {
        /// <summary>
        /// The body is empty here, whereas on mobile Unity hides the activity indicator.
        /// </summary>
        public static void StopActivityIndicator() { }
    }

    public static class Debug
    {
        internal static List<string> errors = new List<string>();
        public static void Log(object message) => Engine.log(message?.ToString());
        public static void LogError(object message)
        {
            errors.Add(message?.ToString());
            Engine.log("[error] " + message);
        }
        public static void LogException(Exception e)
        {
            errors.Add(e.ToString());
            Engine.log("[exception] " + e);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                    _values = System.IO.File.Exists(File)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(File))
                        : new Dictionary<string, string>();
                return _values;
            }
        }

        /// <summary>
        /// The stub writes the file on every set, whereas Unity writes to disk on Save or on quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Values));
        }
    }

    /// <summary>Hands on to Newtonsoft.Json with Unity's rules: public and [SerializeField] fields only.</summary>
    public static class JsonUtility
    {
        sealed class FieldsOnly : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization) =>
                SerializationRules.SerializedFields(type).Select(f =>
                {
                    var p = CreateProperty(f, memberSerialization);
                    p.Readable = p.Writable = true;
                    return p;
                }).ToList();

            protected override JsonObjectContract CreateObjectContract(Type type)
            {
                var c = base.CreateObjectContract(type);
                if (type.GetConstructor(Type.EmptyTypes) == null) c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(type);
                return c;
            }
        }

        static JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, Settings);

        public static T FromJson<T>(string json)
        {
            var o = JsonConvert.DeserializeObject<T>(json, Settings);
            SerializationRules.FillNulls(o);
            return o;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
            SerializationRules.FillNulls(objectToOverwrite);
        }
    }
}

namespace UnityEngine.Audio
{
    public sealed class AudioMixer : Object
    {
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        /// <summary>Sets an exposed parameter; playing music whose group it mutes or unmutes says so.</summary>
        public bool SetFloat(string name, float value)
        {
            var music = Engine.objects.SelectMany(o => o.GetComponents<AudioSource>())
                .Where(s => s.isPlaying && s.loop && s.outputAudioMixerGroup?.audioMixer == this && s.outputAudioMixerGroup.volumeParameter == name)
                .Select(s => (source: s, wasMuted: s.muted)).ToList();
            _values[name] = value;
            foreach (var (source, wasMuted) in music)
                if (source.muted != wasMuted) source.Print();
            // The stub always returns true, whereas Unity returns false for a name that is not an
            // exposed parameter.
            return true;
        }

        /// <summary>
        /// In this stub a name reads as false until SetFloat has stored it, whereas Unity returns
        /// the current value of any exposed parameter.
        /// </summary>
        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);

        /// <summary>A group of this mixer whose volume is the exposed parameter volumeParameter (set up in the mixer asset in Unity).</summary>
        public AudioMixerGroup AddGroup(string name, string volumeParameter) =>
            new AudioMixerGroup { name = name, audioMixer = this, volumeParameter = volumeParameter };
    }

    public sealed class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
        internal string volumeParameter;
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class AnalyticsEvent
    {
        /// <summary>
        /// The stub only logs the event and always returns Ok; nothing is sent.
        /// </summary>
        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            var data = eventData == null ? "" : " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("[analytics] " + customEventName + data);
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// The stub ignores oldName, whereas Unity uses it to load data saved under a field's old
        /// name.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        static SceneLoad _pending;

        sealed class SceneLoad : AsyncOperation { internal string scene; }

        /// <summary>The start registers the code that builds each scene.</summary>
        public static void Register(string sceneName, Action build) => Builders[sceneName] = build;

        public static void LoadScene(string sceneName)
        {
            Engine.ClearScene();
            Engine.building = true;
            try { Builders[sceneName](); }
            finally { Engine.building = false; }
            Engine.AwakeAll();
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            _pending = new SceneLoad { scene = sceneName };
            return _pending;
        }

        /// <summary>Loading rises to 0.9, then waits for allowSceneActivation before switching.</summary>
        internal static void Tick()
        {
            var op = _pending;
            if (op == null) return;
            op.progress = Math.Min(0.9f, op.progress + 0.3f);
            if (op.progress >= 0.9f && op.allowSceneActivation)
            {
                _pending = null;
                LoadScene(op.scene);
                op.progress = 1f;
                op.isDone = true;
            }
        }
    }
}
