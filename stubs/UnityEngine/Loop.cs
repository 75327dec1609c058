// Stand-in for the Unity engine (Unity is not available here): the player loop.
// StandIn is the part that Unity's player does: it keeps the objects of the loaded scenes, runs
// frames (Start, Update, coroutines, OnGUI), switches scenes through builders registered by name,
// feeds the input and keeps the controls that the last OnGUI pass drew. Time, SceneManager and
// AsyncOperation are the engine classes that the game reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>One control drawn in the last OnGUI pass: its kind, its rect on the screen (top left
    /// origin, groups applied) and its text or texture name.</summary>
    public class GuiControl
    {
        public string kind;
        public Rect rect;
        public string text;
        public int depth;

        public override string ToString()
        {
            return string.Format("{0} [{1:0.#}, {2:0.#}, {3:0.#}, {4:0.#}] {5}", kind, rect.x, rect.y, rect.width, rect.height, text);
        }
    }

    public static class StandIn
    {
        // ---------------- objects ----------------
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static int deferAwake;
        static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();

        /// <summary>Exceptions thrown by the game's callbacks during frames (the player logs them and
        /// goes on, as Unity does).</summary>
        public static List<Exception> errors = new List<Exception>();

        /// <summary>Seconds that one frame advances Time.time (before Time.timeScale).</summary>
        public static float frameTime = 1f / 30f;

        /// <summary>Frames run since the start (or the last Reset).</summary>
        public static int frameCount;

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static IEnumerable<Object> FindLive(Type type)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) { yield return go; continue; }
                foreach (Component c in go.components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }

        // ---------------- messages ----------------
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        static MethodInfo Method(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (c.Name == name && c.GetParameters().Length <= 1) { m = c; break; }
                if (m != null) break;
            }
            methods[key] = m;
            return m;
        }

        static bool Has(MonoBehaviour b, string name)
        {
            return Method(b.GetType(), name) != null;
        }

        static void Call(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo m = Method(b.GetType(), name);
            if (m == null) return;
            try
            {
                m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        internal static void Report(Exception e)
        {
            errors.Add(e);
            Debug.Write(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception);
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.onEnableDone && !b.destroyed && b.owner.activeInHierarchy) Enable(b);
        }

        internal static void Enable(MonoBehaviour b)
        {
            b.onEnableDone = true;
            Call(b, "OnEnable");
        }

        internal static void Disable(MonoBehaviour b)
        {
            if (!b.onEnableDone) return;
            b.onEnableDone = false;
            Call(b, "OnDisable");
        }

        /// <summary>A GameObject became active in the hierarchy: Awake and OnEnable for it and its
        /// active children.</summary>
        internal static void Activate(GameObject go)
        {
            if (deferAwake == 0)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour && !c.destroyed) Wake((MonoBehaviour)c);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.owner.activeSelfFlag) Activate(child.owner);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null) continue;
                Disable(b);
                b.coroutines.Clear();
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.owner.activeSelfFlag) Deactivate(child.owner);
        }

        // ---------------- destroy ----------------
        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj == null) return;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go);
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                go.transform.parentTransform = null;
                MarkDestroyed(go);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && c.owner.activeInHierarchy) Disable(b);
                c.owner.components.Remove(c);
                Forget(c);
                return;
            }
            obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components) Forget(c);
            foreach (Transform child in go.transform.children) MarkDestroyed(child.owner);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                b.coroutines.Clear();
                behaviours.Remove(b);
            }
        }

        static void RunDestroyQueue()
        {
            if (destroyQueue.Count == 0) return;
            List<KeyValuePair<Object, float>> due = destroyQueue.FindAll(p => p.Value <= Time.time);
            destroyQueue.RemoveAll(p => p.Value <= Time.time);
            foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
        }

        // ---------------- instantiate ----------------
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp != null) go = comp.owner;
            if (go == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            deferAwake++;
            GameObject clone;
            try
            {
                clone = CloneTree(go, null, map);
                foreach (KeyValuePair<Object, Object> p in map)
                {
                    if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map);
                    if (p.Key is Behaviour) ((Behaviour)p.Value).enabled = ((Behaviour)p.Key).enabled;
                }
            }
            finally
            {
                deferAwake--;
            }
            clone.name = go.name + "(Clone)";
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            if (deferAwake == 0 && clone.activeInHierarchy) Activate(clone);
            return comp != null ? map[comp] : clone;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name, false);
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.layer = src.layer;
            dst.tag = src.tag;
            dst.activeSelfFlag = src.activeSelfFlag;
            dst.transform.CopyLocal(src.transform);
            if (parent != null)
            {
                dst.transform.parentTransform = parent;
                parent.children.Add(dst.transform);
            }
            foreach (Component c in src.components)
                if (!(c is Transform)) map[c] = dst.AddComponent(c.GetType());
            foreach (Transform child in src.transform.children)
                CloneTree(child.owner, dst.transform, map);
            return dst;
        }

        // Unity copies the serialized fields: public fields of plain, engine and serializable types.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t.Assembly != typeof(StandIn).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    object v;
                    if (CopyValue(f.GetValue(from), f.FieldType, map, 0, out v)) f.SetValue(to, v);
                }
            if (from.GetType().Assembly == typeof(StandIn).Assembly)
                foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    object v;
                    if (CopyValue(f.GetValue(from), f.FieldType, map, 0, out v)) f.SetValue(to, v);
                }
        }

        static bool CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            if (v == null) return true;
            if (depth > 10) return false;
            Type vt = v.GetType();
            if (vt.IsPrimitive || vt.IsEnum || v is string || v is decimal) return true;
            Object o = v as Object;
            if (o != null)
            {
                Object m;
                if (map.TryGetValue(o, out m)) result = m;
                return true;
            }
            if (vt.IsArray)
            {
                Array a = (Array)v;
                Type et = vt.GetElementType();
                Array b = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e;
                    if (CopyValue(a.GetValue(i), et, map, depth + 1, out e)) b.SetValue(e, i);
                }
                result = b;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList a = (IList)v;
                Type et = vt.GetGenericArguments()[0];
                IList b = (IList)Activator.CreateInstance(vt);
                foreach (object x in a)
                {
                    object e;
                    b.Add(CopyValue(x, et, map, depth + 1, out e) ? e : null);
                }
                result = b;
                return true;
            }
            if (vt.IsValueType || vt.IsDefined(typeof(SerializableAttribute), false))
            {
                if (vt.Assembly == typeof(StandIn).Assembly) return true;
                object copy = vt.IsValueType ? v : Activator.CreateInstance(vt, true);
                foreach (FieldInfo f in vt.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    object e;
                    if (CopyValue(f.GetValue(v), f.FieldType, map, depth + 1, out e)) f.SetValue(copy, e);
                }
                result = copy;
                return true;
            }
            return false;
        }

        // ---------------- coroutines ----------------
        /// <summary>Runs a coroutine until it waits for something that is not ready.</summary>
        internal static void Step(MonoBehaviour owner, Coroutine c)
        {
            while (!c.done && owner.coroutines.Contains(c))
            {
                if (c.waitFor != null && !Ready(c)) return;
                c.waitFor = null;
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    c.done = true;
                    break;
                }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    c.stack.Push((IEnumerator)y);
                    continue;
                }
                c.waitFor = y ?? c;
                if (y is WaitForSeconds) c.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
                c.readyFrame = frameCount + 1;
                return;
            }
            owner.coroutines.Remove(c);
        }

        static bool Ready(Coroutine c)
        {
            if (frameCount < c.readyFrame) return false;
            if (c.waitFor is WaitForSeconds) return Time.time >= c.waitUntil;
            if (c.waitFor is AsyncOperation) return ((AsyncOperation)c.waitFor).isDone;
            if (c.waitFor is Coroutine && c.waitFor != c) return ((Coroutine)c.waitFor).done;
            return true;
        }

        // ---------------- scenes ----------------
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingScene;
        static List<AsyncOperation> loads = new List<AsyncOperation>();

        /// <summary>The builder that creates the objects of a scene; LoadScene runs it.</summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>The name of the scene loaded last.</summary>
        public static string activeScene;

        /// <summary>Loads a scene at once: destroys the objects of the old scene (not the
        /// DontDestroyOnLoad ones) and runs the scene's builder. Awake and OnEnable of the new objects
        /// run after the builder returns, so the builder can set their inspector values first.</summary>
        public static void LoadScene(string name)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build))
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded: no builder registered for it.");
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentTransform == null && !go.keep) DestroyNow(go);
            destroyQueue.RemoveAll(p => p.Key == null);
            activeScene = name;
            Build(build);
        }

        /// <summary>Runs code that creates objects as a scene does: Awake and OnEnable of every new
        /// behaviour run after it returns.</summary>
        public static void Build(Action build)
        {
            deferAwake++;
            try
            {
                build();
            }
            finally
            {
                deferAwake--;
            }
            if (deferAwake > 0) return;
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null && !b.destroyed && (!b.awoken || (b.enabled && !b.onEnableDone))) Wake(b);
                }
            }
        }

        internal static void RequestScene(string name)
        {
            pendingScene = name;
        }

        internal static AsyncOperation RequestSceneAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            op.scene = name;
            loads.Add(op);
            return op;
        }

        // An asynchronous load reaches 0.9 over two frames, then switches the scene at the end of
        // the frame in which activation is allowed.
        static void RunLoads()
        {
            foreach (AsyncOperation op in loads.ToArray())
            {
                if (op.progress < 0.9f) { op.progress = Math.Min(0.9f, op.progress + 0.45f); continue; }
                if (!op.allowSceneActivation) continue;
                loads.Remove(op);
                LoadScene(op.scene);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        // ---------------- the frame ----------------
        /// <summary>Runs one frame: input of this frame, Time, Start (once), Update, coroutines, LateUpdate,
        /// Destroy, OnGUI (an input pass if there was a click, key or text, then the repaint pass
        /// that is recorded) and a pending scene switch.</summary>
        public static void Frame()
        {
            frameCount++;
            Input.NextFrame(TakeStep());
            Time.realtimeSinceStartup += frameTime;
            Time.deltaTime = frameTime * Time.timeScale;
            Time.time += Time.deltaTime;

            for (int round = 0; round < 10; round++)
            {
                bool any = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (b.started || !b.awoken || b.destroyed || !b.enabled || !b.owner.activeInHierarchy) continue;
                    b.started = true;
                    any = true;
                    Call(b, "Start");
                }
                if (!any) break;
            }

            MonoBehaviour[] all = behaviours.ToArray();
            foreach (MonoBehaviour b in all)
                if (b.started && !b.destroyed && b.enabled && b.owner.activeInHierarchy) Call(b, "Update");

            foreach (MonoBehaviour b in all)
                foreach (Coroutine c in b.coroutines.ToArray())
                    if (!b.destroyed) Step(b, c);

            foreach (MonoBehaviour b in all)
                if (b.started && !b.destroyed && b.enabled && b.owner.activeInHierarchy) Call(b, "LateUpdate");

            RunDestroyQueue();
            RunLoads();

            GUI.BeginFrame();
            if (Input.frameEvent != EventType.Repaint) OnGUIPass(Input.frameEvent);
            OnGUIPass(EventType.Repaint);
            GUI.EndFrame();

            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        // Scripts with a lower GUI.depth are on top: they get the input first and are drawn last.
        static void OnGUIPass(EventType type)
        {
            GUI.BeginPass(type);
            List<MonoBehaviour> list = behaviours.FindAll(b => Has(b, "OnGUI"));
            List<MonoBehaviour> order = new List<MonoBehaviour>();
            foreach (MonoBehaviour b in list) order.Add(b);
            order.Sort((a, b) => type == EventType.Repaint
                ? (b.guiDepth != a.guiDepth ? b.guiDepth.CompareTo(a.guiDepth) : list.IndexOf(a).CompareTo(list.IndexOf(b)))
                : (a.guiDepth != b.guiDepth ? a.guiDepth.CompareTo(b.guiDepth) : list.IndexOf(a).CompareTo(list.IndexOf(b))));
            foreach (MonoBehaviour b in order)
                if (b.started && !b.destroyed && b.enabled && b.owner.activeInHierarchy)
                {
                    GUI.depth = b.guiDepth;
                    GUI.BeginBehaviour();
                    Call(b, "OnGUI");
                    b.guiDepth = GUI.depth;
                }
        }

        /// <summary>Sends OnApplicationPause(paused) to every behaviour, as the player does when the
        /// app goes to the background and back.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.destroyed && b.awoken) Call(b, "OnApplicationPause", paused);
        }

        /// <summary>Sends OnApplicationQuit to every behaviour, as the player does when it closes.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.destroyed && b.awoken) Call(b, "OnApplicationQuit");
        }

        // ---------------- input ----------------
        internal class InputStep
        {
            public int kind; // 0 nothing, 1 mouse down, 2 mouse up, 3 key, 4 text
            public Vector2 pos;
            public bool setPos;
            public string name;
            public KeyCode key;
            public string text;
        }

        static List<InputStep> steps = new List<InputStep>();

        static InputStep TakeStep()
        {
            if (steps.Count == 0) return null;
            InputStep s = steps[0];
            steps.RemoveAt(0);
            return s;
        }

        /// <summary>Input steps not yet used; each frame takes one.</summary>
        public static int pendingInput
        {
            get { return steps.Count; }
        }

        static void Add(int kind, float x, float y, bool setPos)
        {
            InputStep s = new InputStep();
            s.kind = kind;
            s.pos = new Vector2(x, y);
            s.setPos = setPos;
            steps.Add(s);
        }

        /// <summary>Moves the mouse to (x, y) in screen coordinates with the origin at the top left, as
        /// the GUI rects (Input.mousePosition gets y from the bottom, as in Unity).</summary>
        public static void MouseMove(float x, float y)
        {
            Add(0, x, y, true);
        }

        /// <summary>Left button down at (x, y) (top left origin) in the next frame.</summary>
        public static void MouseDown(float x, float y)
        {
            Add(1, x, y, true);
        }

        /// <summary>Left button up at (x, y) (top left origin) in the next frame.</summary>
        public static void MouseUp(float x, float y)
        {
            Add(2, x, y, true);
        }

        /// <summary>A click at (x, y) (top left origin): button down in one frame and up in the
        /// next; a GUI.Button whose rect holds the point returns true in the frame of the release.</summary>
        public static void Click(float x, float y)
        {
            MouseDown(x, y);
            MouseUp(x, y);
        }

        /// <summary>A click on the control named `name` (its text or texture name): the mouse goes to
        /// the middle of the first such control recorded in the last OnGUI pass (if any), presses and
        /// releases; at the release the first GUI.Button with that text or texture returns true.
        /// Returns whether such a control was on the screen.</summary>
        public static bool ClickNamed(string name)
        {
            GuiControl c = FindControl(name);
            if (c != null) MouseDown(c.rect.x + c.rect.width / 2, c.rect.y + c.rect.height / 2);
            else Add(1, 0, 0, false);
            Add(2, 0, 0, false);
            steps[steps.Count - 1].name = name;
            return c != null;
        }

        /// <summary>Presses at the middle of the control named `name` (as ClickNamed), keeps the button
        /// held for `seconds` of game time and releases it. Returns whether the control was on the screen.</summary>
        public static bool Hold(string name, float seconds)
        {
            GuiControl c = FindControl(name);
            if (c != null) MouseDown(c.rect.x + c.rect.width / 2, c.rect.y + c.rect.height / 2);
            else Add(1, 0, 0, false);
            int frames = (int)Math.Ceiling(seconds / (frameTime * Time.timeScale));
            for (int i = 0; i < frames; i++) Add(0, 0, 0, false);
            Add(2, 0, 0, false);
            return c != null;
        }

        /// <summary>A key pressed in the next frame: Input.GetKeyDown is true and OnGUI sees a KeyDown
        /// event with that keyCode.</summary>
        public static void Key(KeyCode key)
        {
            InputStep s = new InputStep();
            s.kind = 3;
            s.key = key;
            steps.Add(s);
        }

        /// <summary>Text typed in the next frame; the focused GUI.TextField gets it.</summary>
        public static void Type(string text)
        {
            InputStep s = new InputStep();
            s.kind = 4;
            s.text = text;
            steps.Add(s);
        }

        static GuiControl FindControl(string name)
        {
            foreach (GuiControl c in controls)
                if (c.text == name) return c;
            return null;
        }

        // ---------------- screen ----------------
        /// <summary>The controls recorded in the last repaint pass of OnGUI, in drawing order.</summary>
        public static List<GuiControl> controls = new List<GuiControl>();

        /// <summary>The last recorded screen as text, one control a line.</summary>
        public static string ScreenText()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (GuiControl c in controls) sb.AppendLine(c.ToString());
            return sb.ToString();
        }

        /// <summary>Sets Screen.width and Screen.height.</summary>
        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>The folder that Application.persistentDataPath names (saves go there).</summary>
        public static void SetDataPath(string folder)
        {
            Application.persistentDataPath = folder;
        }

        static string rootFolder;

        /// <summary>The folder that holds Resources/ and StreamingAssets/. By default the first folder
        /// with a Resources/ subfolder found going up from the current directory or from the
        /// program's folder.</summary>
        public static string root
        {
            get
            {
                if (rootFolder == null)
                {
                    rootFolder = FindRoot(System.IO.Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory)
                        ?? System.IO.Directory.GetCurrentDirectory();
                }
                return rootFolder;
            }
            set
            {
                rootFolder = value;
                Resources.Clear();
            }
        }

        static string FindRoot(string dir)
        {
            for (System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(dir); d != null; d = d.Parent)
                if (System.IO.Directory.Exists(System.IO.Path.Combine(d.FullName, "Resources"))) return d.FullName;
            return null;
        }

        /// <summary>Back to a fresh start for tests: no objects, scenes, input, loaded assets; time 0.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) MarkDestroyed(go);
            objects.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            loads.Clear();
            pendingScene = null;
            activeScene = null;
            steps.Clear();
            controls = new List<GuiControl>();
            errors.Clear();
            deferAwake = 0;
            frameCount = 0;
            Time.time = 0;
            Time.deltaTime = 0;
            Time.realtimeSinceStartup = 0;
            Time.timeScale = 1;
            Input.Reset();
            GUI.Reset();
            Resources.Clear();
            Random.Reset();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale = 1f;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool allowSceneActivation = true;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            StandIn.RequestScene(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return StandIn.RequestSceneAsync(sceneName);
        }
    }
}
