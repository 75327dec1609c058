using UnityEngine;

/// <summary>
/// The weather particles of a sector. Game_Control.EnableParticles switches every one found in
/// the scene.
/// </summary>
public class Particle_Control : MonoBehaviour
{
    /// <summary>
    /// The particles are shown or hidden by activating this object itself, as Fog_Control does.
    /// </summary>
    public void EnableParticle(bool on)
    {
        gameObject.SetActive(on);
    }
}
