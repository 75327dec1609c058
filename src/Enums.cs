// The game's enums. Members are the ones the code uses. Where the code depends on a value or
// on the number of names, a short comment cites the line.

// Random picks run to GetNames(...).Length - 1 and so never pick the last member: none is last
// (EventControl.cs:155, Game_Control.ArenaAndMessages.cs:415).
public enum eActionEventType
{
    damFire,
    damIce,
    damLightning,
    damPoison,
    damDouble,
    allCrit,
    halfLife,
    doubleLife,
    noLifeLeech,
    noLifereg,
    spawnUpgrade,
    none
}

public enum eAffixGroup
{
}

// One button per name, 2 boxes apart by value; defend is skipped (startManager.cs:1377-1391).
// rush is 0: selectedArcadeMode starts at 0 and is the preselected button (startManager.cs:1392).
public enum eArcadeMode
{
    rush,
    arena,
    defend
}

public enum eArenaControlStage
{
    idle,
    start,
    waveDelay,
    wavePrepare,
    waveStart,
    waveSpawn,
    wavePlay,
    stageDelay
}

// Filler spawns take Random.Range(0, 5), one of the five doors (Game_Control.ArenaAndMessages.cs:134, 243-256).
public enum eArenaSpawnPos
{
    door1,
    door2,
    door3,
    door4,
    door5,
    near2Player,
    far2Player
}

public enum eAttackEffectPosType
{
    onTargetPos,
    onEnemyPos,
    onPlayerPos
}

// attack[] / attEquip[] hold 3 entries: fist 0, melee 1, ranged 2 (Player_Control.InitAndTypes.cs:159-165,
// attEquip[1] melee at Enemy_Control.cs:987, attack[2] ranged at Player_Control.RangedAttacks.cs:21).
public enum eAttackMode
{
    fist,
    melee,
    ranged,
    auto,
    none
}

// Exactly five names in the order of mixerName and thisAudio (GUI_GameSettings.cs:284-292);
// the last is the game mixer (Game_Control.SettingsAndSetup.cs:506).
public enum eAudioMixerType
{
    Master,
    Music,
    Ambient,
    UI,
    Action
}

// none is 0: random auras start at 1 (Spawn_Control.cs:714), materials at value - 1
// (Enemy_Control.cs:1090).
public enum eAuraType
{
    none,
    heal,
    speed,
    damage,
    defense,
    fire,
    poison,
    immortal,
    thorns,
    ice
}

public enum eBasedOn
{
    none,
    strength,
    dexterity,
    vitality,
    spirituality,
    force,
    meleeDamage,
    rangedDamage,
    mainSkill
}

public enum eChestTC
{
    normal,
    treasure,
    unique,
    barrel,
    arcade
}

public enum eCompare
{
    none,
    from,
    to
}

