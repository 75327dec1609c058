// Stand-in for the Unity engine (Unity is not available here): the immediate mode GUI.
// Nothing is drawn. Each control of the repaint pass is recorded (kind, rect with the groups
// applied, text or texture name) in StandIn.controls; a Button returns true when the release of a
// click falls in its rect or the click names its text or texture; a TextField returns the text
// typed while it has the keyboard focus.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle
    {
        public int fontSize;
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle button = new GUIStyle();
        public GUIStyle[] customStyles = new GUIStyle[0];
    }

    public class Event
    {
        public EventType type;
        public KeyCode keyCode;

        public static Event current { get; internal set; }
    }

    public static class GUI
    {
        // The passes that carry input. EventType names only Repaint (the value the game compares
        // with), so the input events are other values of it.
        internal const EventType MouseDown = (EventType)100, MouseUp = (EventType)101, KeyDown = (EventType)102;

        static GUISkin defaultSkin;
        static GUISkin currentSkin;
        static List<Vector2> groups = new List<Vector2>();
        static List<GuiControl> recording;
        static string nextName;
        static string focused = "";
        static string focusedUnnamed;
        static int controlIndex;
        static bool used;

        public static Color color = Color.white;
        public static int depth;

        public static GUISkin skin
        {
            get
            {
                if (currentSkin != null) return currentSkin;
                if (defaultSkin == null) defaultSkin = (GUISkin)ScriptableObject.CreateInstance(typeof(GUISkin));
                return defaultSkin;
            }
            set { currentSkin = value; }
        }

        internal static void BeginFrame()
        {
            recording = new List<GuiControl>();
        }

        internal static void BeginPass(EventType type)
        {
            Event e = new Event();
            e.type = type;
            e.keyCode = type == KeyDown ? Input.eventKey : KeyCode.None;
            Event.current = e;
            controlIndex = 0;
            used = false;
        }

        // Each script's OnGUI starts with the default skin and no group.
        internal static void BeginBehaviour()
        {
            currentSkin = null;
            groups.Clear();
            nextName = null;
        }

        internal static void EndFrame()
        {
            StandIn.controls = recording;
            Event.current = null;
        }

        internal static void Reset()
        {
            currentSkin = null;
            groups.Clear();
            focused = "";
            focusedUnnamed = null;
            color = Color.white;
            depth = 0;
            Event.current = null;
        }

        static Rect Place(Rect r)
        {
            foreach (Vector2 g in groups)
            {
                r.x += g.x;
                r.y += g.y;
            }
            return r;
        }

        static bool Over(Rect r)
        {
            Vector2 m = Input.guiMouse;
            return m.x >= r.x && m.x < r.x + r.width && m.y >= r.y && m.y < r.y + r.height;
        }

        static void Record(string kind, Rect r, string text)
        {
            if (Event.current == null || Event.current.type != EventType.Repaint) return;
            GuiControl c = new GuiControl();
            c.kind = kind;
            c.rect = r;
            c.text = text ?? "";
            c.depth = depth;
            recording.Add(c);
        }

        static string TakeName()
        {
            string n = nextName;
            nextName = null;
            controlIndex++;
            return n;
        }

        /// <summary>
        /// A hit depends only on where the release lands, or on the name of the click. Unity also
        /// needs the press to have begun on that same button.
        /// </summary>
        static bool Click(string kind, Rect r, string text)
        {
            TakeName();
            Record(kind, r, text);
            if (Event.current == null || Event.current.type != MouseUp || used) return false;
            bool hit = Input.clickName != null ? Input.clickName == text : Over(r);
            if (hit) used = true;
            return hit;
        }

        static string Name(Texture t)
        {
            return t == null ? "" : t.name;
        }

        public static bool Button(Rect position, string text)
        {
            return Click("Button", Place(position), text);
        }

        /// <summary>
        /// The style name is ignored here: Unity draws the button with the style of that name from
        /// the current skin, while this stub records it and tests the click exactly as the plain
        /// overload does.
        /// </summary>
        public static bool Button(Rect position, string text, string style)
        {
            return Click("Button", Place(position), text);
        }

        public static bool Button(Rect position, Texture image)
        {
            return Click("Button", Place(position), Name(image));
        }

        public static bool Button(Rect position, Texture image, string style)
        {
            return Click("Button", Place(position), Name(image));
        }

        public static void Label(Rect position, string text, string style)
        {
            Record("Label", Place(position), text);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            Record("Texture", Place(position), Name(image));
        }

        /// <summary>
        /// The scale mode is ignored and the rect is recorded as given. Unity fits or stretches the
        /// image inside that rect according to the mode.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
            Record("Texture", Place(position), Name(image));
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
        {
            Record("Texture", Place(position), Name(image));
        }

        static string Edit(string kind, Rect r, string text, int maxLength)
        {
            string name = TakeName();
            string id = name ?? "#" + controlIndex;
            bool hasFocus = name != null ? focused == name : focusedUnnamed == id;
            Event e = Event.current;
            if (e != null && e.type == MouseDown && !used)
            {
                if (Over(r))
                {
                    used = true;
                    hasFocus = true;
                    focused = name ?? "";
                    focusedUnnamed = name == null ? id : null;
                }
                else if (hasFocus)
                {
                    hasFocus = false;
                    focused = "";
                    focusedUnnamed = null;
                }
            }
            if (e != null && e.type == KeyDown && hasFocus && Input.typed != null)
            {
                foreach (char ch in Input.typed)
                    text = ch == '\b' ? (string.IsNullOrEmpty(text) ? "" : text.Substring(0, text.Length - 1)) : (text ?? "") + ch;
                if (maxLength > 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
            }
            Record(kind, r, text);
            return text;
        }

        public static string TextField(Rect position, string text, string style)
        {
            return Edit("TextField", Place(position), text, -1);
        }

        public static string TextField(Rect position, string text, int maxLength, string style)
        {
            return Edit("TextField", Place(position), text, maxLength);
        }

        public static string TextArea(Rect position, string text, string style)
        {
            return Edit("TextArea", Place(position), text, -1);
        }

        public static void SetNextControlName(string name)
        {
            nextName = name;
        }

        public static void FocusControl(string name)
        {
            focused = name ?? "";
            focusedUnnamed = null;
        }

        public static string GetNameOfFocusedControl()
        {
            return focused;
        }

        /// <summary>
        /// This only shifts the rects of later controls. Unity's group also clips to its rect,
        /// whereas here a control lying outside the group is still recorded and can still be
        /// clicked.
        /// </summary>
        public static void BeginGroup(Rect position)
        {
            Vector2 offset = new Vector2(position.x, position.y);
            groups.Add(offset);
        }

        public static void EndGroup()
        {
            if (groups.Count > 0) groups.RemoveAt(groups.Count - 1);
        }
    }
}
