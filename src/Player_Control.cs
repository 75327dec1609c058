/*
 * Handles reaction power-ups, the force shield and the wild blow melee skill for the player.
 * CheckReaction draws each stored reaction once in random order, rolls its percent chance and
 * either starts a timed power-up, shields the player, or acts on nearby enemies found by
 * GetEnemiesInRange. InitForceShield merges new shield values into forceShield, DisableForceShield
 * zeroes them, and both refresh the shader through UpdateForceShield. InitWildBlow arms the
 * wildblow state and StartWildBlow locks skill buttons until StopWildblow unlocks them.
 * UpdateWildBlow uses the multiplier set by InitWildBlow to build fresh targets and damage on each
 * call.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Player_Control : MonoBehaviour {

	//TargetWeight
	private float[] targetWeightDirection;
	private float[] targetWeightDistance;
	[Header("TargetWeight")]
	public float weightDistance = 0f;
	public float weightDirection = 0f;

	[Header("Basic Stats")]
	public int lvl;				//Level
	public float exp = 0;		//EXP
	public int str = 0;	    	//Strength
	public int dex = 0;			//Dexterity
	public int vit = 0;			//Vitality
	public int spi = 0;			//Spirit
	
	[Header("Life")]
	public float life;			//CurrentLife
	public float lifeMax;		//MaxLife
	public float lifeReg = 0.0f;

	private float lifeRegInterval;
	private float lifeRegIntervalLastTime;

	[Header("Misc")]
	public float findGoldProc = 0f;		//Find Gold
	public float findMagicProc = 0f;			//Find Magic Item

	public BasePlayerStats init;

	private float dotInterval;
	private float lastDotTime = 0f;
	public float durabilityFactor;

	public int skillReset = 0;

	[Header("Health Potion")]
	public Potion	potion;
	private float 	potionRefillPerHit;

	[Header("Player Stats")]
	public Stats						statPoints;
	[Header("Player Skills")]
	public int							skillPointsAvaliable;
	public int							skillPointsUsed;

	[Header("Player Components")]
	public ComponentClass[] component;

	[Header("Remote Scripts")]
	private RemoteScript 				remote;

	[Header("Behaviour")]
	public AIComponent AI;

	private strQueuedTarget queuedTarget;

	[Header("Offensive Stats")]
	public AttackComponent[]			attack;
	public AttackComponent[]			attEquip;

	[Header("Attack Effect")]
	private List<UserAttack> userAttackList;
		
	[Header("Cast Stats")]
	public CastComponent					cast;
	public CastComponent					castEquip;


	[Header("Damage over Time")]
	public List<DoTClass> DoT;

	[Header("Mod over Time")]
	public List<structComponentOverTime> CoT;
	public PowerUpClass powerUp;

	[Header("Defensive Stats")]
	public DefenseComponent				defense;
	private DefenseComponent			defEquip;
	
	[Header("Resistances")]
	public int							resistFire;
	public int							resistFireMax;
	public int							resistIce;
	public int							resistIceMax;
	public int							poisonCure;
	public int 							poisonCureMax;
	public int							resistLightning;
	public int							resistLightningMax;
	
	[Header("Audio")]
	private SoundPlayer[]				soundPlayer;
	public SoundClip[]					soundClip;

	[Header("Grid Movement")]
	public Movement						movement;

	[Header("Animator Control")]
	public Animator                         animator;


	private Material						xpBarMaterial;

	private Material						flaskFxMaterial;
	public GameObject						goFlaskFx;
	public GameObject						goFlaskBg;

	private Renderer deathScreen;

	private Material lifeMat;

	[Header("used FX")]
	public ParticleSystem[]      				bodyHitFX;
	public GameObject meshWildBlow;
	public GameObject moveFX;

	[Header("Item Pivots")]
	public GameObject[]                              handWeapon;
	public GameObject[]                              holsterWeapon;
	public GameObject                            handShield;
	public GameObject                            holsterShield;
	public GameObject                           faceCam;
	public GameObject                               helmet;

	[Header("Armor Slots")]
	public GameObject[]                             armorSlot;

	private bool 									critHappened = false;
	private float 									physDamage;

	public 		Color								lifebarColor;
	public 		float                                 barter = 0f;

	[Header("Enemy Resistance Decrease")]
	public float[] 								pierceEnemyRes = new float[7];

	public float cooldownIdentify;
	public float cooldownPortal;
	public ForceShield forceShield;

	public AudioClip forceShieldStartClip;
	public AudioClip forceShieldEndClip;

	public float cooldownSkill = 0f;

	/// <summary>
	/// Slot 0 holds reactions added with onHit true and slot 1 the rest, so both lists must exist
	/// before AddReaction or CheckReaction index them.
	/// </summary>
	public List<Reaction>[] reactions;
	public AudioClip[] powerUpClip;
	public AudioSource powerUpAudioSource;

	private Vector3 addHeight = new Vector3 (0f, 0.7f, 0f);
	public strWildBlow wildblow;

	/// <summary>
	/// reactionIndex picks the list in reactions, 0 for on-hit entries and 1 for the others; an
	/// empty list does nothing.
	/// </summary>
	public void CheckReaction (int reactionIndex) {
		if (reactions [reactionIndex].Count > 0) {
			//transfer Reactionlist
			List<Reaction> localReactions = new List<Reaction> ();
			foreach (Reaction reaction in reactions[reactionIndex]) {
				Reaction tempReaction = new Reaction ();
				tempReaction.powerup = reaction.powerup;
				tempReaction.chance = reaction.chance;
				tempReaction.value = reaction.value;
				localReactions.Add (tempReaction);
			}
			// A power-up type goes in here only after its roll succeeds, so a second entry of the
			// same type is skipped only if an earlier one already fired.
			List<ePowerUp> addedPowerUps = new List<ePowerUp>();
			Reaction currentPowerup;
			List<DamageClass> dmgList = new List<DamageClass>();
			do {
				// The int overload of Random.Range excludes its upper bound, so the index is
				// always valid; removing each drawn entry means every copy is tried exactly once.
				currentPowerup = localReactions[Random.Range(0, localReactions.Count)];
                localReactions.Remove(currentPowerup);

				if (!addedPowerUps.Contains (currentPowerup.powerup)) {
					// chance is a percentage: 25 succeeds when Random.value*100 is at most 25,
					// about one time in four, and 100 or more always succeeds.
					if (Random.value * 100 <= currentPowerup.chance) {
						addedPowerUps.Add (currentPowerup.powerup);
						float tempFloat = 0f;

						// Timed power-ups start only while no power-up is active, yet a success
						// here still counts in addedPowerUps. The second switch below runs
						// regardless of powerUp.active.
						if (!powerUp.active) {
							switch (currentPowerup.powerup) {
							case ePowerUp.resist :
									PlayPowerUpSFX (currentPowerup.powerup);
									tempFloat = currentPowerup.value;
									StartPowerUp (ePowerUp.resist, 10f, new float[] { tempFloat, tempFloat, tempFloat, tempFloat });
								break;
							case ePowerUp.attack:
									PlayPowerUpSFX (currentPowerup.powerup);
									// value 10 gives tempFloat 1 and the array {30, 30, 100, 100,
									// 300}; value 5 halves each entry.
									tempFloat = currentPowerup.value/10f;
									StartPowerUp (ePowerUp.attack, 10f, new float[] { 30f*tempFloat, 30f*tempFloat, 100f*tempFloat, 100f*tempFloat, 300f*tempFloat });
								break;
							case ePowerUp.defend:
									PlayPowerUpSFX (currentPowerup.powerup);
									// Scaled like the attack case: value 20 gives {400, 100, 100,
									// 200, 100}.
									tempFloat = currentPowerup.value/10;
									StartPowerUp (ePowerUp.defend, 15f, new float[] { 200f*tempFloat, 50f*tempFloat, 50f*tempFloat, 100f*tempFloat, 50f*tempFloat });
								break;
							case ePowerUp.stats :
									PlayPowerUpSFX (currentPowerup.powerup);
									tempFloat = currentPowerup.value;
									StartPowerUp (ePowerUp.stats, 15f, new float[] { tempFloat, tempFloat,tempFloat,tempFloat});
								break;
							case ePowerUp.speed :
									PlayPowerUpSFX (currentPowerup.powerup);
									tempFloat = currentPowerup.value;
									StartPowerUp (ePowerUp.speed, 5f, new float[] { tempFloat});
								break;
							case ePowerUp.heal :
									PlayPowerUpSFX (currentPowerup.powerup);
									tempFloat = currentPowerup.value;
									StartPowerUp (ePowerUp.heal, 5f, new float[] { tempFloat,tempFloat,tempFloat});
								break;
							}
						}
						switch (currentPowerup.powerup) {
						case ePowerUp.forceShield:
								PlayPowerUpSFX (currentPowerup.powerup);
								tempFloat = currentPowerup.value;
								// Duration 0 and only the first entry carries the value.
								StartPowerUp (ePowerUp.forceShield, 0f, new float[] { tempFloat,0f,0f,0f,0f,0f });
							break;
						case ePowerUp.fear :
								PlayPowerUpSFX (currentPowerup.powerup);
								tempFloat = currentPowerup.value;
								// value is the radius here, with at most 50 enemies affected.
								foreach (Enemy_Control enemy in GetEnemiesInRange (tempFloat, 50)) {
									enemy.ForceState (eEnemyState.flee, 5f);
								}
							break;
						case ePowerUp.knockBack :
								PlayPowerUpSFX (currentPowerup.powerup);
								tempFloat = currentPowerup.value;
								foreach (Enemy_Control enemy in GetEnemiesInRange (tempFloat, 50)) {
									enemy.ForceState (eEnemyState.knockBack, 3f);
								}
							break;
						case ePowerUp.corpsExplosion :
								PlayPowerUpSFX (currentPowerup.powerup);
								tempFloat = currentPowerup.value;
								// Unlike fear and knock back, the radius is fixed at 15 and value
								// sets how many enemies get the mod.
								foreach (Enemy_Control enemy in GetEnemiesInRange (15f,(int)tempFloat)) {
									enemy.AddModOverTime (eEnemyMod.explodeOnDeath, 1f, 10f, eAuraType.none);
								}
							break;
						case ePowerUp.poisonNova :
								// Nova cases show a particle effect instead of PlayPowerUpSFX.
								// dmgList is shared, so it is cleared first to send only this
								// nova's damage to enemies within 3 units.
								remote.gameControl.StartParticleFX (transform.position + new Vector3 (0f, 0.4f, 0f), eParticleFX.poisonNova, 0);
							tempFloat = currentPowerup.value;	
							dmgList.Clear ();
								dmgList.Add (new DamageClass (eDamageType.poison, tempFloat, 6f, 0f, 0f));
								foreach (Enemy_Control enemy in GetEnemiesInRange (3f, 50)) {
									enemy.GetDamage (dmgList, false, false);
								}
							break;
						case ePowerUp.iceNova :
								remote.gameControl.StartParticleFX (transform.position + new Vector3 (0f, 0.4f, 0f), eParticleFX.iceNova, 0);
							tempFloat = currentPowerup.value;
								dmgList.Clear ();
								dmgList.Add (new DamageClass (eDamageType.ice, tempFloat, 6f, 0f, 0f));
								foreach (Enemy_Control enemy in GetEnemiesInRange(3f, 50)) {
									enemy.GetDamage (dmgList, false, false);
								}
							break;
						case ePowerUp.resetCooldowns :
								PlayPowerUpSFX (currentPowerup.powerup);
								// Passes -1 to ResetCooldowns.
								remote.skillButtonControl.ResetCooldowns (-1);
							break;
						}
					}
				}
			} while (localReactions.Count > 0);
		}
	}

	private void PlayPowerUpSFX (ePowerUp powerUp) {
		// Looks up the clip by the enum's integer value, so powerUpClip needs an entry at every
		// ePowerUp value that reaches this method.
		powerUpAudioSource.clip = powerUpClip [(int)powerUp];
		powerUpAudioSource.Play ();
	}

		

	/// <summary>
	/// Scans only spawnControl.enemies[1] for enemies that are alive, have life above 0 and lie
	/// within range by straight-line distance. The limit is checked after adding, so a maxTarget of
	/// 0 or less still returns at most one enemy.
	/// </summary>
	private List<Enemy_Control> GetEnemiesInRange (float range = 0f, int maxTarget = 0) {
		int currentTargets = 0;
		List<Enemy_Control> targets = new List<Enemy_Control> ();
		foreach (Enemy_Control enemy in remote.spawnControl.enemies[1]) {
			if (enemy.AI.isAlive && enemy.life > 0 && Vector3.Distance (enemy.transform.position, transform.position) <= range) {
				targets.Add (enemy);
				currentTargets++;
				if (currentTargets >= maxTarget) {
					break;
				}
			}
		}
		return targets;
	}

	/// <summary>
	/// onHit true stores the reaction in slot 0, otherwise slot 1.
	/// </summary>
	public void AddReaction (bool onHit, ePowerUp newPowerup, int newChance, int newValue) {
		Reaction newReaction = new Reaction (); ;
		newReaction.powerup = newPowerup;
		newReaction.chance = newChance;
		newReaction.value = newValue;
		int index = 0;
		if (!onHit) {
			index = 1;
		}
		reactions [index].Add (newReaction);
	}

	/// <summary>
	/// Removes only the first entry whose power-up, chance and value all match, so one duplicate
	/// remains per call and an unmatched entry removes nothing.
	/// </summary>
	public void RemoveReaction(bool onHit, ePowerUp newPowerup, int newChance, int newValue) {
		int index = 0;
		if (!onHit) {
			index = 1;
		}
		for (int i = 0; i < reactions [index].Count; i++) {
			if (reactions [index] [i].powerup == newPowerup) {
				if (reactions [index] [i].chance == newChance) {
					if (reactions [index] [i].value == newValue) {
						reactions [index].RemoveAt (i);
						break;
					}
				}
			}
		}
	}
	/// <summary>
	/// Ignored when life is 0 or less. lifeMax and each absorb or reflect value keep the larger of
	/// old and new, while life stacks. With life 30 of 50, adding 40 leaves lifeMax 50 and life
	/// clamped to 50. Percent inputs become fractions, so fire 25 gives 0.25.
	/// </summary>
	public void InitForceShield(float life, float poison, float fire, float ice, float lightning, float magic, float reflection) {
		if (life > 0) {
			forceShield.audioSource.clip = forceShield.startClip;
			forceShield.audioSource.Play ();
			forceShield.bubble.SetActive (true);
			forceShield.lifeMax = Mathf.Max (life, forceShield.lifeMax);
			forceShield.life = Mathf.Clamp (forceShield.life + life, 0f, forceShield.lifeMax);
			forceShield.absorbPoison = Mathf.Max (poison/100f, forceShield.absorbPoison);
			forceShield.absorbFire = Mathf.Max (fire/100f, forceShield.absorbFire);
			forceShield.absorbIce = Mathf.Max (ice/100f, forceShield.absorbIce);
			forceShield.absorbLightning = Mathf.Max (lightning/100f, forceShield.absorbLightning);
			forceShield.absorbMagic = Mathf.Max (magic/100f, forceShield.absorbMagic);
			forceShield.reflect = Mathf.Max (reflection/100f, forceShield.reflect);
			UpdateForceShield ();
		}
	}

	/// <summary>
	/// lifeMax is kept, so the shader update below sees zero life against the old maximum and sets
	/// its offset to 0.5.
	/// </summary>
	public void DisableForceShield (bool playAudio = false) {
		forceShield.life = 0f;
		forceShield.absorbPoison = 0f;
		forceShield.absorbFire = 0f;
		forceShield.absorbIce = 0f;
		forceShield.absorbLightning = 0f;
		forceShield.absorbMagic = 0f;
		forceShield.reflect = 0f;
		UpdateForceShield ();
		forceShield.bubble.SetActive (false);
		if (playAudio) {
			forceShield.audioSource.clip = forceShield.endClip;
			forceShield.audioSource.Play ();
		}
	}

	public void UpdateForceShield () {
		// Maps the life fraction to an offset, 0 at full life and 0.5 when empty; half life gives
		// 0.25.
		forceShield.matFX.SetFloat ("_vOffset", 0.5f - (forceShield.life / forceShield.lifeMax) / 2f);
	}


	/// <summary>
	/// damage is a percent, so 150 gives a multiplier of 1.5. The blow starts at once only when no
	/// melee, ranged or skill attack is underway; otherwise init stays true and it waits for
	/// StartWildBlow.
	/// </summary>
	public void InitWildBlow(float damage = 0f, float duration = 0f) {
		wildblow.init = true;
		wildblow.duration = duration;
		wildblow.damMultiplier = damage/100f;
		if (AI.state != ePlayerState.meleeAttack &&
			AI.state != ePlayerState.rangedAttack &&
			!AI.attackStarted &&
			AI.state != ePlayerState.skill) {
			StartWildBlow ();
		}
	}

	/// <summary>
	/// Clears attack flags before switching the animator to attackMode 6, so no pending normal
	/// attack finishes during the blow. Skill buttons stay locked until StopWildblow.
	/// </summary>
	private void StartWildBlow () {
		wildblow.init = false;
		wildblow.active = true;
		wildblow.startTime = Time.time;
		AI.attackStarted = false;
		AI.attackEnding = false;
		activateHandMelee ();
		animator.SetFloat ("attackMode", 6);
		meshWildBlow.SetActive (true);
		SfxPlay (ePlayerSoundType.wildBlow);
        remote.skillButtonControl.LockSkillButtons();
	}

	private void UpdateWildBlow () {
			//preparing
		wildblow.lastAttack = Time.time;
		wildblow.target.Clear ();
		foreach (Enemy_Control enemy in remote.spawnControl.enemies [1]) {
			if (enemy != null) {
				// Null, dead, out-of-range and already knocked-back enemies are left out of this
				// pass.
				if (enemy.AI.isAlive && enemy.distanceToPlayer <= AI.meleeRange && enemy.AI.state != eEnemyState.knockBack) {
					wildblow.target.Add (enemy);
				}
			}
		}
		if (wildblow.target.Count > 0) {
			wildblow.damage.Clear ();
			// Example: damMin 10 and damMax 20 rolling 16 with multiplier 1.5 gives 24; a crit
			// with critDamage 50 scales it by 1.5 to 36.
			physDamage = Random.Range (attack [(int)eAttackMode.melee].damMin, attack [(int)eAttackMode.melee].damMax);
			physDamage *= wildblow.damMultiplier;
            // Called once per pass that has targets, not once per target hit.
            remote.inventoryControl.UpdateDurability(eAttackMode.melee, 0f);
			critHappened = false;
			if (Random.value < attack [(int)eAttackMode.melee].critChance/100f) {
				critHappened = true;
				physDamage *= (attack [(int)eAttackMode.melee].critDamage + 100f)/100f;
			}
			if (physDamage > 0) {
				wildblow.damage.Add (new DamageClass (eDamageType.physic, physDamage, 0f, 0f, 0f));
			}
			// tempVector3 is only scratch space: y holds each element's maximum and x its minimum.
			// An element adds damage only when its maximum is above 0.
			Vector3 tempVector3 = Vector3.zero;
			tempVector3.y = attack [(int)eAttackMode.melee].damFireMax;
			if (tempVector3.y > 0) {
				tempVector3.x = attack [(int)eAttackMode.melee].damFire;
				wildblow.damage.Add (new DamageClass (eDamageType.fire, Random.Range (tempVector3.x, tempVector3.y)*wildblow.damMultiplier, 0f, 0f, 0f));
			}
			tempVector3.y = attack [(int)eAttackMode.melee].damIceMax;
			if (tempVector3.y > 0) {
				tempVector3.x = attack [(int)eAttackMode.melee].damIce;
				wildblow.damage.Add (new DamageClass (eDamageType.ice, Random.Range (tempVector3.x, tempVector3.y)*wildblow.damMultiplier, 3f, 0f, 0f));
			}
			tempVector3.y = attack [(int)eAttackMode.melee].damLightningMax;
			if (tempVector3.y > 0) {
				// Lightning always rolls from 1 up to its maximum.
				wildblow.damage.Add (new DamageClass (eDamageType.lightning, Random.Range (1f, tempVector3.y)*wildblow.damMultiplier, 0f, 0f, 0f));
			}
			tempVector3.x = attack [(int)eAttackMode.melee].damPoison;
			if (tempVector3.x > 0) {
				// Poison is a flat amount, not a roll, with 6 as its extra parameter like the
				// poison nova.
				wildblow.damage.Add (new DamageClass (eDamageType.poison, tempVector3.x*wildblow.damMultiplier, 6f, 0f, 0f));
			}
			wildblow.stunChance = attack [1].stunChance;
			wildblow.knockBackChance = attack [1].knockBack;
		//execute
			Vector2 tempVector2 = new Vector2 (0f, 0f);
			for (int i = 0; i < wildblow.target.Count; i++) {
				// AttackFromPlayer returns a Vector2: x above 0 counts as a hit, and y is passed
				// on to DrainLife. All targets share one roll and one crit result.
				tempVector2 = wildblow.target [i].AttackFromPlayer (this, wildblow.damage, wildblow.stunChance, wildblow.knockBackChance, critHappened);
				if (tempVector2.x >0) {
					// The first hit plays the crit or impact sound and the second plays a
					// multi-hit sound chosen by weapon type. Later hits play no sound.
					if (i == 0) {
						if (critHappened) {
							SfxPlay (ePlayerSoundType.crit);
						} else {
							SfxPlay (ePlayerSoundType.impact);
						}
					} else if (i == 1) {
						switch(attEquip[(int)eAttackMode.melee].weaponType) {
						// Value 0 of eWeaponType shares the blade sound with sword.
						case default(eWeaponType):
						case eWeaponType.sword:
							SfxPlay (ePlayerSoundType.multiBlade);
							break;
						case eWeaponType.mace: 
						case eWeaponType.staff:
							SfxPlay (ePlayerSoundType.multiBlunt);
							break;
						case eWeaponType.spear:
							SfxPlay (ePlayerSoundType.multiStab);
							break;
						}
					}
					// The leech check uses the attack entry for the current AI.attackMode rather
					// than the melee entry used for damage.
					if (attack[(int)AI.attackMode].lifeLeech > 0f) {
						DrainLife (tempVector2.y);
					}
				}
			}
		}
	}

	/// <summary>
	/// Mirrors StartWildBlow: turns off the mesh, stops the looped sound and unlocks the skill
	/// buttons locked there.
	/// </summary>
	private void StopWildblow () {
		wildblow.active = false;
		activateHandMelee ();
		remote.gameControl.SfxPlay (eUIsoundType.buffUncast  ,eUIspeakerType.ambient     ,null);
		meshWildBlow.SetActive (false);
		SfxStop (ePlayerSoundType.wildBlow);
        remote.skillButtonControl.UnlockSkillButtons();
	}

}