public enum eCompType
{
    none,
    aSpeed2Hand,
    aSpeedAxe,
    aSpeedBow,
    aSpeedMace,
    aSpeedMelee,
    aSpeedRanged,
    aSpeedSpear,
    aSpeedSword,
    aSpeedTotal,
    aSpeedXbow,
    attack2Hand,
    attackAxe,
    attackBow,
    attackMace,
    attackMelee,
    attackRanged,
    attackRatingAdd,
    attackRatingForce,
    attackSpear,
    attackSword,
    attackTotal,
    attackXbow,
    barter,
    @base,
    baseVitalHealth,
    bleed2Hand,
    bleedAxe,
    bleedBow,
    bleedMace,
    bleedMelee,
    bleedRanged,
    bleedSpear,
    bleedSword,
    bleedTotal,
    bleedXbow,
    blockChance,
    blockRate,
    castSpeedMod,
    cooldownMultiplier,
    critCh2Hand,
    critChAxe,
    critChBow,
    critChMace,
    critChMelee,
    critChRanged,
    critChSpear,
    critChSword,
    critChTotal,
    critChXbow,
    critDm2Hand,
    critDmAxe,
    critDmBow,
    critDmMace,
    critDmMelee,
    critDmRanged,
    critDmSpear,
    critDmSword,
    critDmTotal,
    critDmXbow,
    damage2Hand,
    damageAxe,
    damageBow,
    damageMace,
    damageMelee,
    damageRanged,
    damageSpear,
    damageSword,
    damageTotal,
    damageXbow,
    defense,
    durabilityFactor,
    findGold,
    findMagic,
    fireMelee,
    fireRanged,
    fireTotal,
    forceAdd,
    forceMod,
    hitRecovery,
    iceMelee,
    iceRanged,
    iceTotal,
    identify,
    knBackMelee,
    knBackRanged,
    knBackTotal,
    lDrainMelee,
    lDrainRanged,
    lDrainTotal,
    lifeAdd,
    lifeProc,
    lifeReg,
    lightningMelee,
    lightningRanged,
    lightningTotal,
    magicMelee,
    magicRanged,
    magicTotal,
    pierceChance,
    pierceFire,
    pierceIce,
    pierceLightning,
    poisonCure,
    poisonMelee,
    poisonRanged,
    poisonTotal,
    potionRegPerHit,
    resistFire,
    resistFireMaxAdd,
    resistIce,
    resistIceMaxAdd,
    resistLightning,
    resistLightningMaxAdd,
    resistPoisonMaxAdd,
    s_assault,
    s_bash,
    s_chainL,
    s_elementStrike,
    s_fireBall,
    s_firearrow,
    s_frostOrb,
    s_iceBolt,
    s_multishot,
    s_phlebotomy,
    s_poisonCast,
    s_poisonarrow,
    s_sparks,
    s_sweep,
    s_wildblow,
    skillTree1,
    skillTree2,
    skillTree3,
    skillTree4,
    spearAttDecMelee,
    splinterChanceMelee,
    splinterChanceRanged,
    splinterCount,
    splinterDamage,
    statDexterity,
    statSpirituality,
    statStrength,
    statVitality,
    stunCh2Hand,
    stunChAxe,
    stunChBow,
    stunChMace,
    stunChMelee,
    stunChRanged,
    stunChSpear,
    stunChSword,
    stunChTotal,
    stunChXbow,
    tarAttDecMelee,
    tarAttDecRanged,
    tarAttDecTotal,
    tarDamDecMelee,
    tarDamDecRanged,
    tarDamDecTotal,
    tarDamRefMelee,
    tarDamRefRanged,
    tarDamRefTotal,
    tarDefDecMelee,
    tarDefDecRanged,
    tarDefDecTotal,
    townPortal,
    walkSpeed
}

// Values between one and all remove (6 - value) / 5 of the placeholders; all removes none
// (Dungeon_Control.cs:1064).
public enum eCount
{
    none,
    one,
    all = 6
}

// Indexes resistance, dotActive and colorDamageType: physic 0, fire 1, poison 2, bleeding 3,
// magic 4, ice 5, lightning 6 (Enemy_Control.cs:1603-1609, GUI_target.cs:121-137,
// item_info.cs:1120).
public enum eDamageType
{
    physic,
    fire,
    poison,
    bleeding,
    magic,
    ice,
    lightning,
    blunt
}

public enum eDebugTile
{
    none,
    trigger,
    wall,
    obstacle
}

// Reads killedEnemies/totalEnemies, which are indexed by eEnemyQualityType (Spawn_Control.cs:873).
public enum eDungeonSpawnDifficulty
{
    normal,
    champion,
    rare,
    boss
}

// pierceEnemyRes is read by eDamageType value (Enemy_Control.cs:1330, GUI_target.cs:158).
public enum eElement
{
    fire = (int)eDamageType.fire,
    ice = (int)eDamageType.ice,
    lightning = (int)eDamageType.lightning
}

public enum eEnemyAttackMode
{
    none,
    melee,
    ranged,
    grenade,
    spray,
    rammer
}

public enum eEnemyBuffFX
{
    stunned,
    blinded,
    flee,
    enraged,
    explodeOnDeath
}

// enemies[(int)hostile] is the list at index 0 (Player_Control.StatesAndDamage.cs:582).
public enum eEnemyFactionType
{
    hostile
}

