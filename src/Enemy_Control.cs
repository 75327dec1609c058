/*
 * Runs one enemy frame by frame. It wakes the enemy when the player is near and in sight, and
 * keeps the spawner's active, targetable and in-fight lists up to date. It aims at the player or a
 * bait and drives a two-phase state machine: each state's running branch decides when to leave and
 * sets AI.doInit, and the entry branch then does the new state's setup (animations, paths,
 * timers). Combat stats are rebuilt by UpdateComponents from the init values and the modifier
 * array, which AddModOverTime and ModifyOverTime change as timed mods start and run out. Incoming
 * damage flows through AttackFromPlayer and GetDamage into ApplyDamageToLife or the poison and
 * bleeding lists, and Kill hands the corpse back to Update to sink and destroy. Initialize must
 * run before the first Update, because it fills remote, every per-enum array and the init values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Enemy_Control : MonoBehaviour {
	/// <summary>
	/// These name arrays are filled once in the static constructor, and only their Length is used
	/// here, to size arrays that each enum value indexes into.
	/// </summary>
	private static readonly string[] eEnemyModNames;
	private static readonly string[] eEnemySpeakerTypeNames;
	private static readonly string[] eEnemySoundTypeNames;
	private static readonly string[] eDamatTypeNames;
	private static readonly string[] eEnemyStateNames;
	/// <summary>
	/// This enemy's own time step, used for movement, turning, lerps and regeneration; while frames
	/// are being skipped it holds the time of the skipped frames, not just the last frame.
	/// </summary>
	private float deltaTime;
	/// <summary>
	/// Set after a processed frame so the next frame starts a fresh deltaTime instead of adding to
	/// the old one.
	/// </summary>
	private bool resetDeltaTime;
	[HeaderAttribute("Basic Stats")]
	public string nameID;
	public int lvl;
	public eLootType TCtype;
	public eEnemyQualityType quality;
	public int xp;
	[HeaderAttribute("Life")]
	public float life;
	public float lifeMax;
	public bool[] dotActive;
	private float lifeReg;
	/// <summary>
	/// Holds one slot per eEnemyMod, indexed by the enum value. Most slots start at 1 and multiply
	/// an init stat in UpdateComponents, while slots 10 and 16 start at 0 and are added or copied
	/// directly. A timed mod adds its value to its slot and subtracts it again when it ends.
	/// </summary>
	private float[] modifier;
	[HeaderAttribute("Mod over Time")]
	private List<Enemy_Control.structModOverTime> MoT;
	[HeaderAttribute("Movement")]
	public Enemy_Control.structMovement movement;
	[HeaderAttribute("Offensive Stats")]
	public Enemy_Control.AttackComponent attack;
	/// <summary>
	/// Running damage-over-time entries in two lists: index 0 is filled with poison and index 1
	/// with bleeding, both by GetDamage.
	/// </summary>
	private List<DoTClass>[] DoT;
	/// <summary>
	/// For each DoT list, damage below one point is carried here from tick to tick until the total
	/// reaches at least 1.
	/// </summary>
	private float[] smallDoT;
	private float lastDotTime;
	/// <summary>
	/// Set to 0.1 in Initialize, so GetDamageOverTime applies at most one tick per tenth of a
	/// second.
	/// </summary>
	private float dotInterval;
	[HeaderAttribute("Defensive Stats")]
	public Enemy_Control.DefenseComponent defense;
	public float[] resistance;
	/// <summary>
	/// Holds one timer and chance record per eEnemyState; ResetStateTimer indexes it by the enum
	/// value, and Update reads the same slots by literal index.
	/// </summary>
	private Enemy_Control.StateMachine[] state;
	[HeaderAttribute("AI-Behaviour")]
	public Enemy_Control.EnemyBehaviour AI;
	[HeaderAttribute("Aura")]
	public eAuraType auraType;
	/// <summary>
	/// Strength and radius of the aura this enemy sends out, set by InitAura.
	/// </summary>
	private float auraValue;
	private float auraRange;
	/// <summary>
	/// True while this enemy carries a mod received from an aura; such an enemy is skipped as a
	/// target by other auras.
	/// </summary>
	private bool isAuraChild;
	/// <summary>
	/// The mod that InitAura chose for this enemy's aura type; it is applied to this enemy and to
	/// the nearby enemies it picks.
	/// </summary>
	private eEnemyMod auraMod;
	private float auraLastTime;
	/// <summary>
	/// Seconds between aura pulses; Update resets it on each pulse, either to 4 or to a random
	/// value.
	/// </summary>
	private float auraDelay = 4f;
	private Enemy_Control.strSkillBehaviour skill;
	[HeaderAttribute("Misc")]
	public float distanceToPlayer;
	public float distanceToTarget;
	public float angleToPlayer;
	public float sortWeight;
	public bool isEntity;
	public string entityID;
	/// <summary>
	/// Holds hits smaller than the level threshold in ApplyDamageToLife until they add up to enough
	/// for one damage number.
	/// </summary>
	private float saveSmallDamage;
	private Camera gameCam;
	private GameObject goBuffFX;
	private GameObject[] goBuff;
	private ParticleSystem[] buffFX;
	private Animator animator;
	[HeaderAttribute("Enemy Mesh & Material-specs")]
	private GameObject mesh;
	private List<UnityEngine.Material> difMat;
	private GameObject rig;
	private GameObject visuals;
	private GameObject auraPlane;
	private GameObject auraSphere;
	private GameObject debugSphere;
	private GameObject outline;
	private GameObject chilledMesh;
	private GameObject freezeMesh;
	private GameObject specialEffectDeath;
	public MonsterClass monClass;
	private Enemy_Control.RemoteScript remote;
	public Enemy_Control.strInit init;
	private Enemy_Control.SoundPlayer[] soundPlayer;
	private Enemy_Control.SoundClip[] soundClip;
	private AudioSource audioBuffSFX;
	private AudioClip[] sfxBuff;
	/// <summary>
	/// Lifts both ends of the line-of-sight cast half a unit off the floor.
	/// </summary>
	private Vector3 vec3Lift05 = new Vector3(0f, 0.5f, 0f);
	/// <summary>
	/// Only read here by CompareHelpDist.
	/// </summary>
	public float helpDistance;
	/// <summary>
	/// Set by Kill for enemies that were not frozen; the dead branch of Update waits two seconds
	/// from this time before the corpse sinks.
	/// </summary>
	private float deathStartTime;
	private bool corpseDown;
	private float corpseDownStart;
	public bool resurrected;
	public bool hasMultiplier;

	/// <summary>
	/// The order of steps matters: visibility and list upkeep come first, then frame skipping,
	/// target choice, the aura pulse, DoT, mods and regeneration, then the running branch, and last
	/// the entry branch. A switch made in the running branch is therefore set up in the same frame,
	/// while a switch made inside an entry only takes effect on the next frame.
	/// </summary>
	private void Update () {
		if (this.remote.gameControl.allEnemiesSleep || this.remote.gameControl.sleepCheat) {
			return;
		}
		Vector3 viewportPos;
		// Dead enemies handle only their corpse. A frozen corpse is destroyed at once, because
		// Kill has already spawned the shatter effect. Any other corpse waits two seconds, then
		// once does its explosion and death notice, sinks for three seconds, and is destroyed.
		if (!this.AI.isAlive) {
			if (!this.AI.frozen) {
				if (!this.corpseDown && Time.time - this.deathStartTime > 2f) {
					this.corpseDown = true;
					this.corpseDownStart = Time.time;
					List<DamageClass> corpseDamage = new List<DamageClass>();
					List<Enemy_Control> nearbyEnemies = new List<Enemy_Control>();
					if (this.AI.corpseExplosion > 0f) {
						// Explosion damage is a share of this enemy's own maximum life: for
						// example corpseExplosion 0.5 with lifeMax 200 deals 100 physical damage
						// to each enemy within 3 units.
						corpseDamage.Add(new DamageClass(eDamageType.physic, this.AI.corpseExplosion * this.lifeMax, 0f, 0f, 0f));
						this.remote.gameControl.SfxPlay(eUIsoundType.corpseExplosion, eUIspeakerType.ambient, null);
						this.remote.gameControl.StartParticleFX(base.transform.position, eParticleFX.corpseExplosion, 0f);
					}
					if (this.remote.spawnControl.enemies[1].Count > 0) {
						int closestIndex = 0;
						bool foundListener = false;
						for (int i = 0; i < this.remote.spawnControl.enemies[1].Count; i++) {
							Enemy_Control other = this.remote.spawnControl.enemies[1][i];
							if (this.AI.corpseExplosion > 0f && Vector3.Distance(other.transform.position, base.transform.position) < 3f) {
								nearbyEnemies.Add(other);
							}
							// Looks for the nearest enemy within 5 units that listens for deaths
							// and has line of sight to this corpse, comparing against the entry
							// recorded so far, which starts at index 0. Only that one enemy gets
							// OtherEnemyDied. CheckLineOfSight also stamps the other enemy's
							// lastTimeLoS.
							if (other.AI.listenToOtherDied && other.CheckLineOfSight(base.transform.position) && Vector3.Distance(other.transform.position, base.transform.position) < 5f && Vector3.Distance(other.transform.position, base.transform.position) < Vector3.Distance(this.remote.spawnControl.enemies[1][closestIndex].transform.position, base.transform.position)) {
								closestIndex = i;
								foundListener = true;
							}
						}
						if (foundListener) {
							this.remote.spawnControl.enemies[1][closestIndex].OtherEnemyDied(this);
						}
						if (nearbyEnemies.Count > 0) {
							foreach (Enemy_Control nearby in nearbyEnemies) {
								nearby.GetDamage(corpseDamage, false, false);
							}
						}
					}
				}
				if (this.corpseDown) {
					if (Time.time - this.corpseDownStart > 3f) {
						UnityEngine.Object.Destroy(base.gameObject);
					} else {
						// Sinks 1/8 unit per second, so about 0.375 units over the three seconds
						// before Destroy.
						base.transform.Translate(Vector3.down * this.deltaTime / 8f, Space.World);
					}
				}
			} else {
				UnityEngine.Object.Destroy(base.gameObject);
			}
			return;
		}
		// An inactive enemy only tests whether to wake. Within visibleRange (or at any distance in
		// arena), seeing the player or being inside agroRange activates it. firstAgro makes the
		// first goAgressive pass through rushDelay.
		if (!this.AI.isActive) {
			this.distanceToPlayer = Vector3.Distance(base.transform.position, this.remote.playerControl.transform.position);
			if (this.distanceToPlayer < this.AI.visibleRange || this.remote.gameControl.gameSettings.arcadeMode == eArcadeMode.arena) {
				this.AI.lineOfSightToPlayer = this.CheckLineOfSight(this.remote.playerControl.transform.position);
				if (this.AI.lineOfSightToPlayer || this.distanceToPlayer < this.AI.agroRange) {
					this.AI.isActive = true;
					this.AI.firstAgro = true;
					this.remote.spawnControl.AddToEnemyList(eEnemyList.active, this);
				}
			}
		} else {
			this.distanceToPlayer = Vector3.Distance(base.transform.position, this.remote.playerControl.transform.position);
			// These drop-out checks are skipped while a state change is waiting, so a state
			// requested from outside, such as by ForceState or a hit, still gets its entry first.
			if (!this.AI.doInit) {
				// In rush mode, an enemy that falls behind by more than 1.2 times visibleRange
				// goes back to sleep: with a range of 20 that is beyond 24 units. The extra 20%
				// stops it from switching back and forth at the wake-up distance.
				if (this.distanceToPlayer > this.AI.visibleRange * 1.2f && this.remote.gameControl.gameSettings.arcadeMode == eArcadeMode.rush) {
					this.AI.isActive = false;
					this.UpdateVisibility(false);
					this.remote.spawnControl.RemoveFromEnemyList(eEnemyList.active, this);
					this.Select(false);
					this.animator.SetFloat("speed", 0f);
					return;
				}
				this.AI.lineOfSightToPlayer = this.CheckLineOfSight(this.remote.playerControl.transform.position);
				// Without sight, the enemy stays awake for agroDuration seconds after the last
				// successful CheckLineOfSight, which is where lastTimeLoS is stamped.
				if (!this.AI.lineOfSightToPlayer && Time.time - this.AI.lastTimeLoS > this.AI.agroDuration) {
					this.AI.isActive = false;
					this.UpdateVisibility(false);
					this.remote.spawnControl.RemoveFromEnemyList(eEnemyList.active, this);
					this.Select(false);
					this.animator.SetFloat("speed", 0f);
					return;
				}
			}
			// Both rectangles are tested against the viewport point, whose x and y run from 0 to 1
			// across the screen. Only enemies inside rectTargetable are shown and kept in the
			// targetable list.
			viewportPos = this.gameCam.WorldToViewportPoint(base.transform.position);
			if (this.remote.gameControl.rectTargetable.Contains(viewportPos)) {
				this.AI.isTargetable = true;
				if (this.remote.gameControl.rectOnScreen.Contains(viewportPos)) {
					this.AI.isOnScreen = true;
					if (this.hasMultiplier) {
						this.remote.gameControl.AddArenaMultiplierPos(this.goBuffFX.transform.position);
					}
				} else {
					this.AI.isOnScreen = false;
				}
				this.UpdateVisibility(this.AI.lineOfSightToPlayer);
				this.remote.spawnControl.AddToEnemyList(eEnemyList.targetable, this);
			} else {
				this.AI.isOnScreen = false;
				this.AI.isTargetable = false;
				this.UpdateVisibility(false);
				this.remote.spawnControl.RemoveFromEnemyList(eEnemyList.targetable, this);
				this.Select(false);
			}
			// Enemies that are ready to fight run every frame; the others skip about half their
			// frames. A skipped frame returns here after adding its time to deltaTime. With 0.02 s
			// frames and the pattern process, skip, skip, process, the last processed frame moves
			// by deltaTime 0.04, the total of the two skipped frames.
			if (this.AI.readyToFight) {
				if (this.resetDeltaTime) {
					this.resetDeltaTime = false;
					this.deltaTime = Time.deltaTime;
				}
				this.resetDeltaTime = true;
			} else if (Random.value >= 0.5f) {
				if (this.resetDeltaTime) {
					this.resetDeltaTime = false;
					this.deltaTime = Time.deltaTime;
				} else {
					this.deltaTime += Time.deltaTime;
				}
				return;
			} else {
				if (this.resetDeltaTime) {
					this.resetDeltaTime = false;
					this.deltaTime = Time.deltaTime;
				}
				this.resetDeltaTime = true;
			}
			// Picks the target. A visible bait wins when the player is out of sight or the bait is
			// nearer. Otherwise the player is the target and the player's line-of-sight result is
			// copied.
			if (this.remote.dungeonControl.bait.active) {
				if (this.CheckLineOfSight(this.remote.dungeonControl.bait.pos)) {
					this.AI.lineOfSightToTarget = true;
					float baitDistance = Vector3.Distance(base.transform.position, this.remote.dungeonControl.bait.pos);
					if (this.AI.lineOfSightToPlayer) {
						if (baitDistance < this.distanceToPlayer) {
							this.distanceToTarget = baitDistance;
							this.AI.targetPosition = this.remote.dungeonControl.bait.pos;
						} else {
							this.distanceToTarget = this.distanceToPlayer;
							this.AI.targetPosition = this.remote.playerControl.transform.position;
						}
					} else {
						this.distanceToTarget = baitDistance;
						this.AI.targetPosition = this.remote.dungeonControl.bait.pos;
					}
				} else {
					this.distanceToTarget = this.distanceToPlayer;
					this.AI.lineOfSightToTarget = this.AI.lineOfSightToPlayer;
					this.AI.targetPosition = this.remote.playerControl.transform.position;
				}
			} else {
				this.distanceToTarget = this.distanceToPlayer;
				this.AI.lineOfSightToTarget = this.AI.lineOfSightToPlayer;
				this.AI.targetPosition = this.remote.playerControl.transform.position;
			}
			// Maps the dot product of the player's forward direction and the direction from enemy
			// to player into the range 0 to 1. An enemy straight in front of the player scores 0
			// and one straight behind scores 1.
			this.angleToPlayer = (Vector3.Dot(this.remote.playerControl.transform.forward, Vector3.Normalize(this.remote.playerControl.transform.position - base.transform.position)) + 1f) / 2f;
			// Lower is preferred when CompareWeight sorts ascending. For example, facing the enemy
			// at 4 units with weightDirection 10 and weightDistance 1 gives 0·10 + 4·1 = 4.
			this.sortWeight = this.angleToPlayer * this.remote.playerControl.weightDirection + this.distanceToPlayer * this.remote.playerControl.weightDistance;
			// Aura pulse, paused while stunned. Each pulse lasts 4.1 s, so with the 4 s delay the
			// effect carries over to the next pulse. Immortal and thorns wait a random 5.1 to 8.5
			// s instead, which leaves gaps between pulses.
			if (this.auraType != eAuraType.none && this.AI.state != eEnemyState.stunned) {
				float auraDuration = 4.1f;
				if (Time.time - this.auraLastTime > this.auraDelay) {
					switch (this.auraType) {
					case eAuraType.heal:
					case eAuraType.speed:
					case eAuraType.damage:
					case eAuraType.defense:
					case eAuraType.fire:
					case eAuraType.poison:
					case eAuraType.ice:
						this.auraDelay = 4f;
						break;
					case eAuraType.immortal:
					case eAuraType.thorns:
						this.auraDelay = Random.Range(5.1f, 8.5f);
						break;
					}
					this.auraLastTime = Time.time;
					// A block aura of 100 or more gives its owner only 50, while each target gets
					// the full value, but only on a coin flip per pulse.
					if (this.auraMod == eEnemyMod.ctB && this.auraValue >= 100f) {
						this.AddModOverTime(this.auraMod, 50f, auraDuration, this.auraType);
					} else {
						this.AddModOverTime(this.auraMod, this.auraValue, auraDuration, this.auraType);
					}
					if (this.remote.spawnControl.enemies[0].Count > 0) {
						List<Enemy_Control> auraTargets = new List<Enemy_Control>();
						// At most 8 enemies receive each pulse; the loop stops at the eighth one
						// it accepts.
						int maxTargets = 8;
						foreach (Enemy_Control candidate in this.remote.spawnControl.enemies[0]) {
							if (candidate.quality == eEnemyQualityType.normal && !candidate.isAuraChild && Vector3.Distance(base.transform.position, candidate.transform.position) <= this.auraRange && this.CheckLineOfSight(candidate.transform.position)) {
								// Enemies flagged noDamageAura are excluded only from the damage,
								// fire, ice and poison aura mods.
								if (!candidate.monClass.noDamageAura || (this.auraMod != eEnemyMod.damFire && this.auraMod != eEnemyMod.damIce && this.auraMod != eEnemyMod.damPoison && this.auraMod != eEnemyMod.damage)) {
									auraTargets.Add(candidate);
									maxTargets--;
									if (maxTargets <= 0) {
										break;
									}
								}
							}
						}
						if (auraTargets.Count > 0) {
							foreach (Enemy_Control target in auraTargets) {
								if (this.auraMod == eEnemyMod.ctB && this.auraValue >= 100f) {
									if (Random.value > 0.5f) {
										target.AddModOverTime(this.auraMod, this.auraValue, auraDuration, this.auraType);
									}
								} else {
									target.AddModOverTime(this.auraMod, this.auraValue, auraDuration, this.auraType);
								}
							}
						}
					}
				}
			}
			// DoT ticks first, then expired mods are removed, then regeneration uses the lifeReg
			// that UpdateComponents has just refreshed.
			this.GetDamageOverTime();
			this.ModifyOverTime();
			this.LifeRegeneration();
			if (!this.AI.doInit) {
				switch (this.AI.state) {
				case eEnemyState.rush:
				{
					// Rush turns into an attack at 0.8 times the attack range, while goAgressive
					// uses the full range. The enemy therefore stops a little inside its range.
					if (this.distanceToTarget < this.attack.range * 0.8f && this.AI.lineOfSightToTarget) {
						this.animator.SetFloat("speed", 0f);
						if (this.attack.mode == eEnemyAttackMode.rammer) {
							this.AI.state = eEnemyState.rammer;
						} else {
							this.AI.state = eEnemyState.attack;
						}
						this.AI.doInit = true;
					} else if (this.distanceToTarget > this.AI.rushRange && this.remote.gameControl.gameSettings.arcadeMode == eArcadeMode.rush) {
						this.GetReadyToFight(false);
					} else if (!this.Move(this.movement.rushSpeed)) {
						if (this.remote.gameControl.gameSettings.arcadeMode == eArcadeMode.arena) {
							this.GetReadyToFight(true);
						} else {
							this.GetReadyToFight(false);
						}
						this.AI.state = eEnemyState.observe;
						this.AI.doInit = true;
					}
					break;
				}
				case eEnemyState.attack:
					// The blow lands once attack.speed seconds have passed since the entry stamped
					// startTime; until then the enemy only turns toward the target.
					if (Time.time - this.state[1].startTime > this.attack.speed) {
						this.state[1].lastTime = Time.time;
						switch (this.attack.mode) {
						case eEnemyAttackMode.melee:
							// A melee swing hits the bait first if the bait is within
							// attack.range. Otherwise it hits the player only if the player is
							// alive and still within range when the blow lands.
							if (this.BaitIsCloseToMeleeAttack()) {
								this.MakeDamage(true);
							} else if (!this.remote.playerControl.AI.dead && this.distanceToPlayer <= this.attack.range) {
								this.MakeDamage(false);
							}
							break;
						case eEnemyAttackMode.ranged:
						{
							// When the class sets no missile effect, the first element with a
							// nonzero factor chooses one, checked in the order magic, fire,
							// poison, ice.
							eMissFX missileFX = this.attack.missileFX;
							if (this.attack.missileFX == eMissFX.none) {
								if (this.attack.damMagic > 0f) {
									missileFX = eMissFX.magic;
								} else if (this.attack.damFire > 0f) {
									missileFX = eMissFX.fire;
								} else if (this.attack.damPoison > 0f) {
									missileFX = eMissFX.poison;
								} else if (this.attack.damIce > 0f) {
									missileFX = eMissFX.ice;
								}
							}
							this.remote.missControl.LaunchMissileEnemy(this, base.transform, missileFX);
							break;
						}
						case eEnemyAttackMode.spray:
							this.MakeDamage(this.BaitIsCloserThanPlayer());
							break;
						case eEnemyAttackMode.grenade:
						{
							// Grenade damage is the element factor times a base roll: for example
							// damFire 1.5 with a roll of 10 gives 15. Grenade types without a case
							// here launch with 0 damage and 0 duration.
							float grenadeDamage = 0f;
							float duration = 0f;
							switch (this.attack.grenadeType) {
							case eGrenadeType.fire:
								grenadeDamage = this.attack.damFire * Random.Range(this.attack.damMin, this.attack.damMax);
								duration = this.attack.durFire;
								break;
							case eGrenadeType.spit:
								grenadeDamage = this.attack.damPoison * Random.Range(this.attack.damMin, this.attack.damMax);
								duration = this.attack.durPoison;
								break;
							case eGrenadeType.magic:
								grenadeDamage = this.attack.damMagic * Random.Range(this.attack.damMin, this.attack.damMax);
								duration = this.attack.durMagic;
								break;
							}
							this.remote.grenadeControl.launchGrenade(base.transform.position, this.AI.targetPosition, base.transform.rotation, this.attack.grenadeType, grenadeDamage, duration, Random.Range(this.attack.grenadeEffectRadiusMin, this.attack.grenadeEffectRadiusMax), true);
							break;
						}
						}
						// A flee chance of 1 or more makes the enemy flee after every attack.
						// Clearing lastTime lets the flee entry pass its cooldown check straight
						// away.
						if (this.state[9].chance >= 1f) {
							this.state[9].lastTime = 0f;
							this.AI.state = eEnemyState.flee;
						} else {
							this.AI.state = eEnemyState.goAgressive;
						}
						this.AI.doInit = true;
					}
					this.LookAtPos(this.AI.targetPosition);
					break;
				case eEnemyState.hit:
					// The hit stagger lasts state[2].duration, as set on entry, and then the enemy
					// observes.
					if (Time.time - this.state[2].startTime > this.state[2].duration) {
						this.AI.state = eEnemyState.observe;
						this.AI.doInit = true;
					}
					break;
				case eEnemyState.skill:
					// When the skill animation ends, a resurrect spawns the stored class, level
					// and quality at the stored position with both scale factors at 1.
					if (Time.time - this.state[4].startTime > this.state[4].duration) {
						this.state[4].lastTime = Time.time;
						if (this.skill.type == eEnemySkillType.resurrect) {
							Debug.Log(string.Concat(new object[]
							{
							    "Call Resurrection (",
							    this.skill.resurrectMonClass.NameID,
							    ") lvl: ",
							    this.skill.resurrectMonLvl,
							    " quality: ",
							    this.skill.resurrectMonQuality
							}));
							this.remote.spawnControl.InitSpawnNewEnemy(this.skill.resurrectMonPos, this.skill.resurrectMonClass, this.skill.resurrectMonLvl, this.skill.resurrectMonQuality, 1f, 1f);
							this.remote.gameControl.StartParticleFX(this.skill.resurrectMonPos, eParticleFX.respawn, 0f);
							this.remote.gameControl.SfxPlay(eUIsoundType.respawn, eUIspeakerType.ambient, null);
						}
						this.AI.state = eEnemyState.goAgressive;
						this.AI.doInit = true;
					}
					this.LookAtPos(this.skill.resurrectMonPos);
					break;
				case eEnemyState.observe:
					// The enemy leaves observe only when it is ready to fight and SpotCheck
					// succeeds.
					if (this.AI.readyToFight && this.SpotCheck()) {
						this.AI.state = eEnemyState.goAgressive;
						this.AI.doInit = true;
					}
					break;
				case eEnemyState.rushDelay:
					if (Time.time - this.state[6].startTime > this.state[6].duration) {
						this.AI.state = eEnemyState.rush;
						this.AI.doInit = true;
					}
					break;
				case eEnemyState.stunned:
					// A stun that ends leads into enrage, which also clears the freeze visuals and
					// restores the animator speed.
					if (Time.time - this.state[7].startTime > this.state[7].duration) {
						this.DisableBuffFX(eEnemyBuffFX.stunned);
						this.AI.state = eEnemyState.enrage;
						this.AI.doInit = true;
						this.freezeMesh.SetActive(false);
						this.animator.speed = 1f;
						this.AI.frozen = false;
					}
					break;
				case eEnemyState.knockBack:
					// Closes 10·deltaTime of the remaining gap each frame, which is 20% at 0.02 s.
					// The curve slows near the end, so the test snaps at 0.5 units, takes the tile
					// again (cleared on entry) and stuns the enemy.
					if (Vector3.Distance(base.transform.position, this.movement.knockBackPos) < 0.5f) {
						this.movement.tile = Dungeon_Control.Pos2Tile(this.movement.knockBackPos);
						this.SetTile(this.movement.tile);
						this.AI.state = eEnemyState.stunned;
						this.AI.doInit = true;
					} else {
						base.transform.position = Vector3.Lerp(base.transform.position, this.movement.knockBackPos, 10f * this.deltaTime);
					}
					break;
				case eEnemyState.flee:
					// When forced aggro arrives during flee, the state switches to rush, but the
					// Move below still runs for this frame with the flee path.
					if (this.AI.forcedAgro) {
						this.DisableBuffFX(eEnemyBuffFX.flee);
						this.AI.state = eEnemyState.rush;
						this.AI.doInit = true;
					}
					if (!this.Move(this.movement.rushSpeed)) {
						this.DisableBuffFX(eEnemyBuffFX.flee);
						this.animator.SetFloat("speed", 0f);
						this.AI.state = eEnemyState.goAgressive;
						this.AI.doInit = true;
					}
					break;
				case eEnemyState.rammer:
					// A ram that reaches its end point stays on the board only if that tile is
					// valid; otherwise the enemy is killed. Getting within 1 unit of the target on
					// the way deals damage and also kills the rammer.
					if (Vector3.Distance(base.transform.position, this.movement.rammerPos) < 0.5f) {
						this.movement.tile = Dungeon_Control.Pos2Tile(base.transform.position);
						if (this.remote.dungeonControl.TileIsValidHoverSpawn(this.movement.tile)) {
							this.SetTile(this.movement.tile);
							this.AI.state = eEnemyState.observe;
							this.AI.doInit = true;
						} else {
							this.Kill();
						}
					} else if (this.distanceToTarget < 1f) {
						this.MakeDamage(this.BaitIsCloserThanPlayer());
						this.movement.tile = Dungeon_Control.Pos2Tile(base.transform.position);
						this.SetTile(this.movement.tile);
						this.Kill();
					} else {
						base.transform.position = Vector3.Lerp(base.transform.position, this.movement.rammerPos, 10f * this.deltaTime);
					}
					this.LookAtPos(this.movement.rammerPos);
					break;
				case eEnemyState.blinded:
					if (Time.time - this.state[11].startTime > this.state[11].duration) {
						this.DisableBuffFX(eEnemyBuffFX.blinded);
						this.AI.state = eEnemyState.enrage;
						this.AI.doInit = true;
					}
					break;
				case eEnemyState.frozen:
					// When the freeze time ends, the chill and freeze visuals are removed,
					// dotActive[5] is cleared, the animator restarts and the enemy enrages.
					if (Time.time - this.state[15].startTime > this.state[15].duration) {
						this.chilledMesh.SetActive(false);
						this.freezeMesh.SetActive(false);
						this.dotActive[5] = false;
						this.AI.frozen = false;
						this.animator.speed = 1f;
						this.AI.state = eEnemyState.enrage;
						this.AI.doInit = true;
					}
					break;
				}
			}
			// Entry branch. Most entries first check a cooldown, Time.time - lastTime > delay, and
			// fall back to observe while it runs. Hit, stunned, blinded and flee set lastTime to
			// Time.time + duration, so their cooldown counts from the end of the state: a 2 s stun
			// with delay 5 at t=10 cannot start again before t=17.
			if (this.AI.doInit) {
				this.AI.doInit = false;
				switch (this.AI.state) {
				case eEnemyState.rush:
				{
					this.freezeMesh.SetActive(false);
					this.animator.speed = 1f;
					this.AI.frozen = false;
					this.remote.spawnControl.AddToEnemyList(eEnemyList.inFight, this);
					this.AlertBuddies();
					this.AI.firstAgro = false;
					// The path is built toward the target's tile; the first waypoint sets the step
					// direction that Move follows.
					List<Vector2Int> newPath = this.GetNewPath(Dungeon_Control.Pos2Tile(this.AI.targetPosition));
					if (newPath.Count > 0) {
						this.movement.path = newPath;
						this.movement.step = this.GetStep(base.transform.position, Dungeon_Control.Tile2Pos(this.movement.path[0], false));
						this.animator.SetFloat("speed", this.movement.animSpeed);
						this.animator.SetFloat("walkType", 1f);
					} else {
						this.AI.state = eEnemyState.observe;
						this.AI.doInit = true;
					}
					break;
				}
				case eEnemyState.attack:
					// Initialize sets state[1].delay to attack.rate, so attack.rate is the minimum
					// gap between attack starts.
					if (Time.time - this.state[1].lastTime > this.state[1].delay) {
						this.remote.spawnControl.AddToEnemyList(eEnemyList.inFight, this);
						this.sfxPlay(eEnemySoundType.attack);
						this.animator.SetFloat("speed", 0f);
						this.animator.SetTrigger("attack");
						this.ResetStateTimer(eEnemyState.attack);
						this.state[1].lastTime = Time.time;
					} else {
						this.AI.state = eEnemyState.observe;
						this.AI.doInit = true;
					}
					break;
				case eEnemyState.hit:
					if (Time.time - this.state[2].lastTime > this.state[2].delay) {
						this.sfxPlay(eEnemySoundType.hit);
						this.animator.SetFloat("speed", 0f);
						this.animator.SetTrigger("hit");
						this.ResetStateTimer(eEnemyState.hit);
						this.state[2].lastTime = Time.time + this.state[2].duration;
					} else {
						this.AI.state = eEnemyState.observe;
						this.AI.doInit = true;
					}
					break;
				case eEnemyState.skill:
					if (Time.time - this.state[4].lastTime > this.state[4].delay) {
						this.sfxPlay(eEnemySoundType.skill);
						this.animator.SetFloat("speed", 0f);
						this.animator.SetTrigger("skill");
						this.ResetStateTimer(eEnemyState.skill);
						this.state[4].lastTime = Time.time;
						// Only resurrect stays in the skill state until its duration runs out; any
						// other skill plays its animation and then observes.
						if (this.skill.type == eEnemySkillType.resurrect) {
							this.remote.spawnControl.AddToEnemyList(eEnemyList.inFight, this);
							this.remote.gameControl.StartParticleFX(this.skill.resurrectMonPos, eParticleFX.respawnPrepare, 0f);
						} else {
							this.AI.state = eEnemyState.observe;
							this.AI.doInit = true;
						}
					} else {
						this.AI.state = eEnemyState.observe;
						this.AI.doInit = true;
					}
					break;
				// Observe takes the enemy off the in-fight list and clears the flee and blind
				// effects.
				case eEnemyState.observe:
					this.DisableBuffFX(eEnemyBuffFX.flee);
					this.DisableBuffFX(eEnemyBuffFX.blinded);
					this.remote.spawnControl.RemoveFromEnemyList(eEnemyList.inFight, this);
					this.animator.SetFloat("speed", 0f);
					break;
				case eEnemyState.rushDelay:
					this.remote.spawnControl.AddToEnemyList(eEnemyList.inFight, this);
					this.sfxPlay(eEnemySoundType.taunt);
					this.animator.SetFloat("speed", 0f);
					this.animator.SetTrigger("agro");
					this.AI.firstAgro = false;
					this.ResetStateTimer(eEnemyState.rushDelay);
					break;
				case eEnemyState.stunned:
					if (Time.time - this.state[7].lastTime > this.state[7].delay) {
						this.chilledMesh.SetActive(false);
						this.freezeMesh.SetActive(false);
						this.animator.speed = 1f;
						this.AI.frozen = false;
						this.EnableBuffFX(eEnemyBuffFX.stunned);
						this.animator.SetFloat("speed", 0f);
						this.animator.SetTrigger("hit");
						this.ResetStateTimer(eEnemyState.stunned);
						this.state[7].lastTime = Time.time + this.state[7].duration;
					} else {
						this.AI.state = eEnemyState.observe;
						this.AI.doInit = true;
					}
					break;
				case eEnemyState.knockBack:
					if (Time.time - this.state[8].lastTime > this.state[8].delay) {
						this.animator.SetFloat("speed", 0f);
						this.animator.SetTrigger("hit");
						this.ResetStateTimer(eEnemyState.knockBack);
						this.state[8].lastTime = Time.time;
						// Pushes the enemy 3 to 5 units straight away from the player, shortened
						// to the free tiles by checkLinearTileDistance. Clearing the tile frees it
						// while the enemy slides.
						this.movement.knockBackPos = this.getKnockBackPos(this.remote.playerControl.transform.position, 5f * Random.Range(0.6f, 1f));
						this.ClearTile(this.movement.tile);
					} else {
						this.AI.state = eEnemyState.observe;
						this.AI.doInit = true;
					}
					break;
				case eEnemyState.flee:
				{
					if (Time.time - this.state[9].lastTime > this.state[9].delay) {
						this.remote.spawnControl.AddToEnemyList(eEnemyList.inFight, this);
						this.AlertBuddies();
						// The flee goal lies straight away from the player: 0.9 times attack.range
						// for ranged enemies, and a fixed 8 units for all others (set inside
						// getFleePos).
						List<Vector2Int> newPath2 = this.GetNewPath(Dungeon_Control.Pos2Tile(this.getFleePos(this.remote.playerControl.transform.position, this.attack.range * 0.9f)));
						if (newPath2.Count > 0) {
							this.EnableBuffFX(eEnemyBuffFX.flee);
							this.ResetStateTimer(eEnemyState.flee);
							this.state[9].lastTime = Time.time + this.state[9].duration;
							this.movement.path = newPath2;
							this.movement.step = this.GetStep(base.transform.position, Dungeon_Control.Tile2Pos(this.movement.path[0], false));
							this.animator.SetFloat("speed", this.movement.animSpeed);
							this.animator.SetFloat("walkType", 0.5f);
						} else {
							this.AI.state = eEnemyState.observe;
							this.AI.doInit = true;
						}
					}
					else 
					{
						this.AI.state = eEnemyState.observe;
						this.AI.doInit = true;
					}
					break;
				}
				case eEnemyState.rammer:
					if (Time.time - this.state[10].lastTime > this.state[10].delay) {
						this.remote.spawnControl.AddToEnemyList(eEnemyList.inFight, this);
						this.sfxPlay(eEnemySoundType.taunt);
						this.animator.SetFloat("speed", 1f);
						this.animator.SetFloat("walkType", 1f);
						this.ResetStateTimer(eEnemyState.rammer);
						this.state[10].lastTime = Time.time;
						// Aims past the target at about twice its distance: from 4 units away the
						// goal is 7.2 to 8.8 units out along the same line, shortened to free
						// tiles.
						this.movement.rammerPos = this.getRammingPos(this.AI.targetPosition, this.distanceToTarget * Random.Range(1.8f, 2.2f));
						this.ClearTile(this.movement.tile);
					} else {
						this.AI.state = eEnemyState.observe;
						this.AI.doInit = true;
					}
					break;
				case eEnemyState.blinded:
					if (Time.time - this.state[11].lastTime > this.state[11].delay) {
						this.EnableBuffFX(eEnemyBuffFX.blinded);
						this.animator.SetFloat("speed", 0f);
						this.animator.SetTrigger("agro");
						this.ResetStateTimer(eEnemyState.blinded);
						this.state[11].lastTime = Time.time + this.state[11].duration;
					} else {
						this.AI.state = eEnemyState.observe;
						this.AI.doInit = true;
					}
					break;
				// goAgressive never stays. It picks observe, an attack or ram when the target is
				// in range and visible, sleep when the target is out of rushRange in rush mode,
				// and otherwise rushDelay on first aggro or rush. The chosen entry runs on the
				// next frame.
				case eEnemyState.goAgressive:
					this.DisableBuffFX(eEnemyBuffFX.flee);
					this.DisableBuffFX(eEnemyBuffFX.blinded);
					if (!this.AI.readyToFight) {
						this.AI.state = eEnemyState.observe;
						this.AI.doInit = true;
					} else if (this.distanceToTarget < this.attack.range && this.AI.lineOfSightToTarget) {
						this.animator.SetFloat("speed", 0f);
						if (this.attack.mode == eEnemyAttackMode.rammer) {
							this.AI.state = eEnemyState.rammer;
						} else {
							this.AI.state = eEnemyState.attack;
						}
						this.AI.doInit = true;
					} else if (this.distanceToTarget > this.AI.rushRange && this.remote.gameControl.gameSettings.arcadeMode == eArcadeMode.rush) {
						this.GetReadyToFight(false);
					} else {
						if (this.AI.firstAgro) {
							this.AI.state = eEnemyState.rushDelay;
						} else {
							this.AI.state = eEnemyState.rush;
						}
						this.AI.doInit = true;
					}
					break;
				case eEnemyState.enrage:
					this.DisableBuffFX(eEnemyBuffFX.flee);
					this.DisableBuffFX(eEnemyBuffFX.blinded);
					// Adds 0.8 to 1.2 to the damage modifier for 4 s, so a multiplier of 1 becomes
					// about 2. While enraged, GetDamage also doubles the damage this enemy takes.
					this.AddModOverTime(eEnemyMod.damage, Random.Range(0.8f, 1.2f), 4f, eAuraType.none);
					this.AI.enraged = true;
					this.EnableBuffFX(eEnemyBuffFX.enraged);
					this.AI.state = eEnemyState.goAgressive;
					this.AI.doInit = true;
					break;
				case eEnemyState.frozen:
					this.freezeMesh.SetActive(true);
					this.dotActive[5] = true;
					this.AI.frozen = true;
					// Animator speed 0 holds the pose. AI.frozen also makes Kill spawn the shatter
					// effect and Update destroy the corpse at once.
					this.animator.speed = 0f;
					this.ResetStateTimer(eEnemyState.frozen);
					this.state[15].lastTime = Time.time;
					break;
				}
			}
		}
	}
	private bool BaitIsCloserThanPlayer() {
		return this.remote.dungeonControl.bait.active && Vector3.Distance(base.transform.position, this.remote.dungeonControl.bait.pos) < this.distanceToPlayer;
	}
	private bool BaitIsCloseToMeleeAttack() {
		return this.remote.dungeonControl.bait.active && Vector3.Distance(base.transform.position, this.remote.dungeonControl.bait.pos) < this.attack.range;
	}
	/// <summary>
	/// Sets readyToFight. Putting an enemy to sleep also moves it to observe unless it is rushing.
	/// </summary>
	public void GetReadyToFight(bool ready = true) {
		this.AI.readyToFight = ready;
		// An enemy put to sleep goes back to observe, but rush and goAgressive run their own range
		// checks. One made ready keeps its state: observe takes it out of the fight list, and the
		// next frame would make it ready again.
		if (!ready && this.AI.state != eEnemyState.rush) {
			this.AI.state = eEnemyState.observe;
			this.AI.doInit = true;
		}
	}
	/// <summary>
	/// Inside agroRange, or anywhere in arena, a visible target is always spotted. Between
	/// agroRange and spotRange the enemy rolls chanceToSpot at most once per spotInterval: chance
	/// 0.25 with interval 1 s is about a one-in-four chance each second. A blind enemy never spots.
	/// </summary>
	private bool SpotCheck() {
		if (!this.AI.blind && this.AI.lineOfSightToTarget) {
			if (this.distanceToTarget < this.AI.agroRange || this.remote.gameControl.gameSettings.arcadeMode == eArcadeMode.arena) {
				return true;
			}
			if (this.distanceToTarget < this.AI.spotRange && Time.time - this.AI.lastSpotCheck > this.AI.spotInterval) {
				this.AI.lastSpotCheck = Time.time;
				if (Random.value < this.AI.chanceToSpot) {
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Stamps the start time and picks the duration, then varies it by ±20%: a default of 2 s
	/// becomes 1.6 to 2.4 s. A forced duration is used once and then cleared.
	/// </summary>
	private void ResetStateTimer(eEnemyState newState) {
		this.state[(int)newState].startTime = Time.time;
		if (this.AI.forcedState) {
			this.AI.forcedState = false;
			this.state[(int)newState].duration = this.AI.forcedStateDuration;
		} else {
		    this.state[(int)newState].duration = this.state[(int)newState].defaultDuration;
		}
		this.state[(int)newState].duration = this.state[(int)newState].duration * Random.Range(0.8f, 1.2f);
	}
	/// <summary>
	/// Sets the state and flags it for entry. The entry's ResetStateTimer then uses the given
	/// duration instead of the class default.
	/// </summary>
	public void ForceState(eEnemyState stateType, float duration = 3f) {
		this.AI.forcedState = true;
		this.AI.forcedStateDuration = duration;
		this.AI.state = stateType;
		this.AI.doInit = true;
	}
	/// <summary>
	/// The outline turns on only when target display is enabled in the settings and the mesh is
	/// active; any other call turns it off.
	/// </summary>
	public void Select(bool on) {
		if (on && this.remote.gameControl.gameSettings.showTargetVisualisation && this.mesh.activeInHierarchy) {
			this.outline.SetActive(on);
		} else {
			this.outline.SetActive(false);
		}
	}
	/// <summary>
	/// Moves by step·speed·deltaTime on the XZ plane while a path exists. When the new point falls
	/// on another tile that fails the tile checks, it tries a full sideways step along X only, then
	/// along Z only; if both fail too, the path is cleared and false is returned.
	/// </summary>
	private bool Move(float speed) {
		if (this.movement.path != null && this.movement.path.Count > 0 && this.movement.step != Vector2.zero) {
			Vector2 step = this.movement.step;
			Vector3 newPos = new Vector3(base.transform.position.x + step.x * speed * this.deltaTime, base.transform.position.y, base.transform.position.z + step.y * speed * this.deltaTime);
			Vector2Int newTile = Dungeon_Control.Pos2Tile(newPos);
			if (this.movement.tile != newTile) {
				if (this.remote.dungeonControl.TileIsNotThisEnemy(newTile, this) || !this.remote.dungeonControl.TileIsEmpty(newTile)) {
					if (step.x > 0f) {
						step.x = 1f;
					} else {
						step.x = -1f;
					}
					newPos = new Vector3(base.transform.position.x + step.x * speed * this.deltaTime, base.transform.position.y, base.transform.position.z);
					newTile = Dungeon_Control.Pos2Tile(newPos);
					if (this.movement.tile != newTile) {
						if (this.remote.dungeonControl.TileIsNotThisEnemy(newTile, this) || !this.remote.dungeonControl.TileIsEmpty(newTile)) {
							if (step.y > 0f) {
								step.y = 1f;
							} else {
								step.y = -1f;
							}
							newPos = new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z + step.y * speed * this.deltaTime);
							newTile = Dungeon_Control.Pos2Tile(newPos);
							if (this.movement.tile != newTile && (this.remote.dungeonControl.TileIsNotThisEnemy(newTile, this) || !this.remote.dungeonControl.TileIsEmpty(newTile))) {
								this.movement.path.Clear();
								return false;
							}
						}
					}
				}
				// Occupancy follows the enemy tile by tile. Reaching the next waypoint removes it
				// and aims at the one after; when the last one is reached, false is returned
				// before the position is written.
				this.ClearTile(this.movement.tile);
				this.movement.tile = newTile;
				this.SetTile(this.movement.tile);
				if (this.movement.tile == this.movement.path[0]) {
					this.movement.path.RemoveAt(0);
					if (this.movement.path.Count == 0) {
						return false;
					}
					this.movement.step = this.GetStep(base.transform.position, Dungeon_Control.Tile2Pos(this.movement.path[0], false));
				}
				// While rushing with sight, the path is rebuilt whenever the target changes tile.
				// This is checked only when the enemy itself enters a new tile.
				Vector2Int targetTile = Dungeon_Control.Pos2Tile(this.AI.targetPosition);
				if (this.AI.state == eEnemyState.rush && targetTile != this.movement.oldTargetTile && this.AI.lineOfSightToTarget) {
					this.movement.oldTargetTile = targetTile;
					List<Vector2Int> newPath = this.GetNewPath(targetTile);
					if (newPath.Count > 0) {
						this.movement.path = newPath;
						this.movement.step = this.GetStep(base.transform.position, Dungeon_Control.Tile2Pos(this.movement.path[0], false));
					}
				}
			}
			// The height comes from the dungeon, so only X and Z follow the step.
			newPos.y = Dungeon_Control.GetHeight(newPos);
			this.LookAtPos(newPos);
			base.transform.position = newPos;
			return true;
		}
		return false;
	}
	/// <summary>
	/// When checkTileLoS reaches the target tile unblocked, the path is that single tile; otherwise
	/// it is an A* path limited by AStarDepth. A failed A* falls back to the furthest tile
	/// checkTileLoS reached, so the result always has at least one tile.
	/// </summary>
	private List<Vector2Int> GetNewPath(Vector2Int target) {
		List<Vector2Int> path = null;
		Vector2Int losTile = this.remote.dungeonControl.checkTileLoS(this.movement.tile, target);
		if (losTile != target) {
			path = this.remote.dungeonControl.MakePath(base.transform.position, Dungeon_Control.Tile2Pos(target, false), this.movement.AStarDepth);
		}
		if (path == null || path.Count == 0) {
			path = new List<Vector2Int>(1);
			path.Add(losTile);
		}
		return path;
	}
	private void ClearTile(Vector2Int pos) {
		this.remote.dungeonControl.activeTileMap[pos.x, pos.y].enemy = null;
		this.remote.dungeonControl.activeTileMap[pos.x, pos.y].entity = eTileEntity.none;
	}
	/// <summary>
	/// Besides marking the tile, SetTile moves the enemy between sector lists and parents it under
	/// the new sector's LOGIC object whenever the sector number changes.
	/// </summary>
	private void SetTile(Vector2Int pos) {
		this.remote.dungeonControl.activeTileMap[pos.x, pos.y].enemy = this;
		this.remote.dungeonControl.activeTileMap[pos.x, pos.y].entity = eTileEntity.enemy;
		int sector = this.remote.dungeonControl.activeTileMap[pos.x, pos.y].sector;
		if (this.movement.sectorNow != sector) {
			this.movement.sectorLast = this.movement.sectorNow;
			this.movement.sectorNow = sector;
			base.transform.parent = this.remote.dungeonControl.activeSectors[this.movement.sectorNow].LOGIC.transform;
			this.remote.dungeonControl.activeSectors[this.movement.sectorNow].enemy.Add(this);
			this.remote.dungeonControl.activeSectors[this.movement.sectorLast].enemy.Remove(this);
		}
	}
	/// <summary>
	/// Unit direction on the XZ plane; it is zero when both points share X and Z, and Move treats a
	/// zero step as no movement.
	/// </summary>
	private Vector2 GetStep(Vector3 a, Vector3 b) {
		Vector2 from = new Vector2(a.x, a.z);
		return (new Vector2(b.x, b.z) - from).normalized;
	}
	/// <summary>
	/// Turns by a fraction 10·deltaTime of the remaining angle each frame (20% at 0.02 s); a target
	/// straight above or below leaves the rotation unchanged.
	/// </summary>
	private void LookAtPos(Vector3 target) {
		Vector3 direction = (new Vector3(target.x, 0f, target.z) - new Vector3(base.transform.position.x, 0f, base.transform.position.z)).normalized;
		if (direction != Vector3.zero) {
			Quaternion rotation = Quaternion.LookRotation(direction);
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, rotation, this.deltaTime * 10f);
		}
	}
	/// <summary>
	/// Bait damage is the rolled base, doubled on a crit, times the first nonzero element factor,
	/// checked in the order fire, poison, magic, ice. The bait takes no to-hit or block roll.
	/// </summary>
	public void MakeDamage(bool targetIsBait = false) {
		if (targetIsBait) {
			float damage = Random.Range(this.attack.damMin, this.attack.damMax);
			if (Random.value < this.attack.CtC) {
				damage *= 2f;
			}
			if (this.attack.damFire > 0f) {
				damage *= this.attack.damFire;
			} else if (this.attack.damPoison > 0f) {
				damage *= this.attack.damPoison;
			} else if (this.attack.damMagic > 0f) {
				damage *= this.attack.damMagic;
			} else if (this.attack.damIce > 0f) {
				damage *= this.attack.damIce;
			}
			this.sfxPlay(eEnemySoundType.impact);
			this.remote.dungeonControl.damageToBait(damage);
		} else {
			// The to-hit is 2·att/(att+def) · lvl/(lvl+playerLvl). For example rating 100 cut by a
			// 20% reduction gives 80; against defense 120 at equal levels that is 2·80/200·0.5 =
			// 0.4. The result is clamped to 0.05 to 0.95, and spray always uses 0.95.
			float attackRateDec = this.remote.playerControl.defense.attackRateDecTotal;
			if (this.attack.mode == eEnemyAttackMode.melee) {
				attackRateDec += this.remote.playerControl.defense.attackRateDecMelee;
			} else if (this.attack.mode == eEnemyAttackMode.ranged) {
				attackRateDec += this.remote.playerControl.defense.attackRateDecRanged;
			}
			attackRateDec = Mathf.Clamp(attackRateDec, 0f, this.remote.playerControl.init.maxTarAttDecrease);
			float attackRating = (float)this.attack.rating;
			attackRating -= attackRating * attackRateDec / 100f;
			float defenseRating = (float)this.remote.playerControl.defense.rating;
			this.attack.toHit = 2f * attackRating / (attackRating + defenseRating) * (float)this.lvl / ((float)this.lvl + (float)this.remote.playerControl.lvl);
			this.attack.toHit = Mathf.Clamp(this.attack.toHit, 0.05f, 0.95f);
			if (this.attack.mode == eEnemyAttackMode.spray) {
				this.attack.toHit = 0.95f;
			}
			if (Random.value < this.attack.toHit) {
				// The player blocks only with a shield, in melee mode, with a one-handed item in
				// attEquip[1], off the block cooldown, and on a blockChance percent roll; a
				// blocked hit deals no damage.
				if (this.remote.playerControl.AI.hasShield && this.remote.playerControl.AI.attackMode == eAttackMode.melee && !this.remote.playerControl.attEquip[1].twoHand && Time.time - this.remote.playerControl.defense.blockLastTime > this.remote.playerControl.defense.blockDelay && Random.value < this.remote.playerControl.defense.blockChance / 100f) {
					this.remote.playerControl.defense.blockLastTime = Time.time;
					this.sfxPlay(eEnemySoundType.block);
				} else {
					// Every element with a nonzero factor adds its own entry, scaled from the same
					// base roll: base 10 with damFire 0.5 and damPoison 1 gives fire 5 and poison
					// 10 over durPoison. With no element at all, the whole base is dealt as
					// physical damage.
					List<DamageClass> damageList = new List<DamageClass>();
					float baseDamage = Random.Range(this.attack.damMin, this.attack.damMax);
					if (Random.value < this.attack.CtC) {
						baseDamage *= 2f;
					}
					if (this.attack.damFire > 0f) {
						damageList.Add(new DamageClass(eDamageType.fire, this.attack.damFire * baseDamage, 0f, 0f, 0f));
					}
					if (this.attack.damPoison > 0f) {
						damageList.Add(new DamageClass(eDamageType.poison, this.attack.damPoison * baseDamage, this.attack.durPoison, 0f, 0f));
					}
					if (this.attack.damBleeding > 0f) {
						damageList.Add(new DamageClass(eDamageType.bleeding, this.attack.damBleeding * baseDamage, this.attack.durBleeding, 0f, 0f));
					}
					if (this.attack.damMagic > 0f) {
						damageList.Add(new DamageClass(eDamageType.magic, this.attack.damMagic * baseDamage, 0f, 0f, 0f));
					}
					if (this.attack.damIce > 0f) {
						damageList.Add(new DamageClass(eDamageType.ice, this.attack.damIce * baseDamage, this.attack.durIce, 0f, 0f));
					}
					if (this.attack.damLightning > 0f) {
						damageList.Add(new DamageClass(eDamageType.lightning, this.attack.damLightning * baseDamage, 0f, 0f, 0f));
					}
					if (damageList.Count == 0) {
						damageList.Add(new DamageClass(eDamageType.physic, baseDamage, 0f, 0f, 0f));
					}
					this.sfxPlay(eEnemySoundType.impact);
					float damageDealt = this.remote.playerControl.GetHitByEnemy(this, damageList);
					// Life drain uses the amount that GetHitByEnemy reports as dealt, so fully
					// blocked or absorbed hits drain nothing.
					if (damageDealt > 0f && this.attack.lifeDrain > 0f) {
						this.DrainLife(damageDealt);
					}
				}
			}
		}
	}
	private void DrainLife(float dam) {
		// Heals by the damage dealt times lifeDrain, for example 20 · 0.25 = 5, up to lifeMax.
		this.life += dam * this.attack.lifeDrain;
		if (this.life > this.lifeMax) {
			this.life = this.lifeMax;
		}
	}
	/// <summary>
	/// Some mod types have side effects before they are stored: attackRange forces a rush, lifeReg
	/// is capped, spendLife sets a flag, explodeOnDeath starts its effect. A mod of a type already
	/// running replaces that entry, with its value swapped in the modifier slot and its timer
	/// restarted, so each slot holds its base plus at most one timed value.
	/// </summary>
	public void AddModOverTime(eEnemyMod modType, float modValue, float modDuration, eAuraType newAuraType = eAuraType.none) {
		Enemy_Control.structModOverTime mod = default(Enemy_Control.structModOverTime);
		if (modType == eEnemyMod.attackRange) {
			this.AI.forcedAgro = true;
			this.AI.state = eEnemyState.rush;
			this.AI.doInit = true;
		} else if (modType == eEnemyMod.lifeReg) {
			// Caps received regeneration at 40% of the higher of the player's minimum melee and
			// ranged damage per second: 20 per 1 s and 12 per 0.5 s give a cap of 9.6.
			float meleeDps = this.remote.playerControl.attack[1].damMin / this.remote.playerControl.attack[1].speed;
			float rangedDps = this.remote.playerControl.attack[2].damMin / this.remote.playerControl.attack[2].speed;
			modValue = Mathf.Min(modValue, Mathf.Max(meleeDps, rangedDps) * 0.4f);
		} else if (modType == eEnemyMod.spendLife) {
			this.AI.spendLife = true;
		} else if (modType == eEnemyMod.explodeOnDeath) {
			this.EnableBuffFX(eEnemyBuffFX.explodeOnDeath);
		}
		mod.type = modType;
		mod.value = modValue;
		mod.duration = modDuration;
		mod.startTime = Time.time;
		mod.auraType = newAuraType;
		for (int i = 0; i < this.MoT.Count; i++) {
			if (this.MoT[i].type == mod.type) {
				this.modifier[(int)this.MoT[i].type] -= this.MoT[i].value;
				this.UpdateComponents();
				this.MoT[i] = mod;
				this.modifier[(int)this.MoT[i].type] += this.MoT[i].value;
				this.UpdateComponents();
				return;
			}
		}
		this.modifier[(int)modType] += mod.value;
		this.UpdateComponents();
		this.MoT.Add(mod);
		// A received aura shows either the sphere (immortal) or the plane with the material at
		// index type−1; the plane is drawn at double size when the aura matches this enemy's own
		// aura type.
		if (newAuraType != eAuraType.none) {
			this.isAuraChild = true;
			if (newAuraType == eAuraType.immortal) {
				this.auraSphere.SetActive(true);
				this.auraSphere.GetComponent<Renderer>().material.SetFloat("_Offset", Random.Range(0f, 1f));
			} else {
				this.auraPlane.transform.GetComponent<Renderer>().material = this.remote.gameControl.auraType[(int)newAuraType - 1];
				this.auraPlane.SetActive(true);
				if (this.auraType == newAuraType) {
					this.auraPlane.transform.localScale = new Vector3(2f, 2f, 2f);
				} else {
					this.auraPlane.transform.localScale = new Vector3(1f, 1f, 1f);
				}
				this.auraPlane.transform.GetComponent<textureSheet_anim>().Initialize();
			}
		}
	}
	/// <summary>
	/// Walks the list backwards so RemoveAt does not skip the next entry. Each expired mod takes
	/// its value off its slot, hides any aura visuals, and then runs at most one cleanup from the
	/// else-if chain, checked in the order shown.
	/// </summary>
	private void ModifyOverTime() {
		if (this.MoT.Count > 0) {
			for (int i = this.MoT.Count - 1; i >= 0; i--) {
				if (Time.time - this.MoT[i].startTime > this.MoT[i].duration) {
					this.modifier[(int)this.MoT[i].type] -= this.MoT[i].value;
					this.UpdateComponents();
					if (this.MoT[i].auraType != eAuraType.none) {
						this.isAuraChild = false;
						this.auraPlane.SetActive(false);
						this.auraSphere.SetActive(false);
					}
					if (this.AI.enraged && this.MoT[i].type == eEnemyMod.damage) {
						this.DisableBuffFX(eEnemyBuffFX.enraged);
						this.AI.enraged = false;
					} else if (this.AI.chilled) {
						if (this.MoT[i].type == eEnemyMod.speed || this.MoT[i].type == eEnemyMod.attackSpeed) {
							this.chilledMesh.SetActive(false);
							this.dotActive[5] = false;
							if (this.animator.GetFloat("speed") > 0f) {
								this.animator.SetFloat("speed", this.movement.animSpeed);
							}
							this.AI.chilled = false;
						}
					} else if (this.AI.forcedAgro && this.MoT[i].type == eEnemyMod.attackRange) {
						this.AI.forcedAgro = false;
					} else if (this.MoT[i].type == eEnemyMod.speed && this.animator.GetFloat("speed") > 0f) {
						this.animator.SetFloat("speed", this.movement.animSpeed);
					} else if (this.MoT[i].type == eEnemyMod.spendLife) {
						this.AI.spendLife = false;
					} else if (this.MoT[i].type == eEnemyMod.explodeOnDeath) {
						this.DisableBuffFX(eEnemyBuffFX.explodeOnDeath);
						this.AI.corpseExplosion = 0f;
					}
					this.MoT.RemoveAt(i);
				}
			}
		}
	}
	private void GetDamageOverTime() {
		if (!this.AI.isAlive) {
			Debug.Log("Dead Enemy got Damage over Time");
			return;
		}
		// elapsed is the real time since the last tick, so a late tick deals proportionally more.
		float elapsed = Time.time - this.lastDotTime;
		if (elapsed > this.dotInterval) {
			float[] dotDamage = new float[2];
			float[] infectStrength = new float[2];
			List<DamageClass> infectDamage = new List<DamageClass>();
			this.lastDotTime = Time.time;
			for (int i = 0; i < 2; i++) {
				if (this.DoT[i].Count > 0) {
					for (int j = this.DoT[i].Count - 1; j >= 0; j--) {
						if (Time.time - this.DoT[i][j].startTime > this.DoT[i][j].duration) {
							this.DoT[i].RemoveAt(j);
						} else {
							// Damage per tick is the per-second rate times elapsed: poison of 30
							// over 3 s gives 10/s, which is 1 per 0.1 s tick.
							dotDamage[i] += this.DoT[i][j].damage * elapsed;
							// Each running entry rolls its infectOther percent. On success, every
							// other enemy in enemies[0] within infectionRange that lacks
							// dotActive[2] gets poison worth six seconds of this rate over 6 s,
							// carrying the highest infect value seen so far in this list this
							// tick.
							if (Random.value < this.DoT[i][j].infectOther / 100f && this.remote.spawnControl.enemies[1].Count > 0) {
								if (this.DoT[i][j].infectOther > infectStrength[i]) {
									infectStrength[i] = this.DoT[i][j].infectOther;
								}
								foreach (Enemy_Control other in this.remote.spawnControl.enemies[0]) {
									if (other != this && !other.dotActive[2] && Vector3.Distance(base.transform.position, other.transform.position) <= this.remote.playerControl.init.infectionRange) {
										infectDamage.Clear();
										infectDamage.Add(new DamageClass(eDamageType.poison, this.DoT[i][j].damage * 6f, 6f, infectStrength[i] * 1f, 0f));
										other.GetDamage(infectDamage, false, false);
									}
								}
							}
						}
					}
				}
			}
			// List 0 is applied as poison and list 1 as bleeding.
			eDamageType type = eDamageType.physic;
			for (int k = 0; k < 2; k++) {
				if (k != 0) {
					if (k == 1) {
						type = eDamageType.bleeding;
					}
				} else {
					type = eDamageType.poison;
				}
				if (dotDamage[k] > 0f) {
					// Small sums are banked: at 0.4 per tick the bank holds 0.4, then 0.8, and the
					// third tick applies 1.2 as one hit and empties the bank. A tick of 1 or more
					// also takes whatever the bank holds.
					if (dotDamage[k] < 1f) {
						this.smallDoT[k] += dotDamage[k];
						dotDamage[k] = 0f;
					}
					if (this.smallDoT[k] + dotDamage[k] >= 1f) {
						float scale = this.smallDoT[k] + dotDamage[k];
						this.smallDoT[k] = 0f;
						this.ApplyDamageToLife(new DamageClass(type, scale, 0f, 0f, 0f), false, false);
					}
				} else {
					// With no damage from a list this tick, its active flag is cleared; any banked
					// remainder stays in smallDoT.
					this.dotActive[(int)type] = false;
				}
			}
		}
	}
	private float GetDamageByType(List<DamageClass> damageList, eDamageType type) {
		float total = 0f;
		foreach (DamageClass damage in damageList) {
			if (damage.type == type) {
				total += damage.scale;
			}
		}
		return total;
	}
	/// <summary>
	/// Reflects damage first, then rolls one status change, then applies the damage. Returns the
	/// physical part after resistance[0] and after resistance[3]: 100 physical with 0.25 and 0.5
	/// gives (75, 50). An enemy that is already dead returns (0, 0) and takes nothing.
	/// </summary>
	public Vector2 AttackFromPlayer(Player_Control attacker, List<DamageClass> incomingDamage, float stunChance = 0f, float knockBackChance = 0f, bool crit = false, float frozenChance = 0f) {
		if (!this.AI.isAlive) {
			return new Vector2(0f, 0f);
		}
		if (this.attack.damReflect > 0f && attacker != null && attacker.life > 0f) {
			List<DamageClass> reflected = new List<DamageClass>();
			float reflectFactor = 1f;
			foreach (DamageClass damage in incomingDamage) {
				if (damage.type != eDamageType.bleeding) {
					switch (damage.type) {
					case eDamageType.physic:
						reflectFactor = 0.5f;
						break;
					case eDamageType.fire:
					case eDamageType.magic:
					case eDamageType.ice:
					case eDamageType.lightning:
						reflectFactor = 0.3f;
						break;
					case eDamageType.poison:
						reflectFactor = 0.1f;
						break;
					}
					// Each non-bleeding entry reflects scale · damReflect · factor (0.5 physical,
					// 0.3 fire, magic, ice and lightning, 0.1 poison), but never more than this
					// enemy's current life: 40 fire with damReflect 0.2 reflects 2.4.
					reflected.Add(new DamageClass(damage.type, Mathf.Min(damage.scale * this.attack.damReflect * reflectFactor, this.life), 0f, 0f, 0f));
				}
			}
			if (reflected.Count > 0) {
				attacker.GetDamage(reflected, this.attack.mode);
			}
		}
		// Freeze is checked first and only for non-unique enemies; frozenChance is a plain
		// probability times state[15].chance, while stun and knockback chances are percentages
		// divided by 100. Only the first roll that succeeds changes the state, and frozen, stunned
		// and knocked-back enemies get no new status.
		if (this.quality != eEnemyQualityType.unique && Random.value < frozenChance * this.state[15].chance) {
			this.AI.state = eEnemyState.frozen;
			this.AI.doInit = true;
		} else if (this.AI.state != eEnemyState.frozen && this.AI.state != eEnemyState.stunned && this.AI.state != eEnemyState.knockBack) {
			if (Random.value < stunChance / 100f * this.state[7].chance) {
				this.AI.state = eEnemyState.stunned;
				this.AI.doInit = true;
			} else if (Random.value < knockBackChance / 100f * this.state[8].chance) {
				this.AI.state = eEnemyState.knockBack;
				this.AI.doInit = true;
			} else if (this.AI.state != eEnemyState.flee && !this.AI.forcedAgro && Random.value < this.state[9].chance && this.quality == eEnemyQualityType.normal) {
				this.AI.state = eEnemyState.flee;
				this.AI.doInit = true;
			} else if (this.AI.state == eEnemyState.observe) {
				this.AI.state = eEnemyState.goAgressive;
				this.AI.doInit = true;
			} else if (this.AI.state != eEnemyState.hit && Random.value < this.state[2].chance) {
				this.AI.state = eEnemyState.hit;
				this.AI.doInit = true;
			}
		}
		this.GetDamage(incomingDamage, crit, false);
		float physical = this.GetDamageByType(incomingDamage, eDamageType.physic);
		return new Vector2(physical - physical * this.resistance[0], physical - physical * this.resistance[3]);
	}
	/// <summary>
	/// Never used in arena. A single alertChance roll covers the whole group; on success every live
	/// enemy in enemies[1] within alertRange that is observing turns aggressive.
	/// </summary>
	private void AlertBuddies() {
		if (this.remote.gameControl.gameSettings.arcadeMode != eArcadeMode.arena && this.AI.alertRange > 0f && Random.value < this.AI.alertChance) {
			for (int i = 0; i < this.remote.spawnControl.enemies[1].Count; i++) {
				Enemy_Control buddy = this.remote.spawnControl.enemies[1][i];
				if (buddy != null && buddy != this && buddy.AI.isAlive && Vector3.Distance(base.transform.position, buddy.transform.position) <= this.AI.alertRange) {
					if (buddy.AI.state == eEnemyState.observe) {
						buddy.AI.state = eEnemyState.goAgressive;
						buddy.AI.doInit = true;
					}
				} else if (!buddy.AI.isAlive) {
					Debug.Log("Dead Enemy was selected as Buddy");
				}
			}
		}
	}
	public void GetDamage(List<DamageClass> incomingDamage, bool crit = false, bool fromBait = false) {
		if (!this.AI.isAlive) {
			Debug.Log("Dead Enemy got Damage");
			return;
		}
		for (int i = 0; i < incomingDamage.Count; i++) {
			// Event scaling writes the scaled entry back into the caller's list, so later readers
			// such as GetDamageByType in AttackFromPlayer see the scaled value.
			if (this.remote.eventControl.isActive) {
				float eventScale = this.remote.eventControl.damageScale[(int)incomingDamage[i].type];
				if (eventScale != 1f) {
					incomingDamage[i] = new DamageClass(incomingDamage[i].type, incomingDamage[i].scale * eventScale, incomingDamage[i].duration, incomingDamage[i].infectOther, incomingDamage[i].stunChance);
				}
			}
			int multiplier = 1;
			if (this.AI.state == eEnemyState.flee || this.AI.enraged) {
				multiplier = 2;
			}
			float amount = incomingDamage[i].scale * (float)multiplier;
			// Resistance 0.99 or more counts as immunity and is not reduced by pierce. Otherwise
			// pierce is added: 50 fire with 0.4 resistance and 0.1 pierce leaves 50 − 0.5·50 = 25.
			// A negative total raises the damage; a total of 1 or more leaves nothing, and the
			// entry is skipped.
			float res = this.resistance[(int)incomingDamage[i].type];
			if (res < 0.99f) {
				res += this.remote.playerControl.pierceEnemyRes[(int)incomingDamage[i].type];
			}
			amount -= res * amount;
			if (amount > 0f) {
				switch (incomingDamage[i].type) {
				case eDamageType.physic:
				case eDamageType.fire:
				case eDamageType.magic:
				{
					DamageClass damage = new DamageClass(incomingDamage[i].type, amount, 0f, 0f, 0f);
					this.ApplyDamageToLife(damage, false, crit);
					break;
				}
				case eDamageType.poison:
				case eDamageType.bleeding:
				{
					DoTClass dot = new DoTClass();
					dot.type = incomingDamage[i].type;
					dot.startTime = Time.time;
					dot.duration = incomingDamage[i].duration;
					// Poison and bleeding are not dealt at once; they become a per-second rate
					// over the hit's duration, such as 30 over 3 s giving 10/s, which
					// GetDamageOverTime pays out.
					dot.damage = amount / dot.duration;
					dot.infectOther = incomingDamage[i].infectOther;
					switch (dot.type) {
					case eDamageType.poison:
						this.DoT[0].Add(dot);
						break;
					case eDamageType.bleeding:
						this.DoT[1].Add(dot);
						break;
					}
					this.dotActive[(int)incomingDamage[i].type] = true;
					break;
				}
				case eDamageType.ice:
				{
					DamageClass iceDamage = new DamageClass(incomingDamage[i].type, amount, 0f, 0f, 0f);
					this.ApplyDamageToLife(iceDamage, false, crit);
					// Ice always deals its damage. On a state[14].chance roll it also chills the
					// enemy for the hit's duration, slowing it by −30 attack speed and −0.3 speed
					// through timed mods.
					if (Random.value < this.state[14].chance) {
						this.chilledMesh.SetActive(true);
						this.dotActive[5] = true;
						this.AddModOverTime(eEnemyMod.attackSpeed, -30f, incomingDamage[i].duration, eAuraType.none);
						this.AddModOverTime(eEnemyMod.speed, -0.3f, incomingDamage[i].duration, eAuraType.none);
						this.AI.chilled = true;
					}
					break;
				}
				case eDamageType.lightning:
				{
					DamageClass lightningDamage = new DamageClass(incomingDamage[i].type, amount, 0f, 0f, 0f);
					this.ApplyDamageToLife(lightningDamage, false, crit);
					break;
				}
				}
			}
		}
	}
	public void ApplyDamageToLife(DamageClass damage, bool fromSplinter = false, bool crit = false) {
		if (!this.AI.isAlive) {
			return;
		}
		// Any hit, even one of zero damage, wakes an observing enemy that is ready to fight.
		if (this.AI.state == eEnemyState.observe && this.AI.readyToFight) {
			this.AI.state = eEnemyState.goAgressive;
			this.AI.doInit = true;
		}
		if (damage.scale == 0f) {
			return;
		}
		// Splinter hits may stagger the enemy with the hit chance when it is not already disabled,
		// hit or fleeing. They deal nothing against physical resistance of 0.99 or more.
		if (fromSplinter) {
			if (this.AI.state != eEnemyState.frozen && this.AI.state != eEnemyState.stunned && this.AI.state != eEnemyState.knockBack && this.AI.state != eEnemyState.hit && this.AI.state != eEnemyState.flee && Random.value < this.state[2].chance) {
				this.AI.state = eEnemyState.hit;
				this.AI.doInit = true;
			}
			if (this.resistance[0] >= 0.99f) {
				Debug.Log("Splinter make no damage on Phys-Immune");
				return;
			}
		}
		float amount = damage.scale;
		// The threshold is lvl/2 clamped to 1 to 20, which is 5 at level 10. Hits of 3 and 3 then
		// show no number for the first and one hit of 6 for the second, because small hits are
		// banked until the total reaches the threshold.
		float threshold = Mathf.Clamp((float)this.lvl / 2f, 1f, 20f);
		if (amount < threshold) {
			this.saveSmallDamage += amount;
			amount = 0f;
		}
		if (amount + this.saveSmallDamage >= threshold) {
			amount += this.saveSmallDamage;
			this.saveSmallDamage = 0f;
			// Damage is credited to the player's current attack mode, capped at this enemy's
			// remaining life so overkill is not counted; per-stage stats are skipped in arena.
			if (this.remote.playerControl.AI.attackMode == eAttackMode.ranged) {
				this.remote.gameControl.arcade.damTotalRanged += Mathf.Clamp(amount, 0f, this.life);
				if (this.remote.gameControl.gameSettings.arcadeMode != eArcadeMode.arena) {
					this.remote.gameControl.stats[this.remote.gameControl.arcade.stageIndex].damageOutRanged += Mathf.Clamp(amount, 0f, this.life);
				}
			} else {
				this.remote.gameControl.arcade.damTotalMelee += Mathf.Clamp(amount, 0f, this.life);
				if (this.remote.gameControl.gameSettings.arcadeMode != eArcadeMode.arena) {
					this.remote.gameControl.stats[this.remote.gameControl.arcade.stageIndex].damageOutMelee += Mathf.Clamp(amount, 0f, this.life);
				}
			}
			this.remote.gameControl.InitDamageMessage(base.transform.position, new DamageClass(damage.type, amount, 0f, 0f, 0f), crit, false, false);
			// While the enemy spends life, bleeding damage dealt to it heals the player by the
			// same amount.
			if (this.AI.spendLife && damage.type == eDamageType.bleeding) {
				this.remote.playerControl.GetLife(amount);
			}
			this.life -= amount;
			if (this.life <= 0f) {
				this.life = 0f;
				this.Kill();
			}
		}
	}
	/// <summary>
	/// The particle system is restarted only if it is stopped, but the buff sound replays on every
	/// call.
	/// </summary>
	private void EnableBuffFX(eEnemyBuffFX type) {
		if (!this.buffFX[(int)type].isPlaying) {
			this.buffFX[(int)type].Play();
		}
		this.audioBuffSFX.clip = this.sfxBuff[(int)type];
		this.audioBuffSFX.Play();
	}
	private void DisableBuffFX(eEnemyBuffFX type) {
		this.buffFX[(int)type].Stop();
	}
	public void OtherEnemyDied(Enemy_Control enemyDied) {
		// Stores the dead enemy's position, class, level and quality and starts the skill state.
		// This happens only for resurrect skills, after resurrectInterval since the last call, for
		// a corpse that was not itself resurrected, on a resurrectChance roll, and with line of
		// sight.
		if (this.skill.type != eEnemySkillType.none && this.skill.type == eEnemySkillType.resurrect && Time.time - this.skill.lastCall > this.skill.resurrectInterval && !enemyDied.resurrected && Random.value < this.skill.resurrectChance && this.CheckLineOfSight(enemyDied.transform.position)) {
			this.skill.lastCall = Time.time;
			this.skill.resurrectMonPos = enemyDied.transform.position;
			this.skill.resurrectMonClass = enemyDied.monClass;
			this.skill.resurrectMonLvl = enemyDied.lvl;
			this.skill.resurrectMonQuality = enemyDied.quality;
			Debug.Log(string.Concat(new object[]
			{
			    "Init Resurrection (",
			    enemyDied.nameID,
			    ") lvl: ",
			    this.skill.resurrectMonLvl,
			    " quality: ",
			    this.skill.resurrectMonQuality
			}));
			this.AI.state = eEnemyState.skill;
			this.AI.doInit = true;
		}
	}
	/// <summary>
	/// Marks the enemy dead, notifies the spawner, hides the visuals, turns off the collider, frees
	/// the tile, drops loot and notifies the player. Update then handles the corpse on the
	/// following frames.
	/// </summary>
	public void Kill() {
		this.AI.isAlive = false;
		this.chilledMesh.SetActive(false);
		this.Select(false);
		this.remote.spawnControl.EnemyDied(this);
		if (this.specialEffectDeath != null) {
			this.specialEffectDeath.SetActive(true);
			this.specialEffectDeath.GetComponent<SpecialEffect>().StartEffect();
		}
		this.remote.gameControl.PushSkillBoost(this.quality);
		this.goBuffFX.SetActive(false);
		this.visuals.SetActive(false);
		base.transform.GetComponent<Collider>().enabled = false;
		this.auraPlane.SetActive(false);
		this.auraSphere.SetActive(false);
		this.ClearTile(this.movement.tile);
		// A frozen enemy shatters: the effect object is destroyed after 1 s and no death animation
		// or deathStartTime is set, because Update destroys a frozen corpse at once.
		if (this.AI.frozen) {
			UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate<GameObject>(this.remote.spawnControl.frozenDeadFX, base.transform.position, base.transform.rotation), 1f);
		} else {
			this.freezeMesh.SetActive(false);
			this.animator.speed = 1f;
			this.animator.SetTrigger("dead");
			this.deathStartTime = Time.time;
		}
		this.sfxPlay(eEnemySoundType.die);
		this.remote.lootControl.DropLoot(this.TCtype, this.lvl, base.transform.position);
		this.remote.playerControl.EnemyDied(this);
	}
	/// <summary>
	/// Hiding also ends any freeze: the frozen flag is cleared, the animator speed restored and the
	/// aura visuals turned off, while AI.state is left as it is. Showing a rushing enemy restarts
	/// its run animation.
	/// </summary>
	private void UpdateVisibility(bool isActive) {
		this.AI.isVisible = isActive;
		this.mesh.SetActive(isActive);
		this.rig.SetActive(isActive);
		this.visuals.SetActive(isActive);
		if (!isActive) {
			this.chilledMesh.SetActive(false);
			this.freezeMesh.SetActive(false);
			this.animator.speed = 1f;
			this.AI.frozen = false;
			this.outline.SetActive(false);
			this.auraSphere.SetActive(false);
			this.auraPlane.SetActive(false);
		} else if (this.AI.state == eEnemyState.rush) {
			this.animator.SetFloat("speed", this.movement.animSpeed);
			this.animator.SetFloat("walkType", 1f);
		}
	}
	/// <summary>
	/// Blocked only by colliders in layer mask 512. A clear line stamps lastTimeLoS on the enemy
	/// doing the check, which is what keeps an enemy without sight awake for agroDuration.
	/// </summary>
	public bool CheckLineOfSight(Vector3 target) {
		if (Physics.Linecast(base.transform.position + this.vec3Lift05, target + this.vec3Lift05, 512)) {
			return false;
		}
		this.AI.lastTimeLoS = Time.time;
		return true;
	}
	private Vector3 getKnockBackPos(Vector3 fromPos, float maxDistance) {
		Vector3 vec3Goal = base.transform.position + maxDistance * (base.transform.position - fromPos).normalized;
		// checkLinearTileDistance receives maxDistance truncated to whole tiles, 4.7 becoming 4,
		// and the returned tile is converted back to a position.
		return Dungeon_Control.Tile2Pos(this.remote.dungeonControl.checkLinearTileDistance(this.movement.tile, Dungeon_Control.Pos2Tile(vec3Goal), (int)maxDistance), true);
	}
	private Vector3 getRammingPos(Vector3 goalPos, float maxDistance) {
		Vector3 vec3Goal = base.transform.position + maxDistance * (goalPos - base.transform.position).normalized;
		return Dungeon_Control.Tile2Pos(this.remote.dungeonControl.checkLinearTileDistance(this.movement.tile, Dungeon_Control.Pos2Tile(vec3Goal), (int)maxDistance), true);
	}
	private Vector3 getFleePos(Vector3 fromPos, float maxDistance) {
		// Non-ranged enemies always flee 8 units, whatever distance they are given.
		if (this.attack.mode != eEnemyAttackMode.ranged) {
			maxDistance = 8f;
		}
		Vector3 vec3Goal = base.transform.position + maxDistance * (base.transform.position - fromPos).normalized;
		return Dungeon_Control.Tile2Pos(this.remote.dungeonControl.checkLinearTileDistance(this.movement.tile, Dungeon_Control.Pos2Tile(vec3Goal), (int)maxDistance), true);
	}
	private void LifeRegeneration() {
		// Regeneration pauses while stunned and during a no-regeneration event; it adds lifeReg
		// per second of this enemy's deltaTime up to lifeMax.
		if (this.life < this.lifeMax && this.lifeReg > 0f && this.AI.state != eEnemyState.stunned) {
			if (this.remote.eventControl.isActive && this.remote.eventControl.activeEvent.type == eActionEventType.noLifereg) {
				return;
			}
			this.life += this.lifeReg * this.deltaTime;
			if (this.life > this.lifeMax) {
				this.life = this.lifeMax;
			}
		}
	}
	public void eventFootStep() {
		// Footsteps are heard only while the player is within visibleRange.
		if (this.distanceToPlayer < this.AI.visibleRange) {
			this.sfxPlay(eEnemySoundType.step);
		}
	}
	/// <summary>
	/// Each sound type plays on the speaker its class assigned and picks a random clip; an empty
	/// clip array stays silent. Death while frozen uses the spawner's shatter clips instead.
	/// </summary>
	private void sfxPlay(eEnemySoundType soundType) {
		int speaker = (int)this.soundClip[(int)soundType].speakerType;
		if (soundType == eEnemySoundType.die && this.AI.frozen) {
			this.soundPlayer[speaker].speaker.clip = this.remote.spawnControl.frozenDeadSFX[Random.Range(0, this.remote.spawnControl.frozenDeadSFX.Length)];
			this.soundPlayer[speaker].speaker.Play();
		} else if (this.soundClip[(int)soundType].clip.Length != 0) {
			this.soundPlayer[speaker].speaker.clip = this.soundClip[(int)soundType].clip[Random.Range(0, this.soundClip[(int)soundType].clip.Length)];
			this.soundPlayer[speaker].speaker.Play();
		}
	}
	/// <summary>
	/// Rebuilds every derived stat from init times its modifier slot, so it must run after each
	/// modifier change. Elements use the slot value directly when it rises above 1 on a zero base:
	/// a fire aura of 0.5 gives slot 1.5 and damFire 1.5, or 1.2 with a base of 0.8.
	/// </summary>
	private void UpdateComponents() {
		this.resistance[1] = this.init.resistance[1] * this.modifier[18];
		this.resistance[5] = this.init.resistance[5] * this.modifier[19];
		this.resistance[6] = this.init.resistance[6] * this.modifier[20];
		this.resistance[2] = this.init.resistance[2] * this.modifier[21];
		this.resistance[0] = this.init.resistance[0];
		this.resistance[4] = this.init.resistance[4];
		this.resistance[3] = this.init.resistance[3];
		this.attack.CtC = this.init.CtC * this.modifier[22];
		this.attack.damMax = this.init.damMax * this.modifier[0];
		this.attack.damMin = this.init.damMin * this.modifier[0];
		if (this.modifier[14] > 1f && this.init.damIce == 0f) {
			this.attack.damIce = this.modifier[14];
		} else {
			this.attack.damIce = this.init.damIce * this.modifier[14];
		}
		if (this.modifier[17] > 1f && this.init.damLightning == 0f) {
			this.attack.damLightning = this.modifier[17];
		} else {
			this.attack.damLightning = this.init.damLightning * this.modifier[17];
		}
		if (this.modifier[1] > 1f && this.init.damFire == 0f) {
			this.attack.damFire = this.modifier[1];
		} else {
			this.attack.damFire = this.init.damFire * this.modifier[1];
		}
		this.attack.damBleeding = this.init.damBleeding * this.modifier[2];
		if (this.modifier[3] > 1f && this.init.damPoison == 0f) {
			this.attack.damPoison = this.modifier[3];
		} else {
			this.attack.damPoison = this.init.damPoison * this.modifier[3];
		}
		if (this.modifier[13] > 1f && this.init.damMagic == 0f) {
			this.attack.damMagic = this.modifier[13];
		} else {
			this.attack.damMagic = this.init.damMagic * this.modifier[13];
		}
		this.attack.rating = (int)((float)this.init.attackRating * this.modifier[4]);
		// The attack delay is truncated to whole seconds before the 0.2 floor is applied: 1.5 ·
		// 0.7 = 1.05 becomes 1.
		this.attack.speed = (int)((float)this.init.attackSpeed * this.modifier[5]);
		if (this.attack.speed < 0.2f) {
			this.attack.speed = 0.2f;
		}
		this.defense.rating = (int)((float)this.init.defense * this.modifier[6]);
		// Block chance is capped by this enemy's own aura: 0.75 for immortal owners, 0.35 for all
		// others. A target receiving 100 from a block aura gets 0.01 · 101 = 1.01, which is capped
		// to 0.35, while the owner's 50 gives 0.51.
		if (this.modifier[11] != 1f && this.init.CtB == 0f) {
			this.defense.toBlock = 0.01f * this.modifier[11];
		} else {
			this.defense.toBlock = this.init.CtB * this.modifier[11];
		}
		if (this.auraType == eAuraType.immortal && this.defense.toBlock > 0.75f) {
			this.defense.toBlock = 0.75f;
		} else if (this.auraType != eAuraType.immortal && this.defense.toBlock > 0.35f) {
			this.defense.toBlock = 0.35f;
		}
		this.movement.rushSpeed = this.init.rushSpeed * this.modifier[7];
		// The speed modifier also sets the walk animation speed, so slowed enemies animate more
		// slowly too.
		this.movement.animSpeed = this.modifier[7];
		this.AI.agroRange = this.init.agroRange * this.modifier[8];
		if (this.AI.agroRange < 1f) {
			this.AI.agroRange = 1f;
		}
		this.attack.range = this.init.attackRange * this.modifier[9];
		if (this.attack.range < 1f) {
			this.attack.range = 1f;
		}
		// Lowering lifeMax also lowers life to fit; raising it does not heal.
		this.lifeMax = this.init.lifeMax * this.modifier[23];
		if (this.life > this.lifeMax) {
			this.life = this.lifeMax;
		}
		// Regeneration is additive: init.lifeReg plus slot 10, which starts at 0.
		this.lifeReg = this.init.lifeReg + this.modifier[10];
		// Reflect uses 0.1 per unit of modifier when the base is zero and the slot is not 1: a
		// slot of 2 gives 0.2.
		if (this.modifier[12] != 1f && this.init.damageReflect == 0f) {
			this.attack.damReflect = 0.1f * this.modifier[12];
		} else {
			this.attack.damReflect = this.init.damageReflect * this.modifier[12];
		}
		this.AI.corpseExplosion = this.modifier[16];
	}
	/// <summary>
	/// Shows the list-colour debug sphere only when the game enables list display.
	/// </summary>
	public void SetDebugSphere(eEnemyList type, bool active = true) {
		if (this.remote.gameControl.showEnemyList) {
			this.debugSphere.SetActive(active);
			this.debugSphere.GetComponent<Renderer>().material = this.remote.gameControl.debugMat[(int)type];
		}
	}
	/// <summary>
	/// Must run before the first Update. It fills remote, the per-enum arrays and the init values
	/// from monClass, scaled by quality, and finishes by hiding the enemy and computing its stats.
	/// Slots 10 and 16 of modifier start at 0 because they are added or copied, not multiplied.
	/// </summary>
	public void Initialize(Player_Control mainPlayer, missileControl refMisControl, EnemyQualityClass qualityScale) {
		this.remote.playerControl = mainPlayer;
		this.remote.missControl = refMisControl;
		this.remote.dungeonControl = InstanceFinder.Find<Dungeon_Control>();
		this.remote.gameControl = InstanceFinder.Find<Game_Control>();
		this.remote.spawnControl = InstanceFinder.Find<Spawn_Control>();
		this.remote.lootControl = InstanceFinder.Find<floorLoot>();
		this.remote.grenadeControl = InstanceFinder.Find<Grenade_Control>();
		this.remote.eventControl = InstanceFinder.Find<EventControl>();
		this.animator = base.GetComponent<Animator>();
		this.animator.SetFloat("speed", 0f);
		this.animator.SetFloat("walkType", 0f);
		this.modifier = new float[Enemy_Control.eEnemyModNames.Length];
		for (int i = 0; i < this.modifier.Length; i++) {
			if (i == 10 || i == 16) {
				this.modifier[i] = 0f;
			} else {
				this.modifier[i] = 1f;
			}
		}
		this.MoT = new List<Enemy_Control.structModOverTime>();
		// One AudioSource is added per speaker type, and sfxPlay picks it by the speaker type
		// given for each sound.
		this.soundPlayer = new Enemy_Control.SoundPlayer[Enemy_Control.eEnemySpeakerTypeNames.Length];
		for (int j = 0; j < Enemy_Control.eEnemySpeakerTypeNames.Length; j++) {
			this.soundPlayer[j].speakerType = (eEnemySpeakerType)j;
			this.soundPlayer[j].speaker = base.gameObject.AddComponent<AudioSource>();
			this.remote.gameControl.SetupAudioSource(this.soundPlayer[j].speaker, eAudioMixerType.Action, true, false);
		}
		this.soundClip = new Enemy_Control.SoundClip[Enemy_Control.eEnemySoundTypeNames.Length];
		for (int k = 0; k < Enemy_Control.eEnemySoundTypeNames.Length; k++) {
			this.soundClip[k].soundType = (eEnemySoundType)k;
			this.soundClip[k].speakerType = this.monClass.soundClip[k].speakerType;
			this.soundClip[k].clip = this.monClass.soundClip[k].clip;
		}
		this.audioBuffSFX = base.gameObject.AddComponent<AudioSource>();
		this.remote.gameControl.SetupAudioSource(this.audioBuffSFX, eAudioMixerType.Action, true, false);
		this.sfxBuff = this.remote.spawnControl.buffSFX;
		this.movement.path = new List<Vector2Int>();
		this.movement.AStarDepth = this.monClass.AStarDepth;
		this.movement.tile = Dungeon_Control.Pos2Tile(base.transform.position);
		this.movement.sectorNow = this.remote.dungeonControl.activeTileMap[this.movement.tile.x, this.movement.tile.y].sector;
		this.movement.sectorLast = this.movement.sectorNow;
		base.transform.parent = this.remote.dungeonControl.activeSectors[this.movement.sectorNow].LOGIC.transform;
		this.gameCam = this.remote.gameControl.gameCam.GetComponent<Camera>();
		// Finds the child objects by tag. Of these, Kill null-checks only specialEffectDeath;
		// weapon and shield tags spawn a random prop from the class.
		Transform[] children = base.transform.GetComponentsInChildren<Transform>();
		for (int l = 0; l < children.Length; l++) {
			Transform child = children[l];
			switch (child.tag) {
			case "fxChilled":
				this.chilledMesh = child.gameObject;
				this.chilledMesh.SetActive(false);
				break;
			case "fxSphere":
				this.auraSphere = child.gameObject;
				this.auraSphere.SetActive(false);
				break;
			case "pivotBuffFX":
				this.goBuffFX = child.gameObject;
				break;
			case "outline":
				this.outline = child.gameObject;
				this.outline.transform.GetComponent<Renderer>().material.SetColor("_Color", qualityScale.outlineColor);
				this.outline.SetActive(false);
				break;
			case "visuals":
				this.visuals = child.gameObject;
				break;
			case "auraPlane":
				this.auraPlane = child.gameObject;
				this.auraPlane.SetActive(false);
				break;
			case "debugSphere":
				this.debugSphere = child.gameObject;
				this.debugSphere.SetActive(false);
				break;
			case "mesh":
				this.mesh = child.gameObject;
				break;
			case "rig":
				this.rig = child.gameObject;
				break;
			case "fxFreeze":
				this.freezeMesh = child.gameObject;
				this.freezeMesh.SetActive(false);
				break;
			case "pivot1Hand":
			{
				GameObject weapon = UnityEngine.Object.Instantiate<GameObject>(this.monClass.item1Hand[Random.Range(0, this.monClass.item1Hand.Length)]);
				weapon.transform.parent = child.transform;
				weapon.transform.position = child.position;
				weapon.transform.rotation = child.rotation;
				break;
			}
			case "pivotShield":
			{
				GameObject shield = UnityEngine.Object.Instantiate<GameObject>(this.monClass.itemShield[Random.Range(0, this.monClass.itemShield.Length)]);
				shield.transform.parent = child.transform;
				shield.transform.position = child.position;
				shield.transform.rotation = child.rotation;
				break;
			}
			case "specialEffectDeath":
				this.specialEffectDeath = child.gameObject;
				this.specialEffectDeath.SetActive(false);
				break;
			}
		}
		// One instance of each buff prefab is created under pivotBuffFX, with array indexes
		// matching eEnemyBuffFX for EnableBuffFX.
		this.goBuff = new GameObject[this.remote.spawnControl.buffFX.Length];
		this.buffFX = new ParticleSystem[this.remote.spawnControl.buffFX.Length];
		for (int m = 0; m < this.remote.spawnControl.buffFX.Length; m++) {
			this.goBuff[m] = UnityEngine.Object.Instantiate<GameObject>(this.remote.spawnControl.buffFX[m]);
			this.goBuff[m].transform.parent = this.goBuffFX.transform;
			this.goBuff[m].transform.localPosition = Vector3.zero;
			this.buffFX[m] = this.goBuff[m].transform.GetComponent<ParticleSystem>();
		}
		this.difMat = new List<UnityEngine.Material>();
		UnityEngine.Material[] materials = this.mesh.GetComponent<Renderer>().materials;
		for (int n = 0; n < materials.Length; n++) {
			UnityEngine.Material material = materials[n];
			// Only materials using the named shader are kept for the champion and rare effect,
			// which also scales those enemies up by 1.25 to 1.35.
			if (material.shader.name == "shader/enemy_dif") {
				this.difMat.Add(material);
			}
			if (material.name == "outline") {
				material.SetColor("_Color", qualityScale.outlineColor);
			}
		}
		if (this.quality == eEnemyQualityType.champion || this.quality == eEnemyQualityType.rare) {
			foreach (UnityEngine.Material difMaterial in this.difMat) {
				difMaterial.shader = qualityScale.fxShader;
				difMaterial.SetColor("_fxColor", qualityScale.fxColor);
				difMaterial.SetFloat("_fxStrength", qualityScale.fxStrength);
			}
			float scale = Random.Range(1.25f, 1.35f);
			base.transform.localScale = new Vector3(scale, scale, scale);
		}
		if (string.IsNullOrEmpty(this.nameID)) {
			this.nameID = this.monClass.NameID;
		}
		this.xp = (int)((float)this.xp * this.monClass.experience);
		this.xp = (int)((float)this.xp * qualityScale.experience);
		// Maximum life is the inspector value times a random class roll times quality: 100 · 1.1 ·
		// 2 = 220. The enemy starts at full life.
		this.init.lifeMax = this.init.lifeMax * Random.Range(this.monClass.lifeMin, this.monClass.lifeMax);
		this.init.lifeMax = this.init.lifeMax * qualityScale.life;
		this.lifeMax = this.init.lifeMax;
		this.life = this.lifeMax;
		this.init.lifeReg = this.monClass.lifeReg + qualityScale.regeneration;
		this.dotActive = new bool[Enemy_Control.eDamatTypeNames.Length];
		this.init.rushSpeed = this.monClass.rushSpeed * Random.Range(0.9f, 1.1f);
		this.init.rushSpeed = this.init.rushSpeed * qualityScale.rushSpeed;
		this.movement.animSpeed = 1f;
		this.attack.mode = this.monClass.attackMode;
		this.attack.grenadeType = this.monClass.grenadeType;
		this.attack.grenadeEffectRadiusMin = this.monClass.grenadeEffectRadiusMin;
		this.attack.grenadeEffectRadiusMax = this.monClass.grenadeEffectRadiusMax;
		this.init.damMin = this.init.damMin * this.monClass.damMin;
		this.init.damMin = this.init.damMin * qualityScale.damage;
		// Minimum damage is floored at 1, and maximum damage is raised to the minimum if it ends
		// up lower.
		if (this.init.damMin < 1f) {
			this.init.damMin = 1f;
		}
		this.init.damMax = this.init.damMax * this.monClass.damMax;
		this.init.damMax = this.init.damMax * qualityScale.damage;
		if (this.init.damMax < this.init.damMin) {
			this.init.damMax = this.init.damMin;
		}
		this.init.CtC = this.monClass.CtC + qualityScale.chanceToCrit;
		// The class attack rating and defense values multiply the inspector values before quality
		// scaling.
		this.init.attackRating = (int)((float)this.monClass.attRating * (float)this.init.attackRating);
		this.init.attackRating = (int)((float)this.init.attackRating * qualityScale.attackRating);
		this.init.attackRange = this.monClass.attRange;
		this.init.attackSpeed = this.monClass.attSpeed;
		this.init.attackSpeed = this.init.attackSpeed * qualityScale.attackSpeed;
		this.attack.rate = this.monClass.attFrequency;
		this.attack.rate = this.attack.rate * qualityScale.attackRate;
		this.attack.lifeDrain = this.monClass.lifeDrain;
		this.init.damFire = this.monClass.damFire;
		this.attack.durFire = this.monClass.durFire;
		this.init.damIce = this.monClass.damIce;
		this.attack.durIce = this.monClass.durIce;
		this.init.damLightning = this.monClass.damLightning;
		this.init.damPoison = this.monClass.damPoison;
		this.attack.durPoison = this.monClass.durPoison;
		this.init.damBleeding = this.monClass.damBleeding;
		this.attack.durBleeding = this.monClass.durBleeding;
		this.init.damMagic = this.monClass.damMagic;
		this.attack.durMagic = this.monClass.durMagic;
		this.attack.damDeath = this.monClass.damDeath;
		this.init.damageReflect = this.monClass.damReflect;
		this.attack.missileFX = this.monClass.missileFX;
		this.DoT = new List<DoTClass>[2];
		this.DoT[0] = new List<DoTClass>();
		this.DoT[1] = new List<DoTClass>();
		this.smallDoT = new float[2];
		this.dotInterval = 0.1f;
		this.init.defense = (int)((float)this.monClass.defenseRating * (float)this.init.defense);
		this.init.defense = (int)((float)this.init.defense * qualityScale.defenseRating);
		this.init.CtB = this.monClass.toBlock + qualityScale.chanceToBlock;
		this.defense.damDec = this.monClass.damDecrease;
		this.resistance = new float[this.monClass.resist.Length];
		this.init.resistance = new float[this.monClass.resist.Length];
		for (int r = 0; r < this.monClass.resist.Length; r++) {
			// Each resistance is read from the class table column for the current difficulty.
			this.init.resistance[r] = this.monClass.resist[r].strength[(int)this.remote.gameControl.arcade.difficulty];
		}
		this.state = new Enemy_Control.StateMachine[Enemy_Control.eEnemyStateNames.Length];
		for (int s = 0; s < Enemy_Control.eEnemyStateNames.Length; s++) {
			this.state[s].stateType = (eEnemyState)s;
			this.state[s].defaultDuration = this.monClass.state[s].duration;
			this.state[s].delay = this.monClass.state[s].delay;
			this.state[s].chance = this.monClass.state[s].chance;
		}
		// The attack state's cooldown is the attack rate, replacing the class delay.
		this.state[1].delay = this.attack.rate;
		if (qualityScale.enemyState != null && qualityScale.enemyState.Length > 0) {
			for (int q = 0; q < qualityScale.enemyState.Length; q++) {
				int stateIndex = (int)qualityScale.enemyState[q].state;
				// Quality can scale the entry chance of chosen states, for example making hits or
				// flees more or less likely.
				this.state[stateIndex].chance = this.state[stateIndex].chance * qualityScale.enemyState[q].multiplier;
			}
		}
		this.skill.resurrectChance = this.monClass.skill.resurrectChance + qualityScale.resurrectAbilityAdd;
		this.skill.resurrectInterval = this.monClass.skill.resurrectInterval;
		this.skill.type = this.monClass.skill.type;
		this.AI.isAlive = true;
		this.AI.visibleRange = this.monClass.AI.visibleRange;
		this.AI.spotRange = this.monClass.AI.spotRange * qualityScale.spotRange;
		this.AI.chanceToSpot = this.monClass.AI.chanceToSpot * qualityScale.chanceToSpot;
		this.init.agroRange = this.monClass.AI.agroRange * qualityScale.agroRange;
		this.AI.agroDuration = this.monClass.AI.agroDuration * qualityScale.agroDuration;
		this.AI.spotInterval = this.monClass.AI.spotInterval;
		this.AI.rushRange = this.monClass.AI.rushRange * qualityScale.rushRange;
		this.AI.firstAgro = true;
		this.AI.state = eEnemyState.observe;
		// Enemies that can resurrect also listen for deaths, so Update can pick them as the
		// corpse's listener.
		if (this.monClass.AI.listenToOtherDied || this.skill.resurrectChance > 0f) {
			this.AI.listenToOtherDied = true;
		}
		this.AI.alertRange = this.monClass.AI.alertRange;
		this.AI.alertChance = this.monClass.AI.alertChance * qualityScale.alertChance;
		// In arena, a rare enemy that was not resurrected has a 25% chance to carry a score
		// multiplier, but only while fewer than 3 are on the map and the multiplier is below 10.
		if (this.remote.gameControl.gameSettings.arcadeMode == eArcadeMode.arena && this.quality == eEnemyQualityType.rare && this.remote.gameControl.arenaMultiplierPos.Count < 3 && Random.value < 0.25f && !this.resurrected && this.remote.gameControl.arenaControl.scoreMultiplier < 10) {
			this.hasMultiplier = true;
		}
		this.UpdateVisibility(false);
		this.UpdateComponents();
	}
	/// <summary>
	/// Maps the aura type to the mod it applies; auraLastTime is set to now, so the first pulse
	/// comes auraDelay (4 s at start) later.
	/// </summary>
	public void InitAura(eAuraType type, float value, float range) {
		this.auraValue = value;
		this.auraRange = range;
		switch (type) {
		case eAuraType.heal:
			this.auraMod = eEnemyMod.lifeReg;
			break;
		case eAuraType.speed:
			this.auraMod = eEnemyMod.speed;
			break;
		case eAuraType.damage:
			this.auraMod = eEnemyMod.damage;
			break;
		case eAuraType.defense:
			this.auraMod = eEnemyMod.defense;
			break;
		case eAuraType.fire:
			this.auraMod = eEnemyMod.damFire;
			break;
		case eAuraType.poison:
			this.auraMod = eEnemyMod.damPoison;
			break;
		case eAuraType.immortal:
			this.auraMod = eEnemyMod.ctB;
			break;
		case eAuraType.thorns:
			this.auraMod = eEnemyMod.thorns;
			break;
		case eAuraType.ice:
			this.auraMod = eEnemyMod.damIce;
			break;
		}
		this.auraLastTime = Time.time;
		this.auraSphere.GetComponent<Renderer>().material.SetFloat("_Offset", Random.Range(0f, 1f));
	}
	public static int CompareAIDist(Enemy_Control a, Enemy_Control b) {
		return a.distanceToPlayer.CompareTo(b.distanceToPlayer);
	}
	/// <summary>
	/// Sorts by distance and breaks ties by lower life.
	/// </summary>
	public static int CompareAIDistHP(Enemy_Control a, Enemy_Control b) {
		int result = a.distanceToPlayer.CompareTo(b.distanceToPlayer);
		if (result == 0) {
			return a.life.CompareTo(b.life);
		}
		return result;
	}
	public static int CompareAILife(Enemy_Control a, Enemy_Control b) {
		return a.life.CompareTo(b.life);
	}
	public static int CompareWeight(Enemy_Control a, Enemy_Control b) {
		return a.sortWeight.CompareTo(b.sortWeight);
	}
	/// <summary>
	/// The parameters are swapped, so sorting with this comparer orders enemies by descending
	/// helpDistance.
	/// </summary>
	public static int CompareHelpDist(Enemy_Control b, Enemy_Control a) {
		return a.helpDistance.CompareTo(b.helpDistance);
	}
	static Enemy_Control() {
		Enemy_Control.eEnemyModNames = Enum.GetNames(typeof(eEnemyMod));
		Enemy_Control.eEnemySpeakerTypeNames = Enum.GetNames(typeof(eEnemySpeakerType));
		Enemy_Control.eEnemySoundTypeNames = Enum.GetNames(typeof(eEnemySoundType));
		Enemy_Control.eDamatTypeNames = Enum.GetNames(typeof(eDamageType));
		Enemy_Control.eEnemyStateNames = Enum.GetNames(typeof(eEnemyState));
	}

	/// <summary>
	/// Live attack values; UpdateComponents rewrites most of them from init and the modifiers, and
	/// MakeDamage stores the last to-hit here.
	/// </summary>
	[Serializable]
	public struct AttackComponent
	{
		public eEnemyAttackMode mode;
		public eGrenadeType grenadeType;
		public int grenadeEffectRadiusMin;
		public int grenadeEffectRadiusMax;
		public float toHit;
		public float damMin;
		public float damMax;
		/// <summary>
		/// A probability from 0 to 1 compared with Random.value; a crit doubles the rolled damage.
		/// </summary>
		public float CtC;
		public int CtCAdd;
		public int rating;
		public float range;
		public float speed;
		public float rate;
		public float lifeDrain;
		public float damFire;
		public float durFire;
		public float damIce;
		public float durIce;
		public float damLightning;
		public float damPoison;
		public float durPoison;
		public float damMagic;
		public float durMagic;
		public float damBleeding;
		public float durBleeding;
		public int damDeath;
		public float damReflect;
		public eMissFX missileFX;
	}

	[Serializable]
	public struct DefenseComponent
	{
		public int rating;
		public float toBlock;
		public float damDec;
	}

	[Serializable]
	public struct EnemyBehaviour
	{
		public bool isActive;
		public bool isAlive;
		public bool isOnScreen;
		public bool isTargetable;
		public bool readyToFight;
		public bool isVisible;
		public bool lineOfSightToPlayer;
		public bool lineOfSightToTarget;
		public Vector3 targetPosition;
		public float lastTimeLoS;
		public bool blind;
		public float visibleRange;
		public float spotRange;
		public float chanceToSpot;
		public float spotInterval;
		public float lastSpotCheck;
		public bool firstAgro;
		public bool agroOn;
		public float agroRange;
		public float agroDuration;
		public float rushRange;
		public float alertRange;
		public float alertChance;
		public eEnemyState state;
		public bool doInit;
		public bool listenToOtherDied;
		public float forcedStateDuration;
		public bool forcedState;
		public bool forcedAgro;
		public bool enraged;
		public bool chilled;
		public bool frozen;
		public bool spendLife;
		public float corpseExplosion;
	}

	private struct RemoteScript
	{
		public Player_Control playerControl;
		public Game_Control gameControl;
		public missileControl missControl;
		public Dungeon_Control dungeonControl;
		public Spawn_Control spawnControl;
		public floorLoot lootControl;
		public Grenade_Control grenadeControl;
		public EventControl eventControl;
	}

	public struct strInit
	{
		public float damMax;
		public float damMin;
		public float damFire;
		public float damIce;
		public float damLightning;
		public float damBleeding;
		public float damPoison;
		public float damMagic;
		public int attackRating;
		public float attackSpeed;
		public int defense;
		public float rushSpeed;
		public float agroRange;
		public float attackRange;
		public float lifeMax;
		public float lifeReg;
		public float CtB;
		public float CtC;
		public float damageReflect;
		public float[] resistance;
	}

	private struct SoundClip
	{
		public eEnemySoundType soundType;
		public eEnemySpeakerType speakerType;
		public AudioClip[] clip;
	}

	private struct SoundPlayer
	{
		public eEnemySpeakerType speakerType;
		public AudioSource speaker;
	}

	/// <summary>
	/// Per-state timing: startTime begins the running timer, duration is the varied length, and
	/// lastTime drives the cooldown compared against delay.
	/// </summary>
	private struct StateMachine
	{
		public eEnemyState stateType;
		public float startTime;
		public float lastTime;
		public float defaultDuration;
		public float duration;
		public float delay;
		public float chance;
	}

	private struct strSkillBehaviour
	{
		public eEnemyQualityType resurrectMonQuality;
		public int resurrectMonLvl;
		public Vector3 resurrectMonPos;
		public MonsterClass resurrectMonClass;
		public eEnemySkillType type;
		public float resurrectChance;
		public float resurrectInterval;
		public float lastCall;
	}

	/// <summary>
	/// One timed mod: its value is added to the modifier slot of its type for duration seconds from
	/// startTime; auraType marks mods received from an aura.
	/// </summary>
	[Serializable]
	private struct structModOverTime
	{
		public eEnemyMod type;
		public float value;
		public float startTime;
		public float duration;
		public eAuraType auraType;
	}

	[Serializable]
	public struct structMovement
	{
		/// <summary>
		/// Waypoint tiles, nearest first; Move removes each one as it is reached, and step is the
		/// unit XZ direction toward the first.
		/// </summary>
		public List<Vector2Int> path;
		public Vector2 step;
		public Vector2Int tile;
		public Vector3 knockBackPos;
		public Vector3 rammerPos;
		public int AStarDepth;
		public int sectorNow;
		public int sectorLast;
		public Vector2Int oldTargetTile;
		public float rushSpeed;
		public float animSpeed;
	}
}
