/*
 * Builds, saves, restores and queries a tile-based dungeon. The map is a grid of sectors, each 64
 * by 64 tiles of half a world unit, stored flat in activeSectors at index x + y * sectorRange.x,
 * with a per-tile grid in activeTileMap. A fresh level is built in steps: fill activeSectors
 * (CreateSectors, CreateSectorHub or CreateArena), turn the Placeholder markers in the sector
 * geometry into logic objects (EditPlaceholder), raycast every tile to classify it (CreateTiles),
 * then fill each sector's enemySpawn list from the collected spawn tiles (CreateEnemySpawnNormal).
 * SaveDungeon snapshots sectors, enemy states and floor loot into dungeonSaveList, and LoadDungeon
 * rebuilds the scene from such an entry, reusing its saved tile grid. At run time the tile tests,
 * MakePath, the position/tile/sector conversions and UpdateSectorOcclusion serve other components,
 * and one bait and one portal are managed here too.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Random = UnityEngine.Random;

/// <summary>
/// As a MonoBehaviour its Update runs every frame but only handles bait expiry. All dungeon work
/// happens in explicit public method calls, and Initialize must come first because most methods
/// reach the other managers through the references it caches.
/// </summary>
public class Dungeon_Control : MonoBehaviour {
	
	/// <summary>
	/// Holds the state of the single bait that can exist at a time. addBait fills it, and Update
	/// (expiry) or damageToBait (life used up) end it through removeBait. Every use is guarded by
	/// active, so the other fields keep stale values after removal.
	/// </summary>
	[Serializable]
	public struct structBait
	{
		/// <summary>
		/// Set by addBait and cleared by removeBait; Update and damageToBait do nothing while it is
		/// false.
		/// </summary>
		public bool active;
		public Vector3 pos;
		public Vector2Int tilePos;
		/// <summary>
		/// Hit points reduced by damageToBait; reaching zero or below removes the bait early.
		/// </summary>
		public float life;
		/// <summary>
		/// Lifetime in seconds, measured against birthTime (a Time.time value) in Update.
		/// </summary>
		public float duration;
		public float birthTime;
		public GameObject model;
		public Animator animator;
		/// <summary>
		/// Fire damage dealt when the bait is removed; 0 means no explosion and no damage.
		/// </summary>
		public float damage;
		/// <summary>
		/// Explosion radius in world units; only enemies strictly closer than this take damage.
		/// </summary>
		public float range;
	}

	/// <summary>
	/// setPrefabs is indexed by the integer value of the dungeon's eSectorSet rather than searched
	/// by setType, so the array order must follow that enum. prefabShrine is indexed the same way
	/// by the integer value of eShrineType.
	/// </summary>
	[Serializable]
	public struct structSectorSetPrefabs
	{
		public eSectorSet setType;
		public GameObject[] prefabShrine;
	}

	/// <summary>
	/// Indexed by the integer value of eDebugTile in DebugVisTiles, so its order must follow that
	/// enum.
	/// </summary>
	public Material[] debugMat;
	/// <summary>
	/// One entry per stage, looked up by SaveDungeon on stage type plus stage index; Initialize
	/// replaces it with an empty list.
	/// </summary>
	public List<DungeonSave> dungeonSaveList;
	/// <summary>
	/// Size of the tile grid in tiles, always the sector range times 64; TileOnGrid and CreateTiles
	/// use it as the bounds.
	/// </summary>
	public Vector2Int mapRange;
	/// <summary>
	/// Width and height of the sector grid; its x is the row stride for every sector index (see
	/// Pos2Sector and CreateSectors).
	/// </summary>
	private Vector2Int sectorRange;
	/// <summary>
	/// Number of non-empty sectors; hub and arena maps set it to 1.
	/// </summary>
	private int sectorCount;
	/// <summary>
	/// Copied from the level generator; GetSectorindexFromSectorpos scales its distance picks by
	/// it.
	/// </summary>
	private int maxG;
	/// <summary>
	/// Iteration counter of MakePath, compared against its maxDepth argument.
	/// </summary>
	private int depth;
	/// <summary>
	/// Position and rotation of the last portal opened outside the hub; SetPortals uses them to
	/// reopen the portal in hell levels.
	/// </summary>
	public Vector3 portalPos;
	public Quaternion portalRot;
	/// <summary>
	/// A non-null value means a portal is pending; AddPortal sets it outside the hub and
	/// ClosePortal clears it.
	/// </summary>
	public LevelClass portalGoal;
	/// <summary>
	/// Position and rotation of the first playerPortal spawn point in the scene, captured by
	/// SetFixedPortalPos.
	/// </summary>
	public Vector3 fixedPortalPos;
	public Quaternion fixedPortalRot;
	public GameObject prefabPortal;
	/// <summary>
	/// Flat sector array; cells without a sector stay null, so every loop over it checks for null
	/// first.
	/// </summary>
	public SectorTile[] activeSectors;
	/// <summary>
	/// Indexed [x, y] in tile units and rebuilt by CreateTiles or taken from a save by LoadDungeon.
	/// </summary>
	public TileClass[,] activeTileMap;
	/// <summary>
	/// Bit mask for layer 8, used by the GetHeight linecasts.
	/// </summary>
	static readonly LayerMask maskFloorCol = (1 << 8);
	/// <summary>
	/// Static and shared by GetHeight and GetHeightCheck, so each call overwrites the previous hit.
	/// </summary>
	static RaycastHit colHit = new RaycastHit();
	/// <summary>
	/// Vertical offset of 10: the height linecasts run from 10 units above to 10 units below the
	/// point.
	/// </summary>
	static Vector3 colGoal = new Vector3(0, 10, 0);
	private NodeClass neighbourNode;
	private Vector2Int helpTile;
	/// <summary>
	/// Only the four orthogonal directions, so MakePath never steps diagonally between neighbours
	/// and each step costs 1.
	/// </summary>
	readonly Vector2Int[] checkDir = { new Vector2Int (0, 1), new Vector2Int (1, 0), new Vector2Int (0, -1), new Vector2Int (-1, 0) };
	/// <summary>
	/// Scratch lists reused by every MakePath call and cleared at its start; path2 is replaced with
	/// a new list when a path is returned.
	/// </summary>
	private List<NodeClass> openList = new List<NodeClass> ();
	private List<NodeClass> closedList = new List<NodeClass> ();
	private List<Vector2Int> path2 = new List<Vector2Int>();
	/// <summary>
	/// Used after MakePath's search loop, which declares its own local named pointer; the two are
	/// separate variables.
	/// </summary>
	private int pointer;
	private Trigger_Manager triggerControl;
	private LevelGenerator levelControl;
	private Spawn_Control spawnControl;
	private Game_Control gameControl;
	private floorLoot floorLootControl;
	private Quest_Manager questControl;
	/// <summary>
	/// Counts every placeholder EditPlaceholder finds across all sectors.
	/// </summary>
	private int placeHolderCount;
	/// <summary>
	/// Number of enemy spawns, set by CreateEnemySpawnNormal and recounted by LoadDungeon.
	/// </summary>
	public int enemyCount;

	[Header ("Bait")]
	public structBait bait;
	public GameObject baitModel;
	public GameObject baitParticle;
	public GameObject baitExplosionParticle;
	public structSectorSetPrefabs[] setPrefabs;

	private void Update () {
		if (bait.active)
		{
			// Expiry uses Time.time, so with birthTime 12.0 and duration 5 the bait is removed on
			// the first frame after 17.0.
			if (Time.time - bait.birthTime > bait.duration)
			{
				removeBait();
			}
		}
	}
	public void ClosePortal()
	{
		// Looks up one PortalClass instance; when none exists, portalGoal stays set.
		PortalClass portal = InstanceFinder.Find<PortalClass>();
		if (portal != null)
		{
			portal.InitClose();
			portalGoal = null;
		}
	}
	public void AddPortal(Vector3 pos, Quaternion rot)
	{
		// In the hub the arguments are replaced by the fixed spawn point and nothing is recorded,
		// so the pending portalGoal and its stored position survive for the return trip.
		if (gameControl.dungeon.type == eLevelType.hub)
		{
			pos = fixedPortalPos;
			rot = fixedPortalRot;
		}
		else
		{
			// Outside the hub only one portal is kept. DestroyImmediate removes the old one now
			// rather than at the end of the frame, so a lookup in the same frame finds only the
			// new one.
			PortalClass portal = InstanceFinder.Find<PortalClass>();
			if (portal != null)
			{
				DestroyImmediate(portal.gameObject);
				portal = null;
			}
			// Remembers the current level and the position so SetPortals can recreate this portal
			// later.
			portalGoal = gameControl.dungeon;
			portalPos = pos;
			portalRot = rot;
		}
		// The portal is raised 0.1 above the given point and spawned with identity rotation; rot
		// is only stored for later calls.
		pos.y += 0.1f;
		GameObject _portal = Instantiate(prefabPortal, pos, Quaternion.identity);
		// Parented under the LOGIC object of the sector that contains the position, so it hides
		// and shows together with that sector.
		_portal.transform.parent = activeSectors[Pos2Sector(pos)].LOGIC.transform;
		PortalClass portalScript = _portal.GetComponent<PortalClass>();
		// Initialize runs before InitOpen on the fresh instance.
		portalScript.Initialize();
		portalScript.InitOpen();
	}

	public void SetFixedPortalPos()
	{
		// Takes the first playerPortal spawn in the order FindObjectsOfType returns them; if none
		// exists, the previous fixed values stay.
		SpawnClass[] portals = FindObjectsOfType<SpawnClass>();
		for (int i = 0; i < portals.Length; i++)
		{
			if (portals[i].type == eSpawnType.playerPortal)
			{
				fixedPortalPos = portals[i].transform.position;
				fixedPortalRot = portals[i].transform.rotation;
				break;
			}
		}
	}

	public void SetPortals()
	{
		SetFixedPortalPos();
		// Hell levels reopen the pending portal where it was last placed, and the hub opens it at
		// the fixed spawn point. Other level types, or no pending goal, open nothing. AddPortal
		// parents under a sector's LOGIC object, so the sectors must already exist.
		if (gameControl.dungeon.type == eLevelType.hell && portalGoal != null)
		{
			AddPortal(portalPos, portalRot);
		}
		else if (gameControl.dungeon.type == eLevelType.hub && portalGoal != null)
		{
			AddPortal(fixedPortalPos, fixedPortalRot);
		}
	}

	public void addBait(Vector2Int tilePos, float life, float duration, float range = 0, float damage = 0)
	{
		// Only one bait exists. An existing one is removed first, which also runs its explosion if
		// it carries damage.
		if (bait.active)
		{
			removeBait();
		}
		bait.active = true;
		bait.tilePos = tilePos;
		// World position is the tile centre with the ground height found by a linecast.
		bait.pos = Tile2Pos(bait.tilePos, true);
		bait.birthTime = Time.time;
		bait.duration = duration;
		bait.life = life;
		bait.damage = damage;
		bait.range = range;
		// Each bait gets a random yaw so repeated baits do not look identical.
		bait.model = Instantiate(baitModel, bait.pos, Quaternion.Euler(0, Random.Range(0f, 360f), 0));
		bait.animator = bait.model.GetComponent<Animator>();
		bait.animator.SetTrigger("open");
		bait.model.GetComponent<AudioSource>().Play();
	}
	public void removeBait()
	{
		if (bait.active)
		{
			bait.active = false;
			// The model is destroyed at once, while the spawned particle object destroys itself
			// after one second.
			DestroyImmediate(bait.model);
			Destroy(Instantiate(baitParticle, bait.pos, Quaternion.identity), 1);
			gameControl.SfxPlay(eUIsoundType.bait_explosion, eUIspeakerType.ambient);
			if (bait.damage > 0)
			{
				Destroy(Instantiate(baitExplosionParticle, bait.pos, Quaternion.identity), 1);
				// The explosion only considers enemies in the active list. With range 3, an enemy
				// 2.9 units away is hit and one at exactly 3.0 is not.
				if (spawnControl.enemies[(int) eEnemyList.active].Count > 0)
				{
					List<DamageClass> damageList = new List<DamageClass>();
					// A single fire damage entry is built once and handed to every enemy hit.
					damageList.Add(new DamageClass(eDamageType.fire, bait.damage));
					// Hits are gathered before any damage is dealt, so the foreach over the active
					// enemy list finishes before GetDamage runs. Nothing GetDamage does to that
					// list can disturb the enumeration.
					List<Enemy_Control> hitEnemyList = new List<Enemy_Control>();
					foreach (Enemy_Control enemy in spawnControl.enemies[(int) eEnemyList.active])
					{
						if (Vector3.Distance(bait.pos, enemy.transform.position) < bait.range)
						{
							hitEnemyList.Add(enemy);
						}
					}
					if (hitEnemyList.Count > 0)
					{
						foreach (Enemy_Control enemy in hitEnemyList)
						{
							enemy.GetDamage(damageList);
						}
					}
				}
			}
		}
	}
	public void damageToBait(float newDamage)
	{
		// Hits on a bait that is already gone are ignored.
		if (!bait.active)
		{
			return;
		}
		bait.animator.SetTrigger("hit");
		// Life counts down per hit. With life 10 and two hits of 6 it goes to 4 and then -2, which
		// removes the bait.
		bait.life -= newDamage;
		if (bait.life <= 0)
		{
			removeBait();
		}
	}

	
// ------- METHODS -------
	public void Initialize()	{
		// Replaces the save list, so any stages saved before a re-initialisation are discarded.
		dungeonSaveList = new List<DungeonSave> ();
		// Caches the other managers; SaveDungeon, LoadDungeon, the creation methods and the bait
		// code all use these references.
		floorLootControl = InstanceFinder.Find<floorLoot>();
		levelControl = InstanceFinder.Find<LevelGenerator>();
		spawnControl = InstanceFinder.Find<Spawn_Control>();
		gameControl = InstanceFinder.Find<Game_Control>();
		questControl = InstanceFinder.Find<Quest_Manager>();
		triggerControl = InstanceFinder.Find<Trigger_Manager>();
	}

	public void SaveDungeon ()
	{
		// search if this dungeon is already saved
		// empty save entry
		int dungeonSaveIndex = -1;
		// Entries match on stage type plus the stage index from LevelLoadingEvent; the dungeon
		// name is only logged.
		if (dungeonSaveList.Count > 0)
		{
			Debug.Log("... search for saved dungeon: " + gameControl.dungeon.nameID + ", stage: " + gameControl.LevelLoadingEvent.dungeonStageToSave);
			// search saved dungeons for this one
			for (int i = 0; i < dungeonSaveList.Count; i++)
			{
				if (dungeonSaveList[i].stageType == gameControl.dungeon.type && dungeonSaveList[i].stageIndex == gameControl.LevelLoadingEvent.dungeonStageToSave)
				{
					dungeonSaveIndex = i;
					Debug.Log(".... found");
					break;
				}
			}
		}
		// A dungeon flagged for forced regeneration saves nothing. Its old entry is dropped and
		// the one-shot flag is cleared, so no entry is left for this stage.
		if (gameControl.dungeon.forceCreateThisDungeonNew)
		{
			if (dungeonSaveIndex >= 0)
			{
				dungeonSaveList.RemoveAt(dungeonSaveIndex);
			}
			gameControl.dungeon.forceCreateThisDungeonNew = false;
			return;
		}
		// new dungeon found : add an empty save index
		if (dungeonSaveIndex < 0)
		{
			// An unknown stage gets a new entry at the end of the list.
			dungeonSaveList.Add(new DungeonSave());
			dungeonSaveIndex = dungeonSaveList.Count - 1;
		}
		// save data
		dungeonSaveList[dungeonSaveIndex].dungeon = gameControl.dungeon;
		Debug.Log("... save dungeon with stage: " + gameControl.LevelLoadingEvent.dungeonStageToSave);
		dungeonSaveList[dungeonSaveIndex].stageIndex = gameControl.LevelLoadingEvent.dungeonStageToSave;
		dungeonSaveList[dungeonSaveIndex].stageType = gameControl.dungeon.type;
		dungeonSaveList[dungeonSaveIndex].mapRange = mapRange;
		dungeonSaveList[dungeonSaveIndex].maxG = maxG;
		// The minimap and fog-of-war textures come from the MinimapControl on gameControl.minimap,
		// and LoadDungeon hands them back to it.
		dungeonSaveList[dungeonSaveIndex].texMinimap = gameControl.minimap.GetComponent<MinimapControl>().texMinimap;
		dungeonSaveList[dungeonSaveIndex].texFoW = gameControl.minimap.GetComponent<MinimapControl>().texFoW;
		// The active sector array and tile grid are stored, and the loop below writes the used
		// flags and enemy snapshots into the stored sectors.
		dungeonSaveList[dungeonSaveIndex].sectors = activeSectors;
		dungeonSaveList[dungeonSaveIndex].sectorCount = sectorCount;
		dungeonSaveList[dungeonSaveIndex].sectorRange = sectorRange;
		dungeonSaveList[dungeonSaveIndex].tile = activeTileMap;
		// Loop thru sectors
		// Save pure Gameobjects with new model list
		for (int i = 0; i < dungeonSaveList[dungeonSaveIndex].sectors.Length; i++)
		{
			// Empty sector cells are null and skipped.
			if (dungeonSaveList[dungeonSaveIndex].sectors[i] != null)
			{
				// omit if goLogicList saved list tile is null
				if (dungeonSaveList[dungeonSaveIndex].sectors[i].goLogicList != null)
				{
					// check Logic trigger chests, shrines and more if used or changed and save this state
					for (int j = 0; j < dungeonSaveList[dungeonSaveIndex].sectors[i].goLogicList.Count; j++)
					{
						// Only these eight logic types have a persistent used state. The flag is
						// only ever set here, never cleared, so once an object is used it stays
						// used in later saves.
						switch (dungeonSaveList[dungeonSaveIndex].sectors[i].goLogicList[j].type)
						{
							case eLogicObject.chestRandom :
							case eLogicObject.chestEnd :
							case eLogicObject.chestUnique :
							case eLogicObject.hellgate :
							case eLogicObject.shrine :
							case eLogicObject.portal :
							case eLogicObject.breakable :
							case eLogicObject.triggerUnique :
								if (dungeonSaveList[dungeonSaveIndex].sectors[i].goLogicList[j].trigger.activated)
								{
									dungeonSaveList[dungeonSaveIndex].sectors[i].goLogicList[j].used = true;
								}
								break;

							default:
								break;
						}
					}
				}
				// Get maxLife, monClass of each enemy and save model list
				dungeonSaveList[dungeonSaveIndex].sectors[i].goEnemyList = new List<EnemyObject>();
				if (dungeonSaveList[dungeonSaveIndex].sectors[i].enemy.Count > 0)
				{
					for (int j = 0; j < dungeonSaveList[dungeonSaveIndex].sectors[i].enemy.Count; j++)
					{
						Enemy_Control enemyControl = dungeonSaveList[dungeonSaveIndex].sectors[i].enemy[j];
						if (enemyControl == null)
						{
							continue;
						}
						EnemyObject tmpEnemyObject = new EnemyObject();
						tmpEnemyObject.enemy = enemyControl;
						tmpEnemyObject.goName = enemyControl.name;
						// Position is stored as the enemy's current tile, not a world position.
						tmpEnemyObject.pos = enemyControl.movement.tile;
						tmpEnemyObject.level = enemyControl.lvl;
						tmpEnemyObject.isEntity = enemyControl.isEntity;
						tmpEnemyObject.entityID = enemyControl.entityID;
						// A life of 0 follows the same convention as fresh spawns in
						// EditPlaceholder and CreateEnemySpawnNormal, which also write life 0 for
						// an enemy at full health.
						if (enemyControl.life == enemyControl.lifeMax)	// if it is just spawned calculate life different
						{
							tmpEnemyObject.life = 0;
						}
						else
						{
							tmpEnemyObject.life = enemyControl.life;
						}
						tmpEnemyObject.maxLife = enemyControl.lifeMax;
						tmpEnemyObject.monClass = enemyControl.monClass;
						tmpEnemyObject.quality = enemyControl.quality;
						tmpEnemyObject.auraType = enemyControl.auraType;
						dungeonSaveList[dungeonSaveIndex].sectors[i].goEnemyList.Add(tmpEnemyObject);
					}
				}

				// floor loot
				dungeonSaveList[dungeonSaveIndex].floorLoot = new LootClass[0];
				if (floorLootControl.floorItems.Count > 0)
				{
					dungeonSaveList[dungeonSaveIndex].floorLoot = floorLootControl.floorItems.ToArray();
				}
			}
		}
	}
// ------- LOAD -------
	public void LoadDungeon (DungeonSave dungeonToLoad)
	{
		// Reset here and incremented once per restored enemy below.
		enemyCount = 0;

		// Restores the map dimensions and the saved tile grid; the logic-object step below writes
		// trigger references into that restored grid.
		maxG = dungeonToLoad.maxG;
		sectorRange = dungeonToLoad.sectorRange;
		sectorCount = dungeonToLoad.sectorCount;
		activeTileMap = dungeonToLoad.tile;
		activeSectors = dungeonToLoad.sectors;
		mapRange = dungeonToLoad.mapRange;

		for (int i = 0; i < activeSectors.Length; i++)
		{
			if (activeSectors[i] != null)
			{
				// Sector geometry is loaded again from Resources by its stored path and placed
				// with the stored position and rotation.
				GameObject sectorPrefab = (GameObject) Instantiate (Resources.Load(activeSectors[i].sectorPath));
				sectorPrefab.transform.position = activeSectors[i].sectorPosition;
				sectorPrefab.transform.rotation = activeSectors[i].sectorRotation;

				// Meshes tagged turnUV get their UVs turned to match the sector rotation, in steps
				// of -90 degrees per rotation unit.
				int rot = activeSectors[i].rotation;
				foreach (Transform child in sectorPrefab.transform) {
					if (child.tag == "turnUV")
					{
						Vector2[] uvs = child.GetComponent<MeshFilter>().mesh.uv;
						for (int j = 0; j < uvs.Length; j++)
						{
							// Rotation pivots around UV (2, 2). With rot 1 the point (3, 2)
							// becomes offset (1, 0), rotated -90 degrees to (0, -1), and shifted
							// back to (2, 1).
							uvs [j] = Quaternion.AngleAxis(rot*-90, Vector3.forward) * (uvs[j] - new Vector2(2, 2));
							uvs[j] = uvs[j] + new Vector2(2, 2);
						}
						child.GetComponent<MeshFilter>().mesh.uv = uvs;
					}
				}


				// Rebuilds the ROOT holder with VIS for geometry and LOGIC for interactive
				// objects. This is the same layout the hub and arena builders create and the one
				// UpdateSectorOcclusion toggles through ROOT.
				GameObject sectorROOT = new GameObject (activeSectors[i].sectorName);
				sectorROOT.transform.position = activeSectors[i].sectorPosition;
				activeSectors[i].ROOT = sectorROOT;

				GameObject sectorVIS = new GameObject ("VIS");
				sectorVIS.transform.position = activeSectors[i].sectorPosition;
				activeSectors[i].VIS = sectorVIS;
				sectorVIS.transform.parent = sectorROOT.transform;

				sectorPrefab.transform.parent = sectorVIS.transform;

				GameObject sectorLOGIC = new GameObject ("LOGIC");
				sectorLOGIC.transform.position = activeSectors[i].sectorPosition;
				activeSectors[i].LOGIC = sectorLOGIC;
				sectorLOGIC.transform.parent = sectorROOT.transform;

				// destroy all placeholders
				Placeholder[] placeholderList = activeSectors [i].ROOT.GetComponentsInChildren<Placeholder> ();
				activeSectors[i].ROOT.SetActive(true);
				foreach (Placeholder item in placeholderList) {
					DestroyImmediate(item.gameObject);
				}

				// create all gameObjects from list of vis objects
				if (activeSectors[i].goVisPrefabList.Count > 0)
				{
					for (int j = 0; j < activeSectors[i].goVisPrefabList.Count; j++)
					{
						VisObject tmpLogicObject = activeSectors[i].goVisPrefabList[j];
						GameObject tmpVisObject = Instantiate (tmpLogicObject.prefab);
						tmpVisObject.gameObject.name = tmpLogicObject.name;
						tmpVisObject.transform.position = tmpLogicObject.position;
						tmpVisObject.transform.rotation = tmpLogicObject.rotation;
						tmpVisObject.transform.parent = activeSectors[i].VIS.transform;
					}
				}

				// create all gameObjects from list of logic objects
				if (activeSectors[i].goLogicList.Count > 0)
				{
					for (int j = 0; j < activeSectors[i].goLogicList.Count; j++)
					{
						LogicObject tmpLogicObject = activeSectors[i].goLogicList[j];
						GameObject tmpEntity = Instantiate (tmpLogicObject.prefab);

						// The two exit-to-hub kinds get their trigger type set explicitly after
						// instantiation.
						if (tmpLogicObject.type == eLogicObject.exitToHubFromD2)
						{
							tmpEntity.GetComponent<TriggerClass>().type = eTriggerType.exitToHubFromD2;
						}
						else if (tmpLogicObject.type == eLogicObject.exitToHubFromD3)
						{
							tmpEntity.GetComponent<TriggerClass>().type = eTriggerType.exitToHubFromD3;
						}

						tmpEntity.gameObject.name = tmpLogicObject.name;
						tmpEntity.transform.position = tmpLogicObject.position;
						tmpEntity.transform.rotation = tmpLogicObject.rotation;
						tmpEntity.transform.parent = activeSectors[i].LOGIC.transform;

						// if is interactive entity set / reset variables
						switch (tmpLogicObject.type)
						{
							case eLogicObject.chestRandom :
							case eLogicObject.chestEnd :
							case eLogicObject.chestUnique :
							case eLogicObject.entry :
							case eLogicObject.exit :
							case eLogicObject.stash :
							case eLogicObject.hellgate :
							case eLogicObject.shrine :
							case eLogicObject.crafting :
							case eLogicObject.portal :
							case eLogicObject.exitToHubFromD2 :
							case eLogicObject.exitToHubFromD3 :
							case eLogicObject.exitD2 :
							case eLogicObject.exitD3 :
							case eLogicObject.breakable :
							case eLogicObject.triggerUnique :
							case eLogicObject.arcadeUpgrade:
								tmpLogicObject.trigger = tmpEntity.GetComponent<TriggerClass>();
								tmpEntity.GetComponent<TriggerClass>().spawnLvl = tmpLogicObject.spawnLvl;
								tmpEntity.GetComponent<TriggerClass>().tiles = tmpLogicObject.triggerTiles;
								foreach (Vector2Int tile in tmpEntity.GetComponent<TriggerClass>().tiles)
								{
									activeTileMap[tile.x, tile.y].trigger = tmpEntity.GetComponent<TriggerClass>();
								}
								tmpEntity.GetComponent<TriggerClass>().isEntity = tmpLogicObject.isEntity;
								tmpEntity.GetComponent<TriggerClass>().entityID = tmpLogicObject.entityID;
								tmpEntity.GetComponent<TriggerClass>().questLinked = tmpLogicObject.questLinked;
								break;

							default:
								break;
						}

						// Restores visible state: used chests, breakables, shrines and hellgates
						// are switched to their activated state.
						switch (tmpLogicObject.type)
						{
							case eLogicObject.chestRandom:
							case eLogicObject.chestEnd :
							case eLogicObject.chestUnique :
								if (tmpLogicObject.used)
								{
									triggerControl.SwitchTriggerComponent(eTriggerFunction.activatedState, tmpLogicObject.trigger);
								}
								break;

							// Quest-linked triggers ignore the used flag. They count as current if
							// their quest is in the logShow list, or is not in logHide but appears
							// in questIDList; they count as finished if not in logShow but in
							// logHide. Current ones are switched to activatedState and those
							// neither current nor finished to inactive, while finished ones stay
							// as instantiated.
							case eLogicObject.triggerUnique :
								if (tmpLogicObject.trigger.questLinked.Length > 0)
								{
									bool isCurrentQuest = false;
									bool isFinishedQuest = false;
									foreach (QuestClass quest in questControl.questList[(int) eQuestDisplay.logShow])
									{
										if (quest.questID == tmpLogicObject.trigger.questLinked)
										{
											isCurrentQuest = true;
										}
									}
									if (!isCurrentQuest)
									{
										foreach (QuestClass quest in questControl.questList[(int) eQuestDisplay.logHide])
										{
											if (quest.questID == tmpLogicObject.trigger.questLinked)
											{
												isFinishedQuest = true;
											}
										}
									}
									if (!isFinishedQuest)
									{
										foreach (string quest in questControl.questIDList)
										{
											if (quest == tmpLogicObject.trigger.questLinked)
											{
												isCurrentQuest = true;
											}
										}
									}
									if (isCurrentQuest)
									{
										triggerControl.SwitchTriggerComponent(eTriggerFunction.activatedState, tmpLogicObject.trigger);
									}
									else if (!isFinishedQuest)
									{
										triggerControl.SwitchTriggerComponent(eTriggerFunction.inactive, tmpLogicObject.trigger);
									}
								}
								else if (tmpLogicObject.used)
								{
									triggerControl.SwitchTriggerComponent(eTriggerFunction.activatedState, tmpLogicObject.trigger);
								}
								break;
							
							case eLogicObject.breakable:
								if (tmpLogicObject.used)
								{
									triggerControl.SwitchTriggerComponent(eTriggerFunction.activatedState, tmpLogicObject.trigger);
								}
								break;

							case eLogicObject.hellgate:
								if (tmpLogicObject.used)
								{
									triggerControl.SwitchTriggerComponent(eTriggerFunction.activatedState, tmpLogicObject.trigger);
									// A used hellgate also loses its child SpawnClass object;
									// Destroy removes it at the end of the frame.
									Destroy(tmpEntity.GetComponentInChildren<SpawnClass>().gameObject);
								}
								break;
							
							case eLogicObject.shrine:
								if (tmpLogicObject.used)
								{
									triggerControl.SwitchTriggerComponent(eTriggerFunction.activatedState, tmpLogicObject.trigger);
								}
								break;
							
							default:
								break;
						}
					}
				}
				// enemy spawn save
				activeSectors[i].enemySpawn.Clear();
				activeSectors[i].enemy.Clear();
				for (int j = 0; j < activeSectors[i].goEnemyList.Count; j++)
				{
					EnemyObject enemyObject = activeSectors[i].goEnemyList[j];
					EnemySpawn _enemySpawn = new EnemySpawn ();
					_enemySpawn.monClass = enemyObject.monClass;
					_enemySpawn.lvl = enemyObject.level;
					_enemySpawn.life = enemyObject.life;
					_enemySpawn.pos = enemyObject.pos;
					_enemySpawn.quality = enemyObject.quality;
					_enemySpawn.nameID = enemyObject.goName;
					_enemySpawn.entityID = enemyObject.entityID;
					_enemySpawn.isEntity = enemyObject.isEntity;
					_enemySpawn.auraType = enemyObject.auraType;
					activeSectors[i].enemySpawn.Add (_enemySpawn);
					enemyCount++;
				}
			}
		}
		// floor loot save
		floorLootControl.floorItems.AddRange(dungeonToLoad.floorLoot);
		for (int i = 0; i < floorLootControl.floorItems.Count; i++)
		{
			GameObject loot = Instantiate (
				spawnControl.lootPlane, floorLootControl.floorItems[i].pos, Quaternion.identity);
			// if unique add unique beam
			if (floorLootControl.floorItems[i].Item.quality == eItemQuality.unique)
			{
				GameObject beam = Instantiate(spawnControl.uniqueItemBeam, floorLootControl.floorItems[i].pos, Quaternion.identity);
				beam.transform.parent = loot.transform;
			}
			// add parent to lootPlane create in Sector: convert lootPlane position (Vector3) to sectorIndex (Int)
			loot.transform.parent = activeSectors[Pos2Sector(loot.transform.position)].VIS.transform;
			
			loot.GetComponentInChildren<Renderer>().material.mainTexture = floorLootControl.floorItems[i].Item.icon;
			// Scale follows the icon's pixel size: a 64 by 32 pixel icon with iconSize 1 gives
			// about 0.43 by 0.21.
			loot.transform.localScale = new Vector3 (
				floorLootControl.floorItems[i].Item.icon.width * floorLootControl.floorItems[i].Item.iconSize / 150f, 1,
				floorLootControl.floorItems[i].Item.icon.height * floorLootControl.floorItems[i].Item.iconSize / 150f);
			floorLootControl.floorItems[i].body = loot;
			// Bodies are shown or hidden according to the showFloorLoot setting, and itemCount
			// grows by one per item.
			floorLootControl.floorItems[i].body.SetActive(gameControl.gameSettings.showFloorLoot);
			floorLootControl.itemCount++;
		}
		// The minimap is reset for this map size with the saved minimap and fog-of-war textures.
		gameControl.minimap.GetComponent<MinimapControl>().ResetTexFoW4newDungeon(this.mapRange, 
			dungeonToLoad.texMinimap, dungeonToLoad.texFoW);
	}
// ------- CREATION -------
	public void CreateSectors ()
	{
		// Recounted below from the non-empty cells.
		sectorCount = 0;
		// get seed map from level generator
		SectorTile[,] macroSectors = levelControl.CreateLevelMap (gameControl.dungeon);
		
		// get max G to get maxG
		maxG = levelControl.maxG;
		
		// calculate range of sectors & count of active sectors
		sectorRange = new Vector2Int (macroSectors.GetLength(0), macroSectors.GetLength(1));

		// point to in Loading screen stated array of SectorTile
		activeSectors = new SectorTile[sectorRange.x * sectorRange.y];

		// Insert Sector by ID (X + Y * sectorRange.x) select space in activeSectors array
		for (int x = 0; x < sectorRange.x; x++) {
			for (int y = 0; y < sectorRange.y; y++) {
				// Flattening is row-major: with sectorRange (4, 3), cell (2, 1) gets id 2 + 1 * 4
				// = 6.
				int id = x + y * sectorRange.x;
				// Relies on the enum order: any type greater than empty is a real sector.
				if (macroSectors [x, y].type > eSectorTileType.empty) {
					// calc expected stage duration
					switch (macroSectors[x, y].type)
					{
						case eSectorTileType.deadEnd:
							gameControl.stats[gameControl.arcade.stageIndex].averagePlayTime += 30;
							break;
						
						case eSectorTileType.two90:
							gameControl.stats[gameControl.arcade.stageIndex].averagePlayTime += 20;
							break;
						
						case eSectorTileType.two180:
							gameControl.stats[gameControl.arcade.stageIndex].averagePlayTime += 20;
							break;

						case eSectorTileType.three:
							gameControl.stats[gameControl.arcade.stageIndex].averagePlayTime += 30;
							break;
						
						case eSectorTileType.four:
							gameControl.stats[gameControl.arcade.stageIndex].averagePlayTime += 30;
							break;
					}
					activeSectors [id] = new SectorTile ();
					activeSectors [id].enemy = new List<Enemy_Control>();
					activeSectors [id].enemySpawn = new List<EnemySpawn>();
					activeSectors [id].type = macroSectors [x, y].type;
					activeSectors [id].G = macroSectors [x, y].G;
					activeSectors [id].maxG = macroSectors [x, y].maxG;
					activeSectors [id].H = macroSectors [x, y].H;
					activeSectors [id].maxH = macroSectors [x, y].maxH;
					activeSectors [id].sectorFunction = macroSectors [x, y].sectorFunction;
					activeSectors [id].ROOT = macroSectors [x, y].ROOT;
					activeSectors [id].VIS = macroSectors [x, y].VIS;				
					activeSectors [id].LOGIC = macroSectors [x, y].LOGIC;
					// Add PVS data of local sector and connected sectors
					activeSectors [id].PVS = new List<int> ();
					activeSectors [id].PVS.Add (id);
					for (int i = 0; i < macroSectors [x, y].connPos.Count; i++) {
						Vector2Int pos;
						pos = macroSectors [x, y].connPos [i];
						pos = new Vector2Int (pos.x, macroSectors [x, y].connPos [i].y);
						int index = x + pos.x + (y + pos.y) * sectorRange.x;
						activeSectors [id].PVS.Add (index);
					}

					// Spawn tiles and the empty-tile count start empty and are filled by
					// CreateTiles.
					activeSectors [id].spawnTiles = new List<Vector2Int>();
					activeSectors [id].emptyTiles = 0;

					activeSectors [id].sectorName = macroSectors [x, y].sectorName;
					activeSectors [id].sectorPath = macroSectors [x, y].sectorPath;
					activeSectors [id].rotation = macroSectors [x, y].rotation;
					activeSectors [id].sectorPosition = macroSectors [x, y].sectorPosition;
					activeSectors [id].sectorRotation = macroSectors [x, y].sectorRotation;

					// Empty lists are created so EditPlaceholder and SaveDungeon can add to them
					// without null checks.
					activeSectors [id].goLogicList = new List<LogicObject>();
					activeSectors [id].goEnemyList = new List<EnemyObject>();
					activeSectors [id].goVisPrefabList = new List<VisObject>();
					
					sectorCount++;
				} else {
					// clear position of this map
					// is needed to calc later connection faster
					activeSectors [id] = null;
				}
			}
		}

		// 64 tiles per sector side: a sectorRange of (4, 3) gives a 256 by 192 tile map.
		this.mapRange = new Vector2Int (sectorRange.x * 64, sectorRange.y * 64);
	}

	public void EditPlaceholder()
	{		
		placeHolderCount = 0;
		// These lists collect placeholders from all sectors and are resolved after the sector
		// loop, because their placement depends on entities and sector positions across the whole
		// map.
		List<Placeholder> listOfTriggers = new List<Placeholder>();
		List<Placeholder> listOfTreasureChests = new List<Placeholder>();
		List<Placeholder> listOfEnemySpawns = new List<Placeholder>();
		List<Placeholder> listOfPlayerSpawns = new List<Placeholder>();
		List<Placeholder> listOfHellgates = new List<Placeholder>();
		List<Placeholder> listOfCheckpoints = new List<Placeholder>();

		for (int i = 0; i < activeSectors.Length; i++)
		{
			if (activeSectors[i] != null)
			{
				// Shrines, breakables and random chests are thinned within each sector, so their
				// lists are made fresh per sector.
				List<Placeholder> listOfShrines = new List<Placeholder>();
				List<Placeholder> listOfBreakables = new List<Placeholder>();
				List<Placeholder> listOfRandomChests = new List<Placeholder>();
				List<Placeholder> listOfPlaceholders = new List<Placeholder>();
				
				// GetComponentsInChildren without its include-inactive flag only finds
				// placeholders on active objects.
				listOfPlaceholders.AddRange(activeSectors[i].ROOT.GetComponentsInChildren<Placeholder> ());
				placeHolderCount += listOfPlaceholders.Count();
				foreach (Placeholder item in listOfPlaceholders)
				{
					// Only the kinds built directly inside the switch use this object; listed
					// kinds are handled after the switch.
					LogicObject tmpLogicObject = new LogicObject ();
					switch (item.type)
					{
						case ePlaceholderType.chestRandom :
							listOfRandomChests.Add (item);
							break;

						case ePlaceholderType.breakable :
							listOfBreakables.Add (item);
							break;

						case ePlaceholderType.shrine :
							listOfShrines.Add (item);
							break;

						case ePlaceholderType.checkpoint:
							listOfCheckpoints.Add(item);
							break;

						case ePlaceholderType.chestUnique :
							listOfTreasureChests.Add (item);
							break;

						case ePlaceholderType.trigger :
							listOfTriggers.Add (item);
							break;
							
						case ePlaceholderType.enemySpawn :
							listOfEnemySpawns.Add (item);
							break;

						case ePlaceholderType.hellgate :
							listOfHellgates.Add (item);
							break;
							
						case ePlaceholderType.playerSpawn :
							listOfPlayerSpawns.Add (item);
							break;
							
						// Arcade upgrades appear only in the hub and not on Inferno difficulty.
						// Like the other directly built kinds, the prefab is instantiated, named
						// from its TriggerClass, registered in goLogicList with empty trigger
						// tiles for CreateTiles to fill, and parented under LOGIC. The placeholder
						// is destroyed whether or not anything was built.
						case ePlaceholderType.arcadeUpgrade:
							if (gameControl.dungeon.type == eLevelType.hub && gameControl.arcade.difficulty != eGameDifficulty.Inferno)
							{
								tmpLogicObject.position = item.transform.position;
								tmpLogicObject.rotation = item.transform.rotation;
								// check if user added a prefab when he placed this item
								if (item.prefab != null) 
								{
									tmpLogicObject.prefab = item.prefab;
								}
								else 
								{
									Debug.Log ("No Prefab");
								}
								GameObject tmpEntity = Instantiate (tmpLogicObject.prefab);
								tmpLogicObject.name = string.Format ("Trigger - {0}", tmpEntity.GetComponent<TriggerClass>().nameID);
								tmpLogicObject.type = eLogicObject.arcadeUpgrade;
								tmpLogicObject.trigger = tmpEntity.GetComponent<TriggerClass>();
								tmpLogicObject.triggerTiles = new List<Vector2Int>();
								activeSectors[i].goLogicList.Add(tmpLogicObject);

								tmpEntity.gameObject.name = tmpLogicObject.name;
								tmpEntity.transform.position = tmpLogicObject.position;
								tmpEntity.transform.rotation = tmpLogicObject.rotation;
								tmpEntity.transform.parent = activeSectors[i].LOGIC.transform;
							}
							DestroyImmediate(item.gameObject);
							break;

						// Entry triggers exist only in the hub.
						case ePlaceholderType.entry :
							if (gameControl.dungeon.type == eLevelType.hub)
							{
								tmpLogicObject.position = item.transform.position;
								tmpLogicObject.rotation = item.transform.rotation;
								// check if user added a prefab when he placed this item
								if (item.prefab != null) 
								{
									tmpLogicObject.prefab = item.prefab;
								}
								else 
								{
									Debug.Log ("No Prefab");
								}
								GameObject tmpEntity = Instantiate (tmpLogicObject.prefab);
								tmpLogicObject.name = string.Format ("Trigger - {0}", tmpEntity.GetComponent<TriggerClass>().nameID);
								tmpLogicObject.type = eLogicObject.entry;
								tmpLogicObject.trigger = tmpEntity.GetComponent<TriggerClass>();
								tmpLogicObject.triggerTiles = new List<Vector2Int>();
								activeSectors[i].goLogicList.Add(tmpLogicObject);

								tmpEntity.gameObject.name = tmpLogicObject.name;
								tmpEntity.transform.position = tmpLogicObject.position;
								tmpEntity.transform.rotation = tmpLogicObject.rotation;
								tmpEntity.transform.parent = activeSectors[i].LOGIC.transform;
							}
							DestroyImmediate(item.gameObject);
							break;

						case ePlaceholderType.exit :
							// Exits are built only in the goal sector or anywhere in the hub.
							if (activeSectors[i].sectorFunction == eSectorFunction.goal ||
							    gameControl.dungeon.type == eLevelType.hub)
							{
								// In the hub on the last stage, the placeholder's basePrefab is
								// placed instead as an object named Blind. It is parented under
								// LOGIC but not added to goLogicList.
								if (gameControl.dungeon.type == eLevelType.hub && gameControl.arcade.stageIndex == gameControl.arcade.maxStage)
								{
									if (item.basePrefab != null)
									{
										tmpLogicObject.prefab = item.basePrefab;
									}
									GameObject tmpVisObject = Instantiate (tmpLogicObject.prefab);
									tmpLogicObject.name = "Blind";
									tmpVisObject.gameObject.name = tmpLogicObject.name;
									tmpVisObject.transform.position = item.transform.position;
									tmpVisObject.transform.rotation = item.transform.rotation;
									tmpVisObject.transform.parent = activeSectors[i].LOGIC.transform;
								}
								else
								{
									// check if user added a prefab when he placed this item
									if (item.prefab != null) 
									{
										// A prefab set on the placeholder wins; otherwise the
										// default stairs exit is loaded from Resources.
										tmpLogicObject.prefab = item.prefab;
									}
									else 
									{
										// defaultTrigger for an exit to next stage
										tmpLogicObject.prefab = Resources.Load<GameObject> ("models/trigger/exit/trigger_exit_Stairs");
									}
									tmpLogicObject.position = item.transform.position;
									tmpLogicObject.rotation = item.transform.rotation;
									GameObject tmpEntity = Instantiate (tmpLogicObject.prefab);
									tmpLogicObject.name = string.Format ("Trigger - {0}", tmpEntity.GetComponent<TriggerClass>().nameID);
									tmpLogicObject.type = eLogicObject.exit;
									tmpLogicObject.trigger = tmpEntity.GetComponent<TriggerClass>();
									tmpLogicObject.triggerTiles = new List<Vector2Int>();
									activeSectors[i].goLogicList.Add(tmpLogicObject);
									
									tmpEntity.gameObject.name = tmpLogicObject.name;
									tmpEntity.transform.position = tmpLogicObject.position;
									tmpEntity.transform.rotation = tmpLogicObject.rotation;
									tmpEntity.transform.parent = activeSectors[i].LOGIC.transform;
								}
							}
							DestroyImmediate (item.gameObject);
							break;
							
						// Hub-only exits to the other dungeons, each with its own default prefab
						// in Resources and its own logic type.
						case ePlaceholderType.exitToD2 :
							if (gameControl.dungeon.type == eLevelType.hub)
							{
								tmpLogicObject.position = item.transform.position;
								tmpLogicObject.rotation = item.transform.rotation;
								// check if user added a prefab when he placed this item
								if (item.prefab != null) 
								{
									tmpLogicObject.prefab = item.prefab;
								}
								else 
								{
									// defaultTrigger for an exit to next stage
									tmpLogicObject.prefab = Resources.Load<GameObject> ("models/trigger/exit/trigger_exitToD2");
								}
								GameObject tmpEntity = Instantiate (tmpLogicObject.prefab);
								tmpLogicObject.name = string.Format ("Trigger - {0}", tmpEntity.GetComponent<TriggerClass>().nameID);
								tmpLogicObject.type = eLogicObject.exitD2;
								tmpLogicObject.trigger = tmpEntity.GetComponent<TriggerClass>();
								tmpLogicObject.triggerTiles = new List<Vector2Int>();
								activeSectors[i].goLogicList.Add(tmpLogicObject);
								
								tmpEntity.gameObject.name = tmpLogicObject.name;
								tmpEntity.transform.position = tmpLogicObject.position;
								tmpEntity.transform.rotation = tmpLogicObject.rotation;
								tmpEntity.transform.parent = activeSectors[i].LOGIC.transform;
							}
							DestroyImmediate (item.gameObject);
							break;

						case ePlaceholderType.exitToD3:
							if (gameControl.dungeon.type == eLevelType.hub)
							{
								tmpLogicObject.position = item.transform.position;
								tmpLogicObject.rotation = item.transform.rotation;
								// check if user added a prefab when he placed this item
								if (item.prefab != null) 
								{
									tmpLogicObject.prefab = item.prefab;
								}
								else 
								{
									// defaultTrigger for an exit to next stage
									tmpLogicObject.prefab = Resources.Load<GameObject> ("models/trigger/exit/trigger_exitToD3");
								}
								GameObject tmpEntity = Instantiate (tmpLogicObject.prefab);
								tmpLogicObject.name = string.Format ("Trigger - {0}", tmpEntity.GetComponent<TriggerClass>().nameID);
								tmpLogicObject.type = eLogicObject.exitD3;
								tmpLogicObject.trigger = tmpEntity.GetComponent<TriggerClass>();
								tmpLogicObject.triggerTiles = new List<Vector2Int>();
								activeSectors[i].goLogicList.Add(tmpLogicObject);
								
								tmpEntity.gameObject.name = tmpLogicObject.name;
								tmpEntity.transform.position = tmpLogicObject.position;
								tmpEntity.transform.rotation = tmpLogicObject.rotation;
								tmpEntity.transform.parent = activeSectors[i].LOGIC.transform;
							}
							DestroyImmediate (item.gameObject);
							break;
							
						// Stash triggers exist only in the hub and always carry the fixed name
						// Stash.
						case ePlaceholderType.stash :
							if (gameControl.dungeon.type == eLevelType.hub)
							{
								tmpLogicObject.position = item.transform.position;
								tmpLogicObject.rotation = item.transform.rotation;
								// check if user added a prefab when he placed this item
								if (item.prefab != null) 
								{
									tmpLogicObject.prefab = item.prefab;
								}
								else 
								{
									// default trigger for the stash
									tmpLogicObject.prefab = Resources.Load<GameObject> ("models/trigger/chest/trigger_Stash");
								}
								GameObject tmpEntity = Instantiate (tmpLogicObject.prefab);
								tmpLogicObject.name = "Stash";
								tmpLogicObject.type = eLogicObject.stash;
								tmpLogicObject.trigger = tmpEntity.GetComponent<TriggerClass>();
								tmpLogicObject.triggerTiles = new List<Vector2Int>();
								activeSectors[i].goLogicList.Add(tmpLogicObject);
								
								tmpEntity.gameObject.name = tmpLogicObject.name;
								tmpEntity.transform.position = tmpLogicObject.position;
								tmpEntity.transform.rotation = tmpLogicObject.rotation;
								tmpEntity.transform.parent = activeSectors[i].LOGIC.transform;
							}
							DestroyImmediate(item.gameObject);
							break;
						
						// Arena spawn placeholders only record their tile into the five spawnPoint
						// slots; the placeholder object is left in place here.
						case ePlaceholderType.arenaSpawn_01 :
							gameControl.arenaControl.spawnPoint[0] = Pos2Tile(item.transform.position);
							break;
						
						case ePlaceholderType.arenaSpawn_02 :
							gameControl.arenaControl.spawnPoint[1] = Pos2Tile(item.transform.position);
							break;
						
						case ePlaceholderType.arenaSpawn_03 :
							gameControl.arenaControl.spawnPoint[2] = Pos2Tile(item.transform.position);
							break;
						
						case ePlaceholderType.arenaSpawn_04 :
							gameControl.arenaControl.spawnPoint[3] = Pos2Tile(item.transform.position);
							break;
						
						case ePlaceholderType.arenaSpawn_05 :
							gameControl.arenaControl.spawnPoint[4] = Pos2Tile(item.transform.position);
							break;
					}
				}

				if (listOfBreakables != null && listOfBreakables.Count > 0)
				{
					// create no breakable :: chance 6/6 = 1
					// create one breakable :: chance 1/6 = 0
					int chanceForTakingList = 0;
					if (gameControl.dungeon.maxBreakableCount == eCount.none)
					{
						chanceForTakingList = listOfBreakables.Count;
					}
					else if (gameControl.dungeon.maxBreakableCount == eCount.one)
					{
						chanceForTakingList = listOfBreakables.Count - 1;
					}
					else if(gameControl.dungeon.maxBreakableCount == eCount.all)
					{
						chanceForTakingList = 0;
					}
					else
					{
						// Any other setting removes (6 - value) / 5 of the list, truncated. For an
						// enum value that casts to 3 and 10 placeholders, 3 / 5 * 10 = 6 are
						// removed and 4 kept.
						chanceForTakingList = (int)((6 - (int) gameControl.dungeon.maxBreakableCount) / 5f * listOfBreakables.Count);
					}

					// Removed placeholders are picked at random and destroyed, and the list
					// shrinks each pass so the random index stays in range.
					for (int j = 0; j < chanceForTakingList; j++)
					{
						int randomIndex = Random.Range (0, listOfBreakables.Count);
						DestroyImmediate (listOfBreakables[randomIndex].gameObject);
						listOfBreakables.RemoveAt(randomIndex);
					}

					// create the rest of breakables
					for (int j = 0; j < listOfBreakables.Count; j++)
					{
						LogicObject tmpLogicObject = new LogicObject ();
						tmpLogicObject.position = listOfBreakables[j].transform.position;
						tmpLogicObject.rotation = listOfBreakables[j].transform.rotation;

						// check if user added a prefab when he placed this item
						if (listOfBreakables[j].prefab != null) 
						{
							tmpLogicObject.prefab = listOfBreakables[j].prefab;
						}
						else 
						{
							Debug.Log ("Breakable Placeholder " + listOfBreakables[j].type + " Prefab missing !");
						}
						GameObject tmpEntity = Instantiate (tmpLogicObject.prefab);
						tmpLogicObject.name = string.Format ("breakable({0:00}) - {1}", j, tmpEntity.GetComponent<TriggerClass>().nameID);
						tmpLogicObject.spawnLvl = gameControl.dungeon.spawnLvl;
						tmpLogicObject.type = eLogicObject.breakable;
						tmpLogicObject.trigger = tmpEntity.GetComponent<TriggerClass>();
						tmpLogicObject.triggerTiles = new List<Vector2Int>();
						activeSectors[i].goLogicList.Add(tmpLogicObject);
						
						tmpEntity.gameObject.name = tmpLogicObject.name;
						tmpEntity.transform.position = tmpLogicObject.position;
						tmpEntity.transform.rotation = tmpLogicObject.rotation;
						tmpEntity.transform.parent = activeSectors[i].LOGIC.transform;
						tmpEntity.GetComponent<TriggerClass>().spawnLvl = tmpLogicObject.spawnLvl;
						DestroyImmediate(listOfBreakables[j].gameObject);
					}
				}

				if (listOfRandomChests != null && listOfRandomChests.Count > 0)
				{
					// create no treasure :: chance 6/6 = 1
					// create one treasure :: chance 1/6 = 0
					int chanceForTakingList = 0;
					if (gameControl.dungeon.maxChestCount == eCount.none)
					{
						chanceForTakingList = listOfRandomChests.Count;
					}
					else if (gameControl.dungeon.maxChestCount == eCount.one)
					{
						chanceForTakingList = listOfRandomChests.Count - 1;
					}
					else if(gameControl.dungeon.maxChestCount == eCount.all)
					{
						chanceForTakingList = 0;
					}
					else
					{
						// Same thinning rule as breakables, driven by maxChestCount.
						chanceForTakingList = (int)((6 - (int) gameControl.dungeon.maxChestCount) / 5f * listOfRandomChests.Count);
					}

					for (int j = 0; j < chanceForTakingList; j++)
					{
						int randomIndex = Random.Range (0, listOfRandomChests.Count);
						DestroyImmediate (listOfRandomChests[randomIndex].gameObject);
						listOfRandomChests.RemoveAt(randomIndex);
					}

					// create the rest of treasures
					for (int j = 0; j < listOfRandomChests.Count; j++)
					{
						// Each kept random chest adds one to the stage's play-time estimate.
						gameControl.stats[gameControl.arcade.stageIndex].averagePlayTime++;
						LogicObject tmpLogicObject = new LogicObject ();
						tmpLogicObject.position = listOfRandomChests[j].transform.position;
						tmpLogicObject.rotation = listOfRandomChests[j].transform.rotation;

						// check if user added a prefab when he placed this item
						if (listOfRandomChests[j].prefab != null) 
						{
							tmpLogicObject.prefab = listOfRandomChests[j].prefab;
						}
						else 
						{
							// Without a prefab on the placeholder, one of the dungeon's
							// randomChest prefabs is chosen at random.
							tmpLogicObject.prefab = gameControl.dungeon.randomChest[Random.Range(0, gameControl.dungeon.randomChest.Length)];
						}
						GameObject tmpEntity = Instantiate (tmpLogicObject.prefab);
						tmpLogicObject.name = string.Format ("chestRandom({0:00}) - {1}", j, tmpEntity.GetComponent<TriggerClass>().nameID);
						tmpLogicObject.spawnLvl = gameControl.dungeon.spawnLvl;
						tmpLogicObject.type = eLogicObject.chestRandom;
						tmpLogicObject.trigger = tmpEntity.GetComponent<TriggerClass>();
						tmpLogicObject.triggerTiles = new List<Vector2Int>();
						activeSectors[i].goLogicList.Add(tmpLogicObject);
						
						tmpEntity.gameObject.name = tmpLogicObject.name;
						tmpEntity.transform.position = tmpLogicObject.position;
						tmpEntity.transform.rotation = tmpLogicObject.rotation;
						tmpEntity.transform.parent = activeSectors[i].LOGIC.transform;
						tmpEntity.GetComponent<TriggerClass>().spawnLvl = tmpLogicObject.spawnLvl;
						DestroyImmediate(listOfRandomChests[j].gameObject);
					}
				}
				
				// LOAD SHRINE & BECOME RID OF SPARE ONES
				if (listOfShrines != null && listOfShrines.Count > 0)
				{
					// A shrine appears when the percentage roll succeeds, and always in arena
					// mode.
					if (gameControl.dungeon.shrineChance /100f > Random.value || 
					    gameControl.gameSettings.arcadeMode == eArcadeMode.arena)
					{
						if (gameControl.gameSettings.arcadeMode != eArcadeMode.arena)
						{
							gameControl.stats[gameControl.arcade.stageIndex].averagePlayTime++;
							if (listOfShrines.Count > 1) 
							{
								// keep one shrine and destroy the rest of possibilities in level
								for (int j = 0, stop = listOfShrines.Count - 1; j < stop; j++)
								{
									int randomIndex = Random.Range (0, listOfShrines.Count);
									DestroyImmediate (listOfShrines[randomIndex].gameObject);
									listOfShrines.RemoveAt(randomIndex);
								}
							}
						}
						// create the rest of shrines aka one shrine
						for (int k = 0; k < listOfShrines.Count; k++)
						{
							LogicObject tmpLogicObject = new LogicObject ();
							tmpLogicObject.position = listOfShrines[k].transform.position;
							tmpLogicObject.rotation = listOfShrines[k].transform.rotation;

							// load prefabs corresponding to weight list from levelEditor inspector
							int totalWeight = 0;
							foreach (LevelEditor.strShrine shrine in gameControl.dungeon.shrineList)
							{
								totalWeight += shrine.weight;
							}
							int pickTotalRand = Random.Range (0, totalWeight+1);
							int actualWeight = 0;
							for (int j = 0; j < gameControl.dungeon.shrineList.Count; j++)
							{
								actualWeight += gameControl.dungeon.shrineList[j].weight;
								if (actualWeight >= pickTotalRand)
								{
									tmpLogicObject.prefab = setPrefabs[(int) gameControl.dungeon.setType].prefabShrine[(int) gameControl.dungeon.shrineList[j].type];
									// The chosen entry is removed from the dungeon's shrineList,
									// so a type is not picked again until the list is refilled.
									// When it runs empty, one random shrine type with weight 5 is
									// added.
									gameControl.dungeon.shrineList.RemoveAt(j);
									if (gameControl.dungeon.shrineList.Count == 0)
									{
										LevelEditor.strShrine randomShrine = new LevelEditor.strShrine();
										// The random type is an integer between 0 and the number
										// of eShrineType names, so it relies on the enum values
										// running from 0 upward without gaps.
										randomShrine.type = (eShrineType) Random.Range (0, Enum.GetNames(typeof(eShrineType)).Length);
										randomShrine.weight = 5;
										gameControl.dungeon.shrineList.Add(randomShrine);
									}
									break;
								}
							}

							GameObject tmpEntity = Instantiate (tmpLogicObject.prefab);
							tmpLogicObject.name = string.Format ("shrine - {0}", tmpEntity.GetComponent<TriggerClass>().shrineType);
							tmpLogicObject.spawnLvl = gameControl.dungeon.spawnLvl;
							tmpLogicObject.type = eLogicObject.shrine;
							tmpLogicObject.trigger = tmpEntity.GetComponent<TriggerClass>();
							tmpLogicObject.triggerTiles = new List<Vector2Int>();
							activeSectors[i].goLogicList.Add(tmpLogicObject);
							
							tmpEntity.gameObject.name = tmpLogicObject.name;
							tmpEntity.transform.position = tmpLogicObject.position;
							tmpEntity.transform.rotation = tmpLogicObject.rotation;
							tmpEntity.transform.parent = activeSectors[i].LOGIC.transform;
							tmpEntity.GetComponent<TriggerClass>().spawnLvl = tmpLogicObject.spawnLvl;
						}
					}

					// destroy rest
					foreach (Placeholder item in listOfShrines) {
						DestroyImmediate (item.gameObject);
					}
					listOfShrines.Clear();
				}

				// calculate treasurechance for deadEnds => single list
				// heavy chance
				if (gameControl.dungeon.treasureChance > 0 && 
				    activeSectors[i].type == eSectorTileType.deadEnd && activeSectors[i].sectorFunction != eSectorFunction.start && 
				    Random.value < gameControl.dungeon.treasureChance / 100f)
				{
					// The list accumulates across sectors, so only a placeholder inside the
					// current sector qualifies. The loop stops right after Remove because
					// continuing a foreach over a modified List throws.
					foreach (Placeholder item in listOfTreasureChests)
					{
						if (Pos2Sector (item.transform.position) == i)
						{
							gameControl.stats[gameControl.arcade.stageIndex].averagePlayTime++;
							LogicObject tmpLogicObject = new LogicObject ();
							tmpLogicObject.position = item.transform.position;
							tmpLogicObject.rotation = item.transform.rotation;

							// check if user added a prefab when he placed this item
							if (item.prefab != null) 
							{
								tmpLogicObject.prefab = item.prefab;
							}
							else 
							{
								tmpLogicObject.prefab = gameControl.dungeon.treasure;
							}
							GameObject tmpEntity = Instantiate (tmpLogicObject.prefab);
							tmpLogicObject.name = string.Format ("treasureDeadEnd({0:00}) - {1}", i, tmpEntity.GetComponent<TriggerClass>().nameID);
							// Dead-end treasure spawns 3 levels above the dungeon's spawn level.
							tmpLogicObject.spawnLvl = gameControl.dungeon.spawnLvl + 3;
							tmpLogicObject.trigger = tmpEntity.GetComponent<TriggerClass>();
							tmpLogicObject.type = eLogicObject.chestEnd;
							tmpLogicObject.triggerTiles = new List<Vector2Int>();
							activeSectors[i].goLogicList.Add(tmpLogicObject);
							
							tmpEntity.gameObject.name = tmpLogicObject.name;
							tmpEntity.transform.position = tmpLogicObject.position;
							tmpEntity.transform.rotation = tmpLogicObject.rotation;
							tmpEntity.transform.parent = activeSectors[i].LOGIC.transform;
							tmpEntity.GetComponent<TriggerClass>().spawnLvl = tmpLogicObject.spawnLvl;
							DestroyImmediate(item.gameObject);
							listOfTreasureChests.Remove(item);
							break;
						}
					}
				}
			}
		}

		// LOAD & DESTROY PLAYER SPAWNS
		if (listOfPlayerSpawns != null && listOfPlayerSpawns.Count > 0)
		{
			for (int i = 0; i < listOfPlayerSpawns.Count; i++)
			{
				LogicObject tmpLogicObject = new LogicObject ();
				tmpLogicObject.position = listOfPlayerSpawns[i].transform.position;
				tmpLogicObject.rotation = listOfPlayerSpawns[i].transform.rotation;
				// A spawn inside an exitToHub sector uses the PlayerSpawnFromHub prefab from
				// Resources instead of the placeholder's prefab.
				if (activeSectors[Pos2Sector(tmpLogicObject.position)].sectorFunction == eSectorFunction.exitToHub)
				{
					tmpLogicObject.prefab = Resources.Load<GameObject>("models/system/PlayerSpawnFromHub");
				}
				else
				{
					tmpLogicObject.prefab = listOfPlayerSpawns[i].prefab;
				}
				GameObject tmpEntity = Instantiate (tmpLogicObject.prefab);
				// The name is built from the prefab's SpawnClass type, so every player spawn
				// prefab needs that component.
				tmpLogicObject.name = string.Format ("SpawnPoint({0:00}) - {1}", i, tmpEntity.GetComponent<SpawnClass>().type.ToString());
				tmpLogicObject.type = eLogicObject.playerSpawn;
				tmpLogicObject.triggerTiles = new List<Vector2Int>();
				activeSectors[Pos2Sector(tmpLogicObject.position)].goLogicList.Add(tmpLogicObject);

				// add listener SpawnClass Item to container
				tmpEntity.gameObject.name = tmpLogicObject.name;
				tmpEntity.transform.position = tmpLogicObject.position;
				tmpEntity.transform.rotation = tmpLogicObject.rotation;
				tmpEntity.transform.parent = activeSectors[Pos2Sector(tmpEntity.transform.position)].LOGIC.transform;
			}
		}

		foreach (Placeholder item in listOfPlayerSpawns) {
			DestroyImmediate (item.gameObject);
		}
		
		// LOAD & DESTROY ENEMY SPAWNS
		if (listOfEnemySpawns != null && listOfEnemySpawns.Count > 0 && gameControl.dungeon.entities.Count > 0)
		{
			foreach (LevelClass.strEntities entity in gameControl.dungeon.entities)
			{
				// Compares enum values as integers: the entity type must be the member one below
				// bossBig.
				if ((int) entity.entity.type == ((int) eEntityType.bossBig - 1))
				{
					for (int i = 0; i < listOfEnemySpawns.Count; i++)
					{
						// Takes the first placeholder whose sector matches the entity's target
						// sector; a target of -1 matches none.
						if (Pos2Sector (listOfEnemySpawns[i].transform.position) == GetSectorindexFromSectorpos(entity.pos))
						{
							EnemySpawn _enemySpawn = new EnemySpawn();
							_enemySpawn.isEntity = true;
							_enemySpawn.entityID = entity.entity.uniqueID;
							_enemySpawn.monClass = entity.entity.monClass;
							_enemySpawn.quality = entity.entity.monClass.quality;
							// An entity spawn level of 0 means the dungeon's own spawn level is
							// used.
							if (entity.entity.spawnLvl == 0)
							{
								_enemySpawn.lvl = gameControl.dungeon.spawnLvl;
							}
							else
							{
								_enemySpawn.lvl = entity.entity.spawnLvl; 
							}
							_enemySpawn.life = 0;
							_enemySpawn.pos = Pos2Tile (listOfEnemySpawns[i].transform.position);
							_enemySpawn.nameID = entity.entity.nameID;
							activeSectors[Pos2Sector (listOfEnemySpawns[i].transform.position)].enemySpawn.Add(_enemySpawn);
							DestroyImmediate(listOfEnemySpawns[i].gameObject);
							// Removing the matched placeholder and breaking right away keeps the
							// loop index from skipping or running past the shortened list.
							listOfEnemySpawns.Remove(listOfEnemySpawns[i]);
							
							// Counts the boss in the stage statistics under its quality.
							gameControl.stats[gameControl.arcade.stageIndex].totalEnemies[(int) _enemySpawn.quality]++;
							break;
						}
					}
				}
			}
		}
		
		foreach (Placeholder item in listOfEnemySpawns) {
			DestroyImmediate (item.gameObject);
		}
		
		// Unique chests are matched to triggerChest entities using the placeholders left over from
		// the dead-end treasure pass.
		if (listOfTreasureChests != null && listOfTreasureChests.Count > 0 && gameControl.dungeon.entities.Count > 0)
		{
			foreach (LevelClass.strEntities entity in gameControl.dungeon.entities)
			{
				if (entity.entity.type == eEntityType.triggerChest)
				{
					for (int i = 0; i < listOfTreasureChests.Count; i++)
					{
						if (Pos2Sector (listOfTreasureChests[i].transform.position) == GetSectorindexFromSectorpos(entity.pos))
						{
							gameControl.stats[gameControl.arcade.stageIndex].averagePlayTime++;
							LogicObject tmpLogicObject = new LogicObject ();
							tmpLogicObject.position = listOfTreasureChests[i].transform.position;
							tmpLogicObject.rotation = listOfTreasureChests[i].transform.rotation;
							tmpLogicObject.prefab = entity.entity.triggerPrefab;
							GameObject tmpEntity = Instantiate (tmpLogicObject.prefab);
							// This +3 level is overwritten further down by the entity or dungeon
							// spawn level.
							tmpLogicObject.spawnLvl = gameControl.dungeon.spawnLvl + 3;
							TriggerClass _tmpTriggerClass = tmpEntity.GetComponent<TriggerClass>();
							_tmpTriggerClass.questLinked = entity.entity.questLinked;
							tmpLogicObject.name = string.Format ("Entity - treasure - {0}", _tmpTriggerClass.nameID);
							tmpEntity.gameObject.name = tmpLogicObject.name;
							tmpEntity.transform.position = tmpLogicObject.position;
							tmpEntity.transform.rotation = tmpLogicObject.rotation;
							tmpEntity.transform.parent = activeSectors[Pos2Sector (tmpLogicObject.position)].LOGIC.transform;
							
							_tmpTriggerClass.isEntity = true;
							_tmpTriggerClass.entityID = entity.entity.uniqueID;
							tmpLogicObject.isEntity = _tmpTriggerClass.isEntity;
							tmpLogicObject.entityID = _tmpTriggerClass.entityID;
							if (entity.entity.spawnLvl == 0)
							{
								_tmpTriggerClass.spawnLvl = gameControl.dungeon.spawnLvl;
							}
							else
							{
								_tmpTriggerClass.spawnLvl = entity.entity.spawnLvl; 
							}
							tmpLogicObject.spawnLvl = _tmpTriggerClass.spawnLvl;
							tmpLogicObject.type = eLogicObject.chestUnique;
							tmpLogicObject.trigger = tmpEntity.GetComponent<TriggerClass>();
							tmpLogicObject.triggerTiles = new List<Vector2Int>();
							activeSectors[Pos2Sector (tmpLogicObject.position)].goLogicList.Add(tmpLogicObject);
							
							DestroyImmediate(listOfTreasureChests[i].gameObject);
							listOfTreasureChests.Remove(listOfTreasureChests[i]);
							break;
						}
					}
				}
			}
		}
		
		foreach (Placeholder item in listOfTreasureChests) {
			DestroyImmediate (item.gameObject);
		}
		
		// LOAD & DESTROY TRIGGER
		if (listOfTriggers != null && listOfTriggers.Count > 0 && gameControl.dungeon.entities.Count > 0)
		{
			foreach (LevelClass.strEntities entity in gameControl.dungeon.entities)
			{
				if (entity.entity.type == eEntityType.triggerUnique)
				{
					for (int i = 0; i < listOfTriggers.Count; i++)
					{
						if (Pos2Sector (listOfTriggers[i].transform.position) == GetSectorindexFromSectorpos(entity.pos))
						{
							if (entity.entity.triggerUniqueID == listOfTriggers[i].triggerID)
							{
								// The trigger is configured first, and the LogicObject is then
								// filled from the configured instance so both hold the same
								// values.
								GameObject _trigger = Instantiate (entity.entity.triggerUniquePrefab);
								TriggerClass _tmpTriggerClass = _trigger.GetComponent<TriggerClass>();
								_tmpTriggerClass.questLinked = entity.entity.questLinked;
								_tmpTriggerClass.isEntity = true;
								_tmpTriggerClass.entityID = entity.entity.uniqueID;
								if (entity.entity.spawnLvl == 0)
								{
									_tmpTriggerClass.spawnLvl = gameControl.dungeon.spawnLvl;
								}
								else
								{
									_tmpTriggerClass.spawnLvl = entity.entity.spawnLvl; 
								}
								_trigger.gameObject.name = string.Format ("Entity - Trigger - {0}", _tmpTriggerClass.nameID);
								_trigger.transform.position = listOfTriggers[i].transform.position;
								_trigger.transform.rotation = listOfTriggers[i].transform.rotation;
								_trigger.transform.parent = activeSectors[Pos2Sector (_trigger.transform.position)].LOGIC.transform;

								LogicObject tmpLogicObject = new LogicObject ();
								tmpLogicObject.position = _trigger.transform.position;
								tmpLogicObject.rotation = _trigger.transform.rotation;
								tmpLogicObject.prefab = entity.entity.triggerUniquePrefab;
								tmpLogicObject.questLinked = _tmpTriggerClass.questLinked;
								tmpLogicObject.name = _trigger.gameObject.name;
								tmpLogicObject.isEntity = _tmpTriggerClass.isEntity;
								tmpLogicObject.entityID = _tmpTriggerClass.entityID;
								tmpLogicObject.spawnLvl = _tmpTriggerClass.spawnLvl;
								tmpLogicObject.type = eLogicObject.triggerUnique;
								tmpLogicObject.trigger = _trigger.GetComponent<TriggerClass>();
								tmpLogicObject.triggerTiles = new List<Vector2Int>();
								activeSectors[Pos2Sector (tmpLogicObject.position)].goLogicList.Add(tmpLogicObject);
								
								DestroyImmediate(listOfTriggers[i].gameObject);
								listOfTriggers.Remove(listOfTriggers[i]);
								break;
							}
						}
					}
				}
			}
		}
		
		foreach (Placeholder item in listOfTriggers) {
			DestroyImmediate (item.gameObject);
		}

		// At most one hellgate per dungeon: the chance roll must succeed and a hellgate target
		// level must be set, then one placeholder is chosen at random from the whole map.
		if (listOfHellgates != null && listOfHellgates.Count > 0 && gameControl.dungeon.hellgateChance /100f > Random.value && gameControl.dungeon.hellgateLevel != null)
		{
			// take one list for once and destroy the rest of Placeholders in level
			Placeholder placeholder = listOfHellgates[Random.Range(0, listOfHellgates.Count)];
			listOfHellgates.Remove(placeholder);

			LogicObject tmpLogicObject = new LogicObject ();
			tmpLogicObject.position = placeholder.transform.position;
			tmpLogicObject.rotation = placeholder.transform.rotation;
			
			// check if user added a prefab when he placed this item
			if (placeholder.prefab != null) 
			{
				tmpLogicObject.prefab = placeholder.prefab;
			}
			else 
			{
				Debug.Log ("Cannot find prefab for Hellgate in Placeholder: " + placeholder.name);
			}
			GameObject tmpEntity = Instantiate (tmpLogicObject.prefab);
			tmpLogicObject.name = string.Format ("Trigger - {0}", tmpEntity.GetComponent<TriggerClass>().nameID);
			tmpLogicObject.type = eLogicObject.hellgate;
			tmpLogicObject.trigger = tmpEntity.GetComponent<TriggerClass>();
			tmpLogicObject.triggerTiles = new List<Vector2Int>();
			activeSectors[Pos2Sector (tmpLogicObject.position)].goLogicList.Add(tmpLogicObject);
			
			tmpEntity.gameObject.name = tmpLogicObject.name;
			tmpEntity.transform.position = tmpLogicObject.position;
			tmpEntity.transform.rotation = tmpLogicObject.rotation;
			tmpEntity.transform.parent = activeSectors[Pos2Sector (tmpLogicObject.position)].LOGIC.transform;
		
			DestroyImmediate(placeholder.gameObject);
			gameControl.stats[gameControl.arcade.stageIndex].averagePlayTime++;
		}
		// destroy rest of hellgates
		foreach (Placeholder item in listOfHellgates) {
			DestroyImmediate (item.gameObject);
		}
		
		// A checkpoint is placed only when the dungeon has one, and only on placeholders inside
		// goal-function sectors.
		if (listOfCheckpoints != null && listOfCheckpoints.Count > 0 && gameControl.dungeon.hasCheckpoint)
		{
			List<Placeholder> goalList = new List<Placeholder>();
			// take one list for once and destroy the rest of Placeholders in level
			foreach (Placeholder item in listOfCheckpoints)
			{
				
				if (activeSectors[Pos2Sector(item.transform.position)].sectorFunction == eSectorFunction.goal)
				{
					goalList.Add(item);
				}
			}
			if (goalList.Count == 0)
			{
				Debug.Log("trouble finding enough CheckpointPlaceholders");
			}
			else
			{
				Placeholder placeholder = goalList [Random.Range (0, goalList.Count)];
				goalList.Clear();

				LogicObject tmpLogicObject = new LogicObject ();
				tmpLogicObject.position = placeholder.transform.position;
				tmpLogicObject.rotation = placeholder.transform.rotation;
				// The chosen position and rotation are stored on the dungeon itself as well as in
				// the logic object.
				gameControl.dungeon.checkpointPos = tmpLogicObject.position;
				gameControl.dungeon.checkpointRot = tmpLogicObject.rotation;
				
				// check if user added a prefab when he placed this item
				if (placeholder.prefab != null) 
				{
					tmpLogicObject.prefab = placeholder.prefab;
				}
				else 
				{
					tmpLogicObject.prefab = Resources.Load<GameObject> ("models/trigger/checkpoint/trigger_checkpoint");
				}
				GameObject tmpEntity = Instantiate (tmpLogicObject.prefab);

				// remove EnemySpawn collider layer for this entity, child colliders which uses layer based raycast
				foreach (Transform child in tmpEntity.transform.GetComponentsInChildren<Transform>())
				{
					if (child.gameObject.layer == LayerMask.NameToLayer("noEnemySpawn"))
					{
						DestroyImmediate(child.gameObject);
					}
				}
				
				tmpLogicObject.name = string.Format ("Trigger - {0}", tmpEntity.GetComponent<TriggerClass>().nameID);
				// Registered as portal type, which SaveDungeon includes in its used-state
				// tracking.
				tmpLogicObject.type = eLogicObject.portal;
				tmpLogicObject.trigger = tmpEntity.GetComponent<TriggerClass>();
				tmpLogicObject.triggerTiles = new List<Vector2Int>();
				activeSectors[Pos2Sector (tmpLogicObject.position)].goLogicList.Add(tmpLogicObject);

				tmpEntity.gameObject.name = tmpLogicObject.name;
				tmpEntity.transform.position = tmpLogicObject.position;
				tmpEntity.transform.rotation = tmpLogicObject.rotation;
				tmpEntity.transform.parent = activeSectors[Pos2Sector (tmpLogicObject.position)].LOGIC.transform;
			}
		}

		// destroy checkpoint placeholders
		foreach (Placeholder item in listOfCheckpoints) {
			DestroyImmediate (item.gameObject);
		}
	}

	public void CreateEnemySpawnNormal()
	{
		enemyCount = 0;
		// maxEnemyCount is a percentage of the base count per sector; 0 or below creates no normal
		// spawns.
		if (gameControl.dungeon.maxEnemyCount > 0) 
		{
			if (gameControl.dungeon.enemyGroup != null && gameControl.dungeon.enemyGroup.Length > 0)
			{
				// calculates the factors for each monsterClass possibility pro one room
				int totalEnemyWeight = 0;
				// Weights become fractions: weights 3 and 1 give 0.75 and 0.25. If all weights are
				// 0, every group gets an equal share.
				for (int i = 0; i < gameControl.dungeon.enemyGroup.Length; i++)
				{
					totalEnemyWeight += gameControl.dungeon.enemyGroup[i].weight;
				}
				for (int i = 0; i < gameControl.dungeon.enemyGroup.Length; i++)
				{
					if (totalEnemyWeight > 0)
					{
						gameControl.dungeon.enemyGroup[i].percent = (float) gameControl.dungeon.enemyGroup[i].weight / totalEnemyWeight;
					}
					else
					{
						gameControl.dungeon.enemyGroup[i].percent = 1f / gameControl.dungeon.enemyGroup.Length;
					}
				}
				
				int championCount = 0;
				int rareCount = 0;
				// calculate count of enemy in a normal sector
				int spawnEnemyPerRoomCount = 0;
				// This local shadows the field and is written back at the end, after all sectors.
				int enemyCount = 0;
				int possibleSpawnPoints = 0;	// needed for tileimport in prefab

				for (int sectorCount = 0; sectorCount < activeSectors.Length; sectorCount++) {
					// Only sectors with more than 100 empty tiles get normal enemies.
					if (activeSectors[sectorCount] != null && activeSectors[sectorCount].emptyTiles > 100) {

						// calc count of spawn possibilities for level prefab edit
						possibleSpawnPoints += activeSectors[sectorCount].emptyTiles / 35;

						// global normal spawn count in this normal sector; setting = 100% = maxEnemyCount
						spawnEnemyPerRoomCount = (int)((activeSectors[sectorCount].emptyTiles / 35f) * (gameControl.dungeon.maxEnemyCount / 100f));

						//	calc count per group
						int spawnRoomCountChamp = 0;
						int spawnRoomCountRare = 0;
						for (int enemyGroupnCount = 0; enemyGroupnCount < gameControl.dungeon.enemyGroup.Length; enemyGroupnCount++)
						{
							// Each group's share is truncated: 0.75 of 30 gives 22.
							int spawnMonsterPerRoom = (int) (gameControl.dungeon.enemyGroup [enemyGroupnCount].percent * spawnEnemyPerRoomCount);
							
							// option distance to goal : enemy type 
							if (gameControl.dungeon.enemyGroup[enemyGroupnCount].distanceToGoal == eSpawnDistance2Goal.far2Goal)
							{
								// Scales the share by the sector's G against maxG. With G 3 of 6,
								// a share of 22 becomes 11; near2Goal uses the complement instead.
								spawnMonsterPerRoom = (int) (((float) activeSectors[sectorCount].G / (float) activeSectors[sectorCount].maxG) * spawnMonsterPerRoom);
							}
							else if (gameControl.dungeon.enemyGroup[enemyGroupnCount].distanceToGoal == eSpawnDistance2Goal.near2Goal)
							{
								spawnMonsterPerRoom = (int) ((1 - (float) activeSectors[sectorCount].G / (float) activeSectors[sectorCount].maxG) * spawnMonsterPerRoom);
							}

							// category normal enemy spawnLvl
							// calc for each enemyGroup type of enemy in this normal sector
							float ghostLoop = 0;
							// The body runs at least once per group, so a group places at least
							// one enemy in a qualifying sector even when its share truncates to 0.
							do
							{
								List<Vector2Int> enemyGroupList = new List<Vector2Int>();
								int spawnTileIndex = Random.Range (0, activeSectors[sectorCount].spawnTiles.Count);
								Vector2Int spawnLocation = activeSectors[sectorCount].spawnTiles[spawnTileIndex];
								// The leader's tile is removed from the spawn list, so later
								// leaders never reuse it.
								activeSectors[sectorCount].spawnTiles.RemoveAt(spawnTileIndex);

								// spawn a group if monster can spawn groups
								enemyGroupList.Add(spawnLocation);
								ghostLoop++;
								// Integer Random.Range excludes its maximum, hence the +1 to
								// include maxGroup.
								int groupCount = Random.Range(gameControl.dungeon.enemyGroup[enemyGroupnCount].monsterClass.minGroup, 
								                              gameControl.dungeon.enemyGroup[enemyGroupnCount].monsterClass.maxGroup + 1);
								if (groupCount > 1 && ghostLoop < spawnMonsterPerRoom)
								{
									int groupLooper = 0;
									int tmpGroupCount = 1;
									do
									{
										// Followers are drawn from a window around the leader: x
										// from x - g to x + g - 1 and, because of the +1, y from y
										// - g + 1 to y + g.
										Vector2Int newGroupPos = new Vector2Int(
											Random.Range(spawnLocation.x - groupCount, spawnLocation.x + groupCount), 
											Random.Range (spawnLocation.y - groupCount, spawnLocation.y + groupCount) + 1);
										// A follower tile is accepted only if it is still in the
										// sector's spawn tile list.
										int tmplocation = FindVector2IntList (activeSectors[sectorCount].spawnTiles, newGroupPos);
										if (tmplocation >= 0)
										{
											enemyGroupList.Add(newGroupPos);
											tmpGroupCount++;
											ghostLoop++;
										}
										groupLooper++;
									} while ((tmpGroupCount < groupCount) // spawn required group count
										       && (groupLooper < groupCount * 20) // enough if cannot find random locations
									         && ghostLoop < spawnMonsterPerRoom);
								}
								// spawn monster or group
								if (enemyGroupList.Count > 0)
								{
									foreach (Vector2Int pos in enemyGroupList)
									{
										EnemySpawn _enemySpawn = new EnemySpawn ();
										_enemySpawn.monClass = gameControl.dungeon.enemyGroup [enemyGroupnCount].monsterClass;
										// The level rises with the distance to the sector's maxG:
										// spawn level 10, maxG 6, G 2 and maxEnemyLevelAdd 3 give
										// 10 + 4 / 6 * 3 = 12.
										_enemySpawn.lvl = (int) (gameControl.dungeon.spawnLvl +
																 (float) (activeSectors[sectorCount].maxG - activeSectors[sectorCount].G)
																 / (float) activeSectors[sectorCount].maxG * gameControl.dungeon.enemyGroup[enemyGroupnCount].maxEnemyLevelAdd);
										_enemySpawn.life = 0;
										_enemySpawn.pos = pos;
										_enemySpawn.quality = _enemySpawn.monClass.quality;
										string enemyTitle = string.Empty;
										// promotion to champion, limited per sector and per level
										if (Random.value < gameControl.dungeon.championChance / 100f && 
										    spawnRoomCountChamp < gameControl.dungeon.championMaxSector && 
										    championCount < gameControl.dungeon.championMax)
										{
											_enemySpawn.quality = eEnemyQualityType.champion;
											_enemySpawn.lvl += 2;
											enemyTitle = " <Champion>";
											spawnRoomCountChamp++;
											championCount++;
										}
										// promotion to rare, limited per sector and per level
										else if (Random.value < gameControl.dungeon.rareChance / 100f && 
										         spawnRoomCountRare < gameControl.dungeon.rareMaxSector && 
										         rareCount < gameControl.dungeon.rareMax)
										{
											_enemySpawn.quality = eEnemyQualityType.rare;
											_enemySpawn.lvl += 3;
											enemyTitle = " <Rare>";
											spawnRoomCountRare++;
											rareCount++;
										}

										// Names look like "enemy(007) - <monster name> lvl:12
										// <Champion>", numbered in spawn order across the whole
										// level.
										_enemySpawn.nameID = string.Format ("enemy({0:000}) - {1} lvl:{2:0}{3}", 
											enemyCount, _enemySpawn.monClass.NameID, _enemySpawn.lvl, enemyTitle);
										activeSectors [sectorCount].enemySpawn.Add (_enemySpawn);
										enemyCount++;

										gameControl.stats[gameControl.arcade.stageIndex].totalEnemies[(int) _enemySpawn.quality]++;
										// Adds to the play-time estimate by quality: 2 for normal,
										// 4 for champion, 6 for rare, 20 for unique.
										switch (_enemySpawn.quality)
										{
											case eEnemyQualityType.normal :
												gameControl.stats[gameControl.arcade.stageIndex].averagePlayTime += 2;
												break;
											
											case eEnemyQualityType.champion :
												gameControl.stats[gameControl.arcade.stageIndex].averagePlayTime += 4;
												break;

											case eEnemyQualityType.rare :
												gameControl.stats[gameControl.arcade.stageIndex].averagePlayTime += 6;
												break;
											
											case eEnemyQualityType.unique :
												gameControl.stats[gameControl.arcade.stageIndex].averagePlayTime += 20;
												break;
										}
									}
								}
							} while (ghostLoop < spawnMonsterPerRoom && activeSectors [sectorCount].spawnTiles.Count > 100);
						}
					}
				}
				
				this.enemyCount = enemyCount;
				// set asset value for editor only
				if (Application.isEditor)
				{
					LevelEditor levelEditor = Resources.Load<LevelEditor>(gameControl.dungeon.pathToLevelAsset);
					if (levelEditor != null)
					{
						levelEditor.maxSpawnPoints = possibleSpawnPoints;
					}
				}
			}
		}
	}
	
// ------- Helper -------
	// returns the index of a searched tile in a vector2-list
	private int FindVector2IntList(List<Vector2Int> searchList, Vector2Int searchPos)
	{
		// Linear search comparing both coordinates; -1 when the tile is absent.
		for (int i = 0; i < searchList.Count; i++)
		{
			Vector2Int tmpVector = searchList[i];
			if (tmpVector.x == searchPos.x && searchList[i].y == searchPos.y)
			{
				return i;
			}
		}
		return -1;
	}

	// get index of a sector indirect from sectorPos
	private int GetSectorindexFromSectorpos(eSectorPos pos)
	{
		// Turns an abstract sector position into a sector index, returning -1 when nothing
		// matches.
		int distance = 0;
		switch (pos)
		{
			case eSectorPos.atGoal :
				return GetSectorindexFromSectorfunc(eSectorFunction.goal);

			case eSectorPos.atStart :
				return GetSectorindexFromSectorfunc(eSectorFunction.start);

			case eSectorPos.close2Goal :
				// Starts at 30% of maxG and then cuts it by 0–30% (chance 0.33), 30–60% (about
				// 0.22) or 60–90% (the rest). With maxG 20 and a 50% cut, 6 becomes 3. Results of
				// 0 or below become 1.
				distance = (int)(maxG * 0.3f);
				if (Random.value < 0.33f)
				{
					distance -= (int)(distance * Random.Range(0f, 0.3f));
				}
				else if (Random.value < 0.33f)
				{
					distance -= (int)(distance * Random.Range(0.3f, 0.6f));
				}
				else
				{
					distance -= (int)(distance * Random.Range(0.6f, 0.9f));
				}
				if (distance <= 0)
				{
					distance = 1;
				}
				// GetSectorindexFromG needs an exact G match, so a picked distance no sector has
				// yields -1.
				return GetSectorindexFromG(distance);

			case eSectorPos.far2Goal :
				distance = (int)(maxG * 0.3f);
				if (Random.value < 0.33f)
				{
					distance -= (int)(distance * Random.Range(0f, 0.3f));
				}
				else if (Random.value < 0.33f)
				{
					distance -= (int)(distance * Random.Range(0.3f, 0.6f));
				}
				else
				{
					distance -= (int)(distance * Random.Range(0.6f, 0.9f));
				}
				// Mirrors the close pick from the other end: with maxG 20 and distance 3 it
				// becomes 17, and a result of maxG is pulled down to maxG - 1.
				distance = maxG - distance;
				if (distance >= maxG)
				{
					distance = maxG - 1;
				}
				return GetSectorindexFromG(distance);

			case eSectorPos.midRange :
				// A G value between 33% and 66% of maxG, truncated.
				distance = (int)(Random.Range(0.33f, 0.66f) * maxG);
				return GetSectorindexFromG(distance);

			case eSectorPos.entity1 :
				return GetSectorindexFromSectorfunc(eSectorFunction.entity1);
				
			case eSectorPos.entity2 :
				return GetSectorindexFromSectorfunc(eSectorFunction.entity2);
				
			case eSectorPos.entity3 :
				return GetSectorindexFromSectorfunc(eSectorFunction.entity3);
				
			case eSectorPos.entity4 :
				return GetSectorindexFromSectorfunc(eSectorFunction.entity4);

			case eSectorPos.special1 :
				return GetSectorindexFromSectorfunc(eSectorFunction.special1);
				
			case eSectorPos.special2 :
				return GetSectorindexFromSectorfunc(eSectorFunction.special2);
				
			case eSectorPos.special3 :
				return GetSectorindexFromSectorfunc(eSectorFunction.special3);
				
			case eSectorPos.special4 :
				return GetSectorindexFromSectorfunc(eSectorFunction.special4);

			// Shape-based positions return the first sector of that type in index order.
			case eSectorPos.on180 :
				return GetSectorindexFromType(eSectorTileType.two180);

			case eSectorPos.on4 :
				return GetSectorindexFromType(eSectorTileType.four);

			case eSectorPos.on90 :
				return GetSectorindexFromType(eSectorTileType.two90);

			case eSectorPos.onDeadEnd :
				return GetSectorindexFromType(eSectorTileType.deadEnd);

			case eSectorPos.onT :
				return GetSectorindexFromType(eSectorTileType.three);
			
			case eSectorPos.random :
				return GetSectorindexRandom();
				
			// Any position not listed has no sector.
			default :
				return -1;
		}
	}

	private int GetSectorindexRandom(bool withStart = false)
	{
		// Collects every non-empty sector, leaving out the start sector unless withStart is set,
		// and picks one at random; -1 if none qualifies.
		List<int> tmpList = new List<int>();
		for (int i = 0; i < activeSectors.Length; i++)
		{
			if (activeSectors[i] != null)
			{
				if (activeSectors[i].sectorFunction == eSectorFunction.start)
				{
					if (withStart)
					{
						tmpList.Add(i);
					}
				}
				else
				{
					tmpList.Add(i);
				}
			}
		}
		if (tmpList.Count > 0)
		{
			return tmpList[Random.Range(0, tmpList.Count)];
		}
		return -1;
	}
	
	private int GetSectorindexFromType(eSectorTileType type)
	{
		// First match in index order, so the same sector wins every time; -1 when no sector has
		// the type.
		for (int i = 0; i < activeSectors.Length; i++)
		{
			if (activeSectors[i] != null && activeSectors[i].type == type)
			{
				return i;
			}
		}
		return -1;
	}

	private int GetSectorindexFromG(int G)
	{
		// Exact G match, first in index order; -1 when no sector has that G.
		for (int i = 0; i < activeSectors.Length; i++)
		{
			if (activeSectors[i] != null && activeSectors[i].G == G)
			{
				return i;
			}
		}
		return -1;
	}
	
	private int GetSectorindexFromSectorfunc(eSectorFunction func)
	{
		// First sector with the function in index order; -1 when no sector has it.
		for (int i = 0; i < activeSectors.Length; i++)
		{
			if (activeSectors[i] != null && activeSectors[i].sectorFunction == func)
			{
				return i;
			}
		}
		return -1;
	}

	public void CreateTriggerActions()
	{
		// FindObjectsOfType only returns triggers on active objects, so triggers in sectors hidden
		// at the time are not handled.
		TriggerClass[] trigger = FindObjectsOfType<TriggerClass>();
		if (trigger.Length > 0)
		{
			for (int i = 0; i < trigger.Length; i++)
			{
				// A spawn level of 0 is replaced with the dungeon's spawn level.
				if (trigger[i].spawnLvl == 0)
				{
					trigger[i].spawnLvl = gameControl.dungeon.spawnLvl;
				}
				// Applies the same current/finished quest rule as LoadDungeon: current triggers
				// are activated, open quests leave the trigger inactive, and finished ones are
				// left alone.
				if (trigger[i].questLinked != null && trigger[i].questLinked.Length > 0)
				{
					bool isCurrentQuest = false;
					bool isFinishedQuest = false;
					foreach (QuestClass quest in questControl.questList[(int) eQuestDisplay.logShow])
					{
						if (quest.questID == trigger[i].questLinked)
						{
							isCurrentQuest = true;
						}
					}
					if (!isCurrentQuest)
					{
						foreach (QuestClass quest in questControl.questList[(int) eQuestDisplay.logHide])
						{
							if (quest.questID == trigger[i].questLinked)
							{
								isFinishedQuest = true;
							}
						}
					}
					if (!isFinishedQuest)
					{
						foreach (string quest in questControl.questIDList)
						{
							if (quest == trigger[i].questLinked)
							{
								isCurrentQuest = true;
							}
						}
					}
					if (isCurrentQuest)
					{
						triggerControl.SwitchTriggerComponent(eTriggerFunction.activatedState, trigger[i]);
					}
					else if (!isFinishedQuest)
					{
						triggerControl.SwitchTriggerComponent(eTriggerFunction.inactive, trigger[i]);
					}
				}
			}
		}
	}

	public void CreateTiles()
	{
		// The first ray uses layers 8, 9 and 14, and the layer of whatever it hits decides floor,
		// wall or obstacle. Layers 16 and 19 are tested with separate rays.
		int maskEmptyCol = (1 << 8) + (1 << 9) + (1 << 14);
		int maskTriggerCol = (1 << 16);
		int maskEnemyCol = (1 << 19);

		int layerMaskFloor = LayerMask.NameToLayer("FloorCol");
		int layerMaskWall = LayerMask.NameToLayer("WallCol");
		int layerMaskObstacle = LayerMask.NameToLayer("ObstacleCol");

		RaycastHit hit;
		// Rays start 10 units up and reach 15 units down, so only geometry between heights 10 and
		// -5 is seen.
		Vector3 pos = new Vector3 (0, 10, 0);	// y value is ground height check
		float maxdistance = 15;
		Vector3 goal = Vector3.down;
		// Every tile gets a TileClass first, so tiles in empty sector cells exist too but keep
		// their defaults.
		activeTileMap = new TileClass[mapRange.x, mapRange.y];
		// Initialize
		for (int i = 0; i < mapRange.x; i++) {
			for (int j = 0; j < mapRange.y; j++) {
				activeTileMap [i, j] = new TileClass ();
			}
		}

		for (int i = 0; i < mapRange.x; i++) {
			for (int j = 0; j < mapRange.y; j++) {
				// Calc tile coords into corresponding sector => which sectorIndex is occupied by this tile
				int sectorIndex = i / 64 + (j / 64) * (mapRange.x / 64);
				SectorTile tmpSector = activeSectors [sectorIndex];
				if (tmpSector != null) {
					TileClass tmpTile = activeTileMap [i, j];
					tmpTile.sector = sectorIndex;
					// Tile (3, 5) is probed at its centre (1.75, 10, 2.75).
					pos.x = i * 0.5f + 0.25f;
					pos.z = j * 0.5f + 0.25f;
					// tile is within a sector and mark sector position for tilemap
					if (Physics.Raycast (pos, goal, out hit, maxdistance, maskEmptyCol)) {
						GameObject col = hit.collider.gameObject;
						if (col.layer == layerMaskFloor)	{
							tmpTile.type = eTileType.empty; // tile is empty
							// checks for Triggers
							if (Physics.Raycast (pos, goal, out hit, maxdistance, maskTriggerCol)) {
								tmpTile.trigger = hit.collider.GetComponentInParent<TriggerClass> ();
								DebugVisTiles (new Vector2Int (i, j), eDebugTile.trigger);
								tmpTile.trigger.tiles.Add (new Vector2Int (i, j));
								// noteTriggerTile on list for spawn blocking
								for (int triggerCount = 0; triggerCount < tmpSector.goLogicList.Count; triggerCount++)
								{
									if (tmpSector.goLogicList[triggerCount].trigger == tmpTile.trigger)
									{
										tmpSector.goLogicList[triggerCount].triggerTiles.Add(new Vector2Int (i, j));
									}
								}
							} else if (Physics.Raycast (pos, goal, out hit, maxdistance, maskEnemyCol)) {
								// ignore noEnemyCol are already empty or trigger
							} else {
								// collect possibly spawn tiles
								tmpSector.emptyTiles++;
								tmpSector.spawnTiles.Add (new Vector2Int (i, j));
							}
						} else if (col.layer == layerMaskWall)	{
							tmpTile.type = eTileType.wall; // tile is wall
							DebugVisTiles (new Vector2Int (i, j), eDebugTile.wall);
						} else if (col.layer == layerMaskObstacle)		{
							tmpTile.type = eTileType.obstacle; // tile is obstacle
							DebugVisTiles (new Vector2Int (i, j), eDebugTile.obstacle);
						}
					// tile is outside of sectors
					} else {
						// No hit inside a sector marks the tile as none, which
						// TileOutOrWallBlocked treats as blocked.
						tmpTile.type = eTileType.none;	// tile is unknown
						DebugVisTiles (new Vector2Int (i, j), eDebugTile.none);
					}

					// A separate layer 21 ray sets the minimap marker: first from the sector's
					// function, then overridden by the type of a trigger found above the hit.
					if (Physics.Raycast (pos, goal, out hit, maxdistance, 1 << 21)) {
						switch (tmpSector.sectorFunction)
						{
							case eSectorFunction.start :
								tmpTile.minimapType = eMinimapType.entry;
								break;
							case eSectorFunction.goal :
								tmpTile.minimapType = eMinimapType.exit;
								break;
							case eSectorFunction.exitToHub :
								tmpTile.minimapType = eMinimapType.exitHub;
								break;
							default:
								break;
						}
						TriggerClass tmpTrigger = hit.collider.GetComponentInParent<TriggerClass>();
						if (tmpTrigger != null)
						{
							switch (tmpTrigger.type)
							{
								case eTriggerType.hellgate :
									tmpTile.minimapType = eMinimapType.hellgate;
									break;
								case eTriggerType.checkpoint :
									tmpTile.minimapType = eMinimapType.checkpoint;
									break;
								case eTriggerType.shrine :
									tmpTile.minimapType = eMinimapType.shrine;
									break;
								case eTriggerType.trigger :
									tmpTile.minimapType = eMinimapType.quest;
									break;
							}
						}
					}
				}
			}
		}
	}

	private void DebugVisTiles(Vector2Int pos, eDebugTile type)
	{
		// Debug cubes are made only when gameControl.debugTiles is set.
		if (gameControl.debugTiles)
		{
			if (activeSectors[activeTileMap[pos.x, pos.y].sector] != null)
			{
				// Generate a cube marking the tile type
				GameObject tileDebug = GameObject.CreatePrimitive(PrimitiveType.Cube);
				tileDebug.GetComponent<Renderer>().material = debugMat[(int) type];
				tileDebug.name = type.ToString();
				if (type == eDebugTile.wall)
				{
					// Walls get a tall cube 3 units high; other markers are half-unit cubes.
					tileDebug.transform.localScale = new Vector3(0.5f, 3, 0.5f);

				}
				else
				{
					tileDebug.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
				}
				Vector3 location = Tile2Pos(new Vector2Int(pos.x, pos.y), true);
				tileDebug.transform.position = location;
				// Parented under the sector's VIS object so they hide with the sector.
				tileDebug.transform.parent = activeSectors[activeTileMap[pos.x, pos.y].sector].VIS.transform;
			}
		}
	}

	public void CreateSectorHub()
	{
		// Init
		sectorRange = new Vector2Int(1, 1);
		activeSectors = new SectorTile[1];
		// ... get sectorTile to add hub
		activeSectors [0] = new SectorTile ();
		activeSectors [0].enemy = new List<Enemy_Control>();
		activeSectors [0].enemySpawn = new List<EnemySpawn>();
		activeSectors [0].type = eSectorTileType.deadEnd;
		activeSectors [0].G = 1;
		activeSectors [0].maxG = 1;
		activeSectors [0].H = 1;
		activeSectors [0].maxH = 1;
		// Add PVS data of local sector and connected sectors
		activeSectors [0].PVS = new List<int> ();
		activeSectors [0].PVS.Add (0);
		
		GameObject sectorROOT = new GameObject ("HUB");
		sectorROOT.transform.position = new Vector3 (0, 0, 0);
		activeSectors [0].ROOT = sectorROOT;
		
		GameObject sectorVIS = new GameObject ("VIS");
		sectorVIS.transform.position = new Vector3 (0, 0, 0);
		sectorVIS.transform.parent = sectorROOT.transform;
		activeSectors [0].VIS = sectorVIS;
		
		GameObject sectorLOGIC = new GameObject ("LOGIC");
		sectorLOGIC.transform.position = new Vector3 (0, 0, 0);
		sectorLOGIC.transform.parent = sectorROOT.transform;
		activeSectors [0].LOGIC = sectorLOGIC;
		
		// The hub geometry comes from the dungeon's pathToHub in Resources, which is also stored
		// as the sector path for saving.
		GameObject sectorPrefab = (GameObject) Instantiate (Resources.Load(gameControl.dungeon.pathToHub));
		sectorPrefab.transform.position = new Vector3 (0, 0, 0);
		sectorPrefab.transform.parent = sectorVIS.transform;
		
		activeSectors [0].spawnTiles = new List<Vector2Int>();
		activeSectors [0].emptyTiles = 0;
		
		activeSectors [0].sectorName = sectorROOT.name;
		activeSectors [0].sectorPath = gameControl.dungeon.pathToHub;
		activeSectors [0].sectorPosition = sectorPrefab.transform.position;
		activeSectors [0].sectorRotation = sectorPrefab.transform.rotation;

		activeSectors [0].goLogicList = new List<LogicObject>();
		activeSectors [0].goEnemyList = new List<EnemyObject>();
		activeSectors [0].goVisPrefabList = new List<VisObject>();
		// One sector means a 64 by 64 tile map for CreateTiles.
		this.mapRange = new Vector2Int (64, 64);
		sectorCount = 1;
	}
	
	public void CreateArena(eLevelType type)
	{
		// Init
		sectorRange = new Vector2Int(1, 1);
		activeSectors = new SectorTile[1];
		// ... get sectorTile to add arena
		activeSectors [0] = new SectorTile ();
		activeSectors [0].enemy = new List<Enemy_Control>();
		activeSectors [0].enemySpawn = new List<EnemySpawn>();
		activeSectors [0].type = eSectorTileType.deadEnd;
		activeSectors [0].G = 1;
		activeSectors [0].maxG = 1;
		activeSectors [0].H = 1;
		activeSectors [0].maxH = 1;
		// Add PVS data of local sector and connected sectors
		activeSectors [0].PVS = new List<int> ();
		activeSectors [0].PVS.Add (0);
		
		GameObject sectorROOT = new GameObject ("Arena");
		// Built like the hub but from pathToLevelAsset; only the root name differs when the level
		// type is hub.
		if (type == eLevelType.hub)
		{
			sectorROOT.name = "ArenaHUB";
		}
		sectorROOT.transform.position = new Vector3 (0, 0, 0);
		activeSectors [0].ROOT = sectorROOT;
		
		GameObject sectorVIS = new GameObject ("VIS");
		sectorVIS.transform.position = new Vector3 (0, 0, 0);
		sectorVIS.transform.parent = sectorROOT.transform;
		activeSectors [0].VIS = sectorVIS;
		
		GameObject sectorLOGIC = new GameObject ("LOGIC");
		sectorLOGIC.transform.position = new Vector3 (0, 0, 0);
		sectorLOGIC.transform.parent = sectorROOT.transform;
		activeSectors [0].LOGIC = sectorLOGIC;
		
		GameObject sectorPrefab = (GameObject) Instantiate (Resources.Load(gameControl.dungeon.pathToLevelAsset));
		sectorPrefab.transform.position = new Vector3 (0, 0, 0);
		sectorPrefab.transform.parent = sectorVIS.transform;
		
		activeSectors [0].spawnTiles = new List<Vector2Int>();
		activeSectors [0].emptyTiles = 0;
		
		activeSectors [0].sectorName = sectorROOT.name;
		activeSectors [0].sectorPath = gameControl.dungeon.pathToLevelAsset;
		activeSectors [0].sectorPosition = sectorPrefab.transform.position;
		activeSectors [0].sectorRotation = sectorPrefab.transform.rotation;

		activeSectors [0].goLogicList = new List<LogicObject>();
		activeSectors [0].goEnemyList = new List<EnemyObject>();
		activeSectors [0].goVisPrefabList = new List<VisObject>();
		this.mapRange = new Vector2Int (64, 64);
		sectorCount = 1;
	}

	public List<Vector2Int> MakePath (Vector3 a, Vector3 b, int maxDepth)
	{
		// Grid search with straight-line shortcuts. Nodes are taken from the open list lowest F
		// first; before the neighbours are expanded, a line-of-sight probe may jump ahead. The
		// result lists tiles from the one after the start up to the goal, or null.
		depth = 0;
		Vector2Int startTile = Pos2Tile (a);
		Vector2Int goalTile = Pos2Tile (b);

		NodeClass tNode = new NodeClass ();
		tNode.pos = startTile;
		tNode.posPar = startTile;

		closedList.Clear ();
		openList.Clear ();
		openList.Add (tNode);


		while (depth < maxDepth && openList.Count > 0) {
			depth++;
			// After sorting, element 0 is taken as the next node to expand.
			sortNodeF (openList);
			tNode = new NodeClass ();
			tNode = openList [0];
			openList.RemoveAt (0);
			closedList.Add (tNode);
			// if we cannot walk in a straight line
			helpTile = checkTileLoS (tNode.pos, goalTile);
			if (helpTile != tNode.pos) {
				NodeClass newNeighbour = new NodeClass ();
				newNeighbour.pos = helpTile;
				// we are at the goaltile and finished!
				if (newNeighbour.pos == goalTile) {
					newNeighbour.posPar = tNode.pos;
					closedList.Add (newNeighbour);
					// leave while loop
					break;
				}

				// goalTile must be oppen list for this
				// search node in closedList
				if (findNodeInList (closedList, newNeighbour.pos) < 0) {
					newNeighbour.pos = helpTile;
					newNeighbour.posPar = tNode.pos;
					// G = G + Euclidean
					newNeighbour.G = tNode.G + Vector2Int.Distance (helpTile, tNode.pos);
					// H = heuristic
					newNeighbour.H = Vector2Int.Distance (newNeighbour.pos, goalTile);
					newNeighbour.F = newNeighbour.G + newNeighbour.H;
					// insert in closedlist
					closedList.Add (newNeighbour);
					tNode = newNeighbour;
					depth++;
				}
			}
			// for every neighbour
			foreach (Vector2Int dir in checkDir) {
				neighbourNode = new NodeClass ();
				neighbourNode.pos = new Vector2Int (tNode.pos.x + dir.x, tNode.pos.y + dir.y);
				// if neighbour is not empty, we can test the next one, we don't need to go further
				if (!TileIsEmpty (neighbourNode.pos)) {
					continue;
				}
				// if neighbour is goal, end this loop
				if (neighbourNode.pos == goalTile && activeTileMap[neighbourNode.pos.x, neighbourNode.pos.y].entity != eTileEntity.enemy) {
					goalTile = tNode.pos;
					openList.Clear ();
					break;
				}

				if (neighbourNode.pos == goalTile && activeTileMap[neighbourNode.pos.x, neighbourNode.pos.y].entity != eTileEntity.player) {
					goalTile = tNode.pos;
					openList.Clear ();
					break;
				}

				// check if on neighbour is accessable and not done
				if (activeTileMap [neighbourNode.pos.x, neighbourNode.pos.y].type != eTileType.empty) {
					continue;
				}
				if (findNodeInList (closedList, neighbourNode.pos) >= 0) {
					continue;
				}

				// create new nodestats
				neighbourNode.posPar = tNode.pos;
				// G = G + 1
				neighbourNode.G = tNode.G + 1.0f;
				// H = heuristic
				neighbourNode.H = Vector2Int.Distance (neighbourNode.pos, goalTile);
				// F = H + G
				neighbourNode.F = neighbourNode.G + neighbourNode.H;
// check of node in node list
int pointer = findNodeInList (openList, neighbourNode.pos);
// if no new node added, update values
if (pointer >= 0) {
	// A node already open is only updated when the new route gives a lower F.
	if (openList [pointer].F > neighbourNode.F) {
		openList [pointer].posPar = neighbourNode.posPar;
		openList [pointer].G = neighbourNode.G;
		openList [pointer].H = neighbourNode.H;
		openList [pointer].F = neighbourNode.F;
	}
	// else simply add node to list
} else {
	openList.Add (neighbourNode);
}

				// found goal
				if (neighbourNode.pos == goalTile) {
					closedList.Add (neighbourNode);
					openList.Clear ();
					break;
				}
			}
		}
		// no path found
		if (closedList.Count < 2) {
			return null;
		}


		// If the goal was never reached, the closed node with the lowest F is used, but only when
		// it is closer to the goal than the start was; otherwise there is no path.
		pointer = findNodeInList (closedList, goalTile);
		if (pointer < 0) {
			sortNodeF (closedList);
			if (Vector2Int.Distance (closedList [0].pos, goalTile) < Vector2Int.Distance (startTile, goalTile)) {
				pointer = 0;
			} else {
				return null;
			}
		}
		path2 = new List<Vector2Int>();
		// Walks parent links back until a node whose parent is the start, so the start tile itself
		// is not in the result.
		while (pointer >= 0) {
			path2.Add (closedList [pointer].pos);
			if (closedList [pointer].posPar == startTile) {
				break;
			}
			pointer = findNodeInList (closedList, closedList [pointer].posPar);
		}
		path2.Reverse ();

		// Drops a middle waypoint whenever the line from one point to the point two ahead is
		// clear: for A, B, C with a clear line from A to C, B is removed.
		for (int j = 0; j < path2.Count; ++j) {
			while (j < path2.Count - 2 && (checkTileLoS (path2 [j], path2 [j + 2]) == path2 [j + 2])) {
				path2.RemoveAt (j + 1);
			}
		}
		return path2;
	}

	public static Vector2Int Pos2Tile (Vector3 pos)
	{
		// Each tile is half a unit and the coordinates are truncated: (10.3, y, 5.1) gives tile
		// (20, 10).
		return new Vector2Int ((int)(pos.x / 0.5f), (int)(pos.z / 0.5f));
	}

	public int Pos2Sector (Vector3 pos)
	{
		// Each sector is 32 world units wide. With sectorRange.x 3, position (40, y, 70) gives 1 +
		// 2 * 3 = 7.
		return (int)(pos.x / 32f) + (int)(pos.z / 32f) * sectorRange.x ;
	}

	public static Vector3 Tile2Pos (Vector2Int pos, bool checkHeight = false)
	{
		// Returns the tile centre: tile (20, 10) becomes (10.25, 0, 5.25), with the ground height
		// added if requested.
		Vector3 tmpVector = new Vector3 (pos.x / 2f + 0.25f, 0, pos.y / 2f + 0.25f);
		if (checkHeight) {
			tmpVector.y = GetHeight(tmpVector);
		}
		return tmpVector;
	}
	
	public static Vector3 UpdatePosHeight(Vector3 pos)
	{
		pos.y = GetHeight(pos);
		return pos;
	}

	public static float GetHeight (Vector3 pos)
	{
		// Linecasts from 10 units above to 10 units below on layer 8 and returns the hit height,
		// or the input height when nothing is hit.
		if (Physics.Linecast(pos + colGoal, pos - colGoal, out colHit, maskFloorCol))
		{
			return colHit.point.y;
		}
		return pos.y;
	}

	public static float GetHeightCheck (Vector3 pos)
	{
		if (Physics.Linecast(pos + colGoal, pos - colGoal, out colHit, maskFloorCol))
		{
			return colHit.point.y;
		}
		// Same probe, but a miss returns -100, so callers can tell there is no floor.
		return -100;
	}

	private int findNodeInList (List<NodeClass> nodeList, Vector2Int pos)
	{
		// Linear search by tile position; -1 when absent.
		if (nodeList.Count > 0) {
			for (int i = 0; i < nodeList.Count; i++) {
				if (nodeList [i].pos == pos) {
					return i;
				}
			}
		}
		return -1;
	}


	// incremental algorithm to find hits within a tile
	// maybe wrong results at corners
	public Vector2Int checkTileLoS (Vector2Int start, Vector2Int goal)
	{
		// Steps along the longer axis one tile at a time. From (0, 0) to (4, 2) it visits (1, 0),
		// (2, 1), (3, 1) and (4, 2), truncating fractions. If start equals goal the loop does not
		// run and the goal is returned.
		float stepMax = Mathf.Max (Mathf.Abs (goal.x - start.x), Mathf.Abs (goal.y - start.y));
		float smoothX = (goal.x - start.x) / stepMax;
		float smoothY = (goal.y - start.y) / stepMax;
		// check step by step, witch Smoothing
		int idx = 0;
		for (int i = 1; i <= stepMax; i++) {
			// is it a movable tile?
			if (activeTileMap [(int)(start.x + smoothX * i), (int)(start.y + smoothY * i)].type != eTileType.empty) {
				// Returns the tile one step before the first non-empty tile, which is the start
				// itself when the first step is blocked.
				idx = i - 1;
				return new Vector2Int ((int)(start.x + smoothX * idx), (int)(start.y + smoothY * idx));
			} 
		}
		return goal;
	}

	// mini Line Break is needed for sector check
	// from tile start to the last (distance) tiles towards goal
	public Vector2Int checkLinearTileDistance (Vector2Int start, Vector2Int goal, int distance = 100)
	{
		// Walks a fixed number of steps in the goal's direction and may pass the goal. From (10,
		// 10) toward (12, 10) with distance 5 it tests (11, 10) to (15, 10).
		float stepMax = Mathf.Max (Mathf.Abs (goal.x - start.x), Mathf.Abs (goal.y - start.y));
		float smoothX = (goal.x - start.x) / stepMax;
		float smoothY = (goal.y - start.y) / stepMax;
		// check step by step, witch Smoothing
		Vector2Int goalTile = goal;
		Vector2Int returnTile = start;
		for (int i = 1; i <= distance; i++) {
			goalTile = new Vector2Int ((int)(start.x + smoothX * i), (int)(start.y + smoothY * i));
			// is it a movable tile?
			if (!TileIsValidSpawn(goalTile))
			{
				// Stops at the last tile that is a valid spawn; if all steps are valid, the tile
				// at the final step is returned.
				return returnTile;
			}		
			returnTile = goalTile;
		}
		return goalTile;
	}

	// should be done after changing sectors, sets parent object active and inactive to reduce shown objects
	public void UpdateSectorOcclusion (int newSector, int oldSector)
	{
		// sets newSector and all PVS sectors active
		for (int i = 0; i < activeSectors [newSector].PVS.Count; i++) {
			// Only sectors in the new PVS that were not in the old PVS are activated; sectors in
			// both are already active. With old {4, 3, 5} and new {5, 4, 6}, only 6 is activated.
			bool doThisPVS = false;
			// prüfe ob der PVS bereits gesetzt war
			for (int j = 0; j < activeSectors [oldSector].PVS.Count; j++) {
				if (activeSectors [newSector].PVS [i] == activeSectors [oldSector].PVS [j]) {
					doThisPVS = true;
				}
			}
			if (!doThisPVS) {
				activeSectors [activeSectors [newSector].PVS [i]].ROOT.SetActive (true);
			}
		}

		// sets oldecSector and all PVS sectors inactive
		for (int i = 0; i < activeSectors [oldSector].PVS.Count; i++) {
			// In that example only sector 3 is deactivated, and its enemies are taken off the
			// active enemy list.
			bool doThisPVS = false;
			// prüfe ob der PVS bereits gesetzt war
			for (int j = 0; j < activeSectors [newSector].PVS.Count; j++) {
				if (activeSectors [oldSector].PVS [i] == activeSectors [newSector].PVS [j]) {
					doThisPVS = true;
				}
			}
			if (!doThisPVS) {
				activeSectors [activeSectors [oldSector].PVS [i]].ROOT.SetActive (false);
				foreach (Enemy_Control enemy in activeSectors [activeSectors [oldSector].PVS [i]].enemy)
				{
					spawnControl.RemoveFromEnemyList(eEnemyList.active, enemy);
				}
			}
		}		

	}

	// has position seed within tilemap
	public bool TileOnGrid (Vector2Int pos)
	{
		// The outer ring of tiles counts as off-grid: on a 64-wide map only x from 1 to 62 pass.
		if (pos.x > 0 && pos.x < mapRange.x - 1 && pos.y > 0 && pos.y < mapRange.y - 1) {
			return true;
		}
		return false;
	}

	// pos on Grid ? && empty / wall
	public bool TileOutOrWallBlocked (Vector2Int pos)
	{
		// Off-grid, wall and none tiles block; obstacles do not.
		if (!TileOnGrid (pos)) {
			return true;
		}
		if (activeTileMap [pos.x, pos.y].type == eTileType.wall || activeTileMap [pos.x, pos.y].type == eTileType.none) {
			return true;
		}
		return false;
	}

	// pos on Grid ? && empty
	public bool TileIsEmpty (Vector2Int pos)
	{
		if (!TileOnGrid (pos)) {
			return false;
		}
		// Only tiles of type empty pass, whatever entity is on them.
		if (activeTileMap [pos.x, pos.y].type == eTileType.empty) {
			return true;
		}
		return false;
	}
	
	// pos on Grid ? && empty && parameter entity
	public bool TileHasEntity (Vector2Int pos, eTileEntity entity)
	{
		if (!TileOnGrid (pos)) {
			return false;
		}
		if (activeTileMap [pos.x, pos.y].type == eTileType.empty && activeTileMap [pos.x, pos.y].entity == entity) {
			return true;
		}
		return false;
	}

	// pos on Grid ? && trigger not yet activated
	public TriggerClass TileHasUntouchedTrigger (Vector2Int pos)
	{
		// Returns the tile's trigger only while it has not been activated; otherwise null.
		if (!TileOnGrid (pos)) {
			return null;
		}
		TriggerClass trigger = activeTileMap[pos.x, pos.y].trigger;
		if (trigger != null && !trigger.activated)
		{
			return trigger;
		}
		return null;
	}
	
	// pos on Grid ? && another enemy on tile
	public bool TileIsNotThisEnemy (Vector2Int pos, Enemy_Control checkEnemy)
	{
		if (!TileOnGrid (pos)) {
			return false;
		}
		// True only when an enemy other than the given one stands on the tile.
		if ((activeTileMap [pos.x, pos.y].entity == eTileEntity.enemy) && activeTileMap [pos.x, pos.y].enemy != checkEnemy) {
			return true;
		}
		return false;
	}

	// pos on Grid ? && empty && no entity
	public bool TileIsValidSpawn (Vector2Int pos)
	{
		if (!TileOnGrid (pos)) {
			return false;
		}
		// A spawn tile must be empty and have no entity.
		if (activeTileMap [pos.x, pos.y].type == eTileType.empty) {
			if (activeTileMap [pos.x, pos.y].entity == eTileEntity.none) {
				return true;
			}
		}
		return false;
	}
	
	// pos on Grid ? && empty || obstacle && enemy || none
	public bool TileIsValidHoverSpawn (Vector2Int pos)
	{
		if (!TileOnGrid (pos)) {
			return false;
		}
		// && binds tighter than ||, so this reads as (no enemy and empty) or obstacle: obstacle
		// tiles pass whatever entity is on them.
		if (activeTileMap [pos.x, pos.y].entity != eTileEntity.enemy &&
		    activeTileMap [pos.x, pos.y].type == eTileType.empty || 
		    activeTileMap [pos.x, pos.y].type == eTileType.obstacle) {
			return true;
		}
		return false;
	}


	// random spawntile within open radius 
	public Vector2Int GetEmptyTile (Vector2Int centerPos, float range)
	{
		Vector2Int loc = new Vector2Int ();
		// Makes up to range squared random tries. With range 3 that is 9 tries with offsets from
		// -3 to 3, truncated toward zero. If no try is valid, the last tried tile is still
		// returned; when range squared is 0, no try is made and (0, 0) is returned.
		for (int i = 0; i < (range * range); i++) {
			loc = new Vector2Int (
				centerPos.x + (int) Random.Range (-range, range),
				centerPos.y + (int) Random.Range (-range, range));
			if (TileIsValidSpawn (loc)) {
				break;
			}
		}
		return loc;
	}

	public void sortNodeF (List<NodeClass> nodeList)
	{
		System.Comparison<NodeClass> comparison = new System.Comparison<NodeClass> (NodeClass.CompareNodeF);
		// Sorts in place with NodeClass.CompareNodeF; MakePath relies on this order to read the
		// best node from index 0.
		nodeList.Sort (comparison);
	}

}