// List index: active 0, targetable 1, inFight 2 (debug labels at Game_Control.OnGUI.cs:230-243).
// visible is Spawn_Control's name for the targetable list.
public enum eEnemyList
{
    active,
    targetable,
    inFight,
    visible = targetable
}

// Index of modifier[], as UpdateComponents reads it (Enemy_Control.cs:1603-1689); damBleeding,
// attackRating, damMagic and damLightning are named after the stats those slots scale.
public enum eEnemyMod
{
    damage,
    damFire,
    damBleeding,
    damPoison,
    attackRating,
    attackSpeed,
    defense,
    speed,
    agroRange,
    attackRange,
    lifeReg,
    ctB,
    thorns,
    damMagic,
    damIce,
    spendLife,
    explodeOnDeath,
    damLightning,
    resistFire,
    resistIce,
    resistLightning,
    resistPoison,
    chanceToCrit,
    lifePercent
}

// normal, champion, rare first (EnemyObject.cs:24); unique is the boss slot read as
// eDungeonSpawnDifficulty.boss.
public enum eEnemyQualityType
{
    normal,
    champion,
    rare,
    unique,
    super
}

public enum eEnemySkillType
{
    none,
    resurrect
}

public enum eEnemySoundType
{
    attack,
    hit,
    skill,
    taunt,
    impact,
    block,
    die,
    step
}

// One speaker per name; sfxPlay needs at least one (Enemy_Control.cs:1721, 1590).
public enum eEnemySpeakerType
{
    main
}

// Index of state[] (Enemy_Control.cs:373-772): attack 1, hit 2, skill 4, rushDelay 6, stunned 7,
// knockBack 8, flee 9, rammer 10, blinded 11, frozen 15; 14 is the chill roll
// (Enemy_Control.cs:1373). Index 3 is read by no code.
public enum eEnemyState
{
    rush,
    attack,
    hit,
    unused3,
    skill,
    observe,
    rushDelay,
    stunned,
    knockBack,
    flee,
    rammer,
    blinded,
    goAgressive,
    enrage,
    chilled,
    frozen
}

// enemy is the value just below bossBig (Dungeon_Control.cs:1343).
public enum eEntityType
{
    enemy,
    bossBig,
    triggerChest,
    triggerUnique
}

public enum eEquipType
{
    oneHand,
    twoHand,
    spear,
    bow,
    shield,
    helmet
}

public enum eEventID
{
    dungeonLoaded,
    dungeonEntryUsed,
    dungeonExitUsed,
    dungeonExploreAll,
    dungeonKilledAllEnemies,
    dungeonOpenedAllChest,
    dungeonFloorNoLootOnUnload,
    dungeonNPCTriggered,
    dungeonEntityFound,
    dungeonEntityAttacked,
    dungeonEntityKilled,
    dungeonEntitySpawned,
    dungeonEntityTriggered,
    enemyFound,
    enemyAttacked,
    enemyKilled,
    enemySpawned,
    triggerTriggered
}

public enum eEventStage
{
    moveToPresent,
    present,
    moveToShow,
    show
}

public enum eExecMode
{
    none,
    onItem,
    onCharacter,
    constant
}

// 0:Atrium, 1:Purgatory, 2:Inferno (Game_Control.CheatsAndTypes.cs:532); values run from 0 (Game_Control.cs:290).
public enum eGameDifficulty
{
    Atrium,
    Purgatory,
    Inferno
}

public enum eGUIDepth
{
    startMenuPanel
}

// Index of guiInfo[]: slot 0 is the HUD state, windows are 1 to 10 (Game_Control.DungeonAndSaving.cs:626-639);
// inventory 1, skills 4, options 6, stash 7, merchant 8, crafting 10 (GUI_stash.cs:422,
// GUI_target.cs:103, Game_Control.cs:584, GUI_Inventory.cs:919-958).
public enum eGuiMode
{
    hud,
    inventory,
    trade,
    stats,
    skills,
    questLog,
    options,
    stash,
    merchant,
    cheat,
    crafting
}

