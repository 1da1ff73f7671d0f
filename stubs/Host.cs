// Stand-in for the phone that runs the game: the player loop at 60 frames a second on one main
// thread, touches, the Escape key, focus, and a text screen. It reads commands from standard
// input; tests drive the same host directly, stepping frames without waiting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.UI;

namespace UnityEngine
{
    public sealed class Host
    {
        sealed class MainThread : TaskScheduler
        {
            readonly Queue<Task> _queue = new Queue<Task>();
            protected override void QueueTask(Task task) { lock (_queue) _queue.Enqueue(task); }
            protected override bool TryExecuteTaskInline(Task task, bool queued) => false;
            protected override IEnumerable<Task> GetScheduledTasks() { lock (_queue) return _queue.ToArray(); }

            internal void Run(Action action)
            {
                var task = new Task(action);
                task.Start(this);
                while (true)
                {
                    Task next;
                    lock (_queue) { if (_queue.Count == 0) break; next = _queue.Dequeue(); }
                    TryExecuteTask(next);
                }
                if (task.IsFaulted) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
            }
        }

        readonly MainThread _main = new MainThread();
        readonly string _dataPath;
        readonly Assembly[] _assemblies;
        int _printed;

        /// <summary>Every line the game logged, sounds, URLs and analytics events included.</summary>
        public List<string> Log { get; } = new List<string>();
        /// <summary>Host names the game's code names, pointed at base URLs on this machine.</summary>
        public Dictionary<string, string> Hosts { get; } = new Dictionary<string, string>();
        public List<string> Errors => Debug.errors;
        public bool QuitRequested => Application.quitRequested;

        public Host(string dataPath, params Assembly[] gameAssemblies)
        {
            _dataPath = dataPath;
            _assemblies = gameAssemblies.Append(typeof(Host).Assembly).Distinct().ToArray();
        }

        /// <summary>A fresh process: every static is set back, then the scenes are registered and the first one loads.</summary>
        public void Launch(Action registerScenes, string firstScene)
        {
            _main.Run(() =>
            {
                ResetStatics();
                Application.persistentDataPath = _dataPath;
                Engine.log = line => { lock (Log) Log.Add(line); };
                foreach (var h in Hosts) Networking.HostMap.Set(h.Key, h.Value);
                registerScenes();
                SceneManagement.SceneManager.LoadScene(firstScene);
            });
        }

        void ResetStatics()
        {
            foreach (var type in _assemblies.SelectMany(a => a.GetTypes()))
            {
                if (type.ContainsGenericParameters || type == typeof(Host) || type == typeof(MainThread)) continue;
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                var init = type.TypeInitializer;
                if (init == null) continue;
                // Runs the static initializers again, as a new process would.
                unsafe { ((delegate*<void>)init.MethodHandle.GetFunctionPointer())(); }
            }
        }

