/*
 * Runs the game's projectiles from pooled objects. A `Stack<MissileClass>` per `eMissFX` value
 * feeds four active lists: straight player shots, slow special shots that check tiles for enemies,
 * stretched chain-lightning beams, and enemy shots. `Update` moves every list each frame and
 * returns finished missiles to their pool. It also launches queued player shots and applies
 * delayed splinter damage. `Initialize` must run before `Update` or any launch, since it creates
 * the queue, the splinter list and the pools; `CleanUp` empties everything and replaces the
 * container that all missile bodies are parented under.
 */
using UnityEngine;
using System.Collections.Generic;

public class missileControl : MonoBehaviour{

	/*missile*/
	[System.Serializable]
	public struct structMissile {
		public eMissFX type;
		public GameObject body;
		public float hitRadius;
		public GameObject hitFxParticle;
		public AudioClip[] hitFxAudioclip;
		[TooltipAttribute("startSound")]
		public AudioClip[] sfxAudioclip;
	}
	/// <summary>
	/// Per-kind prefab, hit-effect and sound settings, indexed by `(int)eMissFX`.
	/// </summary>
	public structMissile[] missile;
	/// <summary>
	/// One pool per entry of `missile`, grown one object at a time by `EnlargeMissileStack` when a
	/// launch finds it empty.
	/// </summary>
	public Stack<MissileClass>[] missileStack;
	/// <summary>
	/// Straight player shots that fly until `traveled` reaches `impactDistance`.
	/// </summary>
	public List<MissileClass> missilesPlayer = new List<MissileClass>();
	/// <summary>
	/// Count of each kind currently in `missilesPlayer`, sized by the number of enum names. It goes
	/// up only when a missile is added to `missilesPlayer` and down only in
	/// `ReturnFromMissilesPlayer`, and it caps ice shards at 15.
	/// </summary>
	int[] missilesActive = new int[System.Enum.GetNames(typeof(eMissFX)).Length];
	public List<MissileClass> missilesEnemy = new List<MissileClass>();
	/// <summary>
	/// Sparks and frost spheres, which find enemies by checking tiles along their path.
	/// </summary>
	public List<MissileClass> specialPlayer = new List<MissileClass>();
	/// <summary>
	/// Chain-lightning beams that stay for `staticDuration` instead of flying.
	/// </summary>
	public List<MissileClass> staticPlayer = new List<MissileClass>();

	/// <summary>
	/// The launch arguments of one queued player shot, stored so `Update` can call
	/// `LaunchMissilePlayer` later with the same values.
	/// </summary>
	struct structLaunchMissile{
		public Vector3 startPos;
		public Quaternion rotation;
		public float pierceChance;
		public UserAttack newUserAttack;
		public eMissFX missFX;
		public Enemy_Control targetEnemy;
		public int staticTargets;
		public Enemy_Control startEnemy;
		public List<Enemy_Control> staticEnemyList;
		public float forceDamage;
		public eDamageType forceDamageType;
		public float forceSpeed;
	}
	/// <summary>
	/// FIFO queue filled by `InitLaunchMissilePlayer` and drained by `Update`.
	/// </summary>
	List<structLaunchMissile> missilesToLaunch;

	Dungeon_Control dungeonControl;
	/// <summary>
	/// Not looked up in `Initialize`, so it must be assigned before any player missile hits.
	/// </summary>
	public Player_Control playerControl;
	Game_Control gameControl;
	Spawn_Control spawnControl;
	/*Splinter*/
	public AudioSource thisAudio;
	public AudioClip[] sfxSplinter;
	
	/// <summary>
	/// A pending blunt hit: `Update` applies `damage` to `enemy` once `Time.time` passes
	/// `startTime`.
	/// </summary>
	public struct strSplinter{
		public float startTime;
		public Enemy_Control enemy;
		public float damage;
	}
	public List<strSplinter> splinterList;
	/*missile pool*/
	GameObject missilesGO;
	/*Timer*/
	private Vector2Int misTilePos;
	private Vector2 misPos;
	Vector2Int checkPos;
	private Vector2Int deltaPos;
	private List<Vector2Int> addPos;
	/// <summary>
	/// Mask with only layer 11 set, used to find the next enemy in front of a player shot;
	/// `maskFullCol` has only layer 9, used to test line of sight between chain targets.
	/// </summary>
	LayerMask maskEnemyCol = ((1 << 11));
	LayerMask maskFullCol = ((1 << 9));
	private float traveled;
	Camera gameCam;
	Vector3 posStart, posEnd;
	float scale, staticDeltaTime;
	RaycastHit colHit = new RaycastHit();
	/// <summary>
	/// Height offset added to launch, beam and chain positions.
	/// </summary>
	Vector3 addHeight = new Vector3(0,0.7f,0);
	

	
	/// <summary>
	/// Empties every pool and list and resets the active counts. The container is then destroyed,
	/// which destroys every missile body parented to it, so no cleared list may still hold one.
	/// Requires `Initialize` to have run.
	/// </summary>
	public void CleanUp(){
		for(int i=0; i<missileStack.Length; i++){
			missileStack[i].Clear();
		}
		splinterList.Clear();
		missilesPlayer.Clear();
		missilesEnemy.Clear();
		specialPlayer.Clear();
		staticPlayer.Clear();
		System.Array.Clear(missilesActive, 0, missilesActive.Length);
		GameObject.DestroyImmediate(missilesGO);
		missilesGO = new GameObject("Missiles");
		missilesToLaunch.Clear();
	}

