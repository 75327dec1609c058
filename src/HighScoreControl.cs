using UnityEngine;

/// <summary>
/// Start-menu component that startManager initializes first thing in Start. The high score list
/// itself is drawn by startManager from the loaded characters, so nothing here holds state.
/// </summary>
public class HighScoreControl : MonoBehaviour
{
    public void Initialize()
    {
    }
}