        public void Run(Action action) => _main.Run(action);

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                _main.Run(Engine.Frame);
                Input.current = new Touch[0];
                Input.keysDown.Clear();
            }
        }

        public void Wait(float seconds) => Step((int)Math.Ceiling(seconds * 60));

        /// <summary>Steps frames until the condition holds, giving background requests time to answer.</summary>
        public bool StepUntil(Func<bool> condition, float timeoutSeconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                Step();
                Thread.Sleep(1);
            }
            return true;
        }

        public void PressEscape()
        {
            Input.keysDown.Add(KeyCode.Escape);
            Step();
        }

        /// <summary>Began at the first point, moved through the others on successive frames, ended at the last.</summary>
        public void Touch(params Vector2[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                Input.current = new[] { new Touch { fingerId = 0, position = points[i], phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved } };
                Step();
            }
            Input.current = new[] { new Touch { fingerId = 0, position = points[points.Length - 1], phase = TouchPhase.Ended } };
            Step();
            Step();
        }

        public void Focus(bool hasFocus) => _main.Run(() =>
        {
            foreach (var mb in Engine.behaviours.ToList())
                if (!mb.destroyed && mb.isActiveAndEnabled) Engine.Send(mb, "OnApplicationFocus", hasFocus);
        });

        public GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name);

        public static Vector2 ScreenPosition(GameObject go) => ((RectTransform)go.transform).worldRect.center;

        static string Label(Button b) =>
            b.GetComponentsInChildren<Graphic>().Where(g => g.gameObject.activeInHierarchy)
                .Select(g => g is Text t ? t.text : (g as TMPro.TextMeshProUGUI)?.text)
                .FirstOrDefault(s => !string.IsNullOrEmpty(s)) ?? b.name;

        static bool Clickable(Button b) => b.gameObject.activeInHierarchy && b.enabled && b.interactable;

        /// <summary>The active objects, the ones drawn last (on top) last.</summary>
        static IEnumerable<GameObject> DrawOrder() =>
            Engine.objects.Where(o => o.transform._parent == null).ToList()
                .SelectMany(Engine.Subtree).Where(o => o.activeInHierarchy);

        /// <summary>Clicks the topmost clickable button that shows this label or has this name.</summary>
        public bool Click(string label)
        {
            var button = DrawOrder().SelectMany(o => o.GetComponents<Button>())
                .Where(b => Clickable(b) && (string.Equals(Label(b), label, StringComparison.OrdinalIgnoreCase) || string.Equals(b.name, label, StringComparison.OrdinalIgnoreCase)))
                .LastOrDefault();
            if (button == null) return false;
            _main.Run(() =>
            {
                try { button.onClick.Invoke(); }
                catch (Exception e) { Debug.LogException(e); }
            });
            return true;
        }

        /// <summary>The log lines since the last print, then every visible text and button with its screen position.</summary>
        public string Screen()
        {
            var w = new StringWriter();
            lock (Log) { foreach (var line in Log.Skip(_printed)) w.WriteLine("  log: " + line); _printed = Log.Count; }
            foreach (var go in DrawOrder())
            {
                if (go.transform._parent != null && go.transform._parent.name.EndsWith("Bubble(Clone)") || go.transform._parent?._parent?.name.EndsWith("Bubble(Clone)") == true) continue;
                var pos = ScreenPosition(go);
                var at = $" @ ({pos.x:0},{pos.y:0})";
                if (go.name.EndsWith("Panel") || go.name.EndsWith("Dialog")) w.WriteLine("[" + go.name + "]");
                var button = go.GetComponent<Button>();
                if (button != null) w.WriteLine($"  <{Label(button)}>{(Clickable(button) ? "" : " (disabled)")}{at}");
                if (go.name.EndsWith("Bubble(Clone)") && go.GetComponent<Image>() is Image image && image.enabled)
                {
                    var letter = go.GetComponentInChildren<TMPro.TextMeshProUGUI>();
                    w.WriteLine($"  ({(letter != null && letter.enabled ? letter.text : " ")}){at}");
                    continue;
                }
                var owner = go.transform._parent?.GetComponent<Button>();
                foreach (var g in go.GetComponents<Graphic>().Where(g => g.enabled))
                {
                    var text = g is Text t ? t.text : (g as TMPro.TextMeshProUGUI)?.text;
                    if (!string.IsNullOrEmpty(text) && (owner == null || text != Label(owner))) w.WriteLine($"  \"{text}\"{at}");
                }
            }
            return w.ToString();
        }

        /// <summary>
        /// Commands: click NAME, touch X,Y X,Y ..., escape, wait SECONDS, focus on|off, network on|off,
        /// show, quit. Lines are read on another thread; between them the frame loop keeps running
        /// in real time, 60 frames a second, and stops while the app has no focus.
        /// </summary>
        public void RunConsole(TextReader input, TextWriter output)
        {
            var lines = new System.Collections.Concurrent.BlockingCollection<string>();
            new Thread(() =>
            {
                string read;
                while ((read = input.ReadLine()) != null) lines.Add(read);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            var clock = System.Diagnostics.Stopwatch.StartNew();
            double nextFrame = 0;
            bool focused = true;
            void StepDueFrames()
            {
                double now = clock.Elapsed.TotalSeconds;
                if (!focused) { nextFrame = now; return; }
                for (; nextFrame <= now; nextFrame += 1.0 / 60) Step();
            }
            void RunFor(double seconds)
            {
                double end = clock.Elapsed.TotalSeconds + seconds;
                while (clock.Elapsed.TotalSeconds < end && !QuitRequested) { StepDueFrames(); Thread.Sleep(1); }
            }

            RunFor(3);
            output.Write(Screen());
            while (!QuitRequested)
            {
                string line;
                if (!lines.TryTake(out line, 1))
                {
                    if (lines.IsCompleted) return;
                    StepDueFrames();
                    continue;
                }
                var parts = line.Trim().Split(' ', 2);
                var arg = parts.Length > 1 ? parts[1].Trim() : "";
                switch (parts[0].ToLowerInvariant())
                {
                    case "click": if (!Click(arg)) output.WriteLine("no button: " + arg); break;
                    case "touch":
                        Touch(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                            .Select(p => p.Split(',')).Select(p => new Vector2(float.Parse(p[0]), float.Parse(p[1]))).ToArray());
                        break;
                    case "escape": PressEscape(); break;
                    case "wait": RunFor(double.Parse(arg)); break;
                    case "focus": focused = arg == "on"; Focus(focused); break;
                    case "network":
                        Application.internetReachability = arg == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                        break;
                    case "show": break;
                    case "quit": return;
                    default: output.WriteLine("commands: click NAME | touch X,Y X,Y ... | escape | wait SECONDS | focus on|off | network on|off | show | quit"); continue;
                }
                RunFor(0.5);
                output.Write(Screen());
            }
        }
    }
}
