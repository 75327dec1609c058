using System.Collections.Generic;

/// <summary>
/// A merchant's stock: its bag pages and the player level it was rolled for.
/// </summary>
public class StoreClass
{
    public List<ItemClass[]> bag;
    public int level;
}