public enum eGUIStyle
{
    boldRight,
    brownHeaderCenter,
    normalLeft,
    normalCenter,
    arcadeNewGameLabel,
    headerLeft,
    brownHeaderLeft
}

public enum eHandType
{
    none,
    oneHand,
    twoHand
}

// Index of rectBody[] (GUI_Inventory.cs:1328-1340); ringLeft 9, ringRight 11, gold 12
// (GUI_Inventory.cs:274-281, 1059).
public enum eInvBodyItem
{
    relic,
    amulet,
    helm,
    potion,
    ranged,
    melee,
    armor,
    shield,
    gloves,
    ringLeft,
    boots,
    ringRight,
    gold
}

public enum eItemCompType
{
    Item_aSpeed,
    Item_attackRatingAdd,
    Item_attackRatingProc,
    Item_bleedChance,
    Item_blockChance,
    Item_blockRate,
    Item_critChance,
    Item_critDamage,
    Item_damAdd,
    Item_damFire,
    Item_damIce,
    Item_damLightning,
    Item_damMagic,
    Item_damMaxAdd,
    Item_damMinAdd,
    Item_DamPoison,
    Item_damProc,
    Item_defAdd,
    Item_defProc,
    Item_durability,
    Item_forceAdd,
    Item_forceProc,
    Item_knockBackChance,
    Item_lifeLeech,
    Item_potionMax,
    Item_PotionPort,
    Item_PotionReg,
    Item_stunChance,
    ItemCastSpeed
}

// Positions of windowHeader (item_info.cs:151-158, 427).
public enum eItemFrom
{
    inventory,
    body,
    stash,
    loot,
    merchant,
    gambler
}

// unique, set, rare, magic are 1 to 4 (Item_control.cs:938); the two tiers after magic are 5 and 6
// (Item_control.cs:1052); rare is the lowest craftable, at 3 (UpgradeRandomItemRecipe.cs:91).
public enum eItemQuality
{
    none,
    unique,
    set,
    rare,
    magic,
    highQ,
    normalQ,
    lowQ,
    all
}

public enum eItemSlot
{
    weaponMain,
    weaponOff,
    hands,
    torso,
    head,
    feet,
    shoulder
}

// melee, ranged, gold and quest are 0, 1, 12, 13, the types "dropall" skips
// (Game_Control.CheatsAndTypes.cs:400; melee and ranged are added on their own at 412-418).
public enum eItemType
{
    melee,
    ranged,
    armor,
    helm,
    shield,
    gloves,
    boots,
    amulet,
    ring,
    relic,
    potion,
    socket,
    gold,
    quest
}

public enum eLevelType
{
    hub,
    standard,
    hell,
    arena,
    dungeon = standard,
    arcade = standard
}

// save_dungeon is 0: the first load never sets the stage, and save_dungeon is written for that
// case (Game_Control.LevelLoadingAndHUD.cs:21-24).
public enum eLoadLevelStage
{
    save_dungeon,
    clean_dungeon,
    init_dungeon,
    load_dungeon,
    create_sectors,
    create_placeholder,
    create_triggerActions,
    create_nodes,
    create_spawns,
    create_minimap,
    set_portals,
    spawn_player,
    setup_camera,
    create_enemies,
    setup_PVS,
    setup_player,
    init_NPCs,
    init_sound,
    finishing
}

public enum eLogicObject
{
    playerSpawn,
    entry,
    exit,
    exitD2,
    exitD3,
    exitToHubFromD2,
    exitToHubFromD3,
    hellgate,
    portal,
    shrine,
    stash,
    crafting,
    breakable,
    chestRandom,
    chestUnique,
    chestEnd,
    arcadeUpgrade,
    triggerUnique
}

// Index of treasureType[], which is sized by the names (Item_control.cs:103-134); the names not
// used elsewhere follow the folder each slot loads.
public enum eLootType
{
    monStandard,
    monChampion,
    monRare,
    monSuper,
    chestStandard,
    chestGood,
    jeweler,
    chestUnique,
    rareMelee,
    rareRanged,
    rareHelm,
    rareArmor,
    rareBoots,
    rareGloves,
    rareShield,
    rareJewelry,
    rarePotion,
    merchantArmor,
    merchantHelm,
    merchantGloves,
    merchantBoots,
    merchantShield,
    merchantMelee,
    merchantRanged,
    merchantPotion,
    socketGem,
    monSupRep,
    socketRune,
    rareMagicMelee,
    merchantJewelry
}

