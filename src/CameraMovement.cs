using UnityEngine;

/// <summary>
/// The game camera rig. It stays on the player's position; the camera itself sits on a child
/// with its view offset, so Game_Control can place the rig on the player before the first frame.
/// </summary>
public class CameraMovement : MonoBehaviour
{
    public Player_Control playerControl;

    void LateUpdate()
    {
        // Until spawn_player hands over the player there is nothing to follow.
        if (playerControl != null)
        {
            transform.position = playerControl.transform.position;
        }
    }
}
