using UnityEngine;

/// <summary>
/// Two sets of objects in the hub that show whether the gate to the next difficulty is open
/// (arcade.sgOpen): objectsOpen are active while it is open, objectsClosed while it is shut.
/// </summary>
public class SwitchObjects : MonoBehaviour
{
    public GameObject[] objectsOpen;
    public GameObject[] objectsClosed;
    public ParticleSystem switchEffect;

    /// <summary>
    /// playEffect is true when the gate opens in play (crafting) and false when the hub is
    /// loaded with the saved state.
    /// </summary>
    public void EnableSwitch(bool open, bool playEffect)
    {
        foreach (GameObject go in objectsOpen) { go.SetActive(open); }
        foreach (GameObject go in objectsClosed) { go.SetActive(!open); }
        if (playEffect && switchEffect != null) { switchEffect.Play(); }
    }
}
