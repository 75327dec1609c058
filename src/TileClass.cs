using UnityEngine;

/// <summary>
/// One tile of the tile map (two tiles per world unit): what it is and what stands on it.
/// </summary>
[System.Serializable]
public class TileClass
{
    public eTileType type;
    public eTileEntity entity;
    public eMinimapType minimapType;
    public int sector;                              // index of the sector the tile lies in
    public TriggerClass trigger;
    public Enemy_Control enemy;
}
