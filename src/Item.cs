/*
 * Item data and the gems or runes that go into item sockets. ItemClass carries an item's names,
 * asset paths and Unity objects, prices, stats, requirements, socket data, property lists and
 * sounds. Its copy constructor rebuilds the list fields with new elements but shares Unity
 * objects. CopyForSave builds a copy that keeps asset paths and leaves the Unity object fields
 * unset. SocketItemClass is built from an ItemClass that is itself a gem or rune, and
 * InsertedSocketItem records only the type and quality of one filled socket. Static comparers sort
 * items by level, type, weapon, quality or price, and ItemInfoEditor holds display colours, font
 * sizes and label strings.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Record of one filled socket. It keeps only the four socket enums and drops the property lists
/// and level requirement, so an ItemClass can list its inserted gems and runes compactly.
/// </summary>
[System.Serializable]
public class InsertedSocketItem
{
    public eSocketType type;
    public eSocketGemType gemType;
    public eSocketRuneType runeType;
    public eSocketQuality quality;

    public InsertedSocketItem() { }

    /// <summary>
    /// Takes the four socket enums from a SocketItemClass and ignores its property and reqLevel. A
    /// null argument throws NullReferenceException.
    /// </summary>
    public InsertedSocketItem(SocketItemClass socketItem)
    {
        type = socketItem.type;
        gemType = socketItem.gemType;
        runeType = socketItem.runeType;
        quality = socketItem.quality;
    }

    /// <summary>
    /// Field-by-field copy, used when ItemClass copies its insertedSocketItem list.
    /// </summary>
    public InsertedSocketItem(InsertedSocketItem socketItem)
    {
        type = socketItem.type;
        gemType = socketItem.gemType;
        runeType = socketItem.runeType;
        quality = socketItem.quality;
    }
}

/// <summary>
/// Socket item as built from a gem or rune ItemClass. Unlike InsertedSocketItem, it also carries
/// that item's socket property lists and level requirement.
/// </summary>
public class SocketItemClass
{
    public eSocketType type;
    public eSocketGemType gemType;
    public eSocketRuneType runeType;
    public eSocketQuality quality;

    public int reqLevel;
    /// <summary>
    /// Array of property lists, taken as is from the source item's socketProperty.
    /// </summary>
    public List<PropertyClassNew>[] property;

    public SocketItemClass() { }

    /// <summary>
    /// Reads the socket fields of an item that is itself a socket item. It takes socketType,
    /// gemType, runeType, socketQuality, socketProperty and reqLevel.
    /// </summary>
    public SocketItemClass(ItemClass socketItem)
    {
        type = socketItem.socketType;
        gemType = socketItem.gemType;
        runeType = socketItem.runeType;
        quality = socketItem.socketQuality;
        // Assigns the same array reference, not a copy. Changes to the lists through either object
        // show up in both.
        property = socketItem.socketProperty;
        reqLevel = socketItem.reqLevel;
    }
}

public class ItemClass
{
    public string version;
    public string serial;

    public string key_nameID;
    public string nameID;
    public string key_prefix;
    public string strPrefix;
    public string key_suffix;
    public string strSuffix;

    /// <summary>
    /// Number of sockets the item has. canAddSocketItem compares it with insertedSocketItem.Count,
    /// and isSocketable compares it with maxSocketCount.
    /// </summary>
    public int socketCount;
    public int armorSlot;

    // Object and Drop
    public GameObject modelBody;
    /// <summary>
    /// CopyForSave keeps modelBodyPath, modelDropPath and iconTexturePath but leaves modelBody,
    /// modelDrop and icon null in its result.
    /// </summary>
    public string modelBodyPath;
    public GameObject modelDrop;
    public string modelDropPath;
    public Texture2D icon;
    public string iconTexturePath;
    public float iconSize;
    public bool invBig;

    // Shop
    public bool fromMerchant;
    public bool identified;
    public bool examined;
    public int priceSell;
    public int basePriceSell;
    public int priceBuy;
    public int priceUnidentified;
    public int priceGambler;
    public bool resold;

    // Stats
    public float durability;
    public float maxDurability;
    public float baseMaxDurability;
    public int qLvl;
    public eItemType type;
    public eItemQuality quality;
    public eWeightClass weight;

    // Set
    public SetItemClass setData;
    /// <summary>
    /// CopyForSave keeps setDataPath and setItemID but not the setData object.
    /// </summary>
    public string setDataPath;
    public string setItemID;

    // requirements
    public int reqStrength;
    public int reqDexterity;
    public int reqVitality;
    public int reqSpirituality;
    public int reqLevel;
    
    // default properties
    public float defense;
    public float baseDefense;
    public int blockChance;
    public int baseBlockChance;
    public float blockRate;
    public float baseBlockRate;
    public float damMin;
    public float baseDamMin;
    public float damMax;
    public float baseDamMax;
    public float attackRating;
    public float baseAttackRating;
    public eWeaponType wType;
    public bool twoHand;
    public float attSpeed;
    public float baseAttSpeed;
    public float attackRange;
    public float strDamBonus;
    public float dexDamBonus;

    public float fireDamage;
    public float fireDamageMax;

    public float iceDamage;
    public float iceDamageMax;
    public float lightningDamage;
    public float lightningDamageMax;
    public float poisonDamage;
    public float magicDamage;
    public float bleedChance;

    // potions
    public float potionLifeMax;
    public float basePotionLifeMax;
    public float potionLife;
    public float potionLifeReg;
    public float basePotionLifeReg;
    public float potionPullSize;
    public float basePotionPullSize;

    // psionic item
    public float force;
    public float baseForce;
    public float castSpeed;
    public float baseCastSpeed;
    public float psiForceBonus;

    // Upgrading
    [Header("Socket Item")]
    public eSocketType socketType;
    public eSocketGemType gemType;
    public eSocketRuneType runeType;
    public eSocketQuality socketQuality;
    public string transliteration;
    public int upgradeCount;      // how often was the item upgraded??

    // Components
    public List<ItemComponent> component;
    public List<PropertyClassNew> property;
    /// <summary>
    /// Holds one entry per filled socket. canAddSocketItem compares its Count with socketCount.
    /// </summary>
    public List<InsertedSocketItem> insertedSocketItem;
    public List<PropertyClassNew> propertyFromSocket;
    public List<PropertyClassNew>[] socketProperty;

    // Sound
    public AudioClip sfxDrop;
    public string dropSoundPath;
    public AudioClip[] sfxBlock;          // will be played if item hits a wall
    public AudioClip[] sfxImpact;          // will be played if weapon hits target
    public AudioClip[] sfxAttack;        // weapon swoosh on attack

    /// <summary>
    /// Leaves every list field null. Set component before passing such an item to the copy
    /// constructor, and set all four list fields before passing it to CopyForSave, or their foreach
    /// loops throw.
    /// </summary>
    public ItemClass() { }

    /// <summary>
    /// Builds a copy of template. Value fields and Unity object references (models, icon, setData,
    /// clip arrays) are assigned directly and so are shared. The component, property,
    /// insertedSocketItem, propertyFromSocket and socketProperty lists are rebuilt with new element
    /// objects, so adding, removing or replacing entries on the copy leaves the template's lists
    /// untouched.
    /// </summary>
    public ItemClass(ItemClass template)
    {
        version = template.version;
        serial = template.serial;
        key_nameID = template.key_nameID;
        nameID = template.nameID;
        key_prefix = template.key_prefix;
        strPrefix = template.strPrefix;
        key_suffix = template.key_suffix;
        strSuffix = template.strSuffix;
        socketCount = template.socketCount;
        armorSlot = template.armorSlot;
        modelBody = template.modelBody;
        modelBodyPath = template.modelBodyPath;
        modelDrop = template.modelDrop;
        modelDropPath = template.modelDropPath;
        icon = template.icon;
        iconTexturePath = template.iconTexturePath;
        iconSize = template.iconSize;
        invBig = template.invBig;

        fromMerchant = template.fromMerchant;
        identified = template.identified;
        examined = template.examined;
        priceSell = template.priceSell;
        basePriceSell = template.basePriceSell;
        priceBuy = template.priceBuy;
        priceUnidentified = template.priceUnidentified;
        priceGambler = template.priceGambler;
        resold = template.resold;

        durability = template.durability;
        maxDurability = template.maxDurability;
        baseMaxDurability = template.baseMaxDurability;
        qLvl = template.qLvl;
        type        = template.type;
        quality     = template.quality;
        weight      = template.weight;

        setData = template.setData;
        setDataPath = template.setDataPath;
        setItemID = template.setItemID;

        // requirements
        reqStrength = template.reqStrength;
        reqDexterity = template.reqDexterity;
        reqVitality = template.reqVitality;
        reqSpirituality = template.reqSpirituality;
        reqLevel = template.reqLevel;
        
        // properties
        defense = template.defense;
        baseDefense         = template.baseDefense;
        blockChance = template.blockChance;
        baseBlockChance = template.baseBlockChance;
        blockRate = template.blockRate;
        baseBlockRate = template.baseBlockRate;

        damMin              = template.damMin;
        baseDamMin          = template.baseDamMin;
        damMax              = template.damMax;
        baseDamMax          = template.baseDamMax;
        attackRating        = template.attackRating;
        baseAttackRating    = template.baseAttackRating;
        wType               = template.wType;
        twoHand             = template.twoHand;
        attSpeed            = template.attSpeed;
        baseAttSpeed        = template.baseAttSpeed;
        attackRange         = template.attackRange;
        strDamBonus         = template.strDamBonus;
        dexDamBonus         = template.dexDamBonus;

        fireDamage          = template.fireDamage;
        fireDamageMax       = template.fireDamageMax;

        iceDamage           = template.iceDamage;
        iceDamageMax        = template.iceDamageMax;

        lightningDamage     = template.lightningDamage;
        lightningDamageMax  = template.lightningDamageMax;

        poisonDamage        = template.poisonDamage;
        magicDamage         = template.magicDamage;
        bleedChance         = template.bleedChance;

        // potions
        potionLifeMax       = template.potionLifeMax;
        basePotionLifeMax   = template.basePotionLifeMax;
        potionLife          = template.potionLife;
        potionLifeReg       = template.potionLifeReg;
        basePotionLifeReg   = template.basePotionLifeReg;
        potionPullSize      = template.potionPullSize;
        basePotionPullSize  = template.basePotionPullSize;

        // psionic item
        force = template.force;
        baseForce = template.baseForce;
        castSpeed = template.castSpeed;
        baseCastSpeed = template.baseCastSpeed;
        psiForceBonus = template.psiForceBonus;

        socketType = template.socketType;
        gemType = template.gemType;
        runeType = template.runeType;
        socketQuality = template.socketQuality;

        transliteration = template.transliteration;
        upgradeCount = template.upgradeCount;

        // component has no null check. A template whose component list is null makes this foreach
        // throw NullReferenceException.
        component = new List<ItemComponent>();
        foreach (ItemComponent tempComponent in template.component)
        {
            ItemComponent newComponent = new ItemComponent(tempComponent);
            component.Add(newComponent);
        }

        property = new List<PropertyClassNew>();
        // A null list on the template gives an empty list on the copy, not null. The same holds
        // for insertedSocketItem and propertyFromSocket below.
        if (template.property != null)
        {
            foreach (PropertyClassNew tempProperty in template.property)
            {
                PropertyClassNew newProperty = new PropertyClassNew(tempProperty);
                property.Add(newProperty);
            }
        }

        insertedSocketItem = new List<InsertedSocketItem>();
        if (template.insertedSocketItem != null)
        {
            foreach (InsertedSocketItem tempProperty in template.insertedSocketItem)
            {
                InsertedSocketItem newItem = new InsertedSocketItem(tempProperty);
                insertedSocketItem.Add(newItem);
            }
        }

        propertyFromSocket = new List<PropertyClassNew>();
        if (template.propertyFromSocket != null)
        {
            foreach (PropertyClassNew tempProperty in template.propertyFromSocket)
            {
                PropertyClassNew newProperty = new PropertyClassNew(tempProperty);
                propertyFromSocket.Add(newProperty);
            }
        }

        // A null socketProperty stays null on the copy. Otherwise the new array has the same
        // length, and each slot gets a new list. A null slot in the template throws in the inner
        // foreach.
        if (template.socketProperty != null)
        {
            socketProperty = new List<PropertyClassNew>[template.socketProperty.Length];
            for (int i = 0; i < socketProperty.Length; i++)
            {
                socketProperty[i] = new List<PropertyClassNew>();
                foreach (PropertyClassNew tempProperty in template.socketProperty[i])
                {
                    PropertyClassNew newProperty = new PropertyClassNew(tempProperty);
                    socketProperty[i].Add(newProperty);
                }
            }
        }

        // Sound
        sfxDrop = template.sfxDrop;
        dropSoundPath = template.dropSoundPath;
        // The clip arrays are assigned by reference, so the copy and the template share the same
        // AudioClip arrays.
        sfxBlock = template.sfxBlock;
        sfxImpact = template.sfxImpact;
        sfxAttack = template.sfxAttack;
    }

    public override string ToString()
    {
        // For nameID "axe" and type melee this gives "[ItemClass] NameID:axe Type:melee".
        return string.Format("[ItemClass] NameID:" + nameID + " Type:" + type.ToString());
    }

    // Copy with fixed path, to not save unity object 'icon'
    public static ItemClass CopyForSave(ItemClass item)
    {
        // Starts from an empty item and copies value fields and path strings only. modelBody,
        // modelDrop, icon, setData and every AudioClip field stay null.
        ItemClass newItem = new ItemClass();

        newItem.version = item.version;
        newItem.serial = item.serial;
        newItem.nameID = item.nameID;
        newItem.key_nameID = item.key_nameID;
        newItem.strPrefix = item.strPrefix;
        newItem.key_prefix = item.key_prefix;
        newItem.strSuffix = item.strSuffix;
        newItem.key_suffix = item.key_suffix;
        newItem.armorSlot = item.armorSlot;
        newItem.modelBodyPath = item.modelBodyPath;
        newItem.modelDropPath = item.modelDropPath;
        newItem.iconTexturePath = item.iconTexturePath;
        newItem.dropSoundPath = item.dropSoundPath;
        newItem.iconSize = item.iconSize;
        newItem.invBig = item.invBig;

        // fromMerchant, examined, all price fields, resold and upgradeCount are not copied and
        // keep their default values in the result.
        newItem.identified = item.identified;
        newItem.maxDurability = item.maxDurability;
        newItem.baseMaxDurability = item.baseMaxDurability;
        newItem.durability = item.durability;

        newItem.qLvl = item.qLvl;
        newItem.type = item.type;
        newItem.weight = item.weight;
        newItem.quality = item.quality;

        newItem.reqStrength = item.reqStrength;
        newItem.reqDexterity = item.reqDexterity;
        newItem.reqVitality = item.reqVitality;
        newItem.reqSpirituality = item.reqSpirituality;
        newItem.reqLevel = item.reqLevel;

        newItem.wType = item.wType;
        newItem.twoHand = item.twoHand;
        newItem.attSpeed = item.attSpeed;
        newItem.baseAttSpeed = item.baseAttSpeed;
        newItem.strDamBonus = item.strDamBonus;
        newItem.dexDamBonus = item.dexDamBonus;

        newItem.defense = item.defense;
        newItem.baseDefense = item.baseDefense;

        newItem.blockChance = item.blockChance;
        newItem.baseBlockChance = item.baseBlockChance;
        newItem.blockRate = item.blockRate;
        newItem.baseBlockRate = item.baseBlockRate;

        newItem.damMin = item.damMin;
        newItem.baseDamMin = item.baseDamMin;
        newItem.damMax = item.damMax;
        newItem.baseDamMax = item.baseDamMax;

        newItem.fireDamage = item.fireDamage;
        newItem.fireDamageMax = item.fireDamageMax;

        newItem.iceDamage = item.iceDamage;
        newItem.iceDamageMax = item.iceDamageMax;

        newItem.lightningDamage = item.lightningDamage;
        newItem.lightningDamageMax = item.lightningDamageMax;

        newItem.poisonDamage = item.poisonDamage;
        newItem.magicDamage = item.magicDamage;
        newItem.bleedChance = item.bleedChance;

        newItem.attackRating = item.attackRating;
        newItem.baseAttackRating = item.baseAttackRating;
        newItem.attackRange = item.attackRange;

        newItem.potionLifeMax = item.potionLifeMax;
        newItem.basePotionLifeMax = item.basePotionLifeMax;
        newItem.potionLife = item.potionLife;
        newItem.potionLifeReg = item.potionLifeReg;
        newItem.basePotionLifeReg = item.basePotionLifeReg;
        newItem.potionPullSize = item.potionPullSize;
        newItem.basePotionPullSize = item.basePotionPullSize;

        newItem.force = item.force;
        newItem.baseForce = item.baseForce;
        newItem.castSpeed = item.castSpeed;
        newItem.baseCastSpeed = item.baseCastSpeed;
        newItem.psiForceBonus = item.psiForceBonus;

        newItem.socketCount = item.socketCount;
        newItem.socketType = item.socketType;
        newItem.gemType = item.gemType;
        newItem.runeType = item.runeType;
        newItem.transliteration = item.transliteration;
        newItem.socketQuality = item.socketQuality;

        // None of these four loops checks for null. item.propertyFromSocket, component, property
        // and insertedSocketItem must all be non-null, or the call throws NullReferenceException.
        newItem.propertyFromSocket = new List<PropertyClassNew>();
        foreach (PropertyClassNew tempSocketProp in item.propertyFromSocket)
        {
            PropertyClassNew newSocketProp = new PropertyClassNew(tempSocketProp);
            newItem.propertyFromSocket.Add(newSocketProp);
        }

        newItem.component = new List<ItemComponent>();
        foreach (ItemComponent tempComponent in item.component)
        {
            ItemComponent newComponent = new ItemComponent(tempComponent);
            newItem.component.Add(newComponent);
        }

        newItem.property = new List<PropertyClassNew>();
        foreach (PropertyClassNew tempProperty in item.property)
        {
            PropertyClassNew newProperty = new PropertyClassNew(tempProperty);
            newItem.property.Add(newProperty);
        }

        newItem.insertedSocketItem = new List<InsertedSocketItem>();
        foreach (InsertedSocketItem tempSocketItem in item.insertedSocketItem)
        {
            InsertedSocketItem newSocketItem = new InsertedSocketItem(tempSocketItem);
            newItem.insertedSocketItem.Add(newSocketItem);
        }

        // socketProperty is not copied and stays null in the saved item, unlike in the copy
        // constructor.
        newItem.setDataPath = item.setDataPath;
        newItem.setItemID = item.setItemID;
        
        return newItem;
    }

    /// <summary>
    /// Each Compare method fits Comparison&lt;ItemClass&gt; and can be passed to
    /// List&lt;ItemClass&gt;.Sort, where a negative result puts a before b. Here qLvl 3 against
    /// qLvl 8 gives a negative result, so lower levels sort first.
    /// </summary>
    public static int CompareLvl(ItemClass a, ItemClass b)
    {
        return a.qLvl.CompareTo(b.qLvl);
    }

    public static int CompareType(ItemClass a, ItemClass b)
    {
        // Enum fields compare by their underlying numeric values, so the order follows the values
        // of the eItemType members.
        return a.type.CompareTo(b.type);
    }

    public static int CompareWeapon(ItemClass a, ItemClass b)
    {
        return a.wType.CompareTo(b.wType);
    }

    public static int CompareQuality(ItemClass a, ItemClass b)
    {
        return a.quality.CompareTo(b.quality);
    }

    /// <summary>
    /// Multi-key order where the first key that differs decides. The keys are type, then wType,
    /// socketType, gemType, qLvl, reqLevel and finally quality. Two items with the same type,
    /// wType, socketType and gemType and qLvl 5 and 7 compare negative at qLvl, before reqLevel is
    /// looked at.
    /// </summary>
    public static int CompareAll(ItemClass a, ItemClass b)
    {
        int i = a.type.CompareTo(b.type);
        if (i == 0)
        {
            i = a.wType.CompareTo(b.wType);
            if (i == 0)
            {
                i = a.socketType.CompareTo(b.socketType);
                if (i == 0)
                {
                    i = a.gemType.CompareTo(b.gemType);
                    if (i == 0)
                    {
                        i = a.qLvl.CompareTo(b.qLvl);
                        if (i == 0)
                        {
                            i = a.reqLevel.CompareTo(b.reqLevel);
                            if (i == 0)
                                return a.quality.CompareTo(b.quality);
                        }
                    }
                }
            }
        }
        return i;
    }

    /// <summary>
    /// Groups by type, then wType, and within a group sorts priceSell from high to low, because the
    /// arguments are swapped. With a.priceSell 100 and b.priceSell 250, 250.CompareTo(100) is
    /// positive, so b comes first.
    /// </summary>
    public static int ComparePrizeSell(ItemClass a, ItemClass b)
    {
        int i = a.type.CompareTo(b.type);
        if (i == 0)
        {
            i = a.wType.CompareTo(b.wType);
            if (i == 0)
                return b.priceSell.CompareTo(a.priceSell);
        }
        return i;
    }

    /// <summary>
    /// Same grouping as ComparePrizeSell, but priceBuy sorts from low to high.
    /// </summary>
    public static int ComparePrizeBuy(ItemClass a, ItemClass b)
    {
        int i = a.type.CompareTo(b.type);
        if (i == 0)
        {
            i = a.wType.CompareTo(b.wType);
            if (i == 0)
                return a.priceBuy.CompareTo(b.priceBuy);
        }
        return i;
    }

    /// <summary>
    /// True only while free sockets remain. With socketCount 3 and two inserted items it is true;
    /// with three it is false. When socketCount is 0 the check returns before it reads
    /// insertedSocketItem, so a null list is only touched for items that have sockets.
    /// </summary>
    public bool canAddSocketItem
    {
        get
        {
            if (socketCount == 0 || insertedSocketItem.Count >= socketCount)
                return false;

            return true;
        }
    }

    /// <summary>
    /// Compares the current socket count with the type and quality limit. A magic melee item with
    /// socketCount 2 gives 2 &lt; 4, so true. Any type outside the five below has limit 0, so it
    /// gives false for any non-negative socketCount.
    /// </summary>
    public bool isSocketable
    {
        get
        {
            return socketCount < maxSocketCount;
        }
    }

    /// <summary>
    /// Socket limit by type, then quality. Melee, ranged, armor, helm and shield items allow 4 when
    /// magic, 1 when rare, and 4 or 6 when normal, high or low quality. Every other type or quality
    /// gives 0.
    /// </summary>
    public int maxSocketCount
    {
        get
        {
            switch (type)
            {
                case eItemType.melee:
                case eItemType.ranged:
                case eItemType.armor:
                case eItemType.helm:
                case eItemType.shield:

                    switch (quality)
                    {
                        case eItemQuality.magic:
                            return 4;

                        case eItemQuality.rare:
                            return 1;

                        case eItemQuality.normalQ:
                        case eItemQuality.highQ:
                        case eItemQuality.lowQ:

                            // A large inventory item of normal, high or low quality allows 6
                            // sockets instead of 4.
                            if (invBig)
                                return 6;

                            return 4;
                    }
                    // Any other quality of these five types leaves the inner switch here and falls
                    // through to return 0.
                    break;
            }

            return 0;
        }
    }
}

/// <summary>
/// Typed item component with up to two integer values. ItemClass keeps a list of these and copies
/// each entry in both copy routines.
/// </summary>
[System.Serializable]
public class ItemComponent
{
    public eItemCompType type;
    public int value;
    public int value2;
	
    public ItemComponent() {	}
	
    /// <summary>
    /// Values not given default to 0, so new ItemComponent(t) has value and value2 both 0.
    /// </summary>
    public ItemComponent(eItemCompType componentType, int componentValue = 0, int secComponentValue = 0)
    {
        type = componentType;
        value = componentValue;
        value2 = secComponentValue;
    }

    public ItemComponent(ItemComponent template)
    {
        type = template.type;
        value = template.value;
        value2 = template.value2;
    }
}

/// <summary>
/// Asset of display colours, font sizes and label strings for item details. Most labels come as an
/// info/str pair, and some str fields are arrays.
/// </summary>
public class ItemInfoEditor : ScriptableObject
{
    public Color[] colHeader;
    public Color colMain;
    public Color colDPS;
    public Color colFire;
    public Color colIce;
    public Color colPoison;
    public Color colRequirements;
    public Color colComponent;
    public Color colSetProp;

    public Color colSetItem;
    public Color colSetItemEquiped;

    public string infoSelectedItem;
    public string infoCompareItem;

    public float fontSizeHeader;
    public float fontSizeText;

    public string infoHeader;
    public string[] strHeader;

    public string infoGold;
    public string strGold;

    public string infoSellValue;
    public string strSellValue;

    public string infoQuestItem;
    public string infoUnIdentified;

    public string infoApS;
    public string strApS;

    public string infoDpS;
    public string strDpS;

    public string infoOneHand;
    public string[] strOneHand;

    public string infoTwoHand;
    public string[] strTwoHand;

    public string infoRanged;
    public string[] strRanged;

    public string infoDefense;
    public string strDefense;

    public string infoBlockChance;
    public string strBlockChance;

    public string infoBlockRate;
    public string strBlockRate;

    public string infoPotionCapacity;
    public string strPotionCapacity;

    public string infoPotionPullSize;
    public string strPotionPullSize;

    public string infoPotionRefill;
    public string strPotionRefill;

    public string infoDurability;

    public string infoIndestructible;

    public string infoRequiredHeader;
    public string infoRequired;
    public string[] strRequired;
    public string[] infoRequirementType;

    public string infoComponents;
    public string[] strComponents;

}
