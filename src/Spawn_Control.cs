/*
 * Spawns the player, enemies and loot drops in a dungeon, and keeps per-enemy combat lists so that
 * only a limited number of enemies fight the player at once. Enemies arrive in three ways: delayed
 * requests (InitSpawnNewEnemy queues them and Update hands due ones to SpawnNewEnemy), stored
 * sector spawn data (SpawnEnemySector), or direct arena placement (SpawnArenaEnemy). Each path
 * scales base stats from enemyStatTable by the difficulty arrays, then passes the enemy through
 * AdjustSpecialEnemy for auras, loot type and names. Initialize must run first, because it
 * allocates the enemies lists and finds the scene controllers that every other method indexes or
 * calls. SpawnPlayer sets playerControl, which each enemy receives at Initialize and which Update
 * checks before spawning. EnemyDied reverses the bookkeeping, updates mode statistics and sends
 * quest and cleared events.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Spawn_Control : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Cached enum names; only the length is used, as the exclusive upper bound when a random aura
    /// value is drawn in AdjustSpecialEnemy.
    /// </summary>
    static readonly string[] eAuraTypeNames = System.Enum.GetNames(typeof(eAuraType));
    /// <summary>
    /// Its length sizes the enemies array in Initialize, so each eEnemyList value cast to int
    /// indexes its own list.
    /// </summary>
    static readonly string[] eEnemyListNames = System.Enum.GetNames(typeof(eEnemyList));
    
    /// <summary>
    /// Cap on the inFight list in AddToEnemyList; with 0 no enemy is ever admitted through the
    /// capacity branch.
    /// </summary>
    public int maxTargetable = default;
    /// <summary>
    /// Largest distanceToPlayer seen among admitted inFight enemies. A full inFight list accepts a
    /// newcomer only if it is closer than this value.
    /// </summary>
    float maxDistanceTargetable;
    /// <summary>
    /// One list per eEnemyList value (active, inFight, visible). An enemy can sit in several lists
    /// at once, and removal from active cascades to the others.
    /// </summary>
    public List<Enemy_Control>[] enemies;
    /// <summary>
    /// Incremented by SpawnNewEnemy and SpawnEnemySector but not by SpawnArenaEnemy. CleanUp resets
    /// it together with killedEnemies.
    /// </summary>
    public int totalEnemies = 0;
    public int killedEnemies = 0;

    [Header("Quality")]
    public EnemyQualityClass[] enemyQuality;

    [Header("Enemy")]
    public MonsterClass[] monClassStandard;
    public MonsterClass[] monClassUnique;
    public GameObject frozenDeadFX;
    public AudioClip[] frozenDeadSFX;
    public GameObject[] buffFX;
    public AudioClip[] buffSFX;
    public EnemyAuraPrefix enemyAuraPrefix;
    public EnemyStats enemyStatTable;

    [Header("Difficulty")]
    public float[] enemyHpBonusOnDiff;
    public float[] enemyDamBonusOnDiff;
    public float[] enemyAttackBonusOnDiff;
    public float[] enemyDefenseBonusOnDiff;
    public float[] enemyPoisonResOnDiff;
    public float[] enemyFireResOnDiff;
    public float[] enemyIceResOnDiff;
    public float[] enemyPhysResOnDiff;

    // Private Vars, Components

    Game_Control gameControl;
    EventControl eventControl;
    Dungeon_Control dungeonControl;
    missileControl missControl;
    Quest_Manager questControl;
    public Player_Control playerControl;
    EventClass newEvent;
    Vector3 playerSpawnPos;
    Quaternion playerSpawnRot;

    /// <summary>
    /// Prefab that SpawnItem instantiates for every drop; uniqueItemBeam is added as a child only
    /// for unique-quality items.
    /// </summary>
    public GameObject lootPlane;
    public GameObject uniqueItemBeam;
    /// <summary>
    /// Pending enemy spawns, drained by Update once each entry's timer has passed.
    /// </summary>
    List<StructSpawnQueue> spawnQueue = new List<StructSpawnQueue>();
    struct StructSpawnQueue
    {
        public Vector3 centerPos;
        public MonsterClass monClass;
        public int lvl;
        public eEnemyQualityType qualityType;
        public float range;
        /// <summary>
        /// Absolute Time.time at which the request becomes due, not a delay.
        /// </summary>
        public float timer;
    }

    /// <summary>
    /// Instantiated once per SpawnPlayer call; RespawnPlayer reuses the existing instance instead.
    /// </summary>
    public GameObject prefabHero;

    #endregion


    private void Start()
    {
    }

    /// <summary>
    /// Time of the last purge of destroyed enemies, used to throttle that purge in Update.
    /// </summary>
    float cleanTimerLast;
    private void Update()
    {
        // About every 1.3 seconds, destroyed Enemy_Control entries are dropped from all lists.
        // Unity's overloaded == reports a destroyed component as null. The loop runs backward so
        // RemoveAt does not skip the entry that shifts into the freed index.
        if(Time.time - cleanTimerLast > 1.3f) {
            cleanTimerLast = Time.time;

            for (int ext = 0; ext < enemies.Length; ext++) {
                for (int i = enemies[ext].Count - 1; i >= 0; i--) {
                    if (enemies[ext][i] == null) {
                        enemies[ext].RemoveAt(i);
                    }
                }
            }
        }

        if (spawnQueue.Count > 0) {
            // Iterates from the end so RemoveAt on a due entry does not shift entries that are
            // still to be checked.
            for (int i = spawnQueue.Count - 1; i >= 0; i--)
            {
                StructSpawnQueue spawnRequest = spawnQueue[i];
                if(spawnRequest.timer < Time.time)
                {
                    // Spawning needs a live player and a ready, non-hub dungeon. If any condition
                    // fails when an entry is due, the whole queue is cleared, including entries
                    // not yet due, and the loop stops.
                    if (playerControl != null && !playerControl.AI.dead && gameControl.LevelLoadingEvent.dungeonIsReadyToPlay
                        && gameControl.dungeon.type != eLevelType.hub)
                    {
                        SpawnNewEnemy(spawnQueue[i].centerPos, spawnQueue[i].monClass, spawnQueue[i].lvl
                            , spawnQueue[i].qualityType, spawnQueue[i].range);
                        spawnQueue.RemoveAt(i);
                    }
                    else
                    {
                        spawnQueue.Clear();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Empties every list and resets both counters but keeps the array, so Initialize does not have
    /// to run again.
    /// </summary>
    public void CleanUp() {
        totalEnemies = 0;
        killedEnemies = 0;

        for (int ext = 0; ext < enemies.Length; ext++) {
            enemies[ext].Clear();
        }
    }

    /// <summary>
    /// Must run before Update or any list method, because those index enemies, which stays null
    /// until this allocates it.
    /// </summary>
    public void Initialize()
    {
        // Init Enemies in memory
        enemies = new List<Enemy_Control>[eEnemyListNames.Length];
        for (int ext = 0; ext < enemies.Length; ext++) {
            enemies[ext] = new List<Enemy_Control>();
        }

        // Find Components in Scene
        questControl = InstanceFinder.Find<Quest_Manager>();
        dungeonControl = InstanceFinder.Find<Dungeon_Control>();
        missControl = InstanceFinder.Find<missileControl>();
        gameControl = InstanceFinder.Find<Game_Control>();
        eventControl = InstanceFinder.Find<EventControl>();
    }


    /// <summary>
    /// Sorts an enemy into the combat lists. Dead enemies are ignored. An active request only adds
    /// the enemy to active. An inFight request for an enemy already in inFight adds it to visible.
    /// Any other request tries to admit it to inFight, up to maxTargetable entries. A full list
    /// evicts the entry sorted last by CompareAIDist when the newcomer is closer than
    /// maxDistanceTargetable. For example, with a cap of 3, entries at 4, 6 and 9 and a newcomer at
    /// 5, the list is sorted, the last entry is removed from inFight and visible, and the newcomer
    /// is added.
    /// </summary>
    public void AddToEnemyList(eEnemyList type, Enemy_Control enemy) {

        if (!enemy.AI.isAlive) {
            return;
        }

        if (type == eEnemyList.active) {
            if (!enemies[(int)eEnemyList.active].Contains(enemy)) {
                enemies[(int)eEnemyList.active].Add(enemy);
            }
            enemy.SetDebugSphere(type, true);
        } else if (type == eEnemyList.inFight && enemies[(int)eEnemyList.inFight].Contains(enemy)) {
            if (!enemies[(int)eEnemyList.visible].Contains(enemy)) {
                enemies[(int)eEnemyList.visible].Add(enemy);
            }
            enemy.SetDebugSphere(type, true);
        } else {

            if (!enemies[(int)eEnemyList.inFight].Contains(enemy)) {
                if (enemies[(int)eEnemyList.inFight].Count < maxTargetable) {
                    enemies[(int)eEnemyList.inFight].Add(enemy);
                    enemy.GetReadyToFight(true);

                    enemy.SetDebugSphere(type, true);
                    // Tracks the farthest admitted enemy, so later requests against a full list
                    // have a threshold to beat.
                    if (enemy.distanceToPlayer > maxDistanceTargetable) {
                        maxDistanceTargetable = enemy.distanceToPlayer;
                    }
                } else {
                    if (enemy.distanceToPlayer < maxDistanceTargetable) {
                        sortAiDistance(enemies[(int)eEnemyList.inFight]);
                        Enemy_Control enemyLastStanding = enemies[(int)eEnemyList.inFight][enemies[(int)eEnemyList.inFight].Count - 1];

                        // The threshold becomes the evicted entry's distance, which is read before
                        // it is removed.
                        maxDistanceTargetable = enemyLastStanding.distanceToPlayer;

                        // Only rush mode puts the evicted enemy back to sleep; in other modes it
                        // keeps its fight state and only leaves the lists.
                        if (gameControl.gameSettings.arcadeMode == eArcadeMode.rush) {
                            enemyLastStanding.GetReadyToFight(false);
                        }

                        enemyLastStanding.SetDebugSphere(eEnemyList.active, true);
                        enemies[(int)eEnemyList.visible].Remove(enemyLastStanding);
                        enemies[(int)eEnemyList.inFight].Remove(enemyLastStanding);

                        enemies[(int)eEnemyList.inFight].Add(enemy);
                        enemy.GetReadyToFight(true);
                        enemy.SetDebugSphere(type, true);
                    }
                }
            } else {
                // The enemy is already in inFight, so it is only flagged ready. A visible request
                // for it lands here and does not add it to the visible list.
                enemy.AI.readyToFight = true;
                enemy.SetDebugSphere(type, true);

                if (enemy.distanceToPlayer > maxDistanceTargetable) {
                    maxDistanceTargetable = enemy.distanceToPlayer;
                }
            }

        }
    }

    /// <summary>
    /// AgentList max enemies check
    /// </summary>
    /// <param name="aiList"></param>
    static readonly System.Comparison<Enemy_Control> aiDistSortType = Enemy_Control.CompareAIDist;
    /// <summary>
    /// The comparison delegate is cached in a static field, so each sort reuses it rather than
    /// converting the method group to a new delegate.
    /// </summary>
    static void sortAiDistance(List<Enemy_Control> aiList) {
        aiList.Sort(aiDistSortType);
    }


    /// <summary>
    /// Acts only if the enemy was actually in the given list. Removing from active also clears it
    /// from inFight and visible. Removing from inFight returns at once, skipping the player's
    /// target reselection. Any other list, in rush mode, also removes the enemy from visible and
    /// puts it to sleep. When the removed enemy was the player's target, ChooseAttacker picks a new
    /// one.
    /// </summary>
    public void RemoveFromEnemyList(eEnemyList type, Enemy_Control enemy) {
        if (enemies[(int)type].Remove(enemy)) {
            switch (type) {
                case eEnemyList.active:
                    enemies[(int)eEnemyList.inFight].Remove(enemy);
                    enemies[(int)eEnemyList.visible].Remove(enemy);
                    break;

                case eEnemyList.inFight:
                    return;
                default:
                    if (gameControl.gameSettings.arcadeMode == eArcadeMode.rush) {
                        enemies[(int)eEnemyList.visible].Remove(enemy);
                        enemy.GetReadyToFight(false);
                    }
                    break;
            }

            if (playerControl.AI.targetEnemy == enemy) {
                playerControl.AI.targetEnemy = playerControl.ChooseAttacker();
            }
        }
    }

    /// <summary>
    /// Calls GetReadyToFight(false) on each active enemy but leaves all lists unchanged.
    /// </summary>
    public void SetEnemiesSleep() {

        foreach (var enemy in enemies[(int)eEnemyList.active]) {
            enemy.GetReadyToFight(false);
        }
    }

    #region Player Control

    /// <summary>
    /// Sets playerSpawnPos and playerSpawnRot. Checkpoint and revive use the dungeon checkpoint,
    /// height-corrected. A portal arrival in hell uses the portal and closes it. Otherwise the
    /// first SpawnClass marker of the requested type is used, or, when there are several, the first
    /// whose Y rotation lies between 60 and 210 degrees. With markers at 30 and 90 degrees, the
    /// 90-degree marker wins.
    /// </summary>
    void FindPlayerSpawn(eSpawnType spawnType) {
        // Collected before the branch so that every marker can be destroyed at the end, whichever
        // branch ran.
        SpawnClass[] spawnArray = FindObjectsOfType<SpawnClass>();


        if (spawnType == eSpawnType.playerCheckpoint || spawnType == eSpawnType.playerRevive) {
            playerSpawnPos = Dungeon_Control.UpdatePosHeight(gameControl.dungeon.checkpointPos);
            playerSpawnRot = gameControl.dungeon.checkpointRot;
        } else if (gameControl.dungeon.type == eLevelType.hell && spawnType == eSpawnType.playerPortal) {
            playerSpawnPos = dungeonControl.portalPos;
            playerSpawnRot = dungeonControl.portalRot;
            dungeonControl.ClosePortal();
        } else {
            List<Transform> spawnList = new List<Transform>();

            foreach (var spawn in spawnArray) {
                if (spawn.type == spawnType) {
                    spawnList.Add(spawn.transform);
                }
            }

            // Zero marks that no angled marker was chosen, which the x check below relies on to
            // fall back to the first marker.
            playerSpawnPos = Vector3.zero;

            if (spawnList.Count > 0) {
                if (spawnList.Count > 1) {
                    for (int ext = 0; ext < spawnList.Count; ext++) {
                        Vector3 spawnAngle = spawnList[ext].transform.rotation.eulerAngles;
                        if (spawnAngle.y > 60) {
                            if (spawnList[ext].transform.rotation.eulerAngles.y < 210) {
                                playerSpawnPos = spawnList[ext].position;
                                playerSpawnRot = spawnList[ext].rotation;
                                break;
                            }
                        }
                    }
                }

                if (playerSpawnPos.x == 0) {
                    playerSpawnPos = spawnList[0].position;
                    playerSpawnRot = spawnList[0].rotation;
                }
            } else {
                // With no matching marker, the position stays at the origin and the rotation keeps
                // its previous value.
                Debug.Log("Error! cannot find Player-Spawnpos: " + spawnType + " out of " + spawnArray.Length + " Spawnpositions");
            }
        }

        // destroy all Spawn Objects
        foreach (var spawn in spawnArray) {
            // Every marker is destroyed on each call, so once the frame ends later calls no longer
            // find them.
            Destroy(spawn.gameObject);
        }

        spawnArray = null;
    }

    /// <summary>
    /// Creates the hero at the spawn found for spawnType, scaled to 1.2, and stores it as
    /// playerControl, which later enemy spawns pass to Enemy_Control.Initialize.
    /// </summary>
    public Player_Control SpawnPlayer(int lvl, eSpawnType spawnType) {

        FindPlayerSpawn(spawnType);

        // Spawn the Player
        GameObject loadHero = Instantiate(prefabHero);
        loadHero.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        loadHero.transform.position = playerSpawnPos;
        loadHero.transform.rotation = playerSpawnRot;
        loadHero.SetActive(true);
        playerControl = loadHero.GetComponent<Player_Control>();
        playerControl.Initialize(lvl);

        return playerControl;
    }

    /// <summary>
    /// Moves the existing hero instead of creating one, then rebuilds the tile and sector state
    /// from the new position and resets the AI to observe with no target. The respawn tile's sector
    /// must be loaded in activeSectors, because the hero is re-parented under its LOGIC object.
    /// </summary>
    public void RespawnPlayer(eSpawnType spawnType) {

        FindPlayerSpawn(spawnType);

        playerControl.transform.position = playerSpawnPos;
        playerControl.transform.rotation = playerSpawnRot;
        playerControl.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

        playerControl.movement.path.Clear();
        playerControl.movement.tile = Dungeon_Control.Pos2Tile(playerControl.transform.position);
        playerControl.movement.sectorNow = dungeonControl.activeTileMap[playerControl.movement.tile.x, playerControl.movement.tile.y].sector;
        // Both sector fields are set to the respawn sector, so the old sector before the jump is
        // not kept.
        playerControl.movement.sectorLast = playerControl.movement.sectorNow;
        playerControl.transform.parent = dungeonControl.activeSectors[playerControl.movement.sectorNow].LOGIC.transform;
        playerControl.UpdateStats();
        playerControl.AI.attackStarted = false;
        playerControl.AI.autoFight = false;
        playerControl.AI.state = ePlayerState.observe;
        playerControl.AI.sleep = false;
        playerControl.AI.targetEnemy = null;
        playerControl.DoT.Clear();

        // Stops every hit effect still playing on the hero's body from before the respawn.
        for (int ext = 0; ext < playerControl.bodyHitFX.Length; ext++) {
            playerControl.bodyHitFX[ext].Stop();
        }
    }

    #endregion

    #region Spawn Enemy

    /// <summary>
    /// Queues a spawn instead of building it now. timer is a delay in seconds; for example, timer 1
    /// at Time.time 20 makes the request due in the first Update after 21. range is passed on to
    /// GetEmptyTile when the spawn runs.
    /// </summary>
    public void InitSpawnNewEnemy(Vector3 spawnPos, MonsterClass monClass, int lvl, eEnemyQualityType quality, float range = 1f, float timer = 1f)
    {
        StructSpawnQueue newSpawn;
        newSpawn.centerPos = spawnPos;
        newSpawn.monClass = monClass;
        newSpawn.lvl = lvl;
        newSpawn.qualityType = quality;
        newSpawn.range = range;
        newSpawn.timer = Time.time + timer;
        spawnQueue.Add(newSpawn);
    }

    /// <summary>
    /// Builds one enemy near spawnPos inside its sector and registers it in the sector list and the
    /// tile map. Returns null, with an error log, if the sector is not loaded or no valid tile is
    /// found within range.
    /// </summary>
    public Enemy_Control SpawnNewEnemy(Vector3 spawnPos, MonsterClass monClass, int lvl, eEnemyQualityType quality, float range)
    {
        // get Tile
        int mSector = dungeonControl.Pos2Sector(spawnPos);

        if (dungeonControl.activeSectors[mSector] != null) {

            EnemySpawn spawnData = new EnemySpawn();
            spawnData.monClass = monClass;
            spawnData.pos = dungeonControl.GetEmptyTile(Dungeon_Control.Pos2Tile(spawnPos), range);

            if (!dungeonControl.TileIsValidSpawn(spawnData.pos)) {
                Debug.LogError("Spawn Canceled -> SpawnTile not valid(" + spawnData.pos.x + "," + spawnData.pos.y + ") NULL!");
                return null;
            }

            spawnData.quality = quality;
            // While a spawnUpgrade event is active, every non-unique spawn becomes rare.
            if (quality != eEnemyQualityType.unique && eventControl.isActive && eventControl.activeEvent.type == eActionEventType.spawnUpgrade) {
                spawnData.quality = eEnemyQualityType.rare;
            }

            spawnData.lvl = lvl;
            
            // Build the Monster
            GameObject newMonster = Instantiate(spawnData.monClass.body, Dungeon_Control.Tile2Pos(spawnData.pos, true), Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f));
            newMonster.name = spawnData.nameID;
            newMonster.transform.localScale *= Random.Range(1.1f, 1.2f);

            newMonster.transform.parent = dungeonControl.activeSectors[mSector].LOGIC.transform;
            Enemy_Control enemy = newMonster.AddComponent<Enemy_Control>();
            totalEnemies++;
            dungeonControl.activeSectors[mSector].enemy.Add(enemy);
            dungeonControl.activeTileMap[spawnData.pos.x, spawnData.pos.y].enemy = enemy;
            dungeonControl.activeTileMap[spawnData.pos.x, spawnData.pos.y].entity = eTileEntity.enemy;

            enemy.monClass = spawnData.monClass;
            enemy.quality = spawnData.quality;
            enemy.lvl = spawnData.lvl;
            enemy.TCtype = enemy.monClass.TCtype;

            // check for unique loot chance
            if (enemy.quality == eEnemyQualityType.unique && gameControl.gameSettings.arcadeMode != eArcadeMode.arena) {
                // A unique enemy outside arena mode drops monSupRep loot once the stage boss is
                // already dead or in hell; otherwise it keeps the class loot type.
                if(gameControl.arcade.bossKilled[gameControl.arcade.stageIndex] || gameControl.dungeon.type == eLevelType.hell) {
                    enemy.TCtype = eLootType.monSupRep;
                }
            }

            enemy.auraType = spawnData.auraType;
            // spawnData.lvl indexes the stat tables directly, so it must be a valid index into
            // each of them.
            enemy.xp = enemyStatTable.experience[spawnData.lvl];
            enemy.init.lifeMax = enemyStatTable.life[spawnData.lvl] * enemyHpBonusOnDiff[(int)gameControl.arcade.difficulty];
            enemy.init.damMin = enemyStatTable.damage[spawnData.lvl] * enemyDamBonusOnDiff[(int)gameControl.arcade.difficulty];
            enemy.init.damMax = enemyStatTable.damage[spawnData.lvl] * enemyDamBonusOnDiff[(int)gameControl.arcade.difficulty];
            enemy.init.attackRating = (int)(enemyStatTable.attackRating[spawnData.lvl] * enemyAttackBonusOnDiff[(int)gameControl.arcade.difficulty]);
            enemy.init.defense = (int)(enemyStatTable.defense[spawnData.lvl] * enemyDefenseBonusOnDiff[(int)gameControl.arcade.difficulty]);
            // Flagged as resurrected, so EnemyDied grants no arena score for enemies from this
            // path.
            enemy.resurrected = true;
            enemy.Initialize(playerControl, missControl, enemyQuality[(int)enemy.quality]);
            // Runs after Initialize, because heal aura values in AdjustSpecialEnemy scale with
            // enemy.lifeMax.
            enemy = AdjustSpecialEnemy(enemy);
            enemy.isEntity = spawnData.isEntity;
            enemy.entityID = spawnData.entityID;

            // let dungeon know stats
            if (gameControl.gameSettings.arcadeMode == eArcadeMode.rush) {
                gameControl.stats[gameControl.arcade.stageIndex].totalEnemies[(int)enemy.quality]++;
            } else if (gameControl.gameSettings.arcadeMode == eArcadeMode.arena) {
                gameControl.arenaControl.currentWave.maxEnemyCount++;
                gameControl.arenaControl.enemiesToKill++;
                eventControl.ApplyEventStats(enemy);
            }

            return enemy;
        } else {
            Debug.LogError("Spawn Canceled -> Spawn Sector(" + mSector + ") NULL!");
        }

        return null;
    }

    /// <summary>
    /// Places an arena enemy straight on the given tile, without an emptiness check, sector parent
    /// or sector registration, and does not add to totalEnemies. The enemy starts aggressive and
    /// ready to fight. Always returns true.
    /// </summary>
    public bool SpawnArenaEnemy(MonsterClass monClass, Vector2Int spawnPos, int mLvl, eEnemyQualityType quality, string specialName = "", AudioClip spawnSound = null) {

        // An empty or null name falls back to the class name. AdjustSpecialEnemy may still replace
        // it for champion and rare enemies.
        if (string.IsNullOrEmpty(specialName))
            specialName = monClass.NameID;

        GameObject newMonster = Instantiate(monClass.body, Dungeon_Control.Tile2Pos(spawnPos, true), Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f));
        newMonster.name = specialName;
        newMonster.transform.localScale *= Random.Range(1.1f, 1.2f);
        Enemy_Control enemy = newMonster.AddComponent<Enemy_Control>();
        dungeonControl.activeTileMap[spawnPos.x, spawnPos.y].enemy = enemy;
        dungeonControl.activeTileMap[spawnPos.x, spawnPos.y].entity = eTileEntity.enemy;

        enemy.monClass = monClass;
        enemy.nameID = specialName;
        enemy.quality = quality;

        if (quality != eEnemyQualityType.unique && eventControl.isActive && eventControl.activeEvent.type == eActionEventType.spawnUpgrade) {
            enemy.quality = eEnemyQualityType.rare;
        }

        enemy.lvl = mLvl;
        enemy.TCtype = enemy.monClass.TCtype;
        enemy.auraType = monClass.auraType;
        enemy.xp = enemyStatTable.experience[mLvl];
        enemy.init.lifeMax = enemyStatTable.life[mLvl] * enemyHpBonusOnDiff[(int)gameControl.arcade.difficulty];
        enemy.init.damMin = enemyStatTable.damage[mLvl] * enemyDamBonusOnDiff[(int)gameControl.arcade.difficulty];
        enemy.init.damMax = enemyStatTable.damage[mLvl] * enemyDamBonusOnDiff[(int)gameControl.arcade.difficulty];
        enemy.init.attackRating = (int)(enemyStatTable.attackRating[mLvl] * enemyAttackBonusOnDiff[(int)gameControl.arcade.difficulty]);
        enemy.init.defense = (int)(enemyStatTable.defense[mLvl] * enemyDefenseBonusOnDiff[(int)gameControl.arcade.difficulty]);
        enemy.Initialize(playerControl, missControl, enemyQuality[(int)enemy.quality]);
        enemy = AdjustSpecialEnemy(enemy);
        enemy.AI.state = eEnemyState.goAgressive;
        enemy.AI.doInit = true;

        enemy.GetReadyToFight(true);
        eventControl.ApplyEventStats(enemy);

        return true;
    }

    /// <summary>
    /// Builds every stored EnemySpawn of a loaded sector, then clears that data and deactivates the
    /// sector ROOT. A second call for the same sector therefore spawns nothing.
    /// </summary>
    public void SpawnEnemySector(int sectorIndex) {

        if (dungeonControl.activeSectors[sectorIndex] != null && dungeonControl.activeSectors[sectorIndex].enemySpawn.Count > 0) {

            SectorTile newSector = dungeonControl.activeSectors[sectorIndex];

            for (int ext = 0; ext < newSector.enemySpawn.Count; ext++) {
                EnemySpawn spawnData = newSector.enemySpawn[ext];
                // Build the Monster
                GameObject newMonster = Instantiate(spawnData.monClass.body, Dungeon_Control.Tile2Pos(spawnData.pos, true)
                    , Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f));
                newMonster.name = spawnData.nameID;
                newMonster.transform.localScale *= Random.Range(1.1f, 1.2f);
                newMonster.transform.parent = newSector.LOGIC.transform;
                Enemy_Control enemy = newMonster.AddComponent<Enemy_Control>();
                totalEnemies++;
                newSector.enemy.Add(enemy);
                dungeonControl.activeTileMap[spawnData.pos.x, spawnData.pos.y].enemy = enemy;
                dungeonControl.activeTileMap[spawnData.pos.x, spawnData.pos.y].entity = eTileEntity.enemy;

                enemy.monClass = spawnData.monClass;
                enemy.quality = spawnData.quality;
                enemy.lvl = spawnData.lvl;
                enemy.TCtype = enemy.monClass.TCtype;

                // check for boss loot
                if (enemy.quality == eEnemyQualityType.unique) {
                    if (gameControl.arcade.bossKilled[gameControl.arcade.stageIndex] || gameControl.dungeon.type == eLevelType.hell) {
                        enemy.TCtype = eLootType.monSupRep;
                    }
                }

                enemy.auraType = spawnData.auraType;
                enemy.xp = enemyStatTable.experience[spawnData.lvl];
                enemy.init.lifeMax = enemyStatTable.life[spawnData.lvl] * enemyHpBonusOnDiff[(int)gameControl.arcade.difficulty];
                enemy.init.damMin = enemyStatTable.damage[spawnData.lvl] * enemyDamBonusOnDiff[(int)gameControl.arcade.difficulty];
                enemy.init.damMax = enemyStatTable.damage[spawnData.lvl] * enemyDamBonusOnDiff[(int)gameControl.arcade.difficulty];
                enemy.init.attackRating = (int)(enemyStatTable.attackRating[spawnData.lvl] * enemyAttackBonusOnDiff[(int)gameControl.arcade.difficulty]);
                enemy.init.defense = (int)(enemyStatTable.defense[spawnData.lvl] * enemyDefenseBonusOnDiff[(int)gameControl.arcade.difficulty]);
                enemy.Initialize(playerControl, missControl, enemyQuality[(int)enemy.quality]);
                enemy = AdjustSpecialEnemy(enemy);
                enemy.isEntity = spawnData.isEntity;
                enemy.entityID = spawnData.entityID;

                // A stored positive life is restored but capped at the new maximum. For example,
                // stored 80 with lifeMax 60 gives 60; zero or less keeps the value from
                // Initialize.
                if (spawnData.life > 0) {
                    enemy.life = Mathf.Min(spawnData.life, enemy.init.lifeMax);
                }
            }

            newSector.enemySpawn.Clear();
            newSector.ROOT.SetActive(false);
        }
    }

    /// <summary>
    /// Gives champion, rare and similar enemies their aura, loot type and name. Normal enemies
    /// return unchanged, as do super and unique enemies whose class has no aura. The aura is
    /// written into enemy.monClass and then copied back to the enemy.
    /// </summary>
    Enemy_Control AdjustSpecialEnemy(Enemy_Control enemy)
    {
        // check if any prefix is needed
        if (enemy.quality == eEnemyQualityType.normal)
            return enemy;

        // boss Prefix
        if (enemy.monClass.auraType == eAuraType.none && (enemy.quality == eEnemyQualityType.super || enemy.quality == eEnemyQualityType.unique)) {
            return enemy;
        }


        // set custom vars
        float newAuraRange = enemy.monClass.auraRange;
        float newAuraValue = enemy.monClass.auraValue;


        // Random auras and default aura numbers apply only past stage index 1 or in arena.
        // Otherwise the class aura is applied with the class range and value as they are.
        if (gameControl.arcade.stageIndex > 1 || gameControl.gameSettings.arcadeMode == eArcadeMode.arena) {
            // select a special Aura if not set by MonsterClass
            if (enemy.monClass.auraType == eAuraType.none) {
                enemy.monClass.auraType = enemy.auraType;
            }

            if (enemy.monClass.auraType == eAuraType.none) {
                if (UnityEngine.Random.value < enemy.monClass.auraChance) {
                    if (enemy.monClass.noDamageAura) {
                        // Integer Random.Range excludes the upper bound, so the roll gives 0 to 3,
                        // and 4 (thorns) becomes possible only on Inferno in hell.
                        int randomAura = (gameControl.arcade.difficulty == eGameDifficulty.Inferno && gameControl.dungeon.type == eLevelType.hell) ? Random.Range(0, 5) : Random.Range(0, 4);
                        switch (randomAura) {
                            case 0: {
                                    enemy.monClass.auraType = eAuraType.defense;
                                    break;
                                }
                            case 1: {
                                    enemy.monClass.auraType = eAuraType.heal;
                                    break;
                                }
                            case 2: {
                                    enemy.monClass.auraType = eAuraType.immortal;
                                    break;
                                }
                            case 3: {
                                    enemy.monClass.auraType = eAuraType.speed;
                                    break;
                                }
                            case 4: {
                                    enemy.monClass.auraType = eAuraType.thorns;
                                    break;
                                }
                        }
                    } else {
                        // Draws from 1 up to the last enum value, so value 0 is never picked.
                        enemy.monClass.auraType = (eAuraType)UnityEngine.Random.Range(1, eAuraTypeNames.Length);
                        // dirty, but thorns are only available brutal
                        if (enemy.monClass.auraType == eAuraType.thorns && gameControl.gameSettings.arcadeMode == eArcadeMode.rush) {
                            if (gameControl.arcade.difficulty != eGameDifficulty.Inferno || gameControl.dungeon.type != eLevelType.hell) {
                                enemy.monClass.auraType = eAuraType.ice;
                            }
                        }
                    }
                }
            }

            // default aura range if not set by MonsterClass
            if (newAuraRange == 0) {
                newAuraRange = 6;
            }

            // Aura value if not set by MonsterClass
            if (newAuraValue == 0) {
                switch (enemy.monClass.auraType) {
                    case eAuraType.heal: {
                            // The heal amount scales with maximum life; for example, lifeMax 200
                            // gives 40 to 50, or 50 to 60 on Inferno.
                            newAuraValue = Random.Range(0.2f * enemy.lifeMax, 0.25f * enemy.lifeMax);
                            
                            if(gameControl.arcade.difficulty == eGameDifficulty.Inferno) {
                                newAuraValue = Random.Range(0.25f * enemy.lifeMax, 0.3f * enemy.lifeMax);
                            }
                        }
                        break;
                    case eAuraType.speed: {
                            newAuraValue = Random.Range(0.15f, 0.3f);

                            if (gameControl.arcade.difficulty == eGameDifficulty.Inferno) {
                                newAuraValue = Random.Range(0.25f, 0.35f);
                            }
                        }
                        break;
                    case eAuraType.damage: {
                            newAuraValue = Random.Range(0.5f, 1f);

                            if (gameControl.arcade.difficulty == eGameDifficulty.Inferno) {
                                newAuraValue = Random.Range(1f, 2.5f);
                            }
                        }
                        break;
                    case eAuraType.defense: {
                            newAuraValue = Random.Range(4f, 5f);

                            if (gameControl.arcade.difficulty == eGameDifficulty.Inferno) {
                                newAuraValue = Random.Range(5f, 6f);
                            }
                        }
                        break;
                    case eAuraType.fire: {
                            newAuraValue = Random.Range(0.5f, 1f);

                            if (gameControl.arcade.difficulty == eGameDifficulty.Inferno) {
                                newAuraValue = Random.Range(1f, 1.5f);
                            }
                        }
                        break;
                    case eAuraType.poison: {
                            newAuraValue = Random.Range(0.9f, 1.1f);

                            if (gameControl.arcade.difficulty == eGameDifficulty.Inferno) {
                                newAuraValue = Random.Range(1.2f, 1.6f);
                            }
                        }
                        break;
                    case eAuraType.immortal: {
                            newAuraValue = Random.Range(50f, 75f);

                            if (gameControl.arcade.difficulty == eGameDifficulty.Inferno) {
                                newAuraValue = Random.Range(65f, 85f);
                            }
                        }
                        break;
                    case eAuraType.thorns: {
                            newAuraValue = Random.Range(5f, 12f);

                            if (gameControl.arcade.difficulty == eGameDifficulty.Inferno) {
                                newAuraValue = Random.Range(15f, 20f);
                            }
                        }
                        break;
                    case eAuraType.ice: {
                            newAuraValue = Random.Range(0.5f, 1f);

                            if (gameControl.arcade.difficulty == eGameDifficulty.Inferno) {
                                newAuraValue = Random.Range(1f, 1.5f);
                            }
                        }
                        break;
                }
            }

        }

        // re-apply eventually adjusted values - only works for special created Monsters!
        enemy.auraType = enemy.monClass.auraType;
        // InitAura runs only for a real aura; with none, the computed range and value go unused.
        if (enemy.monClass.auraType != eAuraType.none) {
            enemy.InitAura(enemy.monClass.auraType, newAuraValue, newAuraRange);
        }
        

        // General Spawn changes
        if (enemy.quality == eEnemyQualityType.champion || enemy.quality == eEnemyQualityType.rare) {
            string prefixCreature = string.Empty;
            if(enemy.monClass.auraType != eAuraType.none) {
                int nameIndex = Random.Range(0, enemyAuraPrefix.monSpecialStats[(int)enemy.monClass.auraType].nameID.Length);
                prefixCreature = enemyAuraPrefix.monSpecialStats[(int)enemy.monClass.auraType].nameID[nameIndex];
            }

            switch (enemy.quality) {
                case eEnemyQualityType.champion: {
                        prefixCreature += enemyQuality[(int)eEnemyQualityType.champion].monPrefix[Random.Range(0, enemyQuality[(int)eEnemyQualityType.champion].monPrefix.Length)];
                        // Champion kills use the monChampion loot type, overriding any loot type
                        // set earlier.
                        enemy.TCtype = eLootType.monChampion;
                    }
                    break;
                case eEnemyQualityType.rare:
                    prefixCreature += enemyQuality[(int)eEnemyQualityType.rare].monPrefix[Random.Range(0, enemyQuality[(int)eEnemyQualityType.rare].monPrefix.Length)];
                    enemy.TCtype = eLootType.monRare;
                    break;
            }

            // Text set Boss names
            prefixCreature = enemy.monClass.specialName[Random.Range(0, enemy.monClass.specialName.Length)];

            if (!string.IsNullOrEmpty(prefixCreature)) {
                // An empty or null chosen entry gives the placeholder name and a log line instead.
                enemy.nameID = prefixCreature;
            } else {
                enemy.nameID = "NameError";
                Debug.Log("no name constructed for: " + enemy.monClass.NameID + " " + enemy.quality.ToString());
            }
        }

        return enemy;
    }

    /// <summary>
    /// Records a kill. Rush mode marks the stage boss dead on a unique kill and counts kills per
    /// quality. Arena mode updates the wave counters and adds score unless the enemy was
    /// resurrected. Every mode then removes the enemy from the lists and its sector. Outside arena
    /// it raises quest events and, from the stage totals, reports a cleared dungeon or the
    /// remaining count.
    /// </summary>
    public void EnemyDied(Enemy_Control enemy) {
        
        if (gameControl.gameSettings.arcadeMode == eArcadeMode.rush) {

            // clear Level if Unique in circle is dead
            if (enemy.quality == eEnemyQualityType.unique) {
                // Once set, later unique spawns in this stage receive monSupRep loot.
                gameControl.arcade.bossKilled[gameControl.arcade.stageIndex] = true;
            }

            gameControl.stats[gameControl.arcade.stageIndex].killedEnemies[(int)enemy.quality]++;
        } else if (gameControl.gameSettings.arcadeMode == eArcadeMode.arena) {
            gameControl.arenaControl.enemiesToKill--;
            gameControl.arenaControl.enemiesKilled++;
            gameControl.arenaControl.lastKillTime = Time.time;

            if (!enemy.resurrected) {

                int powerbonus = 0;
                if (enemy.hasMultiplier) {
                    powerbonus = 1;
                    gameControl.SfxPlay(eUIsoundType.listScroll, eUIspeakerType.ambient);
                }
                // Score is the quality entry plus the aura entry. An enemy with hasMultiplier adds
                // a powerbonus of 1 and plays a sound.
                gameControl.AddArenaScore(gameControl.arenaScore_enemy[(int)enemy.quality] + gameControl.arenaScore_aura[(int)enemy.auraType], powerbonus, true);
            }
        }

        // remove from active, inFight- and visible lists to unload Monsterprefab
        RemoveFromEnemyList(eEnemyList.active, enemy);

        killedEnemies++;
        // Uses the enemy's current sector, not its spawn sector, to find the list to remove it
        // from.
        dungeonControl.activeSectors[enemy.movement.sectorNow].enemy.Remove(enemy);

        if (gameControl.gameSettings.arcadeMode != eArcadeMode.arena) {

            // event to quest control
            if (enemy.isEntity) {
                newEvent = new EventClass();
                newEvent.entityID = enemy.entityID;
                newEvent.dungeon = gameControl.dungeon;
                newEvent.eventID = eEventID.dungeonEntityKilled;
                questControl.EventListener(newEvent);
            }

            newEvent = new EventClass();
            newEvent.monClass = enemy.monClass;
            newEvent.enemyQuality = enemy.quality;
            newEvent.eventID = eEventID.enemyKilled;
            questControl.EventListener(newEvent);

            // Sums the per-quality totals and kills of the current stage to decide whether it is
            // cleared.
            int totalCount = 0;
            for (int ext = 0; ext < gameControl.stats[gameControl.arcade.stageIndex].totalEnemies.Length; ext++) {
                totalCount += gameControl.stats[gameControl.arcade.stageIndex].totalEnemies[ext];
            }

            int killedCount = 0;
            for (int ext = 0; ext < gameControl.stats[gameControl.arcade.stageIndex].killedEnemies.Length; ext++) {
                killedCount += gameControl.stats[gameControl.arcade.stageIndex].killedEnemies[ext];
            }

            if (killedCount == totalCount) {

                Debug.Log("playtime + " + (Time.time - gameControl.stats[gameControl.arcade.stageIndex].startTime));
                // Adds the time since startTime to the stage playtime and formats it as minutes
                // and seconds; for example, 125 seconds shows as 02:05.
                gameControl.stats[gameControl.arcade.stageIndex].playtime += Time.time - gameControl.stats[gameControl.arcade.stageIndex].startTime;
                gameControl.stats[gameControl.arcade.stageIndex].cleared = true;
                System.TimeSpan t = System.TimeSpan.FromSeconds(gameControl.stats[gameControl.arcade.stageIndex].playtime);
                gameControl.stats[gameControl.arcade.stageIndex].clearedText = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);

                List<string> msg = new List<string>();
                msg.Add(gameControl.stats[gameControl.arcade.stageIndex].clearedText);
                gameControl.InitOnScreenMessage(eMessageType.dungeonCleared, msg, eMessagePos.up, 5f);
                gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.select, gameControl.sfxDungeonEvent[0]);

                newEvent = new EventClass();
                newEvent.eventID = eEventID.dungeonKilledAllEnemies;
                newEvent.dungeon = gameControl.dungeon;
                questControl.EventListener(newEvent);
            } else if ((totalCount - killedCount) <= 5 && killedCount >= totalCount * 0.9f) { // when enemies left are countable
                List<string> msg = new List<string>();
                msg.Add((totalCount - killedCount).ToString());
                gameControl.InitOnScreenMessage(eMessageType.creaturesLeft, msg, eMessagePos.up, 2f);
            }
        }
    }

    #endregion



    #region SPAWN LOOT

    /// <summary>
    /// Drops a loot plane near pos. Up to ten random tile offsets from -5 to 4 on each axis are
    /// tried for an empty tile; the height then comes from a downward ray. A unique item also gets
    /// a beam child. The loot is parented under the VIS object of the sector at its final position.
    /// </summary>
    public GameObject SpawnItem(Vector3 pos, eItemQuality quality)
    {
        var iniPos = Dungeon_Control.Pos2Tile(pos);
        var spawnPos = iniPos;
        Vector2Int randTile;

        int failsave = 0;
        do
        {
            randTile = new Vector2Int(UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(-5, 5));
            spawnPos = new Vector2Int(iniPos.x + randTile.x, iniPos.y + randTile.y);

            failsave++;
        } while (!dungeonControl.TileIsEmpty(spawnPos) && failsave < 10);

        pos = Dungeon_Control.Tile2Pos(spawnPos);


        // correct height of loot
        LayerMask mask = 1 << 8;
        RaycastHit heightHit = new RaycastHit();

        // When the search loop ends on its tenth try, pos falls back to the drop's own tile.
        if (failsave >= 10) {
            pos = Dungeon_Control.Tile2Pos(iniPos);
        }

        // The line runs from height 30 down to -30 at the chosen x and z.
        Vector3 lootTestOri = pos;
        lootTestOri.y = 30f;
        Vector3 lootTestDir = Vector3.zero;
        lootTestDir.y = 60f;

        if (Physics.Linecast(lootTestOri, lootTestOri - lootTestDir, out heightHit, mask)) {
            // A small random lift above the hit point, 0.02 to 0.1, sets the height of each drop.
            pos.y = heightHit.point.y + Random.Range(0.02f, 0.1f);
        } else {
            // Without a hit, the player's height plus 0.1 is used instead.
            pos.y = playerControl.transform.position.y + 0.1f;
        }


        GameObject loot = Instantiate(lootPlane, pos, Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f));

        if (quality == eItemQuality.unique)
        {
            GameObject uniqueBeam = Instantiate(uniqueItemBeam, pos, Quaternion.identity);
            uniqueBeam.transform.parent = loot.transform;
        }

        // The sector is looked up from the final loot position, which must lie in a loaded sector.
        loot.transform.parent = dungeonControl.activeSectors[dungeonControl.Pos2Sector(loot.transform.position)].VIS.transform;

        return loot;
    }

    #endregion
}
