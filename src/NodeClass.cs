using UnityEngine;

/// <summary>
/// A* node on the tile map (Dungeon_Control.MakePath): F = G + H, posPar is the tile it was
/// reached from.
/// </summary>
public class NodeClass
{
    public Vector2Int pos;
    public Vector2Int posPar;
    public float G;                                 // cost from the start
    public float H;                                 // heuristic distance to the goal
    public float F;                                 // G + H

    /// <summary>
    /// Orders nodes by ascending F, so the cheapest node comes first after sorting.
    /// </summary>
    public static int CompareNodeF(NodeClass a, NodeClass b)
    {
        return a.F.CompareTo(b.F);
    }
}
