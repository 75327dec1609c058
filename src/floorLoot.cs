/*
 * Queues dropped items and turns them into floor sprites over time. addToFloor, DropLoot and
 * LootNow push pending entries into lootDrop. Update waits fallTime, plays the flip sound, then
 * waits each entry's own duration before it spawns the body, stores a LootClass in floorItems and
 * calls trade_control.FillBag. A landed item can start a pulsing tint on the goButtonGlow
 * material. LootNow can instead tally a batch of drops and log their rates. Initialize must run
 * before Update or any drop, because it fetches the controllers and creates the audio sources that
 * those paths use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class floorLoot : MonoBehaviour
{
    /// <summary>
    /// Items that have landed and own a spawned body; removeFromFloor and cleanFloor destroy those
    /// bodies.
    /// </summary>
    public List<LootClass> floorItems = new List<LootClass>();
    /// <summary>
    /// Ten sources let several landing sounds overlap. Update picks one by the drop's list index,
    /// clamped to the last source.
    /// </summary>
    private AudioSource[] thisAudio = new AudioSource[10];

    /// <summary>
    /// Seconds a queued drop waits before the flip sound and before its own duration starts
    /// counting.
    /// </summary>
    public float fallTime;
    private item_control itemControl;
    private Spawn_Control spawnControl;
    private Game_Control gameControl;
    private trade_control tradeControl;
    /// <summary>
    /// Incremented for each landed item, decremented by removeFromFloor and zeroed by Reset.
    /// </summary>
    public int itemCount;
    public Color colorMagic;
    public Color colorRare;
    public Color colorSet;
    public Color colorUnique;
    private Color colorButtonGlow;
    private float speedButtonGlow;
    private float scaleButtonGlow;
    private bool activeButtonGlow;
    /// <summary>
    /// highQ is the resting value. InitLootButtonGlow only accepts a quality whose enum value is
    /// lower than the one held here.
    /// </summary>
    private eItemQuality typeButtonGlow;
    /// <summary>
    /// Pending drops. The entries are structs, so Update must write a changed copy back into the
    /// list.
    /// </summary>
    private List<structLootDrop> lootDrop = new List<structLootDrop>();
    private Material matButtonGlow;
    public GameObject goButtonGlow;
    private AudioSource thisAudioFlippy;
    public AudioClip sfxFlippy;
    public AudioClip sfxUnique;

    public void Initialize()
    {
        this.spawnControl = InstanceFinder.Find<Spawn_Control>();
        this.itemControl = InstanceFinder.Find<item_control>();
        this.gameControl = InstanceFinder.Find<Game_Control>();
        this.tradeControl = InstanceFinder.Find<trade_control>();
        for (int i = 0; i < this.thisAudio.Length; i++)
        {
            this.thisAudio[i] = base.gameObject.AddComponent<AudioSource>();
            this.thisAudio[i].outputAudioMixerGroup = this.gameControl.mixerUI;
        }
        this.thisAudioFlippy = base.gameObject.AddComponent<AudioSource>();
        this.thisAudioFlippy.outputAudioMixerGroup = this.gameControl.mixerUI;
        this.thisAudioFlippy.clip = this.sfxFlippy;
        this.typeButtonGlow = eItemQuality.highQ;
        this.matButtonGlow = this.goButtonGlow.GetComponent<Renderer>().material;
        // A black tint shows no glow.
        this.matButtonGlow.SetColor("_TintColor", Color.black);
    }

    /// <summary>
    /// Empties floorItems and the count without destroying the spawned bodies or touching pending
    /// drops.
    /// </summary>
    public void Reset()
    {
        this.typeButtonGlow = eItemQuality.highQ;
        this.matButtonGlow.SetColor("_TintColor", Color.black);
        this.floorItems.Clear();
        this.itemCount = 0;
    }

    private void Update()
    {
        if (this.lootDrop.Count > 0)
        {
            // Iterates backwards so that RemoveAt(i) only shifts entries that have already been
            // visited.
            for (int i = this.lootDrop.Count - 1; i >= 0; i--)
            {
                structLootDrop drop = this.lootDrop[i];
                // Two phases share startTime. For example, with fallTime 0.5, a drop queued at
                // t=10 flips on the first frame after 10.5 and gets startTime reset. With a
                // duration of 0.15 it then lands after about 10.65.
                if (!drop.falling && ((Time.time - drop.startTime) > this.fallTime))
                {
                    drop.falling = true;
                    drop.startTime = Time.time;
                    // Without this write-back the falling flag would be lost and the flip sound
                    // would replay every frame.
                    this.lootDrop[i] = drop;
                    this.thisAudioFlippy.Play();
                }
                else if (drop.falling && ((Time.time - drop.startTime) > drop.duration))
                {
                    // The landing sound source follows the list index. For example, index 13 is
                    // clamped to source 9, so later drops share the last source.
                    int index = i;
                    if (index > (this.thisAudio.Length - 1))
                    {
                        index = this.thisAudio.Length - 1;
                    }
                    // A unique item plays sfxUnique instead of its own drop sound.
                    if (drop.item.quality == eItemQuality.unique)
                    {
                        this.thisAudio[index].clip = this.sfxUnique;
                    }
                    else
                    {
                        this.thisAudio[index].clip = drop.item.sfxDrop;
                    }
                    this.thisAudio[index].Play();
                    this.InitLootButtonGlow(drop.item.quality);
                    LootClass item = new LootClass();
                    item.Item = drop.item;
                    item.pos = drop.pos;
                    item.virgin = true;
                    item.body = this.spawnControl.SpawnItem(item.pos, item.Item.quality);
                    item.body.GetComponentInChildren<Renderer>().material.mainTexture = item.Item.icon;
                    item.body.GetComponentInChildren<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    // The sprite is sized from the icon's pixel size. A 300x150 icon with iconSize
                    // 1 gives x = 300/150 = 2 and z = 150/150 = 1, while y stays 1.
                    item.body.transform.localScale = new Vector3(((float) item.Item.icon.width) * item.Item.iconSize / 150f, 1f, ((float) item.Item.icon.height) * item.Item.iconSize / 150f);
                    // Visibility follows the showFloorLoot setting at spawn time only.
                    item.body.GetComponentInChildren<Renderer>().enabled = this.gameControl.gameSettings.showFloorLoot;
                    this.itemCount++;
                    this.floorItems.Add(item);
                    this.lootDrop.RemoveAt(i);
                    this.tradeControl.FillBag();
                }
            }
        }
        if (this.activeButtonGlow)
        {
            // The rise runs at speed 10 from 0.1, so it reaches 1 in about 0.09 s. The fade then
            // runs at -0.2 back to 0.1 over 4.5 s.
            this.scaleButtonGlow += this.speedButtonGlow * Time.deltaTime;
            if (this.scaleButtonGlow > 1f)
            {
                this.scaleButtonGlow = 1f;
                this.speedButtonGlow = -0.2f;
            }
            else if (this.scaleButtonGlow < 0.1f)
            {
                this.activeButtonGlow = false;
                this.colorButtonGlow = Color.black;
                this.typeButtonGlow = eItemQuality.highQ;
            }
            // The colour is scaled by the pulse. On the closing frame the colour is already black,
            // so the tint ends fully dark.
            this.matButtonGlow.SetColor("_TintColor", this.colorButtonGlow * this.scaleButtonGlow);
        }
    }

    private void InitLootButtonGlow(eItemQuality itemQuality)
    {
        // Only enum values 1 to 4 that are lower than the current typeButtonGlow restart the
        // pulse. Weaker drops never override a stronger glow while it is active.
        if ((((int) itemQuality) > 0) && (((int) itemQuality) < 5) && (((int) itemQuality) < ((int) this.typeButtonGlow)))
        {
            this.typeButtonGlow = itemQuality;
            this.speedButtonGlow = 10f;
            this.activeButtonGlow = true;
            this.scaleButtonGlow = 0.1f;
            // Magic, rare and unique also trigger a tutorial hint, while set only changes the
            // colour.
            switch (itemQuality)
            {
                case eItemQuality.magic:
                    this.gameControl.InitTutorialHint(11);
                    this.colorButtonGlow = this.colorMagic;
                    break;

                case eItemQuality.rare:
                    this.gameControl.InitTutorialHint(12);
                    this.colorButtonGlow = this.colorRare;
                    break;

                case eItemQuality.set:
                    this.colorButtonGlow = this.colorSet;
                    break;

                case eItemQuality.unique:
                    this.gameControl.InitTutorialHint(13);
                    this.colorButtonGlow = this.colorUnique;
                    break;
            }
        }
    }

    /// <summary>
    /// Null or iconless items are logged and never queued. After the flip, a delayed drop lands in
    /// 0.3 to 0.7 s and an undelayed one in 0 to 0.2 s.
    /// </summary>
    public void addToFloor(ItemClass newItem, Vector3 pos, bool delayed = false)
    {
        if (newItem == null)
        {
            Debug.LogError("addToFloor.newItem = null");
        }
        else if (newItem.icon == null)
        {
            Debug.LogError("addToFloor.newItem " + newItem.key_nameID + " has no Icon");
        }
        else
        {
            structLootDrop item = new structLootDrop();
            item.startTime = Time.time;
            if (delayed)
            {
                item.duration = 0.3f + (0.4f * UnityEngine.Random.value);
            }
            else
            {
                item.duration = 0.2f * UnityEngine.Random.value;
            }
            item.pos = pos;
            item.item = newItem;
            this.lootDrop.Add(item);
        }
    }

    // Remove item from floor and destroy loot sprite
    public void removeFromFloor(ItemClass delItem)
    {
        // Returning right after Remove keeps the foreach from continuing over a modified list.
        // Only the first match is removed, and no match does nothing.
        foreach (LootClass lootItem in this.floorItems)
        {
            if (lootItem.Item == delItem)
            {
                this.floorItems.Remove(lootItem);
                this.itemCount--;
                UnityEngine.Object.Destroy(lootItem.body);
                return;
            }
        }
    }

    // remove all items from the floor
    public void cleanFloor()
    {
        // Destroys each body and empties floorItems, leaving itemCount and pending drops
        // unchanged.
        while (this.floorItems.Count > 0)
        {
            UnityEngine.Object.Destroy(this.floorItems[0].body);
            this.floorItems.RemoveAt(0);
        }
    }

    public void DropLoot(eLootType TCType, int lvl, Vector3 pos)
    {
        // The tier is chosen by the level scaled to 40. With 8 tiers, lvl 25 gives floor(25/40*8)
        // = 5, and lvl 60 gives 12, clamped to 7.
        TreasureClass[] tcArray = this.itemControl.treasureType[(int) TCType];
        int index = Mathf.Clamp(Mathf.FloorToInt(lvl / 40f * tcArray.Length), 0, tcArray.Length - 1);
        List<ItemClass> list = this.itemControl.ItemDrop(tcArray[index], lvl, false, false);
        if (list.Count > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                bool placeOnFloor = false;
                // In arena mode only rare, set or unique quality items or socket items reach the
                // floor, identified. Gold goes straight to the player. Other modes put every item
                // down unidentified.
                if (this.gameControl.gameSettings.arcadeMode == eArcadeMode.arena)
                {
                    switch (list[i].quality)
                    {
                        case eItemQuality.rare:
                        case eItemQuality.set:
                        case eItemQuality.unique:
                            placeOnFloor = true;
                            break;
                    }
                    switch (list[i].type)
                    {
                        case eItemType.socket:
                            placeOnFloor = true;
                            break;

                        case eItemType.gold:
                            this.gameControl.AddGoldToPlayer(list[i].priceSell);
                            break;
                    }
                    if (placeOnFloor)
                    {
                        this.itemControl.IdentifyItem(list[i], false);
                    }
                }
                else
                {
                    placeOnFloor = true;
                }
                if (placeOnFloor)
                {
                    // Each item lands 0.25 to 1 to the right of pos on x and 0.25 to 1 behind it
                    // on z, with y fixed at 0.
                    this.addToFloor(list[i], new Vector3(UnityEngine.Random.Range(0.25f, 1f) + pos.x, 0f, UnityEngine.Random.Range(-1f, -0.25f) + pos.z), false);
                }
            }
        }
    }

    /// <summary>
    /// The name arrays only size the count arrays. Counts are indexed by casting enum values to
    /// int, which needs each enum to run from 0 without gaps.
    /// </summary>
    private static readonly String[] eItemTypeNames = Enum.GetNames(typeof(eItemType));
    private static readonly String[] eSocketTypeNames = Enum.GetNames(typeof(eSocketType));
    private static readonly String[] eGemTypeNames = Enum.GetNames(typeof(eSocketGemType));
    private static readonly String[] eRuneTypeNames = Enum.GetNames(typeof(eSocketRuneType));
    private static readonly String[] eWeaponTypeNames = Enum.GetNames(typeof(eWeaponType));
    private static readonly String[] eItemQualityNames = Enum.GetNames(typeof(eItemQuality));

    /// <summary>
    /// When analize is false, each item is identified, marked examined and queued at dropPos
    /// without delay. Otherwise the items are only counted and logged, not placed.
    /// </summary>
    public void LootNow(Vector3 dropPos, eLootType lootType, int monLvl = 1, int lootCount = 1, bool analize = true)
    {
        int[] itemTypeCounts = new int[eItemTypeNames.Length];
        int[] socketTypeCounts = new int[eSocketTypeNames.Length];
        int[] gemTypeCounts = new int[eGemTypeNames.Length];
        int[] runeTypeCounts = new int[eRuneTypeNames.Length];
        int[] weaponTypeCounts = new int[eWeaponTypeNames.Length];
        int[] qualityCounts = new int[eItemQualityNames.Length];
        int otherItemCount = 0;
        float goldTotal = 0f;
        int totalPicks = 0;
        TreasureClass[] tcArray = this.itemControl.treasureType[(int) lootType];
        // The last tier's lvl is the scale. With 5 tiers ending at lvl 50, monLvl 30 picks
        // floor(0.6*5) = 3.
        int lvl = tcArray[tcArray.Length - 1].lvl;
        for (int i = 0; i < lootCount; i++)
        {
            int index = Mathf.Clamp(Mathf.FloorToInt((((float) monLvl) / ((float) lvl)) * tcArray.Length), 0, tcArray.Length - 1);
            // Summed picks are the denominator of every percentage logged below.
            totalPicks += tcArray[index].picks;
            List<ItemClass> list = new List<ItemClass>();
            list = this.itemControl.ItemDrop(tcArray[index], monLvl, false, analize);
            if (list.Count > 0)
            {
                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j] == null)
                    {
                        Debug.Log("Item = null");
                    }
                    else
                    {
                        if (!list[j].identified)
                        {
                            this.itemControl.IdentifyItem(list[j], false);
                        }
                        if (!list[j].examined)
                        {
                            list[j].examined = true;
                        }
                        if (!analize)
                        {
                            this.addToFloor(list[j], dropPos, false);
                        }
                        else
                        {
                            qualityCounts[(int) list[j].quality]++;
                            itemTypeCounts[(int) list[j].type]++;
                            if (((list[j].type == eItemType.melee) || (list[j].type == eItemType.ranged)))
                            {
                                weaponTypeCounts[(int) list[j].wType]++;
                            }
                            else if (list[j].type == eItemType.socket)
                            {
                                socketTypeCounts[(int) list[j].socketType]++;
                                if (list[j].socketType == eSocketType.gem)
                                {
                                    gemTypeCounts[(int) list[j].gemType]++;
                                }
                                else if (list[j].socketType == eSocketType.rune)
                                {
                                    runeTypeCounts[(int) list[j].runeType]++;
                                }
                                else
                                {
                                    runeTypeCounts[(int) list[j].runeType]++;
                                }
                            }
                            else if (list[j].type == eItemType.gold)
                            {
                                goldTotal += list[j].priceSell;
                            }
                            else
                            {
                                otherItemCount++;
                            }
                        }
                    }
                }
            }
        }
        if (analize)
        {
            // For example, 100 picks and 25 other items give 25% and one item every 4 drops. Float
            // division turns a zero count into an infinite "every" figure instead of throwing.
            object[] args = new object[] { totalPicks, monLvl, otherItemCount, (((float) otherItemCount) / ((float) totalPicks)) * 100f, ((float) totalPicks) / ((float) otherItemCount), goldTotal };
            Debug.Log(string.Format("Loot from {0:0} Drops lvl{1:0}: {2:0} Items({3}% = every {4:0}) and {5:0} Gold\n", args));
            for (int k = 0; k < qualityCounts.Length; k++)
            {
                // Each quality's share is counted against picks, not against items dropped.
                Debug.Log(string.Format("{0}: {1:0} Chance:{2:0.00}%\n", ((eItemQuality) k), qualityCounts[k], (((float) qualityCounts[k]) / ((float) totalPicks)) * 100f));
            }
            for (int m = 0; m < itemTypeCounts.Length; m++)
            {
                eItemType type = (eItemType) m;
                object[] lineArgs = new object[] { itemTypeCounts[m], type, (((float) itemTypeCounts[m]) / ((float) totalPicks)) * 100f, ((float) totalPicks) / ((float) itemTypeCounts[m]) };
                Debug.Log(string.Format("{0,6} x {1,-10} = {2:0.000}%, it needs {3:0} drops for 1 Item\n", lineArgs));
            }
            for (int n = 0; n < weaponTypeCounts.Length; n++)
            {
                eWeaponType wtType = (eWeaponType) n;
                object[] lineArgs = new object[] { weaponTypeCounts[n], wtType, (((float) weaponTypeCounts[n]) / ((float) totalPicks)) * 100f, ((float) totalPicks) / ((float) weaponTypeCounts[n]) };
                Debug.Log(string.Format("{0,6} x {1,-10} = {2:0.000}%, it needs {3:0} drops for 1 Item\n", lineArgs));
            }
            for (int socketIndex = 0; socketIndex < socketTypeCounts.Length; socketIndex++)
            {
                eSocketType socketType = (eSocketType) socketIndex;
                object[] lineArgs = new object[] { socketTypeCounts[socketIndex], socketType, (((float) socketTypeCounts[socketIndex]) / ((float) totalPicks)) * 100f, ((float) totalPicks) / ((float) socketTypeCounts[socketIndex]) };
                Debug.Log(string.Format("{0,6} x {1,-10} = {2:0.000}%, it needs {3:0} drops for 1 Item\n", lineArgs));
            }
            for (int gemIndex = 0; gemIndex < gemTypeCounts.Length; gemIndex++)
            {
                eSocketGemType gemType = (eSocketGemType) gemIndex;
                object[] lineArgs = new object[] { gemTypeCounts[gemIndex], gemType, (((float) gemTypeCounts[gemIndex]) / ((float) totalPicks)) * 100f, ((float) totalPicks) / ((float) gemTypeCounts[gemIndex]) };
                Debug.Log(string.Format("{0,6} x {1,-10} = {2:0.000}%, it needs {3:0} drops for 1 Item\n", lineArgs));
            }
            for (int runeIndex = 0; runeIndex < runeTypeCounts.Length; runeIndex++)
            {
                eSocketRuneType runeType = (eSocketRuneType) runeIndex;
                object[] lineArgs = new object[] { runeTypeCounts[runeIndex], runeType, (((float) runeTypeCounts[runeIndex]) / ((float) totalPicks)) * 100f, ((float) totalPicks) / ((float) runeTypeCounts[runeIndex]) };
                Debug.Log(string.Format("{0,6} x {1,-10} = {2:0.000}%, it needs {3:0} drops for 1 Item\n", lineArgs));
            }
        }
    }

    /// <summary>
    /// startTime first marks the queue time and is reset at the flip. Duration only counts after
    /// that reset.
    /// </summary>
    private struct structLootDrop
    {
        public float startTime;
        public float duration;
        public bool falling;
        public Vector3 pos;
        public ItemClass item;
    }
}
