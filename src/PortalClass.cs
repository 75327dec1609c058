using UnityEngine;

/// <summary>
/// The town portal that Dungeon_Control.AddPortal places. It opens with its particle effects
/// and, when closed, stops them and removes itself after closeDuration seconds.
/// </summary>
public class PortalClass : MonoBehaviour
{
    public float closeDuration = 1f;

    ParticleSystem[] particles;

    public void Initialize()
    {
        particles = GetComponentsInChildren<ParticleSystem>();
    }

    public void InitOpen()
    {
        foreach (ParticleSystem particle in particles) { particle.Play(); }
    }

    public void InitClose()
    {
        foreach (ParticleSystem particle in particles) { particle.Stop(); }
        Destroy(gameObject, closeDuration);
    }
}