public enum eMerchantType
{
    blacksmith,
    healer,
    identifier,
    gambler
}

public enum eMessagePos
{
    up,
    center,
    down
}

public enum eMessageState
{
    fadeIn,
    stay,
    fadeOut
}

public enum eMessageType
{
    center,
    enterStage,
    finishStage,
    revive,
    lvlUp,
    backToHub,
    gotoHell,
    repeatLastStage,
    upgradeDifficulty,
    arenaWaveStart,
    arenaStageFinished,
    arenaDead,
    arenaFinished,
    arenaMessage2L,
    creaturesLeft,
    dungeonCleared,
    lowMemWarning
}

// A new TileClass must carry no marker (Dungeon_Control.cs:2070, MinimapControl.cs:102-105).
public enum eMinimapType
{
    none,
    entry,
    exit,
    exitHub,
    hellgate,
    checkpoint,
    quest,
    shrine
}

public enum eMissFX
{
    none,
    physic,
    fire,
    ice,
    lightning,
    poison,
    magic,
    iceShard,
    frostSphere,
    sparks,
    chainLightning,
    castPoison,
    castTeeth
}

public enum eNPCFunction
{
    merchant,
    crafter,
    pathnodeActivity
}

public enum eNPCState
{
    idle,
    walk,
    activity,
    talkWithPlayer
}

// Exactly three tabs, drawn by value (GUI_GameSettings.cs:243-247, 934).
public enum eOptionsMenu
{
    Game,
    Video,
    Audio
}

public enum eParticleFX
{
    corpseExplosion,
    respawn,
    respawnPrepare,
    iceNova,
    poisonNova,
    evilShrineFog
}

public enum ePlaceholderType
{
    playerSpawn,
    entry,
    exit,
    exitToD2,
    exitToD3,
    hellgate,
    checkpoint,
    shrine,
    stash,
    trigger,
    breakable,
    chestRandom,
    chestUnique,
    arcadeUpgrade,
    enemySpawn,
    arenaSpawn_01,
    arenaSpawn_02,
    arenaSpawn_03,
    arenaSpawn_04,
    arenaSpawn_05
}

public enum ePlayerSkillType
{
    defaultMelee,
    defaultRanged,
    defaultCast,
    assault,
    bash,
    blizzard,
    chainLightning,
    elementalStrike,
    fireArrow,
    fireBall,
    frostsphere,
    iceBolt,
    impale,
    lightningBolt,
    magicGrenade,
    multishot,
    poisonArrow,
    poisonCast,
    sweep,
    teeth,
    wildBlow
}

public enum ePlayerSoundType
{
    walk,
    weapon,
    attackWeapon,
    attackImpact,
    impact,
    crit,
    block,
    getHit,
    getSeriousHit,
    die,
    skill,
    poisoned,
    multiArrow,
    multiBlade,
    multiBlunt,
    multiStab,
    wildBlow
}

public enum ePlayerSpeakerType
{
    loop
}

public enum ePlayerState
{
    observe,
    walk,
    following,
    meleeAttack,
    rangedAttack,
    castAttack,
    finishedAttack,
    skill,
    hit,
    gotoNPC,
    gotoPortal,
    gotoTrigger
}

// none is 0: a property whose powerUpEffect is not set is no reaction (PowerUpCondition.cs).
public enum ePowerUp
{
    none,
    attack,
    defend,
    heal,
    speed,
    resist,
    stats,
    forceShield,
    repair,
    identify,
    knockBack,
    fear,
    iceNova,
    poisonNova,
    corpsExplosion,
    resetCooldowns
}

public enum eProductID
{
    vip_android,
    vip_25_android,
    vip_35_android,
    vip_45_android,
    upgrade_1_atrium_android,
    upgrade_1_purgatory_android,
    upgrade_2_purgatory_android,
    upgrade_1_inferno_android,
    upgrade_2_inferno_android,
    upgrade_3_inferno_android
}