	/// <summary>
	/// Finds the other controllers, creates the container, the shared hit-sound source and one
	/// empty pool per `missile` entry.
	/// </summary>
	public void Initialize() {
		missilesToLaunch = new List<structLaunchMissile>();
		addPos = new List<Vector2Int>();
		
		dungeonControl = InstanceFinder.Find<Dungeon_Control>();
		gameControl 	= InstanceFinder.Find<Game_Control>();
		spawnControl 	= InstanceFinder.Find<Spawn_Control>();
		gameCam = gameControl.gameCam.GetComponent<Camera>();
		
		missilesGO = new GameObject("Missiles");
		
		thisAudio = gameObject.AddComponent<AudioSource>();
		gameControl.SetupAudioSource(thisAudio, eAudioMixerType.Action, true, false); //Init PlayerAttack_Audio AudioSource

		splinterList = new List<strSplinter>();
		// Pools are created per configured entry, so a `missFX` value beyond `missile.Length` has
		// no pool.
		missileStack = new Stack<MissileClass>[missile.Length];
		for(int i=0; i<missile.Length; i++){
			missileStack[i] = new Stack<MissileClass>();
		}
	}
	
	/// <summary>
	/// Per frame, in this order: launch queued shots, apply due splinters, move and resolve
	/// straight shots, special shots, beams, then enemy shots.
	/// </summary>
	void Update() {
		// Launches at most two queued shots per frame, always taking the oldest.
		for(int i=0;i<Mathf.Min(2, missilesToLaunch.Count);i++){
			if(missilesToLaunch.Count>0){
				LaunchMissilePlayer(
					missilesToLaunch[0].startPos, missilesToLaunch[0].rotation, missilesToLaunch[0].pierceChance, missilesToLaunch[0].newUserAttack, 
					missilesToLaunch[0].missFX, missilesToLaunch[0].targetEnemy, missilesToLaunch[0].staticTargets, missilesToLaunch[0].startEnemy,
					missilesToLaunch[0].staticEnemyList, missilesToLaunch[0].forceDamage, missilesToLaunch[0].forceDamageType, missilesToLaunch[0].forceSpeed
				);
				missilesToLaunch.RemoveAt(0);
			}
		}
		
		if(splinterList.Count>0){
			// Walks backwards so `RemoveAt` does not skip entries. Entries whose enemy is gone or
			// dead are dropped without damage; the splinter sound is played from this object moved
			// onto the enemy.
			for(int i=splinterList.Count-1; i>=0; i--){
				if(splinterList[i].enemy!=null&&splinterList[i].enemy.AI.isAlive){
					if(Time.time>splinterList[i].startTime){
						this.transform.position = splinterList[i].enemy.transform.position;
						thisAudio.clip = sfxSplinter[Random.Range(0, sfxSplinter.Length)];
						thisAudio.Play();
						splinterList[i].enemy.ApplyDamageToLife(new DamageClass(eDamageType.blunt, splinterList[i].damage, 0,0,0), true);
						splinterList.RemoveAt(i);
					}
				}else{
					splinterList.RemoveAt(i);
				}
			}
		}

		//player missile
		if(missilesPlayer.Count>0){
			// Backward loops here and below let the `Return…` methods remove the current missile
			// without shifting unvisited ones.
			for(int i=missilesPlayer.Count-1;i>=0;i--){
				traveled = missilesPlayer[i].speed*Time.deltaTime;
				missilesPlayer[i].body.transform.Translate(Vector3.forward * traveled);
				missilesPlayer[i].traveled += traveled;
				// Impact point reached: `impactDistance` was set by the forward linecast at launch
				// or after the last pierce.
				if(missilesPlayer[i].traveled>=missilesPlayer[i].impactDistance){
					MissileClass missile = missilesPlayer[i];
					// Rolls the attack's tile-effect chance (given in percent) and spreads effects
					// on empty tiles in a circle around the impact tile.
					if(missile.userAttack!=null && missile.userAttack.tileEffectAtTarget!=null && Random.value < missile.userAttack.tileEffectAtTarget.chance/100f) {
						TileEffect_Control tileEffect = InstanceFinder.Find<TileEffect_Control>();
						Vector2Int center = Dungeon_Control.Pos2Tile(missile.body.transform.position);
						// The cast applies before the multiplication, so `rangeT` is even. For
						// example, `spawnRange` 1.7 gives (int)1.7 = 1, times 2 = 2.
						int rangeT = (int)missile.userAttack.tileEffectAtTarget.spawnRange*2;
						float lifetime = 6;
						var type = missile.userAttack.tileEffectAtTarget.type;
						float damage = missile.userAttack.tileEffectAtTarget.damage;

						for(int x = center.x - rangeT; x <= center.x + rangeT; x++){
							for(int y = center.y - rangeT; y <= center.y + rangeT; y++){
								// Strict circle test. With `rangeT` 2, tiles with squared distance
								// below 4 qualify, which is the 3×3 block around the centre ((1,1)
								// gives 2; (2,0) gives 4 and is excluded).
								bool insideCircle = ( y-center.y)*( y-center.y)+( x-center.x)*( x-center.x) < (rangeT*rangeT);
								bool hasChance = false;
								if(insideCircle && dungeonControl.TileIsEmpty(new Vector2Int(x,y))){
									hasChance = true;
									// Every qualifying empty tile is still passed to
									// `AddTileEffect`, but for radii above 1 roughly a quarter get
									// `hasChance` false.
									if(rangeT>1){ if(Random.value>0.75f){hasChance = false;} }
									else{ if(x==center.x && y==center.y){hasChance = false;} }
									tileEffect.AddTileEffect(new Vector2Int(x,y), type, damage, lifetime, hasChance);
								}
							}
						}
					}

					// Damage only lands if the target found by the linecast still exists and is
					// alive; otherwise the missile just returns with its hit effect.
					if(missilesPlayer[i].goalPosEnemy != null && missilesPlayer[i].goalPosEnemy.AI.isAlive){

						float damageDist = 0;
						// Forced damage falls off with the last leg's length. Distance 3 gives 7/7
						// = 1; distance 6.5 gives 0.5; 20 gives a negative value, clamped to 0.5.
						// With no forced damage the factor stays 0, so the forced part is 0.
						if(missile.forceDamage>0){
							damageDist = Mathf.Clamp((10-missilesPlayer[i].impactDistance)/7, 0.5f, 1f);
						}
						
						playerControl.HitEnemy(missilesPlayer[i].goalPosEnemy, missile.userAttack, missile.forceDamage*damageDist, missile.forceDamageType);
						
						// Uses the higher of the player's third attack slot's splinter chance and
						// the attack's own, both in percent.
						float splinterChance = playerControl.attack[2].splinterChance/100;
						if(missile.userAttack != null){
							if(missile.userAttack.splinterChance/100 > splinterChance){
								splinterChance = missile.userAttack.splinterChance/100; //Set new chance
							}
						}
						if(Random.value < splinterChance){
							if(missile.userAttack == null){
								playerControl.SplinterDamage(missile.goalPosEnemy);
							}else{
								playerControl.SplinterDamage(missile.goalPosEnemy, missile.userAttack.splinterDamage, missile.userAttack.splinterCount);
							}
							// A splinter ends the missile. The `break` ends this frame's pass, so
							// missiles at lower indices move on the next frame.
							ReturnFromMissilesPlayer(missile); break;
						}
						
						// On a pierce the missile keeps flying. It plays the hit effect, restarts
						// a child particle tagged `pierceFX` when the pierce came from the base
						// chance, and casts 20 units ahead again for the next target.
						if(Random.value < missile.pierceChance){ //Missile should skip through enemy and search for new one behind him
							ParticleSystem pierce = missile.body.transform.GetComponentInChildren<ParticleSystem>();
							if(pierce != null && pierce.transform.tag == "pierceFX"){
								if(missile.userAttack != null && missile.userAttack.pierceChance == 0){
									pierce.Stop(); 
									pierce.Play();
								}
							}
							PlayHitFX(missile);
							
							// Without a new enemy in range, the missile flies the full 20 units
							// with no target and is then returned by the null-target branch.
							Vector3 lineEndPos = missile.body.transform.position + missile.body.transform.forward*20f;
							if(Physics.Linecast(missile.body.transform.position, lineEndPos, out colHit, maskEnemyCol)){
								missile.goalPosEnemy = colHit.transform.GetComponent<Enemy_Control>();
								missile.impactDistance = Vector3.Distance(colHit.point, missile.body.transform.position);
								missile.traveled=0;
							}else{
								missile.goalPosEnemy = null;
								missile.impactDistance = 20;
								missile.traveled=0;
							}
						}else{
							ReturnFromMissilesPlayer(missile); break; //each enemy can only be hitted once
						}
					}else{
						ReturnFromMissilesPlayer(missile); break;
					}	
				}
				// Leaving the camera rect or entering a blocked tile is checked only when the tile
				// changes; these returns skip the hit effect.
				misTilePos = Dungeon_Control.Pos2Tile(missilesPlayer[i].body.transform.position);
				if(misTilePos != missilesPlayer[i].oldTilePos){
					missilesPlayer[i].oldTilePos = misTilePos;
					Vector3 viewportPos = gameCam.WorldToViewportPoint(missilesPlayer[i].body.transform.position);
					if(!gameControl.rectMissiles.Contains(viewportPos) || dungeonControl.TileOutOrWallBlocked(misTilePos)){
						ReturnFromMissilesPlayer(missilesPlayer[i], false);
					}
				}
			}
		}

		//special player missile
		if(specialPlayer.Count>0){
			for(int i=specialPlayer.Count-1;i>=0;i--){
				MissileClass missile = specialPlayer[i];
				missile.body.transform.Translate(Vector3.forward * missile.speed * Time.deltaTime);
				misPos = new Vector2(missile.body.transform.position.x, missile.body.transform.position.z);
				misTilePos = Dungeon_Control.Pos2Tile(missile.body.transform.position);
				// Besides tile changes, this also runs whenever the missile has moved less than
				// 0.1 units since the last check. In that case `deltaPos` is (0,0), which takes
				// the first branch below.
				if(misTilePos != missile.oldTilePos || Vector2.Distance(misPos, missile.oldPos)<0.1f){ 
					deltaPos = misTilePos-missile.oldTilePos;
					missile.oldTilePos = misTilePos;
					missile.oldPos = misPos;
					if(missile.randomRotation!=0){
						missile.body.transform.Rotate(0, Random.Range(-missile.randomRotation, missile.randomRotation), 0);
					}

					Vector3 viewportPos = gameCam.WorldToViewportPoint(missile.body.transform.position);
					if(!gameControl.rectMissiles.Contains(viewportPos) || dungeonControl.TileOutOrWallBlocked(misTilePos)){
						ReturnFromSpecialPlayer(missile);
					}else{
						// Tiles to scan are the current tile plus two neighbours. Straight
						// movement adds the two tiles beside the path: moving (1,0) adds (0,-1)
						// and (0,1). Diagonal movement adds the two tiles it cut across: moving
						// (1,1) adds (1,0) and (0,1).
						addPos.Clear();
						addPos.Add(new Vector2Int(0,0));
						//Normal direction
						if(deltaPos.x==0) 	{ addPos.Add(new Vector2Int(-1,0)); addPos.Add(new Vector2Int(1,0)); }
						else if(deltaPos.y==0) 	{ addPos.Add(new Vector2Int(0,-1)); addPos.Add(new Vector2Int(0,1)); }

						//Diagonal Hit
						else {
							addPos.Add(new Vector2Int(deltaPos.x, 0));
							addPos.Add(new Vector2Int(0, deltaPos.y)); 
						}
						
						// Hits at most one enemy per check because of the `break` below, and never
						// the same enemy twice, thanks to `alreadyHitEnemy`.
						for(int j=0;j<addPos.Count; j++){
							checkPos = misTilePos+addPos[j];
							if(dungeonControl.TileHasEntity(checkPos, eTileEntity.enemy)){
								Enemy_Control enemy = dungeonControl.activeTileMap[checkPos.x, checkPos.y].enemy;
								if(enemy.AI.isActive && enemy.AI.isAlive && !missile.alreadyHitEnemy.Contains(enemy)){
									missile.alreadyHitEnemy.Add(enemy);
									playerControl.HitEnemy(enemy, missile.userAttack, 0, eDamageType.bleeding); 
									
									if(missile.userAttack!=null && missile.userAttack.multiShotImpactCount>0){
										// Spawns a ring of ice shards around the hit enemy.
										// `360/addAngle` is integer division, so 4 shards give
										// 90-degree steps. `randAngle` is scaled by the same step,
										// so with `randAngle` 2.5 the shards point at 225°, 315°,
										// 45° and 135°.
										int addAngle = missile.userAttack.multiShotImpactCount;
										Vector3 misPos = enemy.transform.position;
										Vector3 misDir = Vector3.zero;
										float randAngle = Random.Range(1, 60); //random angle each time
										for(int m=0; m<addAngle; m++){
											misDir.x = Mathf.Cos(((360/addAngle)*(m+randAngle))*Mathf.Deg2Rad);
											misDir.z = Mathf.Sin(((360/addAngle)*(m+randAngle))*Mathf.Deg2Rad);
											// The cap of 15 uses the active count, so shards still
											// waiting in the launch queue are not counted.
											if(missilesActive[(int)eMissFX.iceShard]<15){
												InitLaunchMissilePlayer(misPos, Quaternion.LookRotation(misDir, Vector3.up) , 0, null, eMissFX.iceShard, null, 0, null, null, 
													missile.userAttack.multiShotImpactDamage, missile.userAttack.multiShotImpactDamageType, missile.userAttack.multiShotImpactSpeed*Random.Range(0.8f, 1.4f));
											}else{ break; }
										}
									}
									
									// Passing the pierce roll keeps the missile flying with a hit
									// effect; failing it returns the missile to its pool.
									if(Random.value <= missile.pierceChance){
										PlayHitFX(missile);
									}else{
										ReturnFromSpecialPlayer(missile);
									}
									break;
								}
							}
						}
					}
				}
			}	
		}

		//static missile
		if(staticPlayer.Count>0){
			for(int i=staticPlayer.Count-1;i>=0;i--){
				// Default beam length when there is no target; the shown branch only changes the
				// scale when a goal enemy exists.
				scale = 15;
				if(staticPlayer[i].startPosEnemy == null){
					posStart = playerControl.transform.position;
				}else{
					posStart = staticPlayer[i].startPosEnemy.transform.position;
				}
				posStart += addHeight;

				// Stretches the beam along z from the start to the goal and flattens y, so the z
				// scale equals the beam's length; `PlayHitFX` relies on this.
				if(staticPlayer[i].goalPosEnemy != null){
					posEnd = staticPlayer[i].goalPosEnemy.transform.position + addHeight;
					scale = Vector3.Distance(posStart, posEnd);
					staticPlayer[i].body.transform.localScale = new Vector3(1,0,scale);
					staticPlayer[i].body.transform.rotation = Quaternion.LookRotation((posEnd-posStart).normalized);
				}
				staticPlayer[i].body.transform.position = posStart;
				
				// Time since the beam was launched, compared with its random 0.35–0.4 s duration.
				staticDeltaTime = Time.time - staticPlayer[i].staticStartTime;


				// Once per beam (`nextChecked`), at a third of its duration, the chain jumps on.
				if(!staticPlayer[i].nextChecked && staticDeltaTime>=staticPlayer[i].staticDuration/3){
					staticPlayer[i].nextChecked = true;
					
					// Takes the first remaining enemy, decrements the target count and queues a
					// new beam from this goal to it. The same list object is passed on, and the
					// next beam adds its elements to its own list.
					if(staticPlayer[i].staticTargets>0 && staticPlayer[i].goalPosEnemy != null && staticPlayer[i].staticEnemies.Count>0 && staticPlayer[i].staticEnemies[0]!=null){
						Vector3 misPos = staticPlayer[i].goalPosEnemy.transform.position + addHeight;
						Enemy_Control enemy = staticPlayer[i].staticEnemies[0];
						Vector3 misDir = (enemy.transform.position + addHeight - misPos).normalized;
						staticPlayer[i].staticEnemies.RemoveAt(0);
						staticPlayer[i].staticTargets--;
						InitLaunchMissilePlayer(misPos, Quaternion.LookRotation(misDir, Vector3.up), 0, staticPlayer[i].userAttack, staticPlayer[i].fx, enemy, staticPlayer[i].staticTargets, staticPlayer[i].goalPosEnemy, staticPlayer[i].staticEnemies);
					}
				}
				// At full duration the goal takes the hit if still active and alive, then the beam
				// returns. The `break` ends this frame's pass over the remaining beams.
				if(staticDeltaTime>=staticPlayer[i].staticDuration){
					Enemy_Control enemy = staticPlayer[i].goalPosEnemy;
					if(enemy!=null && enemy.AI.isActive && enemy.AI.isAlive){
						playerControl.HitEnemy(enemy, staticPlayer[i].userAttack, 0, eDamageType.bleeding);
					}
					ReturnFromStaticPlayer(staticPlayer[i]);
					break;
				}
				
			}	
		}

//Enemy missiles
		if(missilesEnemy.Count>0){
			for(int i=missilesEnemy.Count-1;i>=0;i--){
				// Enemy shots are only tested when they enter a new tile. They have no camera
				// check and vanish once their shooter reference is null.
				missilesEnemy[i].body.transform.Translate(Vector3.forward * missilesEnemy[i].speed * Time.deltaTime);
				misTilePos = Dungeon_Control.Pos2Tile(missilesEnemy[i].body.transform.position);
				if(misTilePos != missilesEnemy[i].oldTilePos){
					missilesEnemy[i].oldTilePos = misTilePos;
					if(dungeonControl.TileOutOrWallBlocked(misTilePos) || missilesEnemy[i].startPosEnemy==null){
						ReturnFromMissilesEnemy(missilesEnemy[i]);
					}else{
						// Distances are measured on the XZ plane. The bait distance stays 1000
						// unless bait is active, so it cannot trigger a hit then.
						float distPlayerPos = Vector2.Distance(new Vector2(missilesEnemy[i].body.transform.position.x, missilesEnemy[i].body.transform.position.z), 
							new Vector2(playerControl.transform.position.x, playerControl.transform.position.z));
						float distBaitPos = 1000;
						if(dungeonControl.bait.active){
							distBaitPos = Vector3.Distance(
							new Vector2(missilesEnemy[i].body.transform.position.x, missilesEnemy[i].body.transform.position.z), 
							new Vector2(dungeonControl.bait.pos.x, dungeonControl.bait.pos.z));
						}
						// The player is checked before the bait. A hit is reported to the shooting
						// enemy through `MakeDamage`, with `true` meaning the bait was hit.
						if(distPlayerPos < missilesEnemy[i].hitRadius){
							if(missilesEnemy[i].startPosEnemy != null){
								missilesEnemy[i].startPosEnemy.MakeDamage(false);
							}
							ReturnFromMissilesEnemy(missilesEnemy[i]);
						}else if(distBaitPos < missilesEnemy[i].hitRadius){
							if(missilesEnemy[i].startPosEnemy != null){
								missilesEnemy[i].startPosEnemy.MakeDamage(true);
							}
							ReturnFromMissilesEnemy(missilesEnemy[i]);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Only stores the arguments; the shot is created by `Update` in a later frame, at most two per
	/// frame in queue order.
	/// </summary>
	public void InitLaunchMissilePlayer(Vector3 startPos, Quaternion rotation, float pierceChance, UserAttack newUserAttack, eMissFX missFX = eMissFX.physic, 
	Enemy_Control targetEnemy = null, int staticTargets = 0, Enemy_Control startEnemy = null, List<Enemy_Control> staticEnemyList = null,
	float forceDamage = 0, eDamageType forceDamageType = eDamageType.bleeding, float forceSpeed = 0){
		structLaunchMissile newShot = new structLaunchMissile();
		newShot.startPos = startPos;
		newShot.rotation = rotation;
		newShot.pierceChance = pierceChance;
		newShot.newUserAttack = newUserAttack;
		newShot.missFX = missFX;
		newShot.targetEnemy = targetEnemy;
		newShot.staticTargets = staticTargets;
		newShot.startEnemy = startEnemy;
		newShot.staticEnemyList = staticEnemyList;
		newShot.forceDamage = forceDamage;
		newShot.forceDamageType = forceDamageType;
		newShot.forceSpeed = forceSpeed;
		missilesToLaunch.Add(newShot);
	}
	
	/// <summary>
	/// Pops a pooled missile and configures it. Cast chain lightning goes to `staticPlayer`, sparks
	/// and frost spheres go to `specialPlayer`, and all others go to `missilesPlayer` with a target
	/// found by a 20-unit forward linecast.
	/// </summary>
	public void LaunchMissilePlayer(Vector3 startPos, Quaternion rotation, float pierceChance, UserAttack newUserAttack, eMissFX missFX = eMissFX.physic, 
	Enemy_Control targetEnemy = null, int staticTargets = 0, Enemy_Control startEnemy = null, List<Enemy_Control> staticEnemyList = null,
	float forceDamage = 0, eDamageType forceDamageType = eDamageType.bleeding, float forceSpeed = 0) {
		// Shared field, also used by the beam loop in `Update`.
		posStart = startPos + addHeight;
		// Indexes both the pool and the settings by `missFX`, so the value must be below
		// `missile.Length`.
		if(missileStack[(int)missFX].Count==0){ EnlargeMissileStack((int)missFX); }
		MissileClass missile = missileStack[(int)missFX].Pop();
		missile.userAttack = newUserAttack; //Save reference to UserAttack
		missile.fx = missFX;
		// Base speed. Cast attacks change it below, and forced damage later replaces it with
		// `forceSpeed`.
		missile.speed = 25;
		

		if(this.missile[(int)missFX].sfxAudioclip!=null && this.missile[(int)missFX].sfxAudioclip.Length>0){
			missile.audioSource.clip = this.missile[(int)missFX].sfxAudioclip[Random.Range(0,this.missile[(int)missFX].sfxAudioclip.Length)];
		}
		
		if(newUserAttack != null){ //Set dynamically parameter of prefab when attack with artefact
			// A new `UserAttack` built from the given one replaces the reference stored above, and
			// it is what the missile keeps.
			missile.userAttack = new UserAttack(newUserAttack);
			if(missile.userAttack.isCast){ 
				if(missFX == eMissFX.castTeeth){
					missile.speed = Random.Range(15f,25f);
				}else if(missFX == eMissFX.frostSphere){
					missile.speed = 7;
					missile.randomRotation = 0;
				}else if(missFX == eMissFX.sparks){
					missile.speed = Random.Range(4f,6f);
					missile.randomRotation = 9;
					float size = Random.Range(0.7f, 1.2f);
					missile.body.transform.localScale = new Vector3(size,size,size);
				}else if(missFX == eMissFX.chainLightning){
					// Chain lightning becomes a beam: it is scaled, placed and added to
					// `staticPlayer`, and `return` skips the linecast and list choice below.
					missile.staticDuration = Random.Range(0.35f, 0.4f);
					missile.staticStartTime = Time.time;
					missile.startPosEnemy = startEnemy;
					scale = 15;
					if(targetEnemy != null){
						missile.goalPosEnemy = targetEnemy;
						scale = Vector3.Distance(posStart, targetEnemy.transform.position);
						// A chain passed on from an earlier beam supplies its remaining enemies;
						// the jump count is capped by how many there are.
						if(staticEnemyList!=null && staticEnemyList.Count>0){
							missile.staticEnemies.AddRange(staticEnemyList);
							missile.staticTargets = Mathf.Min(staticTargets, missile.staticEnemies.Count);
						}else if(staticTargets>0 && spawnControl.enemies[1].Count>1){
							foreach(Enemy_Control e in spawnControl.enemies[1]){
								missile.staticEnemies.Add(e);
							}
							missile.staticEnemies.Remove(missile.goalPosEnemy);
							for(int i=missile.staticEnemies.Count-1; i>=0; i--){
								float dist = Vector3.Distance(missile.staticEnemies[i].transform.position, missile.goalPosEnemy.transform.position);
								if(dist>8){missile.staticEnemies.RemoveAt(i);
								}else if(Physics.Linecast(targetEnemy.transform.position, missile.staticEnemies[i].transform.position, out colHit, maskFullCol)){
										missile.staticEnemies.RemoveAt(i);
								}else{
									missile.staticEnemies[i].helpDistance = dist;
								}
							}
							// Sorts by the `helpDistance` just stored, which is each candidate's
							// distance to the goal.
							sortEnemyHelpDist(missile.staticEnemies);
							missile.staticTargets = Mathf.Min(staticTargets, missile.staticEnemies.Count);
						}else{
							missile.staticTargets = 0;
						}
					}else{
						missile.staticTargets = 0;
					}
					// The y scale of 0 with z set to the length is the beam's shape; `scale` stays
					// 15 when there is no target.
					missile.body.transform.localScale = new Vector3(1,0,scale);
					missile.body.transform.position = posStart;
					missile.body.transform.rotation = rotation;
					missile.body.SetActive(true);
					if(missile.audioSource.clip!=null){missile.audioSource.Play();}
					staticPlayer.Add(missile);
					return;
				}else{
					missile.speed = 15;
				}
			}
		}
		
		// Forced damage also replaces any speed chosen above with `forceSpeed`.
		if(forceDamage>0){
			missile.forceDamage = forceDamage;
			missile.forceDamageType = forceDamageType;
			missile.speed = forceSpeed;
		}
		
		missile.body.SetActive(true);

		if(missile.audioSource.clip != null){missile.audioSource.Play();}
		missile.body.transform.position = posStart;
		// Rotation is set before the linecast because the cast direction comes from the body's
		// forward vector.
		missile.body.transform.rotation = rotation;
		
		missile.pierceChance = pierceChance;

		// The attack's own pierce chance overrides the argument only when it is above zero.
		if(missile.userAttack!=null && missile.userAttack.pierceChance > 0){
			missile.pierceChance = missile.userAttack.pierceChance;
		}
		
		missile.oldTilePos = Dungeon_Control.Pos2Tile(missile.body.transform.position);
			
		// Sets the distance the missile flies before `Update` resolves it: 20 units with no
		// target, or the distance to the enemy-layer hit point.
		Vector3 lineEndPos = posStart + missile.body.transform.forward*20f;
		if(Physics.Linecast(posStart, lineEndPos, out colHit, maskEnemyCol)){
			missile.goalPosEnemy = colHit.transform.GetComponent<Enemy_Control>();
			missile.impactDistance = Vector3.Distance(colHit.point, posStart);
		}else{
			missile.goalPosEnemy = null;
			missile.impactDistance = Vector3.Distance(lineEndPos, posStart);
		}
		missile.traveled=0;

		// Special kinds are not counted in `missilesActive`, matching `ReturnFromSpecialPlayer`,
		// which does not decrement it.
		if(missile.fx == eMissFX.sparks || missile.fx == eMissFX.frostSphere){ //Special attacks;
			specialPlayer.Add(missile);
		}else{
			missilesActive[(int)missFX]++;
			missilesPlayer.Add(missile);
		}
	}
	
	/// <summary>
	/// Launches an enemy shot at once, 1.5 units above `missTransform` and facing its direction.
	/// `startPosEnemy` records the shooter, who is credited on a hit.
	/// </summary>
	public void LaunchMissileEnemy(Enemy_Control enemy, Transform missTransform, eMissFX fx){
		int type = (int)fx;
		// Pools are shared with player shots of the same kind.
		if(missileStack[type].Count==0){ EnlargeMissileStack((int)type); }
		MissileClass missile = missileStack[type].Pop();
		missile.startPosEnemy = enemy;
		if(fx == eMissFX.magic){
			missile.speed = 4;
		}else if(fx == eMissFX.sparks){
			missile.speed = 3;
		}else{
			missile.speed = 15;
		}
		missile.body.SetActive(true);
		missile.body.transform.position = new Vector3(missTransform.transform.position.x, missTransform.transform.position.y+1.5f, missTransform.transform.position.z);
		missile.body.transform.rotation = missTransform.transform.rotation;
		missile.oldTilePos = Dungeon_Control.Pos2Tile(missile.body.transform.position);
		missilesEnemy.Add(missile);
	}

	/// <summary>
	/// Adds one inactive missile of kind `fx` to its pool. It is built from the prefab with its own
	/// `AudioSource`, a random start clip and empty enemy lists.
	/// </summary>
	void EnlargeMissileStack(int fx){
		MissileClass missile = new MissileClass();
		missile.body = (GameObject)GameObject.Instantiate(this.missile[fx].body);
		missile.staticEnemies = new List<Enemy_Control>();
		missile.hitRadius = this.missile[fx].hitRadius;
		missile.fx = (eMissFX)fx;
		// Parenting under `missilesGO` is what lets `CleanUp` destroy every missile body at once.
		missile.body.transform.parent = missilesGO.transform;
		missile.body.SetActive(false);
		missile.audioSource = missile.body.AddComponent<AudioSource>();
		gameControl.SetupAudioSource(missile.audioSource, eAudioMixerType.Action, true, true);
		if(this.missile[fx].sfxAudioclip!=null && this.missile[fx].sfxAudioclip.Length>0){
			missile.audioSource.clip = this.missile[fx].sfxAudioclip[Random.Range(0,this.missile[fx].sfxAudioclip.Length)];
		}
		missile.alreadyHitEnemy = new List<Enemy_Control>();
		missileStack[fx].Push(missile);
	}
	
	/// <summary>
	/// Only for missiles in `missilesPlayer`, because it decrements that kind's active count.
	/// `enableFX` false returns the missile without a hit effect, as when it leaves the view or
	/// hits a wall.
	/// </summary>
	void ReturnFromMissilesPlayer(MissileClass miss, bool enableFX = true){
		missilesActive[(int)miss.fx]--;
		miss.audioSource.Stop();
		if(enableFX){
			PlayHitFX(miss);
		}
		missilesPlayer.Remove(miss);
		miss.body.SetActive(false);
		miss.alreadyHitEnemy.Clear();
		missileStack[(int)miss.fx].Push(miss);
	}
	
	/// <summary>
	/// Puts an enemy shot back in its pool after playing its hit effect.
	/// </summary>
	void ReturnFromMissilesEnemy(MissileClass miss){
		miss.audioSource.Stop();
		PlayHitFX(miss);
		missilesEnemy.Remove(miss);
		miss.body.SetActive(false);
		missileStack[(int)miss.fx].Push(miss);
	}
	
	/// <summary>
	/// Puts a special shot back; `alreadyHitEnemy` is cleared so its next use can hit the same
	/// enemies again.
	/// </summary>
	void ReturnFromSpecialPlayer(MissileClass miss, bool enableFX = true){
		miss.audioSource.Stop();
		if(enableFX){
			PlayHitFX(miss);
		}
		specialPlayer.Remove(miss);
		miss.body.SetActive(false);
		miss.alreadyHitEnemy.Clear();
		missileStack[(int)miss.fx].Push(miss);
	}
	
	/// <summary>
	/// Clears all chain state (ends, enemy list, jump count, the one-time jump flag) so a reused
	/// beam starts fresh.
	/// </summary>
	void ReturnFromStaticPlayer(MissileClass miss){
		miss.audioSource.Stop();
		PlayHitFX(miss);
		staticPlayer.Remove(miss);
		miss.body.SetActive(false);
		miss.startPosEnemy = null;
		miss.goalPosEnemy = null;
		miss.startPosEnemy = null;
		miss.staticEnemies.Clear();
		miss.staticTargets = 0;
		miss.nextChecked = false;
		miss.alreadyHitEnemy.Clear();
		missileStack[(int)miss.fx].Push(miss);
	}
	
	/// <summary>
	/// Spawns the kind's hit particle and destroys it after 1 second, then plays a random hit clip
	/// on the shared source. A new clip replaces one still playing.
	/// </summary>
	void PlayHitFX(MissileClass miss){
		if(missile[(int)miss.fx].hitFxParticle != null){
			if(miss.fx == eMissFX.chainLightning){
				// A beam's effect appears at its far end: position plus forward times the z scale,
				// which equals the beam length.
				Object.Destroy(Instantiate(missile[(int)miss.fx].hitFxParticle, miss.body.transform.position+miss.body.transform.forward*miss.body.transform.localScale.z, miss.body.transform.rotation), 1);
			}else{
				Object.Destroy(Instantiate(missile[(int)miss.fx].hitFxParticle, miss.body.transform.position, miss.body.transform.rotation), 1);
			}
		}
		if(missile[(int)miss.fx].hitFxAudioclip != null && missile[(int)miss.fx].hitFxAudioclip.Length > 0){
			// The shared source is moved to the missile so the hit sound plays from there.
			this.transform.position = miss.body.transform.position;
			thisAudio.clip = missile[(int)miss.fx].hitFxAudioclip[Random.Range(0,missile[(int)miss.fx].hitFxAudioclip.Length)];
			thisAudio.Play();
		}
	}
	/// <summary>
	/// Sorts the list in place with `Enemy_Control.CompareHelpDist`.
	/// </summary>
	public void sortEnemyHelpDist(List<Enemy_Control> aiList){
		System.Comparison<Enemy_Control> comparison = new System.Comparison<Enemy_Control>(Enemy_Control.CompareHelpDist);
		aiList.Sort(comparison);
	}
}
