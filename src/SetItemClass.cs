using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set (Resources/Data/SetData): its pieces and its bonuses. With n pieces worn (n >= 2)
/// bonusProp[0..n-1] apply, and the whole set adds the last bonus once more.
/// </summary>
public class SetItemClass : ScriptableObject
{
    public string key_setName;
    public string setName;

    public List<strItems> items;
    public List<BaseItemClass.strProp> bonusProp;

    [System.Serializable]
    public struct strItems
    {
        /// <summary>
        /// Matches BaseItemClass.setItemID of the piece.
        /// </summary>
        public string itemID;
        public string key_itemName;
        public string itemName;
    }
}
