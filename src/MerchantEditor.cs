/// <summary>
/// An NPC's shop: for each entry of TC, picks drops are rolled from the loot type's treasure class
/// at the store level plus itemLvlBonus.
/// </summary>
[System.Serializable]
public class MerchantEditor
{
    public eMerchantType type;
    public int itemLvlBonus;
    public strTC[] TC;

    [System.Serializable]
    public struct strTC
    {
        public eLootType type;
        public int picks;
    }
}
