using UnityEngine;

/// <summary>
/// Path-finding node on the sector grid of LevelGenerator: fromPos is the sector it was reached
/// from, toPos the sector it leads on to.
/// </summary>
public class SectorNode
{
    public Vector2Int pos;
    public Vector2Int fromPos;
    public Vector2Int toPos;
    public int G;                                   // steps from the goal sector
    public int H;                                   // grid distance to the start sector
    public int F;                                   // G + H

    /// <summary>
    /// Orders nodes by ascending F.
    /// </summary>
    public static int CompareNodeF(SectorNode a, SectorNode b)
    {
        return a.F.CompareTo(b.F);
    }

    /// <summary>
    /// Orders nodes by ascending H.
    /// </summary>
    public static int CompareNodeH(SectorNode a, SectorNode b)
    {
        return a.H.CompareTo(b.H);
    }
}
