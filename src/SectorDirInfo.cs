using System.Collections.Generic;

/// <summary>
/// Sector prefabs of a tile set: per sector function, per sector type, the variations to pick
/// from at random.
/// </summary>
[System.Serializable]
public class SectorDirInfo
{
    /// <summary>
    /// Indexed by eSectorFunction.
    /// </summary>
    public FunctionClass[] functions;

    [System.Serializable]
    public class FunctionClass
    {
        /// <summary>
        /// Indexed by eSectorTileType - 2 (the types from deadEnd on have a model).
        /// </summary>
        public TypeClass[] types;
    }

    [System.Serializable]
    public class TypeClass
    {
        public List<VariationClass> variations;
    }

    [System.Serializable]
    public class VariationClass
    {
        public string sectorPath;                   // Resources path of the sector prefab
    }
}
