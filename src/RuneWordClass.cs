using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A rune word (Resources/Data/Runewords): an item of an included type whose sockets hold exactly
/// these runes, in this order, gets bonusProp instead of the runes' own properties.
/// </summary>
public class RuneWordClass : ScriptableObject
{
    public string key_nameID;
    public string nameID;
    public int requiredPlayerLvl;

    public List<eSocketRuneType> runes;
    public eItemType[] includedItem;
    /// <summary>
    /// Checked only for melee and ranged items.
    /// </summary>
    public eWeaponType[] includedWeapon;

    public List<BaseItemClass.strProp> bonusProp;
}
