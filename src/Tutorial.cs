using UnityEngine;

/// <summary>
/// A tutorial hint. posTexture and posText are in box sides; Game_Control turns them into the
/// screen rects, placed from the left (orientation 0), centre (1) or right (2).
/// </summary>
[System.Serializable]
public class Tutorial
{
    public string text;
    public Texture2D texture;
    public int orientation;
    public Rect posTexture;
    public Rect posText;
    /// <summary>
    /// Seconds between the trigger and showing the hint.
    /// </summary>
    public float delay;
    public bool random;

    public bool triggered;
    public bool started;
    public float timeStarted;
    public bool active;
    public bool done;

    public Rect rectTexture;
    public Rect rectText;
    public Rect rectTextBox;
    public Rect rectOK;
    public Rect rectCancel;
}
