/*
 * Serializable snapshot of one generated dungeon stage: its level data and type, map and sector
 * sizes, sectors and tile grid, minimap and fog textures, and floor loot.
 */
using static LevelEditor;
using UnityEngine;

[System.Serializable]
public class DungeonSave
{
    public int stageIndex;

    public eLevelType stageType;
    public LevelClass dungeon;

    public Vector2Int mapRange;
    public Vector2Int sectorRange;
    public int sectorCount;   
    public int maxG;

    private int depth;

    public SectorTile[] sectors;
    public TileClass[,] tile;

    public Texture2D texMinimap;
    public Texture2D texFoW;
    public LootClass[] floorLoot;
}
