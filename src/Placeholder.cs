using UnityEngine;

/// <summary>
/// A marker in a sector model that Dungeon_Control.EditPlaceholder replaces by what its type
/// names (chest, shrine, spawn, exit, ...), using prefab or basePrefab where the type needs one.
/// triggerID pairs a trigger placeholder with the unique trigger of a level entity.
/// </summary>
public class Placeholder : MonoBehaviour
{
    public ePlaceholderType type;
    public GameObject prefab;
    public GameObject basePrefab;
    public int triggerID;
}
