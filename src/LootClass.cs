using UnityEngine;

/// <summary>
/// An item lying on the floor with its sprite body; virgin is true until the item has been
/// picked up once.
/// </summary>
[System.Serializable]
public class LootClass
{
    public ItemClass Item;
    public GameObject body;
    public Vector3 pos;
    public bool virgin;
}
