/// <summary>
/// A damage effect a missile may leave on the tiles around its target. chance is a percent;
/// spawnRange is in tiles.
/// </summary>
[System.Serializable]
public class TileEffectClass
{
    public eDamageType type;
    public float damage;
    public float chance;
    public float spawnRange;

    public TileEffectClass()
    {
    }

    public TileEffectClass(TileEffectClass template)
    {
        type = template.type;
        damage = template.damage;
        chance = template.chance;
        spawnRange = template.spawnRange;
    }
}
