using System.Collections.Generic;

/// <summary>
/// The stash save: one list of saved items per stash bag. GUI_GameSettings.SaveStash writes
/// three bags and LoadStash accepts only three.
/// </summary>
[System.Serializable]
public class StoryData
{
    public List<List<ItemSave>> inventoryItem;

    /// <summary>
    /// One saved item: the ItemData fields plus the base values, sockets and identity that
    /// GUI_GameSettings.CreateDataFromItem writes and CreateItemFromData reads back. itemIndex is
    /// the item's slot in its bag (or body slot).
    /// </summary>
    [System.Serializable]
    public class ItemSave : ItemData
    {
        public int itemIndex;
        public string version;
        public string serial;

        public string key_nameID;
        public string key_prefix;
        public string key_suffix;
        public int armorSlot;

        public float baseMaxDurability;
        /// <summary>
        /// durability / maxDurability of the live item, used to restore durability after the
        /// sockets are applied again.
        /// </summary>
        public float durabilityFactor;
        public eWeightClass weight;
        public int reqSpirituality;

        public float baseDefense;
        public int baseBlockChance;
        public float baseBlockRate;
        public float baseDamMin;
        public float baseDamMax;
        public float baseAttSpeed;
        public float attackRating;
        public float baseAttackRating;

        public float damFireMax;
        public float damIceMax;
        public float damLightning;
        public float damLightningMax;
        public float damMagic;

        public float basePotionLifeMax;
        public float basePotionLifeReg;
        public float basePotionSips;

        public float force;
        public float baseForce;
        public float castSpeed;
        public float baseCastSpeed;
        public float psiForceBonus;

        public int socketCount;
        public eSocketType socketType;
        public eSocketGemType gemType;
        public eSocketRuneType runeType;
        public eSocketQuality socketQuality;
        public List<InsertedSocketItem> insertedSocketItem;
    }
}
