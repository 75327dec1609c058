using System.Collections.Generic;

/// <summary>
/// A property on an item: the PropertyClass fields with the rolled value and value2.
/// affixFrequency is the frequency of the affix it came from (0 for fixed properties).
/// </summary>
[System.Serializable]
public class PropertyClassNew
{
    public string key_description;
    public string description;

    public eExecMode execMode;
    public ePropModType modType;
    public List<eItemCompType> itemComponent;
    public List<eCompType> totalComponent;
    public int value;
    public int value2;

    public ePowerUp powerUpEffect;
    public int chanceOnHit;
    public int chanceOnStrike;

    public float costMultiplier;
    public int affixFrequency;

    /// <summary>
    /// Sorts by costMultiplier from lowest to highest.
    /// </summary>
    public static int ComparePropCostMulti(PropertyClassNew a, PropertyClassNew b)
    {
        return a.costMultiplier.CompareTo(b.costMultiplier);
    }

    public PropertyClassNew()
    {
    }

    /// <summary>
    /// Copy; the component lists are copied too, so the copy shares nothing with the source.
    /// </summary>
    public PropertyClassNew(PropertyClassNew template)
    {
        key_description = template.key_description;
        description = template.description;
        execMode = template.execMode;
        modType = template.modType;
        if (template.itemComponent != null)
        {
            itemComponent = new List<eItemCompType>(template.itemComponent);
        }
        if (template.totalComponent != null)
        {
            totalComponent = new List<eCompType>(template.totalComponent);
        }
        value = template.value;
        value2 = template.value2;
        powerUpEffect = template.powerUpEffect;
        chanceOnHit = template.chanceOnHit;
        chanceOnStrike = template.chanceOnStrike;
        costMultiplier = template.costMultiplier;
        affixFrequency = template.affixFrequency;
    }

    /// <summary>
    /// A fixed property of a unique, set or socket item, or a rune word bonus: the PropertyClass
    /// fields with the entry's value and value2. The component lists are the asset's own, as for
    /// affix properties.
    /// </summary>
    public PropertyClassNew(BaseItemClass.strProp prop)
    {
        key_description = prop.property.keyName;
        description = prop.property.description;
        execMode = prop.property.execMode;
        modType = prop.property.modType;
        itemComponent = prop.property.itemComponent;
        totalComponent = prop.property.totalComponent;
        value = prop.value;
        value2 = prop.value2;
        powerUpEffect = prop.property.powerUpEffect;
        chanceOnHit = prop.property.chanceOnHit;
        chanceOnStrike = prop.property.chanceOnStrike;
        costMultiplier = prop.property.costMultiplier;
    }
}
