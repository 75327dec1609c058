/*
 * Builds, rebuilds and prices loot items from data assets loaded out of Resources. Initialize
 * fills the treasure-class table, the base, unique, set, gold, gem and rune templates, the affix
 * pools, runewords and the localized socket names; call it before anything else, because those
 * arrays start empty and keyword is null until then. A drop picks a base template, rolls a
 * quality, and falls back from unique to set to rare when no unused template fits. It then runs
 * SetupNewItem, AdjustItemStats, AdjustSockets, AddRandomProperties, CalculateItemCost and
 * IdentifyItem. Each item has a per-type list of components that sums its modifiers, from which
 * UpdateItemStats recomputes every derived stat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Newtonsoft.Json;

/// <summary>
/// Unity component that holds the inspector tuning for quality odds, prices and sounds, plus the
/// template data that Initialize loads; every drop, update, socketing and inventory scan in this
/// class reads from that shared state.
/// </summary>
[Serializable]
public class item_control : MonoBehaviour
{
    /// <summary>
    /// Lookup tables of localized display names, one string per socket enum member, indexed by the
    /// member's integer value; Initialize fills them and SetupNewItem reads them to name gems and
    /// runes.
    /// </summary>
    private class Key
    {
        public string[] socketGemType;
        public string[] socketRuneType;
        public string[] socketQuality;
    }
    
    /// <summary>
    /// Stays null until Initialize runs, so building any socket item before that throws inside
    /// SetupNewItem.
    /// </summary>
    private item_control.Key keyword;

    /// <summary>
    /// One tuning entry per quality tier: RollItemQualityFromTC reads indices 0 to 3 (unique, set,
    /// rare, magic) and SetBaseQualityValues reads indices 4 and 5.
    /// </summary>
    [Serializable]
    public struct ItemRatio
    {
        /// <summary>
        /// Inverse base chance: the starting probability is 1 / quality, so a value of 50 gives
        /// 0.02 before any bonuses.
        /// </summary>
        public float quality; // DropFactor
        /// <summary>
        /// Cap on the chance after the level bonus and magic find are applied but before the
        /// treasure-class factor, so a TC factor below 1 can still bring the result under this cap.
        /// </summary>
        public float max;
        /// <summary>
        /// Weight that scales findMagic for this tier only, letting magic find affect rare drops
        /// more or less than unique drops.
        /// </summary>
        public float EMF;
    }
    
    public float minFactorFire;
    
    public float minFactorIce;
    
    public float minFactorLightning;
    
    /// <summary>
    /// Magic-find value; multiplied per tier by itemRatio[i].EMF in RollItemQualityFromTC, where
    /// positive values raise the chance with diminishing returns and negative ones lower it toward
    /// the qChanceMinMf floor.
    /// </summary>
    public float findMagic = 0f;
    
    /// <summary>
    /// Fraction of the maximum gold roll used as the minimum; clamped to 1..maxGold, so 0 lets the
    /// roll start at 1 and values of 1 or more pin the drop at the maximum.
    /// </summary>
    public float findGold = 0f;
    
[Header("Audio Files")]
    public AudioClip[] sfxBlockArrow;
    public AudioClip[] sfxBlockBlade;
    public AudioClip[] sfxBlockBlunt;
    public AudioClip[] sfxBlockStab;
    public AudioClip[] sfxImpactArrow;
    public AudioClip[] sfxImpactBlade;
    public AudioClip[] sfxImpactBlunt;
    public AudioClip[] sfxImpactStab;
    public AudioClip[] sfxAttackArrow;
    public AudioClip[] sfxAttackSmall;
    public AudioClip[] sfxAttackMedium;
    public AudioClip[] sfxAttackLarge;

[Header("max. Gold on Level 1")]
    public float goldBase;

    /// <summary>
    /// Empty arrays instead of null, so a search run before Initialize finds nothing, and GetItem
    /// logs a creation error and returns null instead of throwing on a null array.
    /// </summary>
    private BaseItemClass[] baseItem = new BaseItemClass[0];
    private BaseItemClass[] uniqueItem = new BaseItemClass[0];
    private BaseItemClass[] setItem = new BaseItemClass[0];
    private BaseItemClass[] goldStack = new BaseItemClass[0];
    private BaseItemClass[] gem = new BaseItemClass[0];
    private BaseItemClass[] rune = new BaseItemClass[0];
    private PropertyClass[] propertyClass = new PropertyClass[0];
    private RuneWordClass[] runeword = new RuneWordClass[0];

[Header("Item Quality")]
    public item_control.ItemRatio[] itemRatio;
    /// <summary>
    /// Exponent applied to the normalized gap between monster level and item level; with 2, a gap
    /// of half the larger level yields 0.25 of the maximum bonus.
    /// </summary>
    public float qChanceLvlDiffExponent = 2f; //normal quadratic
    /// <summary>
    /// Largest fractional boost from the level gap; the chance is multiplied by at most 1 + this
    /// value, which is 1.25 at the default.
    /// </summary>
    public float qChanceMaxLvlDiffBonus = 0.25f; // match FC2
    /// <summary>
    /// Shape constant of the saturating magic-find curve x / (x + k) * (k + 1), with x the
    /// normalized magic find; x = 1 gives exactly 1, so magic find at the norm doubles the chance.
    /// </summary>
    public float qChancePosMfFactor = 0.75f; //FC2 norm at 225EMF
    /// <summary>
    /// Effective magic find is clamped to plus or minus this value and divided by it, so -500
    /// becomes -1 and 500 becomes 1.
    /// </summary>
    public float qChanceMfNormFactor = 500f; //norm MF to 500 instead of 215(230)
    /// <summary>
    /// Lower bound for the magic-find multiplier: at -1 + 1 = 0 the chance would vanish, but this
    /// clamp keeps 1% of it.
    /// </summary>
    public float qChanceMinMf = 0.01f; //=-99% chance
    /// <summary>
    /// Affix pools for random properties; GetAffix copies one of them per call and removes picked
    /// groups from the copy only, so the pools stay intact.
    /// </summary>
    private AffixClass[] listPrefix = new AffixClass[0];
    private AffixClass[] listSuffix = new AffixClass[0];

    // Comparer for sorting. Instantiate the delegate once and reuse it.
    private System.Comparison<AffixClass> sortType = new System.Comparison<AffixClass>(AffixClass.CompareAffixFrequency);
    /// <summary>
    /// Used to order chosen prefixes so that the last entry supplies the item's prefix name, and to
    /// order suffixes before a random one is picked.
    /// </summary>
    private System.Comparison<AffixClass> byLvl = new System.Comparison<AffixClass>(AffixClass.CompareAffixLvl);
    /// <summary>
    /// Sorts the final random property list of magic and rare items by
    /// PropertyClassNew.ComparePropCostMulti.
    /// </summary>
    private System.Comparison<PropertyClassNew> byCost = new System.Comparison<PropertyClassNew>(PropertyClassNew.ComparePropCostMulti);

[Header("ItemCost")]
    public float propertyBaseCost;
    /// <summary>
    /// Indexed by the integer value of eItemQuality, so it needs an entry for every quality an item
    /// can hold.
    /// </summary>
    public float[] qualityCostFactor;
    /// <summary>
    /// Indexed by (int)eItemType for non-weapons; weaponTypeBaseCost on the next line is indexed by
    /// (int)eWeaponType for melee and ranged items.
    /// </summary>
    public float[] itemTypeBaseCost;
    public float[] weaponTypeBaseCost;
    /// <summary>
    /// Applied only to two-handed weapons that are not bow, xbow, spear or staff.
    /// </summary>
    public float twoHandMultiplier;
    /// <summary>
    /// Final scale applied to all non-socket prices before they are rounded up to a multiple of
    /// ten.
    /// </summary>
    public float overallScaleFactor;
    /// <summary>
    /// Buy price is the sell price times this charge; the gambler price also uses it.
    /// </summary>
    public float merchantCharge;
    public float GamblerCharge;

    /// <summary>
    /// Key names of unique items already present; UniqueItemAlreadyDroped both checks and records
    /// entries, and GetAllUniqueItems replaces the list with a fresh scan.
    /// </summary>
    public List<string> foundUniqueItems;
    /// <summary>
    /// Same bookkeeping as foundUniqueItems, for set items, via SetItemAlreadyDroped and
    /// GetAllSetItems.
    /// </summary>
    public List<string> foundSetItems;

/// <summary>
/// Cached once per type: the eLootType count sizes treasureType, and the eSocketItemType count
/// sizes the per-target property arrays of socket items.
/// </summary>
private static readonly string[] eLootTypeNames = Enum.GetNames(typeof(eLootType)) ;
private static readonly string[] eSocketItemTypeNames = Enum.GetNames(typeof(eSocketItemType)) ;
    
    /// <summary>
    /// Serials seen during the last CheckDupeItems pass, rebuilt from scratch on every call.
    /// </summary>
    public List<string> serials;

    /// <summary>
    /// Jagged table indexed by eLootType value; each slot holds every TreasureClass asset found in
    /// one Resources folder.
    /// </summary>
    public TreasureClass[][] treasureType;

    /// <summary>
    /// Loads all data sets once and translates their display names; run it before any drop, update
    /// or socketing call, since every other method reads the arrays it fills.
    /// </summary>
    public void Initialize()
    {
        // The outer size is the number of eLootType names, while literal indices up to 29 are
        // written below, so that enum needs at least 30 members or those assignments throw.
        treasureType = new TreasureClass[eLootTypeNames.Length][];

        // Each literal slot index must match the eLootType value for that loot source; the folders
        // are not assigned in index order.
        treasureType[0] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/03_Mon_Standard");
        treasureType[1] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/03_Mon_Champ");
        treasureType[2] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/03_Mon_Rare");
        treasureType[3] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/03_Mon_Super");
        treasureType[26] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/03_Mon_SupRep");
        treasureType[4] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/02_Chest_Standard");
        treasureType[5] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/02_Chest_Good");
        treasureType[6] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/04_Jeweler");
        treasureType[7] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/02_Chest_Unique");
        treasureType[8] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Melee");
        treasureType[9] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Ranged");
        treasureType[16] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Potion");
        treasureType[11] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Armor");
        treasureType[10] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Helm");
        treasureType[14] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Shield");
        treasureType[13] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Gloves");
        treasureType[12] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Boots");
        treasureType[15] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_Jewelry");
        treasureType[28] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/05_Rare_MagicMelee");
        treasureType[17] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/06_Merchant_Armor");
        treasureType[20] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/06_Merchant_Boots");
        treasureType[19] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/06_Merchant_Gloves");
        treasureType[18] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/06_Merchant_Helm");
        treasureType[22] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/06_Merchant_Melee");
        treasureType[24] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/06_Merchant_Potion");
        treasureType[23] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/06_Merchant_Ranged");
        treasureType[21] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/06_Merchant_Shield");
        treasureType[29] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/06_Merchant_Jewelry");
        treasureType[25] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/01_SocketGem");
        treasureType[27] = Resources.LoadAll<TreasureClass>("Data/TreasureClass/01_SocketRune");
        
        // LoadBaseItemClasses inspects element 0 of each folder, so every folder listed here must
        // contain at least one asset.
        baseItem = LoadBaseItemClasses("Data/BaseItem");
        uniqueItem = LoadBaseItemClasses("Data/BaseItemUnique");
        setItem = LoadBaseItemClasses("Data/SetItem");
        goldStack = LoadBaseItemClasses("Data/Gold");
        gem = LoadBaseItemClasses("Data/SocketItem/Gems");
        rune = LoadBaseItemClasses("Data/SocketItem/Runes");
        
        // Suffixes and prefixes are kept in separate pools because GetAffix picks from exactly one
        // pool per call.
        listSuffix = LoadAffixClasses("Data/Affix/Suffix");
        listPrefix = LoadAffixClasses("Data/Affix/Prefix");

        propertyClass = LoadPropertyClasses("Data/PropertyClass");

        runeword = LoadRuneWordClasses("Data/Runewords");

        // The returned array is not kept; the call matters because it writes translated names into
        // the loaded set assets.
        LoadSetClasses("Data/SetData");

        // Each table below is sized to its enum's member count and indexed by the cast value,
        // which assumes the enum values run 0, 1, 2 and so on without gaps.
        keyword = new Key();
        int i = Enum.GetNames(typeof(eSocketGemType)).Length;
        keyword.socketGemType = new string[i];
        for (int k = 0; k < i; k++)
        {
            // The translation key is built from the enum name, for example
            // "enum.socket.gemType.Amber" for the Amber member.
            keyword.socketGemType[k] = Localization.Translate("enum.socket.gemType." + ((eSocketGemType)k).ToString());
        }
        i = Enum.GetNames(typeof(eSocketQuality)).Length;
        keyword.socketQuality = new string[i];
        for (int k = 0; k < i; k++)
        {
            keyword.socketQuality[k] = Localization.Translate("enum.socket.quality." + ((eSocketQuality)k).ToString());
        }
        //for quality names use the eItemQuality-names translation keys
        i = Enum.GetNames(typeof(eSocketRuneType)).Length;
        keyword.socketRuneType = new string[i];
        for (int k = 0; k < i; k++)
        {
            // SetupNewItem splits each rune entry at '║' into a name and a transliteration, so
            // translations lacking exactly one separator display "N/A".
            keyword.socketRuneType[k] = Localization.Translate("enum.socket.runeType." + ((eSocketRuneType)k).ToString());
        }
    }

    #region load Classes
    /// <summary>
    /// Translates each set's name and each member's item name in place; members with an empty key
    /// keep their current itemName.
    /// </summary>
    private static SetItemClass[] LoadSetClasses(string pathToLoad)
    {
        var templateArray = Resources.LoadAll<SetItemClass>(pathToLoad);
        foreach (var item in templateArray)
        {
            item.setName = Localization.Translate(item.key_setName);
            if (item.items != null && item.items.Count > 0)
            {
                for (int i = 0; i < item.items.Count; i++)
                {
                    if (!string.IsNullOrEmpty(item.items[i].key_itemName))
                    {
                        // The element is copied, changed and written back so the update reaches
                        // the list even when its elements are value types.
                        var temp = item.items[i];
                        temp.itemName = Localization.Translate(temp.key_itemName);
                        item.items[i] = temp;
                    }
                }
            }
        }
        return templateArray;
    }
    
    /// <summary>
    /// Replaces each description with the translation of keyName; when the translator answers
    /// "N/A", the previous description is kept in parentheses instead, for example "Fire Damage"
    /// becomes "(Fire Damage)".
    /// </summary>
    private static PropertyClass[] LoadPropertyClasses(string pathToLoad)
    {
        var targetArray = Resources.LoadAll<PropertyClass>(pathToLoad);
        foreach (var t in targetArray)
        {
            var des = t.description;
            t.description = Localization.Translate(t.keyName);
            if (t.description == "N/A")
            {
                t.description = "(" + des + ")";
            }
        }
        return targetArray;
    }

    /// <summary>
    /// Stores the translated affix name in nameID, which AddRandomProperties later copies into
    /// strPrefix or strSuffix.
    /// </summary>
    private static AffixClass[] LoadAffixClasses(string pathToLoad)
    {
        var templateArray = Resources.LoadAll<AffixClass>(pathToLoad);
        foreach (var item in templateArray)
        {
            item.nameID = Localization.Translate(item.keyName);
        }
        return templateArray;
    }
    /// <summary>
    /// Translates template names unless the folder holds socket items, whose names SetupNewItem
    /// builds from the keyword tables instead.
    /// </summary>
    private static BaseItemClass[] LoadBaseItemClasses(string pathToLoad)
    {
        var templateArray = Resources.LoadAll<BaseItemClass>(pathToLoad);
        // The choice is made from element 0 alone, so a folder is treated as all-socket or
        // all-other, and an empty folder throws here.
        if (templateArray[0].type != eItemType.socket)
        {
            foreach (var item in templateArray)
            {
                item.nameID = Localization.Translate(item.keyName);
            }
        }
        return templateArray;
    }
    /// <summary>
    /// Runeword names are translated from key_nameID; CheckRuneWord later logs nameID when several
    /// runewords match.
    /// </summary>
    private static RuneWordClass[] LoadRuneWordClasses(string pathToLoad)
    {
        var templateArray = Resources.LoadAll<RuneWordClass>(pathToLoad);
        foreach (var item in templateArray)
        {
            item.nameID = Localization.Translate(item.key_nameID);
        }
        return templateArray;
    }

    #endregion

    #region update old items
    
    /// <summary>
    /// Rebuilds a saved unique or set item from its current template when the template's version
    /// differs; returns null for other qualities, for no matching template, or when the versions
    /// agree. The serial and socket count carry over, while stats, properties and components are
    /// rebuilt.
    /// </summary>
    public ItemClass UpdateUniqueItem(ItemClass oldItem)
    {
        bool needsUpdate = false;
        // Placeholder only; it is replaced on a match, and the keyName test below rejects it when
        // nothing matched.
        BaseItemClass newBase = ScriptableObject.CreateInstance<BaseItemClass>();
        if (oldItem.quality == eItemQuality.unique)
        {
            foreach (var bItem in uniqueItem)
            {
                // Matches by key or by localized name; a match with the same version does not stop
                // the loop, so a later entry with a different version can still be chosen.
                if (bItem.keyName == oldItem.key_nameID || bItem.nameID == oldItem.nameID)
                {
                    if (bItem.version != oldItem.version)
                    {
                        needsUpdate = true;
                        newBase = bItem;
                        break;
                    }
                }
            }
        }
        else if (oldItem.quality == eItemQuality.set)
        {
            foreach (var bItem in setItem)
            {
                if (bItem.keyName == oldItem.key_nameID || bItem.nameID == oldItem.nameID)
                {
                    if (bItem.version != oldItem.version)
                    {
                        needsUpdate = true;
                        newBase = bItem;
                        break;
                    }
                }
            }
        }

        // All three conditions are needed: needsUpdate alone could be true with a template that
        // has no key.
        if (needsUpdate && newBase != null && !string.IsNullOrEmpty(newBase.keyName))
        {
            ItemClass updatedItem = new ItemClass();

            var fullDur = false;
            // Near-full durability counts as full: with maxDurability 100, a durability of 96
            // exceeds 95 and the item is refilled at the end.
            if (oldItem.durability > oldItem.maxDurability * 0.95f)
            {
                fullDur = true;
            }

            updatedItem.quality = oldItem.quality;
            // The template's fixed properties replace the old ones entirely; GetComponents on the
            // next line resets every component to zero.
            updatedItem.property = GetFixedProperties(newBase);

            updatedItem.component = GetComponents(newBase.type);
            // SetupNewItem assigns a fresh serial, which is why the old serial is restored right
            // after.
            updatedItem = SetupNewItem(updatedItem, newBase);

            //important to set back old info
            updatedItem.serial = oldItem.serial;
            // A changed template maximum is taken over and forces a refill, since the old
            // durability may exceed the new limit.
            if (oldItem.maxDurability != newBase.maxDurability)
            {
                updatedItem.maxDurability = newBase.maxDurability;
                fullDur = true;
            }
            else
            {
                updatedItem.maxDurability = oldItem.maxDurability;
            }
            updatedItem.socketCount = oldItem.socketCount;
            // Marked examined so the rebuilt item does not behave like a fresh, unexamined drop.
            updatedItem.examined = true;

            // AdjustItemStats rolls the unique or set multiplier again and writes base stats,
            // maxDurability and a random durability; the durability is settled again further down.
            updatedItem = AdjustItemStats(updatedItem, newBase);

            CalculateItemCost(updatedItem);

            // Applies the fixed properties to the zeroed components and recomputes the derived
            // stats before durability is restored.
            if (updatedItem.identified == false)
            {
                IdentifyItem(updatedItem);
            }
            
            // Runs after identification, since UpdateItemStats inside IdentifyItem can change
            // maxDurability.
            if (fullDur)
            {
                updatedItem.durability = updatedItem.maxDurability;
            }
            else
            {
                updatedItem.durability = oldItem.durability;
            }
            return updatedItem;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Rebuilds a gem or rune from the first template with the same gem type and socket quality, or
    /// the same rune type, keeping only the serial; there is no version check, so any match
    /// rebuilds. Returns null when no template matches.
    /// </summary>
    public ItemClass UpdateSocketItem(ItemClass oldItem)
    {
        if (oldItem.socketType == eSocketType.gem)
        {
            foreach (var bItem in gem)
            {
                if (bItem.gemType == oldItem.gemType && bItem.socketQuality == oldItem.socketQuality)
                {
                    ItemClass updatedItem = new ItemClass();

                    // Socket items carry no ordinary properties; their effects live in
                    // socketProperty, one list per host kind, filled by CopySocketComponents.
                    updatedItem.property = new List<PropertyClassNew>();
                
                    updatedItem.component = GetComponents(bItem.type);
                    updatedItem = SetupNewItem(updatedItem, bItem);
                    updatedItem.serial = oldItem.serial;
                    updatedItem.quality = eItemQuality.normalQ;
                    CopySocketComponents(bItem, updatedItem);
                    updatedItem.identified = true;
                    CalculateItemCost(updatedItem);

                    return updatedItem;
                }
            }
        }
        else if (oldItem.socketType == eSocketType.rune)
        {
            foreach (var bItem in rune)
            {
                if (bItem.runeType == oldItem.runeType)
                {
                    ItemClass updatedItem = new ItemClass();

                    updatedItem.property = new List<PropertyClassNew>();
                
                    updatedItem.component = GetComponents(bItem.type);
                    updatedItem = SetupNewItem(updatedItem, bItem);
                    updatedItem.serial = oldItem.serial;
                    updatedItem.quality = eItemQuality.normalQ;
                    CopySocketComponents(bItem, updatedItem);
                    updatedItem.identified = true;
                    CalculateItemCost(updatedItem);

                    return updatedItem;
                }
            }
        }
        return null;
    }

    #endregion update old items

    /// ///////////////////////////////////////////////////////////////////////
    /// //////////////////// item drop logic //////////////////////////////////
    /// ///////////////////////////////////////////////////////////////////////

    public List<ItemClass> ItemDrop(TreasureClass treasureClass, int mLvl, bool noCrap = false, bool analize = false)
    {
        // Rolls one item per treasure-class entry that treasureClass.Get returns; null rolls are
        // skipped, so the list can be shorter than that set or empty. With analize set, each entry
        // yields a lightweight record from GetItemStatistics instead of a full item.
        List<ItemClass> dropList = new List<ItemClass>();

        // The expansion into concrete entries is done by TreasureClass.Get, which receives the
        // same object it is called on.
        List<TreasureClass> listForDrop = treasureClass.Get(treasureClass);
        foreach (var tC in listForDrop)
        {
            ItemClass itemRolled = new ItemClass();

            // The placeholder item made above is replaced by whichever branch runs.
            if (analize == false)
            {
                itemRolled = GetItemFromTC(tC, mLvl, noCrap);
            }
            else if (analize == true)
            {
                itemRolled = GetItemStatistics(tC, mLvl, noCrap);
            }
            if (itemRolled != null)
            {
                dropList.Add(itemRolled);
            }
        }

        return dropList;
    }

    /// <summary>
    /// Builds one item of an explicitly requested type and quality, for example for merchants;
    /// sockets are looked up by exact gem type and quality or by rune type. Other types take the
    /// highest-qLvl template at or below lvl among those that match. The item is returned
    /// identified, with fromMerchant set.
    /// </summary>
    public ItemClass GetItem(eItemType itemType, eItemQuality quality, int lvl, eWeaponType weaponType = eWeaponType.all, bool twoHand = false, int monLvl = 0, bool noCrap = false, eSocketType socketType = eSocketType.gem, eSocketGemType gemType = eSocketGemType.Amber, eSocketRuneType runeType = eSocketRuneType.Fehu, eSocketQuality socketQuality = eSocketQuality.cracked)
    {
        // A monster level of 0 means "use lvl", which then drives the socket cap and the affix
        // level range.
        if (monLvl == 0)
        {
            monLvl = lvl;
        }

        // Placeholder that the lookups below replace; a socketType other than gem or rune leaves
        // it in place.
        BaseItemClass newBase = ScriptableObject.CreateInstance<BaseItemClass>();

        int baseSelect = -1;

        if (itemType == eItemType.socket)
        {
            if (socketType == eSocketType.gem)
            {
                // Gem lookup needs both gem type and socket quality to match; the first match
                // wins.
                for (int i = 0; i < gem.Length; i++)
                {
                    if (gem[i].gemType == gemType && gem[i].socketQuality == socketQuality)
                    {
                        baseSelect = i;
                        break;
                    }
                }
                if (baseSelect < 0)
                {
                    Debug.Log("Item creation error: cannot find item for socketType: " + socketType + ", gemType: " + gemType + ", socketQuality: " + socketQuality);
                    return null;
                }
                // Socket items are always created as highQ regardless of the requested quality.
                quality = eItemQuality.highQ;
                newBase = gem[baseSelect];
            }
            else if (socketType == eSocketType.rune)
            {
                for (int i = 0; i < rune.Length; i++)
                {
                    if (rune[i].runeType == runeType)
                    {
                        baseSelect = i;
                        break;
                    }
                }
                if (baseSelect < 0)
                {
                    Debug.Log("Item creation error: cannot find item for socketType: " + socketType + ", gemType: " + gemType + ", socketQuality: " + socketQuality);
                    return null;
                }
                quality = eItemQuality.highQ;
                newBase = rune[baseSelect];
            }
        }
        else
        {
            // Scans all templates: the first match is taken unconditionally, and a later match
            // replaces it only when its qLvl is at most lvl and above the current pick. For
            // templates in order with qLvl 5, 12 and 20 and lvl 15, the result is 12.
            for (int i = 0; i < baseItem.Length; i++)
            {
                // Weapons must also match weapon type and handedness; every other type matches on
                // item type alone.
                if (baseItem[i].type == eItemType.melee || baseItem[i].type == eItemType.ranged)
                {
                    if (baseItem[i].type == itemType && baseItem[i].wType == weaponType && baseItem[i].twoHand == twoHand)
                    {
                        if (baseSelect >= 0)
                        {
                            if (baseItem[i].qLvl <= lvl && baseItem[i].qLvl > baseItem[baseSelect].qLvl)
                            {
                                baseSelect = i;
                            }
                        }
                        else
                        {
                            baseSelect = i;
                        }
                    }
                }
                else
                {
                    if (baseItem[i].type == itemType)
                    {
                        if (baseSelect >= 0)
                        {
                            if (baseItem[i].qLvl <= lvl && baseItem[i].qLvl > baseItem[baseSelect].qLvl)
                            {
                                baseSelect = i;
                            }
                        }
                        else
                        {
                            baseSelect = i;
                        }
                    }
                }
            }
            // Nothing of this type and handedness exists, so the call logs and returns null.
            if (baseSelect < 0)
            {
                Debug.Log("Item creation error: cannot find item for itemType: " + itemType + ", weaponType: " + weaponType + ", twoHand: " + twoHand + ", lvl: " + lvl);
                return null;
            }
            newBase = baseItem[baseSelect];
        }

        ItemClass newItem = new ItemClass();
        newItem.quality = quality;
        newItem.property = new List<PropertyClassNew>();
        
        // Quality fallback chain: unique becomes set and set becomes rare when no fitting template
        // exists or it already exists in the game; the check records the key as a side effect,
        // reserving it.
        if (newItem.quality == eItemQuality.unique)
        {
            // CheckForUnique picks randomly among uniques of the same type (and weapon type) whose
            // qLvl does not exceed the base's.
            BaseItemClass uniqueCheck = CheckForUnique(newBase);
            if (uniqueCheck != null && UniqueItemAlreadyDroped(uniqueCheck.keyName) == false)
            {
                newBase = uniqueCheck;
                newItem.property = GetFixedProperties(newBase);
            }
            else
            {
                newItem.quality = eItemQuality.set;
            }
        }

        // Also runs for an item that just fell back from unique, so it can still end as a set
        // item.
        if (newItem.quality == eItemQuality.set)
        {
            BaseItemClass setCheck = CheckForSetItem(newBase);
            if (setCheck != null && SetItemAlreadyDroped(setCheck.keyName) == false)
            {
                newBase = setCheck;
                newItem.property = GetFixedProperties(newBase);
            }
            else
            {
                newItem.quality = eItemQuality.rare;
            }
        }

        // Components come from the final template's type, so unique and set bases get the same
        // zeroed component layout as plain bases.
        newItem.component = GetComponents(newBase.type);
        newItem = SetupNewItem(newItem, newBase);
        
        // Sockets leave early with a fixed price and skip stat rolls, sockets and affixes.
        if (newItem.type == eItemType.socket)
        {
            newItem.quality = eItemQuality.highQ;
            CopySocketComponents(newBase, newItem);
            newItem.identified = true;            
            CalculateItemCost(newItem);
            return newItem;
        }        
        
        // Unexamined, unlike items rebuilt by UpdateUniqueItem.
        newItem.examined = false;
        newItem = AdjustItemStats(newItem, newBase);        
        // Only normal, low and high quality equipment receives sockets; AdjustSockets itself
        // enforces this.
        AdjustSockets(newItem, monLvl);
        
        // Only magic and rare items get random affixes; unique and set items already hold their
        // fixed properties.
        if (newItem.quality == eItemQuality.magic || newItem.quality == eItemQuality.rare)
        {
            newItem = AddRandomProperties(monLvl, newItem, noCrap);
        }
        CalculateItemCost(newItem);
        // fromMerchant makes IdentifyItem set durability to the maximum.
        newItem.fromMerchant = true;

        // Identified immediately, so property effects are already in the components and stats when
        // the item is returned.
        if (newItem.identified == false)
        {
            IdentifyItem(newItem);
        }

        return newItem;
    }

    /// <summary>
    /// Rolls one concrete item from a treasure-class entry: gold is sized from levels and findGold,
    /// and other types pick a random template from a qLvl band below the TC level. It then rolls
    /// quality, applies the unique, set and rare fallbacks, stats, sockets, affixes and cost.
    /// Returns null when nothing fits; items with properties come back unidentified.
    /// </summary>
    private ItemClass GetItemFromTC(TreasureClass TC, int mLvl, bool noCrap = false)
    {        
        BaseItemClass newBase = null;
        if (TC.autoTcType == eItemType.gold)
        {
            // Evaluated left to right in float, so Qlvl / 100 is not integer division. Example:
            // goldBase 10, mLvl 10, Qlvl 100 gives 10 * 1.15^10 ≈ 40.46, plus 1 is about 41.5.
            float maxGold = goldBase * Mathf.Pow(1.15f, mLvl) * TC.Qlvl / 100 + 1;
            // With findGold 0.5 and the example above, the minimum becomes about 20.7; with
            // findGold 0 it is clamped up to 1.
            float minGold = Mathf.Clamp(maxGold * findGold, 1, maxGold);
        
            // The float roll is truncated to an int, so it never reaches maxGold itself.
            int goldDrop = (int)Random.Range(minGold, maxGold);
            
            // Chooses the gold stack model: floor(log base 1.15 of gold / goldBase) divided by 4
            // in integer math, clamped to 0..8. Example: 30 gold with goldBase 10 gives log ≈
            // 7.86, then 7, then index 1.
            int selectGold = (int)Mathf.Log(goldDrop / goldBase, 1.15f);
            selectGold = Mathf.FloorToInt(selectGold / 4);
            // The clamp to 8 requires goldStack to hold at least nine templates.
            if (selectGold > 8)
            {
                selectGold = 8;
            }
            if (selectGold < 0)
            {
                selectGold = 0;
            }
            // Instantiate makes a copy, so writing the rolled amount does not alter the shared
            // gold template.
            newBase = Instantiate(goldStack[selectGold]);
            newBase.goldValue = goldDrop;
        }
        else
        {
            // Candidates are templates with qLvl in (searchLvl - 3, searchLvl]; when a band is
            // empty it steps down by 3. For Qlvl 10 the bands tried are 8–10, 5–7, 2–4 and then
            // -1–1, after which searchLvl becomes -2 and the loop ends.
            List<BaseItemClass> availableItems = new List<BaseItemClass>();

            int searchLvl = TC.Qlvl;
            // availableItems is empty at the start of each pass, because the loop breaks as soon
            // as anything is added.
            do
            {
                if(TC.autoTcType != eItemType.socket)
                {
                    for (int i = 0; i < baseItem.Length; i++)
                    {
                        if (baseItem[i].type == eItemType.melee || baseItem[i].type == eItemType.ranged)
                        {
                            if (baseItem[i].type == TC.autoTcType && baseItem[i].wType == TC.weaponType && baseItem[i].twoHand == TC.twoHand)
                            {
                                if (baseItem[i].qLvl <= searchLvl && baseItem[i].qLvl > searchLvl-3)
                                {
                                    availableItems.Add(baseItem[i]);
                                }
                            }
                        }
                        else
                        {
                            if (baseItem[i].type == TC.autoTcType)
                            {
                                if (baseItem[i].qLvl <= searchLvl && baseItem[i].qLvl >searchLvl- 3)
                                {
                                    availableItems.Add(baseItem[i]);
                                }
                            }
                        }
                    }
                }else if (TC.autoTcType == eItemType.socket)
                {
                    // Gem searches filter by gem type only, so the level band decides which gem
                    // quality drops; runes filter by rune type.
                    if (TC.socketType == eSocketType.gem)
                    {
                        for (int i = 0; i < gem.Length; i++)
                        {
                            if (gem[i].gemType == TC.gemType)
                            {
                                if (gem[i].qLvl <= searchLvl && gem[i].qLvl > searchLvl - 3)
                                {
                                    availableItems.Add(gem[i]);
                                }
                            }
                        }
                    }
                    else if (TC.socketType == eSocketType.rune)
                    {
                        for (int i = 0; i < rune.Length; i++)
                        {
                            if (rune[i].runeType == TC.runeType)
                            {
                                if (rune[i].qLvl <= searchLvl && rune[i].qLvl > searchLvl - 3)
                                {
                                    availableItems.Add(rune[i]);
                                }
                            }
                        }
                    }
                }

                // The pick is uniform within the band; templates in lower bands are reached only
                // when every higher band is empty.
                if (availableItems.Count > 0)
                {
                    newBase = availableItems[Random.Range(0, availableItems.Count)];
                    break;
                }
                else
                {
                    searchLvl -= 3;
                }
            } while (searchLvl > 0);
        }

        // Only one-handed misses are logged as errors; two-handed misses return null silently.
        if (newBase == null)
        {
            if (!TC.twoHand)
            {
                Debug.LogError("ITEM CREATION FAILURE: Cannot find Itemtype:" + TC.autoTcType + " weaponType:" + TC.weaponType + " twohanded:" + TC.twoHand + " Quality Level: " + TC.Qlvl);
            }
            return null;
        }
        
        ItemClass newItem = new ItemClass();        
        newItem.property = new List<PropertyClassNew>();
        
        // Gold and sockets skip the quality roll and keep the ItemClass default until they are
        // forced to highQ below.
        if (newBase.type!=eItemType.gold && newBase.type!=eItemType.socket)
        {
            newItem.quality = RollItemQualityFromTC(TC, mLvl, newBase.qLvl);
        }

        // Same unique, set and rare fallback chain as in GetItem, including the reservation side
        // effect of the "already dropped" checks.
        if (newItem.quality == eItemQuality.unique)
        {
            BaseItemClass uniqueCheck = CheckForUnique(newBase);
            if (uniqueCheck != null && UniqueItemAlreadyDroped(uniqueCheck.keyName) == false)
            {
                newBase = uniqueCheck;
                newItem.property = GetFixedProperties(newBase);
            }
            else
            {
                newItem.quality = eItemQuality.set;
            }
        }

        if (newItem.quality == eItemQuality.set)
        {
            BaseItemClass setCheck = CheckForSetItem(newBase);
            if (setCheck != null && SetItemAlreadyDroped(setCheck.keyName) == false)
            {
                newBase = setCheck;
                newItem.property = GetFixedProperties(newBase);
            }
            else
            {
                newItem.quality = eItemQuality.rare;
            }
        }

        // Components follow the final template type after any unique or set swap.
        newItem.component = GetComponents(newBase.type);
        newItem = SetupNewItem(newItem, newBase);

        // Gold returns before any pricing; its value came from goldValue, which SetupNewItem
        // copied into the price fields.
        if (newItem.type == eItemType.gold)
        {
            newItem.quality = eItemQuality.highQ;
            return newItem;
        }

        // Sockets get their fixed properties and price and are returned already identified.
        if (newItem.type == eItemType.socket)
        {
            newItem.quality = eItemQuality.highQ;
            CopySocketComponents(newBase, newItem);
            newItem.identified = true;
            CalculateItemCost(newItem);
            return newItem;
        }        
        
        newItem.examined = false;
        
        // Store treasure classes never sell low quality; such items are lifted to normal before
        // the base-quality reroll below.
        if (newItem.quality == eItemQuality.lowQ && TC.fromStore)
        {
            newItem.quality = eItemQuality.normalQ;
        }

        // A low-quality roll gets another chance to become normal or high via
        // SetBaseQualityValues.
        if (newItem.quality == eItemQuality.lowQ)
        {
            newItem = SetBaseQualityValues(mLvl, newItem);
        }

        // AdjustItemStats must follow the final quality, because its multiplier and name
        // adjectives depend on it.
        newItem = AdjustItemStats(newItem, newBase);        
        AdjustSockets(newItem, mLvl);
        
        
        if (newItem.quality == eItemQuality.magic || newItem.quality == eItemQuality.rare)
        {
            newItem = AddRandomProperties(mLvl, newItem, noCrap);
        }
        CalculateItemCost(newItem);
        
        // Items with properties stay unidentified so their effects are applied later by
        // IdentifyItem; items without properties are identified at once.
        if (newItem.property.Count > 0)
        {
            newItem.identified = false;
        }
        else
        {
            newItem.identified = true;
        }

        return newItem;
    }

    /// <summary>
    /// Mirrors the selection of GetItemFromTC for drop statistics but returns only type, weapon
    /// type, handedness and the raw quality roll. Socket templates are not searched, and no unique
    /// or set availability check runs, so the quality reflects the roll alone. Returns null when no
    /// band has a template.
    /// </summary>
    private ItemClass GetItemStatistics(TreasureClass TC, int mLvl, bool noCrap = false)
    {        
        BaseItemClass newBase = ScriptableObject.CreateInstance<BaseItemClass>();
        // Gold math matches GetItemFromTC, except that the roll stays a float until it is stored.
        if (TC.autoTcType == eItemType.gold)
        {
            float maxGold = goldBase * Mathf.Pow(1.15f, mLvl) * TC.Qlvl / 100 + 1;
            float minGold = Mathf.Clamp(maxGold * findGold, 1, maxGold);
        
            float goldDrop = Random.Range(minGold, maxGold);
            
            int selectGold = (int)Mathf.Log(goldDrop / goldBase, 1.15f);
            selectGold = Mathf.FloorToInt(selectGold / 4);
            if (selectGold > 8)
            {
                selectGold = 8;
            }
            if (selectGold < 0)
            {
                selectGold = 0;
            }
            newBase = goldStack[selectGold];
            newBase.goldValue = (int)goldDrop;
        }
        else
        {
            List<BaseItemClass> availableItems = new List<BaseItemClass>();

            int searchLvl = TC.Qlvl;
            do
            {
                for (int i = 0; i < baseItem.Length; i++)
                {
                    if (baseItem[i].type == eItemType.melee || baseItem[i].type == eItemType.ranged)
                    {
                        if (baseItem[i].type == TC.autoTcType && baseItem[i].wType == TC.weaponType && baseItem[i].twoHand == TC.twoHand)
                        {
                            if (baseItem[i].qLvl <= searchLvl && baseItem[i].qLvl > searchLvl-3)
                            {
                                availableItems.Add(baseItem[i]);
                            }
                        }
                    }
                    else
                    {
                        if (baseItem[i].type == TC.autoTcType)
                        {
                            if (baseItem[i].qLvl <= searchLvl && baseItem[i].qLvl >searchLvl- 3)
                            {
                                availableItems.Add(baseItem[i]);
                            }
                        }
                    }
                }

                if (availableItems.Count > 0)
                {
                    newBase = availableItems[Random.Range(0, availableItems.Count)];
                    break;
                }
                else
                {
                    searchLvl -= 3;
                }
            } while (searchLvl > 0);
            // Checked after the loop, because the loop exits without setting newBase when every
            // band is empty.
            if (availableItems.Count == 0)
            {
                return null;
            }
        }
        
	    ItemClass newItem = new ItemClass();        
        // Gold keeps the default quality; all other records get a real quality roll.
        if (newBase.type!=eItemType.gold)
        {
            newItem.quality = RollItemQualityFromTC(TC, mLvl, newBase.qLvl);
        }
        // Only these three fields plus quality are filled; the record has no stats, properties or
        // serial.
        newItem.type = newBase.type;
        newItem.wType = newBase.wType;
        newItem.twoHand = newBase.twoHand;
        newItem.identified = true;
        return newItem;
    }

    /// <summary>
    /// Turns a unique or set template's property list into new PropertyClassNew objects built from
    /// each entry; an empty template list logs and yields an empty list.
    /// </summary>
    private List<PropertyClassNew> GetFixedProperties(BaseItemClass item)
    {
        if (item.tempProp.Count > 0)
        {
            List<PropertyClassNew> newProp = new List<PropertyClassNew>();            
            foreach (var proptemp in item.tempProp)
            {
                PropertyClassNew newPropFixed = new PropertyClassNew(proptemp);
                newProp.Add(newPropFixed);
            }
            return newProp;
        }
        else
        {
            Debug.Log("no unique-properties found in " + item.keyName);
            return new List<PropertyClassNew>();
        }
    }

    /// <summary>
    /// Creates one property list per template socket component, in the same order, so index k of
    /// socketProperty corresponds to socketComponent[k] on the template.
    /// </summary>
    private void CopySocketComponents(BaseItemClass item, ItemClass newItem)
    {
        newItem.socketProperty = new List<PropertyClassNew>[item.socketComponent.Length];
        for (int i = 0; i < item.socketComponent.Length; i++)
        {
            newItem.socketProperty[i] = new List<PropertyClassNew>();
            foreach (var proptemp in item.socketComponent[i].propertyList)
            {
                PropertyClassNew newPropFixed = new PropertyClassNew(proptemp);
                newItem.socketProperty[i].Add(newPropFixed);
            }
        }
    }

    /// <summary>
    /// Tests unique, set, rare and magic in that order and returns the first tier that succeeds, or
    /// lowQ when none does. A hit at index i returns (eItemQuality)(i + 1), so chance[0] maps to
    /// enum value 1 and chance[3] to value 4. Tiers whose TC chance is 0 are skipped entirely.
    /// </summary>
    private eItemQuality RollItemQualityFromTC(TreasureClass TC, int mLvl, int qLvl)
    {
        // Result when every tier roll fails or no tier is enabled by the treasure class.
        eItemQuality quality = eItemQuality.lowQ;
        var chance = new float[4];
        chance[0] = TC.chanceUnique;
        chance[1] = TC.chanceSet;
        chance[2] = TC.chanceRare;
        chance[3] = TC.chanceMagic;
        // No index from 0 to 3 equals 10, so the debug logging below stays silent; setting this to
        // a tier index traces every step for that tier.
        int debugQuality = 10;
        for (int i = 0; i < 4; i++)
        {
            if (chance[i] > 0)
            {
                // Starting chance, for example 1 / 20 = 0.05.
                var finalChance = 1 / itemRatio[i].quality;
                if (i == debugQuality)
                {
                    Debug.LogError("######## Role Chance for " + (eItemQuality)(i + 1) + " startChance: " + finalChance);
                }

                //lvlDiff
                float qLvlDiffBonus = Mathf.Pow((mLvl - (Mathf.Min(qLvl, mLvl))) / (float)Mathf.Max(qLvl, mLvl),qChanceLvlDiffExponent)* qChanceMaxLvlDiffBonus;// returns 0.0 to qChanceMaxLvlDiffBonus
                finalChance = finalChance + finalChance * qLvlDiffBonus;
                if (i == debugQuality)
                {
                    Debug.Log("itemLvl: " + qLvl + ", monLvl: " + mLvl + ", chance + lvlDiffBonus: " + finalChance);
                }
                
                //magic find
                float chanceMF = Mathf.Clamp(findMagic * itemRatio[i].EMF, -qChanceMfNormFactor, qChanceMfNormFactor);
                if (i == debugQuality)
                {
                    Debug.Log("MF: " + findMagic + ", newMF: " + chanceMF);
                }
                // Positive values follow the saturating curve: findMagic 100, EMF 1 gives x = 0.2,
                // then 0.2 / 0.95 * 1.75 ≈ 0.368, a multiplier of about 1.368 after the +1 below.
                if (chanceMF >= 0)
                {
                    chanceMF = ((chanceMF / qChanceMfNormFactor) / ((chanceMF / qChanceMfNormFactor) + qChancePosMfFactor)) * (qChancePosMfFactor + 1f);
                }
                else
                {
                    // Negative values scale linearly: -250 becomes -0.5, a multiplier of 0.5 after
                    // the +1 below.
                    chanceMF /= qChanceMfNormFactor;
                }
                if (i == debugQuality)
                {
                    Debug.Log("MF-Factor: " + chanceMF);
                }
                // Multiplier range is 0.01 to 2; continuing the example, 0.053125 * 1.368 ≈
                // 0.0727.
                chanceMF = Mathf.Clamp(chanceMF +1f, qChanceMinMf, 2f);
                finalChance = finalChance * chanceMF;
                if (i == debugQuality)
                {
                    Debug.Log("clamped MF-Factor: " + chanceMF + ", chance with newMF: " + finalChance);
                }
                
                //max. adjust
                if (finalChance > itemRatio[i].max)
                {
                    if (i == debugQuality)
                    {
                        Debug.Log(" hit maxChance: " + finalChance +"/"+ itemRatio[i].max);
                    }
                    // Capped before the treasure-class factor, so the TC factor applies to the
                    // capped value.
                    finalChance = itemRatio[i].max;
                }
                
                //TC-Factor
                if (chance[i] > 0)
                {
                    // A TC chance of exactly 1 forces this tier to succeed, ignoring every
                    // adjustment above; any other value multiplies the chance, so 0.0727 * 0.5 ≈
                    // 0.036.
                    if (chance[i] == 1f)
                    {
                        finalChance = 1f;
                        if (i == debugQuality)
                        {
                            Debug.Log("Fixed DropChance: " + finalChance);
                        }
                    }
                    else
                    {
                        finalChance *= chance[i]; 
                        if (i == debugQuality)
                        {
                            Debug.Log("TC.chance: " + chance[i] + ", FINAL CHANCE: " + finalChance);
                        }
                    }
                }
                
                // Random.value lies in [0, 1], so a chance of 1 always succeeds and anything above
                // 1 behaves the same.
                if (Random.value < finalChance)
                {
                    // The increment before the cast converts the chance index into the enum value
                    // of the tier; break stops further tiers.
                    i++;
                    quality = (eItemQuality)i;
                    break;
                }
            }
        }
        return quality;
    }

    /// <summary>
    /// Second roll for low-quality drops: tries itemRatio[4] and then itemRatio[5], giving
    /// (eItemQuality)5 or 6 on success and leaving lowQ otherwise. It uses the same level-gap bonus
    /// as the main roll, but with a fixed exponent of 2 and factor 0.5 and no magic find.
    /// </summary>
    private ItemClass SetBaseQualityValues(int mLvl, ItemClass newItem)
    {
        newItem.quality = eItemQuality.lowQ;
        // The loop index doubles as the itemRatio index and, after the increment below, as the
        // resulting enum value.
        for (int i = 4; i < 6; i++)
        {
            var finalChance = 1 / itemRatio[i].quality;
            float powerDiff = 2f;//normal quadratic
            float ItemLvlDiffFactor = 0.5f; // match FC2
            // qLvl was already set by SetupNewItem; for example qLvl 10 at mLvl 30 gives (20 /
            // 30)^2 * 0.5 ≈ 0.222.
            float qLvlDiffBonus = Mathf.Pow((mLvl - (Mathf.Min(newItem.qLvl, mLvl))) / (float)Mathf.Max(newItem.qLvl, mLvl),powerDiff )* ItemLvlDiffFactor;// returns 0.0 to 1.0 to 0.5
            finalChance = finalChance + finalChance * qLvlDiffBonus;
            if (finalChance > itemRatio[i].max)
            {
                finalChance = itemRatio[i].max;
            }
            if (Random.value < finalChance)
            {
                i++;
                newItem.quality = (eItemQuality)i;
                break;
            }
        }
        return newItem;
    }
    
    /// <summary>
    /// Returns a uniformly random unique template of the same item type whose qLvl is at most the
    /// base's; weapons must also match weapon type, but handedness is not compared. Returns null
    /// when none qualify.
    /// </summary>
    private BaseItemClass CheckForUnique(BaseItemClass item)
    {
        List<BaseItemClass> availableItems = new List<BaseItemClass>();

        for (int i = 0; i < uniqueItem.Length; i++)
        {
            if (uniqueItem[i].qLvl <= item.qLvl && uniqueItem[i].type == item.type)
            {
                // Only melee and ranged need the weapon-type match; other types accept any unique
                // of that item type.
                if (uniqueItem[i].type == eItemType.melee || uniqueItem[i].type == eItemType.ranged)
                {
                    if (uniqueItem[i].wType == item.wType)
                    {
                        availableItems.Add(uniqueItem[i]);
                    }
                }
                else
                {
                    availableItems.Add(uniqueItem[i]);
                }
            }
        }
        if (availableItems.Count > 0)
        {
            return availableItems[Random.Range(0, availableItems.Count)];
        }
        return null;
    }
    
    /// <summary>
    /// Same selection rule as CheckForUnique, applied to the set templates.
    /// </summary>
    private BaseItemClass CheckForSetItem(BaseItemClass item)
    {
        List<BaseItemClass> availableItems = new List<BaseItemClass>();

        for (int i = 0; i < setItem.Length; i++)
        {
            if (setItem[i].qLvl <= item.qLvl && setItem[i].type == item.type)
            {
                if (setItem[i].type == eItemType.melee || setItem[i].type == eItemType.ranged)
                {
                    if (setItem[i].wType == item.wType)
                    {
                        availableItems.Add(setItem[i]);
                    }
                }
                else
                {
                    availableItems.Add(setItem[i]);
                }
            }
        }
        if (availableItems.Count > 0)
        {
            int rnd = Random.Range(0, availableItems.Count);
            return availableItems[rnd];
        }
        return null;
    }
    
    /// <summary>
    /// Returns a fresh list of zero-valued components for the item type; types not listed (sockets,
    /// gold and others) get an empty list. Later code finds components by type, and AddProp uses
    /// the first match.
    /// </summary>
    public List<ItemComponent> GetComponents(eItemType itemType)
    {
        List < ItemComponent > component = new List<ItemComponent>();
        switch (itemType)
        {
            case eItemType.armor:
            case eItemType.helm:
            case eItemType.gloves:
            case eItemType.boots:
                component.Add(new ItemComponent(eItemCompType.Item_durability, 0,0));
                component.Add(new ItemComponent(eItemCompType.Item_defAdd, 0,0));
                component.Add(new ItemComponent(eItemCompType.Item_defProc, 0,0));
                break;
            case eItemType.shield:
                component.Add(new ItemComponent(eItemCompType.Item_durability,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_defAdd, 0,0));
                component.Add(new ItemComponent(eItemCompType.Item_defProc,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_blockChance,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_blockRate,  0,0));
                break;
            case eItemType.potion:
                component.Add(new ItemComponent(eItemCompType.Item_potionMax, 0,0));
                component.Add(new ItemComponent(eItemCompType.Item_PotionReg,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_PotionPort,  0,0));
                break;
            case eItemType.melee:   
            case eItemType.ranged: 
                component.Add(new ItemComponent(eItemCompType.Item_durability,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_damMinAdd,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_damMaxAdd,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_damAdd,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_damProc,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_aSpeed,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_damFire,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_DamPoison,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_bleedChance,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_damIce,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_damLightning,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_damMagic,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_attackRatingAdd,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_attackRatingProc,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_critChance,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_critDamage,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_knockBackChance,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_stunChance,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_lifeLeech,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_forceAdd,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_forceProc,  0,0));
                component.Add(new ItemComponent(eItemCompType.ItemCastSpeed,  0,0));
                break;
        }
        return component;
    }

    /// <summary>
    /// Builds the expected component layout for the item type and appends any missing type with
    /// zero values, logging each one, so items created with fewer components get a full set before
    /// stats are recomputed. Existing values are never touched.
    /// </summary>
    private void CheckAndUpdateComponents(ItemClass newItem)
    {
        List < ItemComponent > component = new List<ItemComponent>();
        switch (newItem.type)
        {
            case eItemType.armor:
            case eItemType.helm:
            case eItemType.gloves:
            case eItemType.boots:
                component.Add(new ItemComponent(eItemCompType.Item_durability, 0,0));
                component.Add(new ItemComponent(eItemCompType.Item_defAdd, 0,0));
                component.Add(new ItemComponent(eItemCompType.Item_defProc, 0,0));
                break;
            case eItemType.shield:
                component.Add(new ItemComponent(eItemCompType.Item_durability,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_defAdd, 0,0));
                component.Add(new ItemComponent(eItemCompType.Item_defProc,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_blockChance,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_blockRate,  0,0));
                break;
            case eItemType.potion:
                component.Add(new ItemComponent(eItemCompType.Item_potionMax, 0,0));
                component.Add(new ItemComponent(eItemCompType.Item_PotionReg,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_PotionPort,  0,0));
                break;
            case eItemType.melee:   
            case eItemType.ranged: 
                component.Add(new ItemComponent(eItemCompType.Item_durability,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_damMinAdd,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_damMaxAdd,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_damAdd,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_damProc,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_aSpeed,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_damFire,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_DamPoison,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_bleedChance,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_damIce,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_damLightning,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_damMagic,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_attackRatingAdd,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_attackRatingProc,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_critChance,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_critDamage,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_knockBackChance,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_stunChance,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_lifeLeech,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_forceAdd,  0,0));
                component.Add(new ItemComponent(eItemCompType.Item_forceProc,  0,0));
                component.Add(new ItemComponent(eItemCompType.ItemCastSpeed,  0,0));
                break;
        }

        if (component.Count > 0)
        {
            foreach (var comp in component)
            {
                bool found = false;
                // Only the type is compared; a matching component with any value counts as
                // present.
                foreach (var comp2 in newItem.component)
                {
                    if (comp.type == comp2.type)
                    {
                        found = true;
                    }
                }
                if (found == false)
                {
                    Debug.Log("Item: " + newItem.strPrefix + newItem.nameID + newItem.strSuffix + " component.Count: " + newItem.component.Count + " needs " + comp.type);
                    newItem.component.Add(comp);
                }
            }
        }
    }

    /// <summary>
    /// Copies the template onto the item: names, asset paths and loaded assets, level,
    /// requirements, base combat, potion and socket fields. It then resets durability and the
    /// socket lists, picks sounds and assigns a new serial. Asset loads yield null for empty paths
    /// or missing assets. Callers run AdjustItemStats afterwards, which overrides durability and
    /// price for equipment and potions.
    /// </summary>
    private ItemClass SetupNewItem(ItemClass newItem, BaseItemClass item)
    {
        newItem.version = item.version;
        newItem.nameID = item.nameID;
        newItem.key_nameID = item.keyName;

        // Socket display names come from the keyword tables built in Initialize, not from the
        // template's translated name.
        if (item.type == eItemType.socket)
        {
            if (item.socketType == eSocketType.gem)
            {
                // A gem's name is the localized quality followed by the localized gem type,
                // separated by one space.
                newItem.nameID = keyword.socketQuality[(int)item.socketQuality] + " " + keyword.socketGemType[(int)item.gemType];
            }
            else if (item.socketType == eSocketType.rune)
            {
                // A rune entry is split at '║' into display name and transliteration; any result
                // other than two parts gives "N/A" for both.
                var comps = keyword.socketRuneType[(int) item.runeType].Split(new char[] {'║'});
                if (comps.Length != 2)
                {
                    comps = new[] {"N/A", "N/A"};
                }
                newItem.nameID = comps[0];
                newItem.transliteration = comps[1];
            }
        }

        newItem.armorSlot = item.armorSlot;
        
        newItem.modelBodyPath = item.modelBodyPath;
        if (string.IsNullOrEmpty(newItem.modelBodyPath))
        {
            newItem.modelBody = null;
        }
        else
        {
            newItem.modelBody = (Resources.Load(newItem.modelBodyPath) as GameObject);
        }
        
        newItem.modelDropPath = item.modelDropPath;
        if (string.IsNullOrEmpty(newItem.modelDropPath))
        {
            newItem.modelDrop = null;
        }
        else
        {
            newItem.modelDrop = (Resources.Load(newItem.modelDropPath) as GameObject);
        }
        
        newItem.iconTexturePath = item.iconTexturePath;
        if (string.IsNullOrEmpty(newItem.iconTexturePath))
        {
            newItem.icon = null;
        }
        else
        {
            newItem.icon = (Resources.Load(newItem.iconTexturePath) as Texture2D);
        }
        newItem.iconSize = item.iconSize;
        newItem.invBig = item.invBig;

        // Starts at zero; AdjustItemStats rolls a real durability for armor and weapons.
        newItem.durability = 0;
        
        newItem.setDataPath = item.setDataPath;
        if (string.IsNullOrEmpty(newItem.setDataPath))
        {
            newItem.setData = null;
        }
        else
        {
            newItem.setData = (Resources.Load(newItem.setDataPath) as SetItemClass);
        }
        newItem.setItemID = item.setItemID;

        newItem.qLvl = item.qLvl;
        newItem.type = item.type;
        newItem.weight = item.weight;
        // For gold this is the rolled amount, because GetItemFromTC wrote it into the cloned
        // template's goldValue.
        newItem.basePriceSell = item.goldValue;
        newItem.priceSell = item.goldValue;

        newItem.reqStrength = item.reqStrength;
        newItem.reqDexterity = item.reqDexterity;
        newItem.reqVitality = item.reqVitality;
        newItem.reqSpirituality = item.reqSpirituality;
        newItem.reqLevel = item.reqLevel;

        newItem.weight = item.weight;

        newItem.wType = item.wType;
        newItem.twoHand = item.twoHand;

        newItem.baseAttSpeed = item.attSpeed;
        newItem.attSpeed = item.attSpeed;

        newItem.fireDamage = item.fireDamage;
        newItem.fireDamageMax = item.fireDamageMax;
        newItem.iceDamage = item.iceDamage;
        newItem.iceDamageMax = item.iceDamageMax;
        newItem.bleedChance = item.bleedChance;
        newItem.poisonDamage = item.poisonDamage;
        newItem.lightningDamage = item.lightningDamage;
        newItem.lightningDamageMax = item.lightningDamageMax;
        newItem.magicDamage = item.magicDamage;
        newItem.strDamBonus = item.strDamBonus;
        newItem.dexDamBonus = item.dexDamBonus;

        newItem.baseBlockRate = item.blockRate;
        newItem.blockRate = item.blockRate;

        newItem.attackRange = item.attackRange;

        newItem.baseCastSpeed = item.castSpeed;
        newItem.castSpeed = item.castSpeed;
        newItem.psiForceBonus = item.psiForceBonus;

        newItem.basePotionLifeMax = item.potionLifeMax;
        newItem.potionLife = item.potionLifeMax;
        newItem.basePotionLifeReg = item.potionLifeReg;
        newItem.potionLifeReg = item.potionLifeReg;
        newItem.basePotionPullSize = item.potionPullSize;
        newItem.potionPullSize = item.potionPullSize;

        newItem.socketType = item.socketType;
        newItem.gemType = item.gemType;
        newItem.runeType = item.runeType;
        newItem.transliteration = item.transliteration;
        newItem.socketQuality = item.socketQuality;
        newItem.upgradeCount = item.upgradeCount;

        // New lists every time, so a rebuilt item never shares socket data with another item.
        newItem.insertedSocketItem = new List<InsertedSocketItem>();
        newItem.propertyFromSocket = new List<PropertyClassNew>();

        newItem.dropSoundPath = item.dropSoundPath;
        if (string.IsNullOrEmpty(newItem.dropSoundPath))
        {
            newItem.sfxDrop = null;
        }
        else
        {
            newItem.sfxDrop = (Resources.Load(newItem.dropSoundPath) as AudioClip);
        }

        // Sounds depend on wType and twoHand, so they are assigned after those fields are copied.
        AddAudioClips(newItem);
        // The serial reads type, qLvl and weight, so it is generated after they are set.
        newItem.serial = GetSerialFromItem(newItem);
        return newItem;
    }

    /// <summary>
    /// Concatenates seven zero-padded numeric fields: a random two-digit number, item type, a
    /// date-based value, qLvl, a time-based value, weight class and another random two-digit
    /// number. That is 18 digits when every value fits its width. CheckDupeItems compares these
    /// strings to find cloned items.
    /// </summary>
    public string GetSerialFromItem(ItemClass newItem)
    {
        DateTime now = DateTime.UtcNow;
        // The sum of year, month and day is scaled by a random factor in [1, 2] and capped at 9999
        // to keep four digits.
        int dateInt = (int)Mathf.Clamp((now.Year + now.Month + now.Day) * (Random.value + 1), 0, 9999);
        // The sum of hour, minute and second is at most 141, so after the factor the value stays
        // below 9999 and is zero-padded to four digits.
        int timeInt = (int)Mathf.Clamp((now.Hour + now.Minute + now.Second) * (Random.value + 1), 0, 9999);
        // 10 + Random.value * 89 lies in 10..99, so the "00" format prints two digits with no
        // leading zero needed.
        string serial = string.Format("{0:00}",10+(Random.value*89)) + 
        string.Format("{0:00}", (int)newItem.type) + 
        string.Format("{0:0000}", dateInt) + 
        string.Format("{0:00}", newItem.qLvl) + 
        string.Format("{0:0000}", timeInt) + 
        string.Format("{0:00}", (int)newItem.weight) +
        string.Format("{0:00}", 10+(Random.value*89));
        return serial;
    }

    /// <summary>
    /// Gives normal, low and high quality armor, helms, shields and weapons a random socket count
    /// capped by monster level and item size; gloves, boots, potions and every magic, rare, unique
    /// or set item are left unchanged.
    /// </summary>
    private void AdjustSockets(ItemClass newItem, int monLvl)
    {
        if (newItem.type != eItemType.armor && newItem.type != eItemType.helm && newItem.type != eItemType.shield && newItem.type != eItemType.melee && newItem.type != eItemType.ranged)
        {
            return;
        }
        if (newItem.quality != eItemQuality.normalQ && newItem.quality != eItemQuality.lowQ && newItem.quality != eItemQuality.highQ)
        {
            return;
        }

        // Cap starts at 4 (6 for large items) and loses one step below each of the levels 41, 33
        // and 25, plus one below 15 while above 1. A small item at level 10 keeps 1; a large one
        // at level 10 gets 2; a large one at level 20 gets 3.
        int maxSocket = 4;
        if (newItem.invBig)
        {
            maxSocket = 6;
        }
        
        if (monLvl < 41)
        {
            maxSocket -= 1;
        }
        if (monLvl < 33)
        {
            maxSocket -= 1;
        }
        if (monLvl < 25)
        {
            maxSocket -= 1;
        }
        if (monLvl < 15 && maxSocket > 1)
        {
            maxSocket -= 1;
        }
        int socketCount = 0;
        // Odds: 70% no sockets, then 5% each for 1 to 6 sockets, before the cap is applied.
        var randomForSocket = Random.value;
        if (randomForSocket > .95f)
        {
            socketCount = 6;
        }
        else if (randomForSocket > .90f)
        {
            socketCount = 5;
        }
        else if (randomForSocket > .85f)
        {
            socketCount = 4;
        }
        else if (randomForSocket > .80f)
        {
            socketCount = 3;
        }
        else if (randomForSocket > .75f)
        {
            socketCount = 2;
        }
        else if (randomForSocket > .70f)
        {
            socketCount = 1;
        }else
        {
            socketCount = 0;
        }

        // The cap is applied after the roll, so high rolls on low-level items pile up at the cap.
        if (socketCount > maxSocket)
        {
            socketCount = maxSocket;
        }
        
        newItem.socketCount = socketCount;
    }

    /// <summary>
    /// Rolls a quality multiplier and scales the template's base stats with it: unique and set
    /// 1.2–1.4, rare 1.1–1.2, magic 1.0–1.1, highQ exactly 1, normal 0.8–0.9, low 0.5–0.6. High and
    /// low quality also prefix a random adjective to the display name. Only armor-like items,
    /// weapons and potions are changed; the scaled values become both base and current stats.
    /// </summary>
    private ItemClass AdjustItemStats(ItemClass newItem, BaseItemClass item)
    {
        float quality = 0;
        string[] adj = new string[0];
        // Armor, helms, shields, gloves and boots scale defense, block chance, durability and
        // price.
        if (newItem.type == eItemType.armor || newItem.type == eItemType.helm || newItem.type == eItemType.shield || newItem.type == eItemType.gloves || newItem.type == eItemType.boots)
        {
            switch (newItem.quality)
            {
                case eItemQuality.unique:
                case eItemQuality.set:
                    quality = Random.Range(1.2f, 1.4f);
                    break;

                case eItemQuality.rare:
                    quality = Random.Range(1.1f, 1.2f);
                    break;

                case eItemQuality.magic:
                    quality = Random.Range(1f, 1.1f);
                    break;

                case eItemQuality.highQ:
                    if (newItem.quality == eItemQuality.highQ)
                    {
                        // Picks one adjective from the fixed list and puts it in front of the
                        // display name.
                        adj = new[] {"完好的 ", "高贵的 ", "精炼的 ", "华丽的 "};
                        newItem.nameID = adj[Random.Range(0, adj.Length)] + newItem.nameID;
                    }
                    quality = 1;
                    break;

                case eItemQuality.normalQ:
                    quality = Random.Range(0.8f, 0.9f);
                    break;

                case eItemQuality.lowQ:
                    // Low-quality items also get a random adjective from the fixed list in front
                    // of their name.
                    adj = new[] {"用坏的 ", "破旧的 ", "肮脏的 ", "烧蚀的 ", "疲倦的 ", "磨损的 ", "破烂的 ", "撕裂的 "};
                    newItem.nameID = adj[Random.Range(0, adj.Length)] + newItem.nameID;
                    quality = Random.Range(0.5f, 0.6f);
                    break;
            }
            // The +1 widens the upper end of the defense roll; with integer fields it makes
            // maxDefense itself reachable, because the int overload of Random.Range excludes its
            // upper bound. Example: 10–20 rolling 15 at a rare factor of 1.15 gives 17.25.
            newItem.baseDefense = Random.Range(item.minDefense, item.maxDefense + 1) * quality;            
            newItem.defense = newItem.baseDefense;
            
            // Block chance is truncated to an int after scaling.
            newItem.baseBlockChance = (int)(item.blockChance * quality);
            newItem.blockChance = newItem.baseBlockChance;

            newItem.baseMaxDurability = item.maxDurability * quality;
            newItem.maxDurability = newItem.baseMaxDurability;
            // Current durability starts anywhere from 3 to the scaled maximum; IdentifyItem later
            // fills it for merchant items.
            newItem.durability = Random.Range(3f, newItem.maxDurability);

            // The price is scaled by the same multiplier; CalculateItemCost later replaces the
            // sell price for most items.
            newItem.basePriceSell = (int)(item.goldValue * quality);
            newItem.priceSell = newItem.basePriceSell;
        }
        else if (newItem.type == eItemType.melee || newItem.type == eItemType.ranged)
        {
            // Weapons use the same multiplier ranges but scale damage, attack rating, durability,
            // price and force.
            switch (newItem.quality)
            {
                case eItemQuality.unique:
                case eItemQuality.set:
                    quality = Random.Range(1.2f, 1.4f);
                    break;

                case eItemQuality.rare:
                    quality = Random.Range(1.1f, 1.2f);
                    break;

                case eItemQuality.magic:
                    quality = Random.Range(1f, 1.1f);
                    break;

                case eItemQuality.highQ:
                    if (newItem.quality == eItemQuality.highQ)
                    {
                        adj = new[] {"完好的 ", "边缘的 ", "硬化的 ", "擦亮的 ", "抛光的 "};
                        newItem.nameID = adj[Random.Range(0, adj.Length)] + newItem.nameID;
                    }
                    quality = 1.0f;
                    break;

                case eItemQuality.normalQ:
                    quality = Random.Range(0.8f, 0.9f);
                    break;

                case eItemQuality.lowQ:
                    adj = new[] {"劣质的 ", "破裂的 ", "破旧的 ", "用坏的 ", "迟钝的 ", "过时的 ", "易碎的 "};
                    newItem.nameID = adj[Random.Range(0, adj.Length)] + newItem.nameID;
                    quality = Random.Range(0.5f, 0.6f);
                    break;
            }
            // Minimum and maximum damage share one multiplier, so their ratio stays that of the
            // template.
            newItem.baseDamMin = item.minDamage * quality;
            newItem.damMin = newItem.baseDamMin;
            
            newItem.baseDamMax = item.maxDamage * quality;
            newItem.damMax = newItem.baseDamMax;

            newItem.baseAttackRating = item.attackRating * quality;
            newItem.attackRating = newItem.baseAttackRating;

            newItem.baseMaxDurability = item.maxDurability * quality;
            newItem.maxDurability = newItem.baseMaxDurability;
            newItem.durability = Random.Range(3f, newItem.maxDurability);

            newItem.basePriceSell = (int)(item.goldValue * quality);
            newItem.priceSell = newItem.basePriceSell;

            // Force is rolled inside the template range after scaling both ends by the quality
            // multiplier.
            newItem.baseForce = Random.Range(item.forceMin * quality, item.forceMax * quality);
            newItem.force = newItem.baseForce;
        }
        else if (newItem.type == eItemType.potion)
        {
            // Potions scale only maximum life and price.
            switch (newItem.quality)
            {
                case eItemQuality.unique:
                case eItemQuality.set:
                    quality = Random.Range(1.2f, 1.4f);
                    break;

                case eItemQuality.rare:
                    quality = Random.Range(1.1f, 1.2f);
                    break;

                case eItemQuality.magic:
                    quality = Random.Range(1f, 1.1f);
                    break;

                case eItemQuality.highQ:
                    if (newItem.quality == eItemQuality.highQ)
                    {
                        adj = new[] {"完好的 ", "膨胀的 ", "美好的 ", "肥沃的 "};
                        newItem.nameID = adj[Random.Range(0, adj.Length)] + newItem.nameID;
                    }
                    quality = 1;
                    break;

                case eItemQuality.normalQ:
                    quality = Random.Range(0.8f, 0.9f);
                    break;

                case eItemQuality.lowQ:
                    adj = new[] {"劣质的 ", "缺陷的 ", "过时的 ", "破旧的 "};
                    newItem.nameID = adj[Random.Range(0, adj.Length)] + newItem.nameID;
                    quality = Random.Range(0.5f, 0.6f);
                    break;
            }
            // Regeneration and pull size keep the unscaled values set by SetupNewItem.
            newItem.basePotionLifeMax = item.potionLifeMax * quality;
            newItem.potionLifeMax = newItem.basePotionLifeMax;

            newItem.basePriceSell = (int)(item.goldValue * quality);
            newItem.priceSell = newItem.basePriceSell;
        }

        return newItem;
    }
    
    
    /// <summary>
    /// Replaces the item's property list with random prefix and suffix properties rolled from the
    /// affix pools. It also sets the prefix and suffix names, raises reqLevel to the highest affix
    /// requirement, and sorts the properties by cost.
    /// </summary>
    private ItemClass AddRandomProperties(int mLvl, ItemClass newItem, bool noCrap = false)
    {
        // Always a new list, so any earlier properties on the item are discarded.
        newItem.property = new List<PropertyClassNew>(6);
        if (newItem.quality == eItemQuality.magic || newItem.quality == eItemQuality.rare)
        {
            int maxPrefix = 0;
            int maxSuffix = 0;
            // Magic items: 50% one prefix and one suffix, 25% two prefixes, 25% two suffixes,
            // since the second Random.value draw is independent.
            if (newItem.quality == eItemQuality.magic)
            {
                if (Random.value < 0.5)
                {
                    maxPrefix = 1;
                    maxSuffix = 1;
                }
                else if (Random.value < 0.5)
                {
                    maxPrefix = 2;
                    maxSuffix = 0;
                }
                else
                {
                    maxPrefix = 0;
                    maxSuffix = 2;
                }
            }
            else if (newItem.quality == eItemQuality.rare)
            {
                // Rare items: 25% request 2 prefixes and 4 suffixes, 37.5% 1 and 4, 37.5% 1 and 3.
                // These are requests; GetAffix can return fewer when the groups are exhausted.
                if (Random.value < 0.25)
                {
                    maxPrefix = 2;
                    maxSuffix = 4;
                }
                else if (Random.value < 0.5)
                {
                    maxPrefix = 1;
                    maxSuffix = 4;
                }
                else
                {
                    maxPrefix = 1;
                    maxSuffix = 3;
                }
            }
            // GetAffix returns null when nothing fits, which the null check below handles.
            if (maxPrefix > 0)
            {
                List<AffixClass> currAffix = GetAffix("prefix", maxPrefix, newItem, mLvl, noCrap);
                if (currAffix != null && currAffix.Count > 0)
                {
                    // After sorting by AffixClass.CompareAffixLvl, the last prefix supplies the
                    // item's prefix name and key.
                    SortAffixLvl(currAffix);
                    newItem.strPrefix = currAffix[currAffix.Count-1].nameID;
                    newItem.key_prefix = currAffix[currAffix.Count-1].keyName;
                    for (int j = 0; j < currAffix.Count; j++)
                    {
                        // The item's level requirement becomes the highest among its affixes and
                        // its previous value.
                        if (currAffix[j].reqLvl > newItem.reqLevel)
                        {
                            newItem.reqLevel = currAffix[j].reqLvl;
                        }
                        for (int k = 0; k < currAffix[j].prop.Length; k++)
                        {
                            // One random factor per property drives both value and value2, so they
                            // sit at the same relative point of their ranges. With min 5, max 15
                            // and a factor of 0.5 the value is 10; the int cast truncates.
                            float propFactor = Random.value;
                            // Prefix properties record affixFrequency, which CalculateItemCost
                            // uses as (11 - affixFrequency) in the property price.
                            newItem.property.Add(new PropertyClassNew
                            {
                                value = (int)(currAffix[j].min[k] + (currAffix[j].max[k] - currAffix[j].min[k]) * propFactor),
                                value2 = (int)(currAffix[j].secMin[k] + (currAffix[j].secMax[k] - currAffix[j].secMin[k]) * propFactor),
                                chanceOnHit = currAffix[j].prop[k].chanceOnHit,
                                chanceOnStrike = currAffix[j].prop[k].chanceOnStrike,
                                powerUpEffect = currAffix[j].prop[k].powerUpEffect,
                                modType = currAffix[j].prop[k].modType,
                                itemComponent = currAffix[j].prop[k].itemComponent,
                                totalComponent = currAffix[j].prop[k].totalComponent,
                                execMode = currAffix[j].prop[k].execMode,
                                description = currAffix[j].prop[k].description,
                                key_description = currAffix[j].prop[k].keyName,
                                costMultiplier = currAffix[j].prop[k].costMultiplier,
                                affixFrequency = currAffix[j].frequency
                            });
                        }
                    }
                }
            }

            if (maxSuffix > 0)
            {
                List<AffixClass> currAffix = GetAffix("suffix", maxSuffix, newItem,mLvl, noCrap);
                if (currAffix != null && currAffix.Count > 0)
                {
                    string negativeModName = string.Empty;
                    string negativeModKey = string.Empty;
                    //land raiders or fortune/danger always first
                    foreach (var temp in currAffix)
                    {
                        // A suffix whose first minimum is negative counts as negative; the first
                        // such suffix is taken, and each later one replaces it with 50% chance.
                        if (temp.min[0] < 0)
                        {
                            if (string.IsNullOrEmpty(negativeModName) || Random.value < 0.5f)
                            {
                                negativeModName = temp.nameID;
                                negativeModKey = temp.keyName;
                            }
                        }
                    }
                    // Without negative suffixes the name comes from a uniformly random suffix; the
                    // prior sort does not change the odds of that pick.
                    if (string.IsNullOrEmpty(negativeModName))
                    {
                        SortAffixLvl(currAffix);
                        int suffixIndex = Random.Range(0,currAffix.Count);
                        newItem.strSuffix = currAffix[suffixIndex].nameID;
                        newItem.key_suffix = currAffix[suffixIndex].keyName;
                    }
                    else
                    {
                        newItem.strSuffix = negativeModName;
                        newItem.key_suffix = negativeModKey;
                    }

                    for (int j = 0; j < currAffix.Count; j++)
                    {
                        if (currAffix[j].reqLvl > newItem.reqLevel)
                        {
                            newItem.reqLevel = currAffix[j].reqLvl;
                        }
                        for (int k = 0; k < currAffix[j].prop.Length; k++)
                        {
                            float propFactor = Random.value;
                            // affixFrequency is not assigned here, so suffix properties keep the
                            // PropertyClassNew default, which enters the (11 - affixFrequency)
                            // cost term.
                            newItem.property.Add(new PropertyClassNew
                            {
                                value = (int)(currAffix[j].min[k] + (currAffix[j].max[k] - currAffix[j].min[k]) * propFactor),
                                value2 = (int)(currAffix[j].secMin[k] + (currAffix[j].secMax[k] - currAffix[j].secMin[k]) * propFactor),
                                chanceOnHit = currAffix[j].prop[k].chanceOnHit,
                                chanceOnStrike = currAffix[j].prop[k].chanceOnStrike,
                                powerUpEffect = currAffix[j].prop[k].powerUpEffect,
                                modType = currAffix[j].prop[k].modType,
                                itemComponent = currAffix[j].prop[k].itemComponent,
                                totalComponent = currAffix[j].prop[k].totalComponent,
                                execMode = currAffix[j].prop[k].execMode,
                                description = currAffix[j].prop[k].description,
                                key_description = currAffix[j].prop[k].keyName,
                                costMultiplier = currAffix[j].prop[k].costMultiplier
                            });
                        }
                    }
                }
            }
        }
        // The cost sort uses PropertyClassNew.ComparePropCostMulti.
        if (newItem.property.Count > 0)
        {
            SortPropByCost(newItem.property);
        }

        return newItem;
    }

    /// <summary>
    /// Counts list entries that match the item in type, weapon type, qLvl, quality and handedness;
    /// names, properties and serials are ignored.
    /// </summary>
    public int CountItemInList(ItemClass newItem, List<ItemClass> itemList)
    {
        int count = 0;
        foreach (var item in itemList)
        {
            if (item.type == newItem.type && item.wType == newItem.wType && item.qLvl == newItem.qLvl)
            {
                if (item.quality == newItem.quality && item.twoHand == newItem.twoHand)
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Rounds up to the next multiple of ten; for a non-negative input it adds 1 to 10, so 123
    /// becomes 130 and 120 also becomes 130.
    /// </summary>
    private int RoundUp10(int toRound)
    {
        return (10 - toRound % 10) + toRound;
    }

    /// <summary>
    /// Sets sell, buy and gambler prices. Gems cost a fixed amount per socket quality, with Skull
    /// gems at 1.4 times that, and runes cost qLvl * 5000; all three socket prices are equal. Other
    /// items use a type base cost times qLvl squared times a quality factor, plus a cost for each
    /// property.
    /// </summary>
    public void CalculateItemCost(ItemClass newItem)
    {
        if (newItem.type == eItemType.socket)
        {
            var cost = 0;
            var socketFactor = 1f;
            if (newItem.socketType == eSocketType.gem)
            {
                // Example: a scratched Skull gem costs 5000 * 1.4 = 7000; a rune at qLvl 12 costs
                // 60000.
                if (newItem.gemType == eSocketGemType.Skull)
                {
                    socketFactor = 1.4f;
                }
                switch (newItem.socketQuality)
                {
                    case eSocketQuality.cracked:
                        cost = (int) (500 * socketFactor);
                        break;
                    case eSocketQuality.scratched:
                        cost = (int)(5000 * socketFactor);
                        break;
                    case eSocketQuality.standard:
                        cost = (int)(12500 * socketFactor);
                        break;
                    case eSocketQuality.polished:
                        cost = (int)(25000 * socketFactor);
                        break;
                    case eSocketQuality.perfect:
                        cost = (int)(50000*socketFactor);
                        break;
                }
            }
            else if (newItem.socketType == eSocketType.rune)
            {
                 cost = (int) (newItem.qLvl * 5000 * socketFactor);
            }
            
            newItem.priceSell = cost;
            newItem.priceBuy = cost;
            newItem.priceGambler = cost;

        }
        else
        {
            // finalCostIdentified stays 0 when the item has no properties.
            float finalCost = 0;
            float finalCostIdentified = 0;

            if (newItem.type == eItemType.melee || newItem.type == eItemType.ranged)
            {
                finalCost = weaponTypeBaseCost[(int)newItem.wType];
                if (newItem.twoHand)
                {
                    // Two-handed bows, crossbows, spears and staffs keep the one-handed base cost.
                    if (newItem.wType != eWeaponType.bow  && newItem.wType != eWeaponType.xbow && newItem.wType != eWeaponType.spear  && newItem.wType != eWeaponType.staff   )
                    {
                        finalCost *= twoHandMultiplier;
                    }
                }
            }
            else
            {
                finalCost = itemTypeBaseCost[(int)newItem.type];
            }
            // Cost grows with the square of the quality level: qLvl 10 multiplies the base cost by
            // 100.
            finalCost *= newItem.qLvl * newItem.qLvl;
            finalCost *= qualityCostFactor[(int)newItem.quality];

            // The unidentified price covers base and quality only, without property costs.
            newItem.priceUnidentified = RoundUp10((int)(finalCost * overallScaleFactor));
            
            bool isNegativeMod = false;
            if (newItem.property.Count > 0)
            {
                float propertyCost = 0;
                for (int i = 0; i < newItem.property.Count; i++)
                {
                    // Each property adds (11 - affixFrequency) * costMultiplier *
                    // propertyBaseCost; frequency 6, multiplier 2 and base 5 add 50.
                    propertyCost += (11 - newItem.property[i].affixFrequency) * newItem.property[i].costMultiplier * propertyBaseCost;
                    if (newItem.property[i].value < 0)
                    {
                        isNegativeMod = true;
                    }
                }
                finalCost += propertyCost;
                // The property cost is counted once in finalCost and twice here, so the gambler
                // price weighs properties double.
                finalCostIdentified = finalCost + propertyCost;
            }
            else
            {
                // An item without properties has nothing hidden and is marked identified.
                newItem.identified = true;
            }

            // Example: finalCost 950 with scale 0.1 gives 95, rounded to 100; the buy price then
            // applies merchantCharge and rounds again.
            newItem.priceSell = RoundUp10((int)(finalCost * overallScaleFactor));
            newItem.priceBuy = RoundUp10((int)(newItem.priceSell * merchantCharge));
            newItem.priceGambler = RoundUp10((int)(finalCostIdentified * overallScaleFactor * merchantCharge));
            

            // Any property with a negative value overrides the sell price with a random 12 to 19,
            // since the int overload excludes 20.
            if (isNegativeMod)
            {
                newItem.priceSell = Random.Range(12, 20);
            }
        }
    }

    /// <summary>
    /// Applies the item's on-item properties that have no power-up effect to its components,
    /// recomputes stats, and caps durability; merchant items are refilled to the maximum. Assign
    /// properties overwrite the listed components with value and a second value of 0. Add
    /// properties sum into the components, so each forced pass adds them again on top of the
    /// current values.
    /// </summary>
    public void IdentifyItem(ItemClass newItem, bool force = false)
    {
        // Without force, items that are already identified and all socket items are left
        // untouched.
        if (!force)
        {
            if (newItem.identified || newItem.type == eItemType.socket)
            {
                return;
            }
        }
        
        if (newItem.property.Count > 0)
        {
            for (int i = 0; i < newItem.property.Count; i++)
            {
                
                // Properties that act on hit, on strike or through power-ups are left for other
                // systems and do not touch components.
                if (newItem.property[i].execMode == eExecMode.onItem && newItem.property[i].powerUpEffect == ePowerUp.none)
                {
                    // Assign writes the value into every component the property lists; add, via
                    // AddProp, changes only the first listed component found.
                    if (newItem.property[i].modType == ePropModType.assign)
                    {
                        for (int j = 0; j < newItem.property[i].itemComponent.Count; j++)
                        {
                            SetComp(newItem.component, newItem.property[i].itemComponent[j], newItem.property[i].value, 0);
                        }
                    }
                    else if (newItem.property[i].modType == ePropModType.add)
                    {
                        AddProp(newItem.component, newItem.property[i]);
                    }
                }
            }
            
            // Stats are recomputed only when properties exist; items without them keep their
            // current stats.
            UpdateItemStats(newItem);
        }
        
        // Recomputation can lower maxDurability, so durability is clamped afterwards.
        if (newItem.durability > newItem.maxDurability)
        {
            newItem.durability = newItem.maxDurability;
        }

        if (newItem.fromMerchant)
        {
            newItem.durability = newItem.maxDurability;
        }
        
        newItem.identified = true;
    }

    /// <summary>
    /// Recomputes every derived stat from the base stats and component values. Percent components
    /// scale as base * (x + 100) / 100, and additive ones are summed on top: baseDefense 50 with
    /// defProc 20 and defAdd 5 gives 65. Speeds and block rate fall by their percentage. Elemental
    /// damage comes straight from component x (minimum) and y (maximum).
    /// </summary>
    public void UpdateItemStats(ItemClass newItem)
    {
        // Missing components are added first, so GetComp below finds every expected type instead
        // of using its fallback values.
        CheckAndUpdateComponents(newItem);
        
        if (newItem.type == eItemType.armor || newItem.type == eItemType.helm || newItem.type == eItemType.shield || newItem.type == eItemType.gloves || newItem.type == eItemType.boots)
        {
            // Percent then flat: the additive bonus is not multiplied by the percent bonus.
            newItem.defense = (newItem.baseDefense * ((GetComp(newItem.component, eItemCompType.Item_defProc).x + 100f) /100));
            newItem.defense += GetComp(newItem.component, eItemCompType.Item_defAdd).x;
            
            if (newItem.type == eItemType.shield)
            {
                newItem.blockChance = newItem.baseBlockChance + GetComp(newItem.component, eItemCompType.Item_blockChance).x;
                // Block rate falls by the component's percentage: 20 on a base of 1.0 gives 0.8.
                newItem.blockRate = newItem.baseBlockRate - newItem.baseBlockRate * ((float)GetComp(newItem.component, eItemCompType.Item_blockRate).x / 100);
            }
            // A durability component of exactly 1000 sets maxDurability to 0 instead of scaling
            // it.
            if (GetComp(newItem.component, eItemCompType.Item_durability).x == 1000)
            {
                newItem.maxDurability = 0;
            }
            else
            {
                newItem.maxDurability = newItem.baseMaxDurability * ((GetComp(newItem.component, eItemCompType.Item_durability).x + 100f) /100);
            }
        }
        else if (newItem.type == eItemType.melee || newItem.type == eItemType.ranged)
        {
            // The damage percent applies to both minimum and maximum before the flat bonuses are
            // added.
            newItem.damMin = newItem.baseDamMin * ((GetComp(newItem.component, eItemCompType.Item_damProc).x + 100f) /100);
            newItem.damMin += GetComp(newItem.component, eItemCompType.Item_damAdd).x  + GetComp(newItem.component, eItemCompType.Item_damMinAdd).x;
            
            newItem.damMax = newItem.baseDamMax * ((GetComp(newItem.component, eItemCompType.Item_damProc).x + 100f) / 100);
            newItem.damMax += GetComp(newItem.component, eItemCompType.Item_damAdd).x + GetComp(newItem.component, eItemCompType.Item_damMaxAdd).x;
            // The maximum is kept at 1 or more, and the minimum is clamped to 1..maximum, so
            // negative bonuses cannot invert the range.
            newItem.damMax = Mathf.Clamp(newItem.damMax, 1, newItem.damMax);
            newItem.damMin = Mathf.Clamp(newItem.damMin, 1, newItem.damMax);

            newItem.attackRating = newItem.baseAttackRating * ((GetComp(newItem.component, eItemCompType.Item_attackRatingProc).x + 100f) /100);
            newItem.attackRating += GetComp(newItem.component, eItemCompType.Item_attackRatingAdd).x;

            // Elemental values are taken directly from the components, replacing the template
            // values copied by SetupNewItem.
            newItem.fireDamage = GetComp(newItem.component, eItemCompType.Item_damFire).x ;
            newItem.fireDamageMax = GetComp(newItem.component, eItemCompType.Item_damFire).y ;
            newItem.iceDamage = GetComp(newItem.component, eItemCompType.Item_damIce).x ;
            newItem.iceDamageMax = GetComp(newItem.component, eItemCompType.Item_damIce).y ;

            newItem.poisonDamage = GetComp(newItem.component, eItemCompType.Item_DamPoison).x;
            newItem.lightningDamage = GetComp(newItem.component, eItemCompType.Item_damLightning).x;
            newItem.lightningDamageMax = GetComp(newItem.component, eItemCompType.Item_damLightning).y;
            
            newItem.magicDamage = GetComp(newItem.component, eItemCompType.Item_damMagic).x;
            

            // Attack speed falls by the component percentage: base 1.2 with 10 gives 1.08.
            newItem.attSpeed = newItem.baseAttSpeed - newItem.baseAttSpeed * ((float)GetComp(newItem.component, eItemCompType.Item_aSpeed).x / 100  );

            // Force uses the same percent-then-flat pattern as defense and damage.
            newItem.force = newItem.baseForce * ((GetComp(newItem.component, eItemCompType.Item_forceProc).x +100f) / 100);
            newItem.force += GetComp(newItem.component,eItemCompType.Item_forceAdd).x;
            
            newItem.castSpeed = newItem.baseCastSpeed - newItem.baseCastSpeed * ((float)GetComp(newItem.component, eItemCompType.ItemCastSpeed).x / 100);
            
            if (GetComp(newItem.component, eItemCompType.Item_durability).x == 1000)
            {
                newItem.maxDurability = 0;
            }
            else
            {
                newItem.maxDurability = newItem.baseMaxDurability * ((GetComp(newItem.component, eItemCompType.Item_durability).x + 100f) / 100);
            }
        }
        else if (newItem.type == eItemType.potion)
        {
            // Potion life is refilled to the new maximum; regeneration and pull size take flat
            // additions.
            newItem.potionLifeMax = newItem.basePotionLifeMax * ((GetComp(newItem.component, eItemCompType.Item_potionMax).x + 100f) / 100);
            newItem.potionLifeReg = newItem.basePotionLifeReg + GetComp(newItem.component, eItemCompType.Item_PotionReg).x;
            newItem.potionLife = newItem.potionLifeMax;
            newItem.potionPullSize = newItem.basePotionPullSize + GetComp(newItem.component, eItemCompType.Item_PotionPort).x;
        }
    }

    /// <summary>
    /// Inserts a socket item into a host that still accepts one and returns the same host object,
    /// or null when canAddSocketItem is false.
    /// </summary>
    public ItemClass AddSocketItem(ItemClass newItem, ItemClass socketItem)
    {
        if (newItem.canAddSocketItem == false)
        {
            return null;
        }
        // The socket item is turned into a SocketItemClass that InsertSocketItem understands.
        var newSocketItem = new SocketItemClass(socketItem);
        InsertSocketItem(newItem, newSocketItem);
        return newItem;
    }
    
    /// <summary>
    /// Re-inserts a saved socket record: its properties are rebuilt from the current gem or rune
    /// template, so template changes reach items already socketed.
    /// </summary>
    public void AddSocketItem(ItemClass newItem, InsertedSocketItem newInsertedSocketItem)
    {
        if (newItem.canAddSocketItem == false)
        {
            return;
        }
        var newSocketItem = new SocketItemClass();
        newSocketItem.type = newInsertedSocketItem.type;
        newSocketItem.gemType = newInsertedSocketItem.gemType;
        newSocketItem.runeType = newInsertedSocketItem.runeType;
        newSocketItem.quality = newInsertedSocketItem.quality;
        // One list slot per eSocketItemType; template socketComponent entries fill these slots by
        // the same index.
        newSocketItem.property = new List<PropertyClassNew>[eSocketItemTypeNames.Length];
        if (newSocketItem.type == eSocketType.gem)
        {
            // No break here: when several templates match, the last one supplies reqLevel and
            // properties.
            foreach (var bItem in gem)
            {
                if (bItem.gemType == newSocketItem.gemType && bItem.socketQuality == newSocketItem.quality)
                {
                    newSocketItem.reqLevel = bItem.reqLevel;
                    // New property objects are built from each template entry for the socket
                    // record.
                    for (int i = 0; i < bItem.socketComponent.Length; i++)
                    {
                        newSocketItem.property[i] = new List<PropertyClassNew>(bItem.socketComponent[i].propertyList.Count);
                        foreach (var prop in bItem.socketComponent[i].propertyList)
                        {
                            PropertyClassNew newPropFixed = new PropertyClassNew(prop);
                            newSocketItem.property[i].Add(newPropFixed);
                        }
                    }
                }
            }
        }else if (newSocketItem.type == eSocketType.rune)
        {
            foreach (var bItem in rune)
            {
                if (bItem.runeType == newSocketItem.runeType)
                {
                    newSocketItem.reqLevel = bItem.reqLevel;
                    for (int i = 0; i < bItem.socketComponent.Length; i++)
                    {
                        newSocketItem.property[i] = new List<PropertyClassNew>(bItem.socketComponent[i].propertyList.Count);
                        foreach (var prop in bItem.socketComponent[i].propertyList)
                        {
                            PropertyClassNew newPropFixed = new PropertyClassNew(prop);
                            newSocketItem.property[i].Add(newPropFixed);
                        }
                    }
                }
            }
        }
        
        InsertSocketItem(newItem, newSocketItem);
    }

    /// <summary>
    /// Returns the single runeword matching the host, or null. The host must have a quality above
    /// magic, and every inserted socket item must be a rune, with at least one present. A runeword
    /// matches when the host type, and for weapons the weapon type, are included, its rune count
    /// equals socketCount, and its runes equal the inserted order. Several matches are logged and
    /// yield null.
    /// </summary>
    public RuneWordClass CheckRuneWord(ItemClass newItem)
    {
        // Every quality whose enum value is at or below magic is rejected, so only qualities
        // ordered after magic can carry runewords.
        if (newItem.quality <= eItemQuality.magic)
        {
            return null;
        }
        // Insertion order is kept, because runeword matching is order-sensitive.
        var insertedRuneTypes = new List<eSocketRuneType>();
        var runesOnly = true;
        foreach (var insertedSocket in newItem.insertedSocketItem)
        {
            if (insertedSocket.type == eSocketType.rune)
            {
                insertedRuneTypes.Add(insertedSocket.runeType);
            }
            else
            {
                runesOnly = false;
            }
        }
        // A single gem among the sockets rules out any runeword.
        if (!runesOnly || insertedRuneTypes.Count == 0)
        {
            return null;
        }

        // Works on a copy so the loaded runeword array is not changed by the removals.
        var availableRuneWords = new List<RuneWordClass>(runeword);
        // Iterating backward keeps the remaining indices valid while entries are removed.
        for (int i = availableRuneWords.Count - 1; i >= 0; i--)
        {
            //check itemType
            bool correctItemType = false;
            // A runeword can list several item types; for weapons the weapon type must also appear
            // in includedWeapon.
            foreach (var t in availableRuneWords[i].includedItem)
            {
                if (t == newItem.type)
                {
                    if (t == eItemType.melee || t == eItemType.ranged)
                    {
                        foreach (var wT in availableRuneWords[i].includedWeapon)
                        {
                            if (wT == newItem.wType)
                            {
                                correctItemType = true;
                            }
                        }
                    }
                    else
                    {
                        correctItemType = true;
                    }
                }
            }

            if (!correctItemType)
            {
                availableRuneWords.RemoveAt(i);
            }
            else if (newItem.socketCount != availableRuneWords[i].runes.Count)
            {
                // The count must equal socketCount, so a runeword only forms once all sockets are
                // filled.
                availableRuneWords.RemoveAt(i);
            }
            else if (!availableRuneWords[i].runes.SequenceEqual(insertedRuneTypes))
            {
                // SequenceEqual compares in order: inserted [A, B, C] matches runes [A, B, C] but
                // not [C, B, A].
                availableRuneWords.RemoveAt(i);
            }
        }
        // More than one match is treated as a data conflict: each is logged and null is returned.
        if (availableRuneWords.Count > 0)
        {
            if (availableRuneWords.Count == 1)
            {
                return availableRuneWords[0];
            }
            foreach (var item in availableRuneWords)
            {
                Debug.Log("error! found more runewords: " + item.nameID);
            }
        }
        return null;
    }

    /// <summary>
    /// Records a new socket item and applies its effect: either a completed runeword's bonus
    /// properties, or the socket item's properties for the host kind. The on-item properties are
    /// folded into components, stats are recomputed and durability is capped. The host ends
    /// identified.
    /// </summary>
    private void InsertSocketItem(ItemClass newItem, SocketItemClass socketItem)
    {
        // Only derived stats are reset here; components keep their values, so earlier socket
        // bonuses stay and the new ones add on top.
        ResetItemProperties(newItem);
        // The record is added before CheckRuneWord, so the new rune is part of the sequence it
        // compares.
        InsertedSocketItem newInsertedSocketItem = new InsertedSocketItem(socketItem);
        newItem.insertedSocketItem.Add(newInsertedSocketItem);

        // A runeword replaces all socket bonuses instead of adding to them.
        var runeWord = CheckRuneWord(newItem);
        List<PropertyClassNew> propertyList = new List<PropertyClassNew>();
        if (runeWord != null)
        {
            newItem.propertyFromSocket.Clear();
            // Components are replaced by a fresh zeroed list, so only the runeword bonuses feed
            // the stats afterwards.
            newItem.component = GetComponents(newItem.type);
            foreach (var prop in runeWord.bonusProp)
            {
                PropertyClassNew newPropFixed = new PropertyClassNew(prop);
                propertyList.Add(newPropFixed);
            }

            if (newItem.reqLevel < runeWord.requiredPlayerLvl)
            {
                newItem.reqLevel = runeWord.requiredPlayerLvl;
            }
        }
        else
        {
            // Armor and helms use the armor property list, shields the shield list, and every
            // other host type the weapon list.
            eSocketItemType socketItemType=eSocketItemType.weapon;
            switch (newItem.type)
            {
                case eItemType.armor:
                    socketItemType = eSocketItemType.armor;
                    break;
                case eItemType.helm:
                    socketItemType = eSocketItemType.armor;
                    break;
                case eItemType.shield:
                    socketItemType = eSocketItemType.shield;
                    break;
            }

            // Indexes the socket item's per-kind list; the entries are copied into
            // propertyFromSocket below.
            propertyList = socketItem.property[(int) socketItemType];
            
            if (newItem.reqLevel < socketItem.reqLevel)
            {
                newItem.reqLevel = socketItem.reqLevel;
            }
        }

        // Each property is copied into propertyFromSocket, and only on-item properties without a
        // power-up change components; ResetSocketProperties later subtracts the add-type ones.
        foreach (PropertyClassNew item in propertyList)
        {
            newItem.propertyFromSocket.Add(new PropertyClassNew(item));
            var index = newItem.propertyFromSocket.Count -1;
            if (newItem.propertyFromSocket[index].execMode == eExecMode.onItem && newItem.propertyFromSocket[index].powerUpEffect == ePowerUp.none)
            {
                switch (newItem.propertyFromSocket[index].modType)
                {
                    case ePropModType.add:
                        AddProp(newItem.component, newItem.propertyFromSocket[index]);
                        break;
                    case ePropModType.assign:
                        for (int j = 0; j < newItem.propertyFromSocket[index].itemComponent.Count; j++)
                        {
                            SetComp(newItem.component, newItem.propertyFromSocket[index].itemComponent[j], newItem.propertyFromSocket[index].value, 0);
                        }
                        break;
                    default:
                        Debug.LogError("not implemented ePropModType." + newItem.propertyFromSocket[index].modType);
                        break;
                }
            }
        }
        
        // Recomputes all stats from the base values restored above and the updated components.
        UpdateItemStats(newItem);
        
        if (newItem.durability > newItem.maxDurability)
        {
            newItem.durability = newItem.maxDurability;
        }
        
        newItem.identified = true;
    }

    /// <summary>
    /// Sets derived stats back to their base values for armor, helms, shields and weapons; gloves,
    /// boots and potions are left unchanged. Components are not touched, so the next
    /// UpdateItemStats brings the bonuses back.
    /// </summary>
    public void ResetItemProperties(ItemClass newItem)
    {
        // An item with no components has nothing to reset and is skipped.
        if (newItem.component.Count > 0)
        {
            if (newItem.type == eItemType.armor || newItem.type == eItemType.helm || newItem.type == eItemType.shield)
            {
                newItem.defense = newItem.baseDefense;
                if (newItem.type == eItemType.shield)
                {
                    newItem.blockChance = newItem.baseBlockChance;
                    newItem.blockRate = newItem.baseBlockRate;
                }
                newItem.maxDurability = newItem.baseMaxDurability;
            }
            else if (newItem.type == eItemType.melee || newItem.type == eItemType.ranged)
            {
                newItem.damMin = newItem.baseDamMin;
                newItem.damMax = newItem.baseDamMax;
                newItem.attackRating = newItem.baseAttackRating;
                newItem.fireDamage = 0;
                newItem.fireDamageMax = 0;
                newItem.iceDamage = 0;
                newItem.iceDamageMax = 0;
                newItem.poisonDamage = 0;
                newItem.lightningDamage = 0;
                newItem.lightningDamageMax = 0;
                newItem.magicDamage = 0;
                newItem.attSpeed = newItem.baseAttSpeed;
                newItem.maxDurability = newItem.baseMaxDurability;
                newItem.force = newItem.baseForce;
                newItem.castSpeed = newItem.baseCastSpeed;
            }
        }
    }

    /// <summary>
    /// Undoes the add-type socket properties by subtracting them from the components. Assign-type
    /// effects cannot be reversed and are left as they are. Neither propertyFromSocket nor the
    /// derived stats change here; UpdateItemStats must follow for the stats to reflect the removal.
    /// </summary>
    public void ResetSocketProperties(ItemClass newItem)
    {
        if (newItem.component.Count > 0 || newItem.propertyFromSocket.Count>0)
        {
            foreach (var item in newItem.propertyFromSocket)
            {
                if (item.execMode == eExecMode.onItem && item.powerUpEffect == ePowerUp.none)
                {
                    switch (item.modType)
                    {
                        case ePropModType.add:
                            SubstractProp(newItem.component, item);
                            break;
                        case ePropModType.assign:
                            break;
                        default:
                            Debug.LogError("not implemented ePropModType." + item.modType);
                            break;
                    }
                }  
            }
        }
    }

    /// <summary>
    /// Derives base stats back from the current stats by removing the flat component bonus and
    /// dividing by the percent factor, the reverse of UpdateItemStats. Example: defense 65, defAdd
    /// 5 and defProc 20 give (65 - 5) / 1.2 = 50. Values that cannot be reversed come from the
    /// template matched by key.
    /// </summary>
    public void SetBaseItemStats(ItemClass newItem)
    {
        // For set and unique items no template is searched, so this placeholder's default values
        // supply block rate, attack speed, cast speed and the force range.
        BaseItemClass tempBase = ScriptableObject.CreateInstance<BaseItemClass>();

        if(newItem.quality != eItemQuality.set && newItem.quality != eItemQuality.unique)
        {
            foreach (var bItem in baseItem)
            {
                // No break: when several templates share the key, the last one is used.
                if (bItem.keyName == newItem.key_nameID)
                {
                    tempBase = bItem;
                }
            }
        }

        if (newItem.type == eItemType.armor || newItem.type == eItemType.helm || newItem.type == eItemType.shield || newItem.type == eItemType.gloves || newItem.type == eItemType.boots)
        {
            newItem.baseDefense = newItem.defense - GetComp(newItem.component, eItemCompType.Item_defAdd).x;
            // Dividing by (x + 100) / 100 undoes the percent bonus; x = -100 would make this a
            // division by zero.
            newItem.baseDefense /= ((GetComp(newItem.component, eItemCompType.Item_defProc).x +100f) / 100);
            
            if (newItem.type == eItemType.shield)
            {
                newItem.baseBlockChance = newItem.blockChance - GetComp(newItem.component, eItemCompType.Item_blockChance).x;
                // Block rate is taken from the template instead of being reversed.
                newItem.baseBlockRate = tempBase.blockRate;
            }

            newItem.baseMaxDurability = newItem.maxDurability / ((GetComp(newItem.component, eItemCompType.Item_durability).x + 100f) / 100);
            // Above 500, or when the result falls below 1, the durability base is set to 50.
            if (GetComp(newItem.component, eItemCompType.Item_durability).x > 500 || newItem.baseMaxDurability < 1 )
            {
                newItem.baseMaxDurability = 50;
            }
        }
        else if (newItem.type == eItemType.melee || newItem.type == eItemType.ranged)
        {
            // Both flat damage bonuses are subtracted first, then the percent bonus is divided
            // out, mirroring the order in UpdateItemStats.
            newItem.baseDamMin = newItem.damMin - GetComp(newItem.component, eItemCompType.Item_damAdd).x - GetComp(newItem.component, eItemCompType.Item_damMinAdd).x;
            newItem.baseDamMin /= ((GetComp(newItem.component, eItemCompType.Item_damProc).x + 100f) /100);
            newItem.baseDamMax = newItem.damMax - GetComp(newItem.component, eItemCompType.Item_damAdd).x - GetComp(newItem.component, eItemCompType.Item_damMaxAdd).x;
            newItem.baseDamMax /= ((GetComp(newItem.component, eItemCompType.Item_damProc).x +100f) /100);
            // This clamps the current minimum damage into 1..damMax; the base values are left as
            // computed.
            newItem.damMin = Mathf.Clamp(newItem.damMin, 1, newItem.damMax);

            newItem.baseAttackRating = newItem.attackRating - GetComp(newItem.component, eItemCompType.Item_attackRatingAdd).x;
            newItem.baseAttackRating /= ((GetComp(newItem.component, eItemCompType.Item_attackRatingProc).x + 100f) /100);

            // Attack and cast speed bases come straight from the template.
            newItem.baseAttSpeed = tempBase.attSpeed;
            
            newItem.baseForce = newItem.force - GetComp(newItem.component,eItemCompType.Item_forceAdd).x;
            newItem.baseForce /= ((GetComp(newItem.component, eItemCompType.Item_forceProc).x +100f) / 100);
            // A non-positive result falls back to a random force within the template range.
            if (newItem.baseForce <= 0)
            {
                newItem.baseForce = Random.Range(tempBase.forceMin, tempBase.forceMax);
            }
            
            newItem.baseCastSpeed = tempBase.castSpeed;

            newItem.baseMaxDurability = newItem.maxDurability / ((GetComp(newItem.component, eItemCompType.Item_durability).x + 100f) /100);
            if (GetComp(newItem.component, eItemCompType.Item_durability).x > 500  || newItem.baseMaxDurability < 1)
            {
                newItem.baseMaxDurability = 50;
            }
        }
        else if (newItem.type == eItemType.potion)
        {
            // Potion bases reverse one percent and two flat components.
            newItem.basePotionLifeMax = newItem.potionLifeMax  / ((GetComp(newItem.component, eItemCompType.Item_potionMax).x +100f) /100);
            newItem.basePotionLifeReg = newItem.potionLifeReg - GetComp(newItem.component, eItemCompType.Item_PotionReg).x;
            newItem.basePotionPullSize = newItem.potionPullSize - GetComp(newItem.component, eItemCompType.Item_PotionPort).x;
        }
    }

    /// <summary>
    /// Assigns block, impact and attack sound arrays to weapons by weapon type and handedness;
    /// non-weapons get nothing, and weapon types not listed keep their earlier block and impact
    /// sounds.
    /// </summary>
    public void AddAudioClips(ItemClass newItem)
    {
        if (newItem.type == eItemType.melee || newItem.type == eItemType.ranged)
        {
            // Blades, arrows, stabbing weapons and blunt weapons each pair a block sound with an
            // impact sound.
            if (newItem.wType == eWeaponType.sword || newItem.wType == eWeaponType.swordTwo)
            {
                newItem.sfxBlock = sfxBlockBlade;
                newItem.sfxImpact = sfxImpactBlade;
            }
            else if (newItem.wType == eWeaponType.bow || newItem.wType == eWeaponType.xbow)
            {
                newItem.sfxBlock = sfxBlockArrow;
                newItem.sfxImpact = sfxImpactArrow;
            }
            else if (newItem.wType == eWeaponType.dagger || newItem.wType == eWeaponType.spear)
            {
                // Daggers and spears pair the arrow block sound with the stab impact sound.
                newItem.sfxBlock = sfxBlockArrow;
                newItem.sfxImpact = sfxImpactStab;
            }
            else if (newItem.wType == eWeaponType.mace || newItem.wType == eWeaponType.scepter || newItem.wType == eWeaponType.staff)
            {
                newItem.sfxBlock = sfxBlockBlunt;
                newItem.sfxImpact = sfxImpactBlunt;
            }
            // Attack sound: ranged weapons use arrows, daggers the small swing, other two-handers
            // the large swing and the rest the medium swing.
            if (newItem.type == eItemType.ranged)
            {
                newItem.sfxAttack = sfxAttackArrow;
            }
            else if (newItem.wType == eWeaponType.dagger)
            {
                newItem.sfxAttack = sfxAttackSmall;
            }
            else if (newItem.twoHand)
            {
                newItem.sfxAttack = sfxAttackLarge;
            }
            else
            {
                newItem.sfxAttack = sfxAttackMedium;
            }
        }
    }


    /// ///////////////////////////////////////////////////////////////////////
    /// //////////////////// item mod logic //////////////////////////////////
    /// ///////////////////////////////////////////////////////////////////////

    private List<AffixClass> GetAffix(string mode, int quantity, ItemClass newItem, float mLvl, bool noCrap = false)
    {
        // GetAffix picks up to quantity affixes from the prefix or suffix pool. It filters by item
        // type, excluded weapons, handedness, weight class, maximum item level and, with noCrap,
        // negative affixes. It then draws by frequency, removing each pick's groups. modMinLvl is
        // the highest affix level allowed.
        float modMinLvl = 0;

        float newItemLvl = newItem.qLvl;
        float currentMaxLvl = mLvl;

        var list = new List<AffixClass>();

        // The monster level is capped at 99 and raised to at least the item level.
        if (currentMaxLvl > 99)
        {
            currentMaxLvl = 99;
        }
        if (currentMaxLvl < newItemLvl)
        {
            currentMaxLvl = newItemLvl;
        }

        // Example: mLvl 40 with qLvl 20 gives 40 < 89, so the limit is 40 - 10 = 30; mLvl 5 with
        // qLvl 20 is first raised to 20 and gives 10.
        if (currentMaxLvl < (99-(newItemLvl/2)))
        {
            modMinLvl = (currentMaxLvl - (newItemLvl / 2));
        }
        else
        {
            // Near the top the limit climbs twice as fast: mLvl 95 with qLvl 20 gives 2 * 95 - 99
            // = 91.
            modMinLvl = 2* currentMaxLvl - 99;
        }

        // Clamped to 1..99, so even the lowest items can roll affixes of level 1.
        if (modMinLvl > 99)
        {
            modMinLvl = 99;
        }
        else if (modMinLvl < 1)
        {
            modMinLvl = 1;
        }

        List<AffixClass> availableMod = new List<AffixClass>();
        // The modes are compared by exact string; any value other than "prefix" reads the suffix
        // pool.
        if (mode == "prefix")
        {
            availableMod.AddRange(listPrefix);
        }
        else
        {
            availableMod.AddRange(listSuffix);
        }

        // Each pass can add one affix; a pass with no fitting affix adds nothing, so the result
        // can be shorter than quantity.
        for (int i = 0; i < quantity; i++)
        {
            List<AffixClass> fittingMod = new List<AffixClass>();
            int affixFrequency = 0;
            foreach (var temp in availableMod)
            {
                bool incItemTest = false;
                // The item type must appear in incItem; all further checks can only reject.
                for (int j = 0; j < temp.incItem.Length; j++)
                {
                    if (newItem.type == temp.incItem[j])
                    {
                        incItemTest = true;
                    }
                }

                if (incItemTest)
                {
                    for (int k = 0; k < temp.excWeapon.Length; k++)
                    {
                        if (newItem.wType == temp.excWeapon[k])
                        {
                            incItemTest = false;
                        }
                    }

                    // excHandType oneHand excludes one-handed items, and twoHand excludes
                    // two-handed ones.
                    if (temp.excHandType != eHandType.none)
                    {
                        if (temp.excHandType == eHandType.oneHand && newItem.twoHand == false)
                        {
                            incItemTest = false;
                        }
                        else if (temp.excHandType == eHandType.twoHand && newItem.twoHand)
                        {
                            incItemTest = false;
                        }
                    }

                    // A weight-class restriction requires the item's weight class to equal it
                    // exactly.
                    if (temp.incWeightClass != eWeightClass.none)
                    {
                        if (temp.incWeightClass == eWeightClass.strength && newItem.weight != eWeightClass.strength)
                        {
                            incItemTest = false;
                        }
                        else if (temp.incWeightClass == eWeightClass.dexterity && newItem.weight != eWeightClass.dexterity)
                        {
                            incItemTest = false;
                        }
                        else if (temp.incWeightClass == eWeightClass.mix && newItem.weight != eWeightClass.mix)
                        {
                            incItemTest = false;
                        }
                    }

                    // maxLvl 0 means no upper item-level limit.
                    if (temp.maxLvl > 0)
                    {
                        if (newItem.qLvl > temp.maxLvl)
                        {
                            incItemTest = false;
                        }
                    }

                    // noCrap drops affixes whose first minimum is negative, the same test
                    // AddRandomProperties uses to spot negative suffixes.
                    if (noCrap)
                    {
                        if (temp.min[0] < 0)
                        {
                            incItemTest = false;
                        }
                    }
                }

                if (incItemTest)
                {
                    // Only affixes at or below the computed level limit take part, and their
                    // frequencies sum into the weighted total.
                    if (temp.lvl <= modMinLvl)
                    {
                        fittingMod.Add(temp);
                        affixFrequency += temp.frequency;
                    }
                }
            }

            if (fittingMod.Count > 0)
            {
                // Sorted with AffixClass.CompareAffixFrequency before the cumulative walk, so the
                // order of the intervals follows that comparer.
                SortAffixFrequency(fittingMod);
                // Weighted pick: a counter in [0, total) is walked through cumulative intervals.
                // With frequencies 5, 3 and 2, a counter of 6 passes the first (0–5) and lands in
                // the second (5–8).
                int modCounter = (int)(UnityEngine.Random.value * affixFrequency);
                int curValue = 0;
                for (int i2 = 0; i2 < fittingMod.Count; i2++)
                {
                    // Both ends of an interval are inclusive, so a counter exactly on a boundary
                    // such as 5 takes the earlier affix.
                    if (modCounter <= fittingMod[i2].frequency + curValue && modCounter >= curValue)
                    {
                        list.Add(fittingMod[i2]);
                        // Removes every affix sharing either group of the pick, the pick included,
                        // so one item never gets two affixes of the same group from one pool.
                        for (int j2 = availableMod.Count - 1 ; j2 >= 0; j2--)
                        {
                            if (availableMod[j2].group == fittingMod[i2].group || availableMod[j2].group == fittingMod[i2].group2 || availableMod[j2].group2 == fittingMod[i2].group || availableMod[j2].group2 == fittingMod[i2].group2)
                            {
                                availableMod.RemoveAt(j2);
                            }
                        }
                        break;
                    }

                    curValue += fittingMod[i2].frequency;
                }
            }
        }
        
        // An empty result is logged and reported as null, which AddRandomProperties checks for.
        if (list.Count > 0)
        {
            return list;
        }
        else
        {
            Debug.Log("could not found " + mode + " for " + newItem.key_nameID);
            return null;
        }
    }
    
    /// <summary>
    /// Returns true when the key is already known; otherwise records it and returns false, so a
    /// negative answer also reserves the key for the current roll.
    /// </summary>
    private bool UniqueItemAlreadyDroped(string newName)
    {
        foreach (string item in foundUniqueItems)
        {
            if (item == newName)
            {
                return true;
            }
        }
        // Registration happens here even if the caller later discards the item.
        foundUniqueItems.Add(newName);
        return false;
    }
    
    /// <summary>
    /// Rebuilds foundUniqueItems from equipped items, bag items and stash items. A large item
    /// occupies two cells that refer to the same object and is counted only once.
    /// </summary>
    public void GetAllUniqueItems()
    {
        foundUniqueItems = new List<string>();
        // Needs both the inventory and the stash to be findable through InstanceFinder.
        GUI_Inventory inv = InstanceFinder.Find<GUI_Inventory>();
        foreach (ItemClass equippedItem in inv.body)
        {
            if (equippedItem != null)
            {
                if (equippedItem.quality == eItemQuality.unique)
                {
                    foundUniqueItems.Add(equippedItem.key_nameID);
                }
            }
        }
        for (int i = 0; i < inv.bag.Count; i++)
        {
            for (int i2 = 0; i2 < inv.bag[i].Length; i2++)
            {
                if (inv.bag[i][i2] != null)
                {
                    if (inv.bag[i][i2].quality == eItemQuality.unique)
                    {
                        // A large item is counted from its upper cell, recognized by the cell five
                        // positions later holding the same item; the lower cell fails that test
                        // and is not counted.
                        if (inv.bag[i][i2].invBig)
                        {
                            // Only bag cells before 10 are checked as upper cells, which keeps the
                            // +5 lookup inside the first 15 cells.
                            if (i2 < 10)
                            {
                                // Compares the two cells by object identity, so a large item
                                // spanning both cells yields a single entry.
                                if(inv.bag[i][i2 + 5] == inv.bag[i][i2])
                                {
                                    foundUniqueItems.Add(inv.bag[i][i2].key_nameID);
                                }
                            }
                        }
                        else
                        {
                            foundUniqueItems.Add(inv.bag[i][i2].key_nameID);
                        }
                    }
                }
            }
        }
        // Stash pages use the same two-cell rule, with upper cells before index 25.
        GUI_stash stash = InstanceFinder.Find<GUI_stash>();
        for (int i = 0; i < stash.bag.Length; i++)
        {
            for (int i2 = 0; i2 < stash.bag[i].Length; i2++)
            {
                if (stash.bag[i][i2] != null)
                {
                    if (stash.bag[i][i2].quality == eItemQuality.unique)
                    {
                        if (stash.bag[i][i2].invBig)
                        {
                            // Large stash items are checked the same way; upper cells must lie
                            // before index 25 so that the +5 lookup stays on the page.
                            if (i2 < 25)
                            {
                                if(stash.bag[i][i2 + 5] == stash.bag[i][i2])
                                {
                                    foundUniqueItems.Add(stash.bag[i][i2].key_nameID);
                                }
                            }
                        }
                        else
                        {
                            foundUniqueItems.Add(stash.bag[i][i2].key_nameID);
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Same check-and-record behaviour as UniqueItemAlreadyDroped, for set keys.
    /// </summary>
    private bool SetItemAlreadyDroped(string newName)
    {
        foreach (string item in foundSetItems)
        {
            if (item == newName)
            {
                return true;
            }
        }
        foundSetItems.Add(newName);
        return false;
    }
    
    /// <summary>
    /// Same scan as GetAllUniqueItems, collecting set items into foundSetItems.
    /// </summary>
    public void GetAllSetItems()
    {
        foundSetItems = new List<string>();
        GUI_Inventory inv = InstanceFinder.Find<GUI_Inventory>();
        foreach (ItemClass equippedItem in inv.body)
        {
            if (equippedItem != null)
            {
                if (equippedItem.quality == eItemQuality.set)
                {
                    foundSetItems.Add(equippedItem.key_nameID);
                }
            }
        }
        for (int i = 0; i < inv.bag.Count; i++)
        {
            for (int i2 = 0; i2 < inv.bag[i].Length; i2++)
            {
                if (inv.bag[i][i2] != null)
                {
                    if (inv.bag[i][i2].quality == eItemQuality.set)
                    {
                        if (inv.bag[i][i2].invBig)
                        {
                            if (i2 < 10)
                            {
                                if(inv.bag[i][i2 + 5] == inv.bag[i][i2])
                                {
                                    foundSetItems.Add(inv.bag[i][i2].key_nameID);
                                }
                            }
                        }
                        else
                        {
                            foundSetItems.Add(inv.bag[i][i2].key_nameID);
                        }
                    }
                }
            }
        }
        GUI_stash stash = InstanceFinder.Find<GUI_stash>();
        for (int i = 0; i < stash.bag.Length; i++)
        {
            for (int i2 = 0; i2 < stash.bag[i].Length; i2++)
            {
                if (stash.bag[i][i2] != null)
                {
                    if (stash.bag[i][i2].quality == eItemQuality.set)
                    {
                        if (stash.bag[i][i2].invBig)
                        {
                            if (i2 < 25)
                            {
                                if(stash.bag[i][i2 + 5] == stash.bag[i][i2])
                                {
                                    foundSetItems.Add(stash.bag[i][i2].key_nameID);
                                }
                            }
                        }
                        else
                        {
                            foundSetItems.Add(stash.bag[i][i2].key_nameID);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes items whose serial was already seen, checking equipped items first, then bags, then
    /// the stash, so the first occurrence in that order is kept. Large items occupy two cells
    /// holding the same object; the lower cell is skipped, and clearing a clone clears both its
    /// cells.
    /// </summary>
    public void CheckDupeItems()
    {
        GUI_Inventory inv = InstanceFinder.Find<GUI_Inventory>();
        // The serial list is rebuilt on every call, so it reflects only the current scan.
        serials = new List<string>();
        // A duplicate among equipped items is removed outright, since body slots hold one item
        // each.
        for (int i = 0; i < inv.body.Length; i++)
        {
            if (inv.body[i] != null)
            {
                if (serials.Contains(inv.body[i].serial))
                {
                    Debug.Log("Body itemClone: " + inv.body[i].type + ", name: " + inv.body[i].nameID + ", serial: " + inv.body[i].serial);
                    inv.body[i] = null;
                }
                else
                {
                    serials.Add(inv.body[i].serial);
                }
            }
        }
        for (int i = 0; i < inv.bag.Count; i++)
        {
            for (int i2 = 0; i2 < inv.bag[i].Length; i2++)
            {
                if (inv.bag[i][i2] != null)
                {
                    // A bag duplicate is either the lower half of a large item whose serial was
                    // recorded at its upper cell, or a real clone.
                    if (serials.Contains(inv.bag[i][i2].serial))
                    {
                        // The lower cell of a large item repeats the upper cell's serial and is
                        // intentionally left alone.
                        if (inv.bag[i][i2].invBig && i2 > 4 && (inv.bag[i][i2-5] == inv.bag[i][i2]))
                        {
                            
                        }
                        else
                        {
                            Debug.Log("Bag[" + i + "].pos: " + i2 + ", itemClone: " + inv.bag[i][i2].type + ", name: " + inv.bag[i][i2].nameID + ", serial: " + inv.bag[i][i2].serial);
                            // When a large clone is found at its upper cell, the cell five
                            // positions later is cleared as well.
                            if (inv.bag[i][i2].invBig && i2 < 10)
                            {
                                inv.bag[i][i2 + 5] = null;
                            }
                            inv.bag[i][i2] = null;
                        }
                    }
                    else
                    {
                        serials.Add(inv.bag[i][i2].serial);
                    }
                }
            }
        }
        // The stash follows the same rules, with upper cells before index 25.
        GUI_stash stash = InstanceFinder.Find<GUI_stash>();
        for (int i = 0; i < stash.bag.Length; i++)
        {
            for (int i2 = 0; i2 < stash.bag[i].Length; i2++)
            {
                if (stash.bag[i][i2] != null)
                {
                    if (serials.Contains(stash.bag[i][i2].serial))
                    {
                        if (stash.bag[i][i2].invBig && i2 > 4 && (stash.bag[i][i2-5] == stash.bag[i][i2]))
                        {
                            
                        }
                        else
                        {
                            Debug.Log("Stash[" + i + "].pos: " + i2 + ", itemClone: " + stash.bag[i][i2].type + ", name: " + stash.bag[i][i2].nameID + ", serial: " + stash.bag[i][i2].serial);
                            if (stash.bag[i][i2].invBig && i2 < 25)
                            {
                                stash.bag[i][i2 + 5] = null;
                            }
                            stash.bag[i][i2] = null;
                        }
                    }
                    else
                    {
                        serials.Add(stash.bag[i][i2].serial);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Sorting reuses the comparison delegates created once as fields.
    /// </summary>
    private void SortAffixFrequency(List<AffixClass> itemList)
    {
        itemList.Sort(this.sortType);
    }
    
    private void SortAffixLvl(List<AffixClass> affixList)
    {
        affixList.Sort(this.byLvl);
    }

    private void SortPropByCost(List<PropertyClassNew> propList)
    {
        propList.Sort(this.byCost);
    }

    /// <summary>
    /// Returns (value, value2) of the first component with the given type. When none exists, some
    /// types give fixed defaults (attack-rating add 10, attack-rating percent 1, the others listed
    /// 0), and any other type returns (-666, 0) after logging.
    /// </summary>
    public Vector2Int GetComp(List < ItemComponent > comp, eItemCompType type)
    {
        for (int i = 0; i < comp.Count; i++)
        {
            if (comp[i].type == type)
            {
                return new Vector2Int(comp[i].value, comp[i].value2);
            }
        }
        // These fallbacks cover component types that stored items may lack;
        // CheckAndUpdateComponents normally adds them before stats are read.
        switch (type)
        {
            case eItemCompType.Item_attackRatingAdd:
                Debug.Log("Item_attackRatingAdd-component not found (old item)");
                return new Vector2Int(10, 0);

            case eItemCompType.Item_attackRatingProc:
                Debug.Log("Item_attackRatingProc-component not found (old item)");
                return new Vector2Int(1, 0);

            case eItemCompType.Item_critChance:
                Debug.Log("Item_critChance-component not found (old item)");
                return new Vector2Int(0, 0);

            case eItemCompType.Item_critDamage:
                Debug.Log("Item_critDamage-component not found (old item)");
                return new Vector2Int(0, 0);

            case eItemCompType.Item_knockBackChance:
                Debug.Log("Item_knockBackChance-component not found (old item)");
                return new Vector2Int(0, 0);

            case eItemCompType.Item_stunChance:
                Debug.Log("Item_stunChance-component not found (old item)");
                return new Vector2Int(0, 0);

            case eItemCompType.Item_lifeLeech:
                Debug.Log("Item_lifeLeech-component not found (old item)");
                return new Vector2Int(0, 0);

            case eItemCompType.Item_damLightning:
                Debug.Log("Item_damLightning-component not found (old item)");
                return new Vector2Int(0, 0);

            case eItemCompType.Item_damMagic:
                Debug.Log("Item_damMagic-component not found (old item)");
                return new Vector2Int(0, 0);
        }
        Debug.Log("component not found: " + type);
        return new Vector2Int(-666, 0);
    }

    /// <summary>
    /// Overwrites the first component of the given type and stops; a missing type is silently
    /// ignored.
    /// </summary>
    private void SetComp(List < ItemComponent > comp, eItemCompType type, int value, int value2=0)
    {
        for (int i = 0; i < comp.Count; i++)
        {
            if (comp[i].type == type)
            {
                comp[i].value = value;
                comp[i].value2 = value2;
                return;
            }
        }
    }

    /// <summary>
    /// Adds the property's values to the first component, in component-list order, whose type
    /// appears in the property's itemComponent list, then stops. A property naming several
    /// components therefore changes only one of them.
    /// </summary>
    private void AddProp(List < ItemComponent > comp, PropertyClassNew prop)
    {
        for (int j = 0; j < comp.Count; j++)
        {
            for (int i = 0; i < prop.itemComponent.Count; i++)
            {
                // The outer loop runs over components, so component order, not the property's list
                // order, decides which one is hit.
                if (comp[j].type == prop.itemComponent[i])
                {
                    comp[j].value += prop.value;
                    comp[j].value2 += prop.value2;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Mirrors AddProp with the same loop order, so it subtracts from the same component that
    /// AddProp added to, provided the component list was not reordered in between.
    /// </summary>
    private void SubstractProp(List < ItemComponent > comp, PropertyClassNew prop)
    {
        for (int j = 0; j < comp.Count; j++)
        {
            for (int i = 0; i < prop.itemComponent.Count; i++)
            {
                if (comp[j].type == prop.itemComponent[i])
                {
                    comp[j].value -= prop.value;
                    comp[j].value2 -= prop.value2;
                    return;
                }
            }
        }
    }
}