public enum eProductType
{
    VIP,
    ShowAd
}

// The unequip code says modifier where the equip code says add (Player_Control.Unequip.cs:290,
// Player_Control.ExperienceAndEquip.cs:447).
public enum ePropModType
{
    add,
    assign,
    modifier = add
}

// logShow reads the open list, logHide the closed one (Dungeon_Control.cs:528-537).
public enum eQuestDisplay
{
    logShow,
    logHide
}

public enum eQuestEnemyAction
{
    spawned,
    find,
    attack,
    kill
}

public enum eQuestLevelAction
{
    loaded,
    useEntry,
    useExit,
    exploreAll,
    killAll,
    lootAll,
    openAllChest,
    npc,
    entity
}

public enum eQuestLink
{
    level,
    enemy,
    trigger
}

public enum eQuestList
{
    open,
    closed
}

public enum eQuestRewardItem
{
    none,
    melee,
    ranged,
    armor,
    helmet,
    shield,
    gloves,
    boots,
    jewelry,
    potion
}

public enum eQuestRewardType
{
    Gold,
    XP,
    Skillpoints,
    Statpoints
}

public enum eQueuedTargetType
{
    position,
    npc,
    trigger,
    portal
}

public enum eSectorFunction
{
    start,
    goal,
    special1,
    special2,
    special3,
    special4,
    exitToHub,
    entity1,
    entity2,
    entity3,
    entity4,
    standard
}

public enum eSectorPos
{
    atStart,
    atGoal,
    close2Goal,
    far2Goal,
    midRange,
    random,
    onDeadEnd,
    on90,
    on180,
    onT,
    on4,
    entity1,
    entity2,
    entity3,
    entity4,
    special1,
    special2,
    special3,
    special4
}

public enum eSectorSet
{
}

// blocked and empty are the two values below the sector shapes: "> empty" is a sector
// (Dungeon_Control.cs:670) and shapes index types[value - 2] (LevelGenerator.cs:90).
public enum eSectorTileType
{
    blocked,
    empty,
    deadEnd,
    two90,
    two180,
    three,
    four
}

public enum eShopFrom
{
    startMenue,
    menue,
    reward,
    death
}

public enum eShopState
{
    none,
    showBonus,
    addBonus
}

// showAdLastTime[0] is the free-soulpoints timer and [1] the free-treasure timer
// (GUI_shop.cs:1192, 1267); startManager.cs:1670-1671 sets them by soulpoints and gold.
public enum eShowAdType
{
    soulpoints,
    gold,
    freeSoulpoints,
    freeTreasure
}

public enum eShrineType
{
    heal,
    attack,
    defend,
    resistance,
    forceShield,
    walkspeed,
    repair,
    identify,
    mastery,
    monster
}

public enum eSkillEffect
{
    AttackEffect,
    Grenade,
    TileEffect,
    Components
}

public enum eSkillParamType
{
    Damage,
    Duration,
    Range,
    TargetCount,
    Special1,
    Special2,
    Special3,
    PlayerComponent,
    EnemyComponent,
    forceEnemyState
}

// Same order as eSkillTreeType; skillTree1 to skillTree4 (Player_Control_UpdateStats.cs:388-391).
public enum eSkillTree
{
    warrior,
    hunter,
    exorcist,
    magus
}

// treeName_0 to treeName_3 (GUI_Skilltree.cs:1605-1608).
public enum eSkillTreeType
{
    Warrior,
    Hunter,
    Exorcist,
    Magus
}

public enum eSkillType
{
    oneHitCon,
    booster,
    passive
}

// Skull is the last gem, the one the socket recipes take.
public enum eSocketGemType
{
    Amber,
    Serenity,
    Skull
}

public enum eSocketItemType
{
    weapon,
    armor,
    shield
}

// Cost rises cracked to perfect (Item_control.cs:1878-1891); lowestQuality starts at the top,
// perfect (GUI_crafting.cs:603); "< flawless" can be upgraded (UpgradeGemRecipe.cs:15).
public enum eSocketQuality
{
    cracked,
    scratched,
    standard,
    polished,
    flawless,
    perfect
}

