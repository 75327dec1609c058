using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A property definition (Resources/Data/PropertyClass), used by affixes, unique, set and socket
/// items and rune words. Items carry PropertyClassNew copies of it with their rolled values.
/// itemComponent lists what it changes on the item (execMode onItem), totalComponent what it
/// changes on the player; powerUpEffect other than none makes it an on-hit or on-strike reaction.
/// </summary>
public class PropertyClass : ScriptableObject
{
    public string keyName;
    public string description;

    public eExecMode execMode;
    public ePropModType modType;
    public List<eItemCompType> itemComponent;
    public List<eCompType> totalComponent;
    public int value;

    public ePowerUp powerUpEffect;
    public int chanceOnHit;
    public int chanceOnStrike;

    /// <summary>
    /// Weight of the property in the item price.
    /// </summary>
    public float costMultiplier;
}
