// Stand-in for the Unity engine (Unity is not available here): the player's surroundings.
// Application (paths, platform, log events), Debug (prints to the console), Screen, Input (fed by
// StandIn frame by frame; no touches), QualitySettings and WWW (reads local files).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void LowMemoryCallback();

        public static event LogCallback logMessageReceived;
        public static event LowMemoryCallback lowMemory;

        static string dataFolder;

        /// <summary>The folder for saves, set by the start (StandIn.SetDataPath); by default a folder
        /// under the system's temp folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataFolder == null) persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
                return dataFolder;
            }
            internal set
            {
                dataFolder = value;
                Directory.CreateDirectory(value);
            }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(StandIn.root, "StreamingAssets"); }
        }

        public static string dataPath
        {
            get { return StandIn.root; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static RuntimePlatform platform
        {
            // Fixed in this stub, while Unity reports the platform the player actually runs on.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string version = "1.0";

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return StandIn.RequestSceneAsync(levelName);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(message, "", LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Write(message, "", LogType.Warning);
        }

        public static void LogError(object message)
        {
            Write(message, "", LogType.Error);
        }

        internal static void Write(object message, string stackTrace, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            if (type == LogType.Log) Console.WriteLine(text);
            else if (type == LogType.Exception) Console.WriteLine(text + Environment.NewLine + stackTrace);
            else Console.WriteLine(type + ": " + text);
            Application.RaiseLog(text, stackTrace ?? "", type);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 x 720 in this stub, unlike Unity, which gives the size of the running
        /// window.
        /// </summary>
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static Vector2 mouse;
        static bool held, down, up;
        static KeyCode keyDown;
        static bool anyKey;
        internal static EventType frameEvent = EventType.Repaint;
        internal static string clickName;
        internal static string typed;
        internal static KeyCode eventKey;

        /// <summary>The mouse in GUI coordinates (top left origin) for the stand-in's GUI.</summary>
        internal static Vector2 guiMouse
        {
            get { return mouse; }
        }

        internal static void NextFrame(StandIn.InputStep s)
        {
            down = up = anyKey = false;
            frameEvent = EventType.Repaint;
            clickName = null;
            typed = null;
            eventKey = default(KeyCode);
            if (s == null) return;
            if (s.setPos) mouse = s.pos;
            switch (s.kind)
            {
                case 1:
                    down = held = true;
                    frameEvent = GUI.MouseDown;
                    break;
                case 2:
                    up = true;
                    held = false;
                    frameEvent = GUI.MouseUp;
                    clickName = s.name;
                    break;
                case 3:
                    anyKey = true;
                    keyDown = s.key;
                    eventKey = s.key;
                    frameEvent = GUI.KeyDown;
                    break;
                case 4:
                    typed = s.text;
                    frameEvent = GUI.KeyDown;
                    break;
            }
        }

        internal static void Reset()
        {
            mouse = Vector2.zero;
            held = down = up = anyKey = false;
            NextFrame(null);
        }

        public static Vector3 mousePosition
        {
            get { return new Vector3(mouse.x, Screen.height - mouse.y, 0); }
        }

        public static bool GetMouseButton(int button)
        {
            // Only button 0 is ever fed in this stub, so buttons 1 and 2 are always false, while
            // Unity reports the right and middle mouse buttons.
            return button == 0 && held;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && up;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return anyKey && keyDown == key;
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }
    }

    public static class QualitySettings
    {
        static int level = 4;

        public static string[] names = { "Very Low", "Low", "Medium", "High", "Very High" };

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            // Only the index is stored in this stub, and applyExpensiveChanges is ignored, whereas
            // Unity switches to that level's rendering settings.
            level = index;
        }
    }

    public class WWW
    {
        public string text { get; private set; }
        public string error { get; private set; }

        /// <summary>Reads a local file (a plain path or a file:// URL) at once.</summary>
        public WWW(string url)
        {
            // Unlike Unity's WWW, which also downloads http URLs and finishes later, this stub
            // only reads local files and does so within the constructor.
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            try
            {
                text = File.ReadAllText(path);
            }
            catch (Exception e)
            {
                text = "";
                error = "Couldn't open file " + path + ": " + e.Message;
            }
        }
    }
}