// lowestRune starts at the top, Tiwaz, highestRune at the bottom, Ihwa (GUI_crafting.cs:622-623);
// "< Hagalaz" can be upgraded to the next value (UpgradeRuneRecipe.cs:15).
public enum eSocketRuneType
{
    Ihwa,
    Fehu,
    Ansuz,
    Hagalaz,
    Ehwaz,
    Tiwaz
}

public enum eSocketType
{
    gem,
    rune
}

public enum eSpawnDistance2Goal
{
    near2Goal,
    far2Goal
}

// playerSpawn is 0: the first load never sets spawnTypeToLoad (Game_Control.LevelLoadingAndHUD.cs:188).
// enemy and playerSpawn also index the enemy lists (Grenade_Control.cs:101, Player_Control.UpdateAndMovement.cs:452).
public enum eSpawnType
{
    playerSpawn,
    enemy,
    playerEntry,
    playerPortal,
    playerHellgate,
    playerCheckpoint,
    playerRevive
}

public enum eTargetingWeight
{
    min,
    low,
    med,
    max
}

// The count-up runs in this order (GUI_DungeonReward.cs:204-330).
public enum eTierupType
{
    prepare,
    playtime,
    killNorm,
    killChamp,
    killRare,
    killBoss,
    damage
}

public enum eTileEntity
{
    none,
    player,
    enemy,
    npc
}

public enum eTileType
{
    none,
    empty,
    wall,
    obstacle
}

public enum eTriggerComponent
{
    trigger,
    marker,
    anim,
    animEnd,
    startObject,
    endObject,
    removableCol,
    openClose,
    collider
}

public enum eTriggerFunction
{
    inactive,
    getTriggered,
    activatedState,
    open,
    close,
    showMarker,
    hideMarker,
    showOutline,
    hideOutline,
    setTimer,
    resetTimer
}

public enum eTriggerType
{
    trigger,
    multifunctional,
    entry,
    exit,
    exitToD2,
    exitToD3,
    exitToHubFromD2,
    exitToHubFromD3,
    hellgate,
    checkpoint,
    shrine,
    chest,
    breakable,
    stash,
    merchant,
    arcadeEntry,
    arcadeExit,
    arcadeUpgrade
}

public enum eUIsoundType
{
    user,
    bagChange,
    bait_explosion,
    buffUncast,
    buttonClick,
    cannotCarry,
    cannotDo,
    cannotEquip,
    checkBoxDisable,
    checkBoxEnable,
    corpseExplosion,
    countUp,
    dismantle,
    durabilityBroken,
    eventMusicLoading,
    fillPotion,
    fullHealing,
    identifyItem,
    itemPickup,
    levelUp,
    listScroll,
    malfunction,
    potionDrink,
    questFinish,
    questNew,
    questUpdate,
    repair,
    repairAll,
    respawn,
    skillDrop,
    skillFull,
    skillPickUp,
    skillUp,
    tierIntro1,
    tierIntro2,
    tierIntro3,
    tradeBuy,
    tradeNotEnoughMoney,
    tradeSell,
    windowClose,
    windowOpen
}

// music is speaker 6 and musicEvent speaker 9 (Game_Control.cs:614-641, Game_Control.DungeonAndSaving.cs:117-130).
public enum eUIspeakerType
{
    window,
    select,
    item,
    effect,
    speak,
    buff,
    music,
    unique,
    skillBoost,
    musicEvent,
    ambient
}

// axe is 0 (default(eWeaponType) shares the blade sound with sword, Player_Control.cs:514);
// bow and xbow are 1 and 2, the melee slots 0, 3-7 and 9 (UpgradeRandomItemRecipe.cs:130-141).
public enum eWeaponType
{
    axe,
    bow,
    xbow,
    dagger,
    mace,
    scepter,
    spear,
    sword,
    staff,
    swordTwo,
    all
}

public enum eWeightClass
{
    none,
    strength,
    dexterity,
    mix
}
