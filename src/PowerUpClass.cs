using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's timed power-up: its type, the components it adds, and the model shown while it
/// lasts.
/// </summary>
public class PowerUpClass
{
    public ePowerUp type;
    public bool active;
    public bool ending;
    public float startTime;
    public float duration;
    public List<structComponent> components;
    /// <summary>
    /// One model per ePowerUp.
    /// </summary>
    public GameObject[] model;
    public Material mat;

    public struct structComponent
    {
        public eCompType type;
        public float value;

        public structComponent(eCompType type, float value)
        {
            this.type = type;
            this.value = value;
        }
    }
}
