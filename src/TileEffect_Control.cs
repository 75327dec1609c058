using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Damage lying on floor tiles for a while (burning ground, poison clouds, ...), placed by
/// grenades (Grenade_Control), missile impacts (missileControl) and tile-effect skills
/// (Skillbutton_Control). Every tickInterval seconds each effect hurts whoever stands on its
/// tile: the player when the effect comes from an enemy, otherwise the enemy on the tile.
/// damage is per second.
/// </summary>
public class TileEffect_Control : MonoBehaviour
{
    public Player_Control playerControl;
    /// <summary>
    /// Shown on a tile whose effect is visible, one per eDamageType (an entry may stay empty).
    /// </summary>
    public GameObject[] prefabTileEffect;
    public float tickInterval = 0.5f;

    class TileEffect
    {
        public Vector2Int tile;
        public eDamageType type;
        public float damage;
        public float endTime;
        public bool fromEnemy;
        public GameObject visual;
    }

    List<TileEffect> effects;
    Dungeon_Control dungeonControl;
    float lastTickTime;

    public void Initialize()
    {
        dungeonControl = InstanceFinder.Find<Dungeon_Control>();
        effects = new List<TileEffect>();
        lastTickTime = Time.time;
    }

    /// <summary>
    /// A tile that already holds an effect of the same type and side keeps one effect: the
    /// higher damage and the later end.
    /// </summary>
    public void AddTileEffect(Vector2Int tile, eDamageType type, float damage, float duration, bool visible, bool fromEnemy = false)
    {
        foreach (TileEffect effect in effects)
        {
            if (effect.tile == tile && effect.type == type && effect.fromEnemy == fromEnemy)
            {
                effect.damage = Mathf.Max(effect.damage, damage);
                effect.endTime = Mathf.Max(effect.endTime, Time.time + duration);
                return;
            }
        }

        TileEffect newEffect = new TileEffect();
        newEffect.tile = tile;
        newEffect.type = type;
        newEffect.damage = damage;
        newEffect.endTime = Time.time + duration;
        newEffect.fromEnemy = fromEnemy;
        if (visible && (int)type < prefabTileEffect.Length && prefabTileEffect[(int)type] != null)
        {
            newEffect.visual = Instantiate(prefabTileEffect[(int)type], Dungeon_Control.Tile2Pos(tile, true), Quaternion.identity);
        }
        effects.Add(newEffect);
    }

    /// <summary>
    /// Removes every effect, when a level is left or the player dies.
    /// </summary>
    public void CleanUp()
    {
        foreach (TileEffect effect in effects)
        {
            if (effect.visual != null) { Destroy(effect.visual); }
        }
        effects.Clear();
    }

    void Update()
    {
        if (effects == null || Time.time - lastTickTime < tickInterval) { return; }
        lastTickTime = Time.time;

        // Backwards, because ended effects are removed on the way.
        for (int i = effects.Count - 1; i >= 0; i--)
        {
            TileEffect effect = effects[i];
            if (Time.time > effect.endTime)
            {
                if (effect.visual != null) { Destroy(effect.visual); }
                effects.RemoveAt(i);
                continue;
            }

            TileClass tile = dungeonControl.activeTileMap[effect.tile.x, effect.tile.y];
            List<DamageClass> damage = new List<DamageClass>();
            damage.Add(new DamageClass(effect.type, effect.damage * tickInterval));
            if (effect.fromEnemy)
            {
                if (tile.entity == eTileEntity.player && playerControl != null && !playerControl.AI.dead)
                {
                    playerControl.GetDamage(damage);
                }
            }
            else if (tile.entity == eTileEntity.enemy && tile.enemy != null && tile.enemy.AI.isAlive)
            {
                tile.enemy.GetDamage(damage);
            }
        }
    }
}
