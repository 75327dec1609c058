using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A treasure class (Resources/Data/TreasureClass/...). One that holds entries (gold, treasure) is
/// a drop table; one without entries is an item class: autoTcType, Qlvl and the weapon or socket
/// fields choose the base item, and the four quality chances feed item_control's quality roll.
/// </summary>
public class TreasureClass : ScriptableObject
{
    public int id;
    public string nameID;
    public int group;
    public int lvl;

    /// <summary>
    /// Number of rolls per drop.
    /// </summary>
    [Header("Drop table")]
    public int picks;
    /// <summary>
    /// Weights of one roll: nothing, the gold class, or treasure[i] (chanceTreasure[i]).
    /// </summary>
    public int chanceNodrop;
    public TreasureClass gold;
    public int goldChance;
    public TreasureClass[] treasure;
    public int[] chanceTreasure;

    [Header("Item class")]
    public eItemType autoTcType;
    public int Qlvl;
    public eWeaponType weaponType;
    public bool twoHand;
    public eSocketType socketType;
    public eSocketGemType gemType;
    public eSocketRuneType runeType;

    [Header("Quality")]
    public float chanceUnique;
    public float chanceSet;
    public float chanceRare;
    public float chanceMagic;
    /// <summary>
    /// Set on a merchant's copy; its items are never lowQ.
    /// </summary>
    public bool fromStore;

    /// <summary>
    /// The item classes to roll for one drop of tc. Each of tc's picks rolls once over the
    /// weights chanceNodrop, goldChance and chanceTreasure; a hit on gold or treasure[i] adds
    /// that class's own Get, so nested tables are followed down to item classes. A roll on a
    /// class with no weights at all yields the class itself, so an item class with picks 1 gives
    /// itself once. A class reached through tc carries tc's fromStore and, per quality, the
    /// higher of the two chances; when that changes it, a copy is returned and the asset is left
    /// as it is.
    /// </summary>
    public List<TreasureClass> Get(TreasureClass tc)
    {
        List<TreasureClass> list = new List<TreasureClass>();
        for (int p = 0; p < tc.picks; p++)
        {
            int total = tc.chanceNodrop + tc.goldChance;
            if (tc.chanceTreasure != null)
            {
                for (int i = 0; i < tc.chanceTreasure.Length; i++)
                {
                    total += tc.chanceTreasure[i];
                }
            }
            if (total <= 0)
            {
                list.Add(tc);
                continue;
            }

            int roll = Random.Range(0, total);
            if (roll < tc.chanceNodrop)
            {
                continue;
            }
            roll -= tc.chanceNodrop;
            TreasureClass picked = null;
            if (roll < tc.goldChance)
            {
                picked = tc.gold;
            }
            else
            {
                roll -= tc.goldChance;
                for (int i = 0; i < tc.chanceTreasure.Length; i++)
                {
                    if (roll < tc.chanceTreasure[i])
                    {
                        picked = tc.treasure[i];
                        break;
                    }
                    roll -= tc.chanceTreasure[i];
                }
            }
            picked = Inherit(tc, picked);
            list.AddRange(picked.Get(picked));
        }
        return list;
    }

    private static TreasureClass Inherit(TreasureClass parent, TreasureClass child)
    {
        if ((parent.fromStore && !child.fromStore) || parent.chanceUnique > child.chanceUnique || parent.chanceSet > child.chanceSet ||
            parent.chanceRare > child.chanceRare || parent.chanceMagic > child.chanceMagic)
        {
            child = Instantiate(child);
            child.fromStore = child.fromStore || parent.fromStore;
            child.chanceUnique = Mathf.Max(child.chanceUnique, parent.chanceUnique);
            child.chanceSet = Mathf.Max(child.chanceSet, parent.chanceSet);
            child.chanceRare = Mathf.Max(child.chanceRare, parent.chanceRare);
            child.chanceMagic = Mathf.Max(child.chanceMagic, parent.chanceMagic);
        }
        return child;
    }
}
