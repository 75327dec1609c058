// Stand-in for the Unity engine: Unity's plain enums, with the members that src/ names (and a
// zero "None" where a default value must not be one of the named members).
namespace UnityEngine
{
    // Input_Control scans Space, Alpha1-5, F9 and Escape; the cheat console reads Return, UpArrow
    // and Escape from Event.keyCode, whose default (no key) is None.
    public enum KeyCode
    {
        None,
        Return,
        Escape,
        Space,
        Alpha1,
        Alpha2,
        Alpha3,
        Alpha4,
        Alpha5,
        UpArrow,
        F9
    }

    // The game checks for the editor and the phones; this stand-in runs as the desktop player
    // (LinuxPlayer), which the game treats as neither.
    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer
    }

    // The language files are named after the members (Localization.GetLanguagePath).
    public enum SystemLanguage
    {
        Chinese
    }

    // Repaint and its old spelling repaint are one value.
    public enum EventType
    {
        Repaint,
        repaint = Repaint
    }

    // What Application.logMessageReceived reports for Debug.Log, LogWarning, LogError and for an
    // exception.
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }

    public enum TouchPhase
    {
        Began,
        Ended,
        Canceled
    }

    public enum ScaleMode
    {
        StretchToFill,
        ScaleToFit
    }

    public enum Space
    {
        World,
        Self
    }

    public enum PrimitiveType
    {
        Cube
    }

    public enum TextureFormat
    {
        RGB24,
        ARGB32
    }

    public enum TextureWrapMode
    {
        Clamp
    }

    public enum RenderTextureFormat
    {
        ARGB32
    }

    public enum RenderTextureReadWrite
    {
        Default
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }

    public enum LightRenderMode
    {
        ForcePixel,
        ForceVertex
    }

    public enum AudioRolloffMode
    {
        Linear
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off
    }
}
