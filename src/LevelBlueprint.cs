using UnityEngine;
using static LevelEditor;

/// <summary>
/// Layout template on a grid of size.x by size.y, holding marked positions by role.
/// </summary>
public class LevelBlueprint : ScriptableObject
{
    [System.Serializable]
    public struct Pos
    {
        public int x;
        public int y;
    }

    public string nameID;       // used for find() in database

    public Pos size;

    /// <summary>
    /// Each role may hold several positions.
    /// </summary>
    public Pos[] start;         // Start Position

    public Pos[] goal;          // Goal 1

    public Pos[] special1;      // Misc. POS

    public Pos[] special2;      // Misc. POS

    public Pos[] special3;      // Misc. POS
    public Pos[] special4;      // Misc. POS

    public Pos[] obstacle;      // Block for obstacles

    public Pos[] exitToHub;

    // Entities
    public Pos[] entity1;       // Entity 1

    public Pos[] entity2;       // Entity 2

    public Pos[] entity3;       // Entity 3

    public Pos[] entity4;       // Entity 4

    /// <summary>
    /// Chance to build a plain square block in place of a shaped layout.
    /// </summary>
    public float linearChance;  // Square Block - is far more easy to build, but is less cool

    /// <summary>
    /// Chance that a direction is connected into the main way.
    /// </summary>
    public float connChance;    // Directions that will be connected to build the main-way

    public float connDistance;
}
