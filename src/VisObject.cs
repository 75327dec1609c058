using UnityEngine;

/// <summary>
/// Record of one visual prefab placed in a sector, kept so the sector can be rebuilt on load.
/// </summary>
[System.Serializable]
public class VisObject
{
    public string name;                             // GameObject-Name
    public GameObject prefab;
    public Vector3 position;
    public Quaternion rotation;
}
