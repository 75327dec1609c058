/*
 * Handles the player's state changes (talking to an NPC, walking to a portal or trigger, skills
 * and attacks) and the whole damage pipeline up to death. Incoming hits enter through
 * GetHitByEnemy, which reflects damage and hands the list to GetDamage. GetDamage scales and
 * reduces the damage and turns every positive entry into a damage-over-time (DoT) record.
 * GetDamageOverTime later ticks those records through ApplyDamage2Life, which drains the force
 * shield, applies resistances, lowers life and may call PlayerDead. Timed stat changes live in the
 * CoT list: AddComponentOverTime applies them at once, and RemoveComponentOverTime or PlayerDead
 * reverses them. lifebarColor reads red normally, green while poisoned and blue while slowed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Scripting;

public partial class Player_Control : MonoBehaviour  {

	/// <summary>
	/// Needs AI.targetNPC to be set. Plays one greeting picked at random from the NPC's sfxHello
	/// clips and raises the quest event. It then opens a merchant or crafter interface and always
	/// ends with the player in observe state.
	/// </summary>
	void InitTalkToNPC () {

		remote.gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.speak, AI.targetNPC.sfxHello[UnityEngine.Random.Range(0, AI.targetNPC.sfxHello.Length)]);

		// trigger quest
		EventClass e = new EventClass ();
		// Quest control gets the NPC and the current dungeon, so NPC-based quest steps can advance
		// before any interface opens.
		e.eventID = eEventID.dungeonNPCTriggered;
		e.npc = AI.targetNPC;
		e.dungeon = remote.gameControl.dungeon;
		remote.questControl.EventListener(e);



		// open the store or the crafter unless a store is open already
		if (!remote.gameControl.guiInfo[(int)eGuiMode.merchant].on && AI.targetNPC.npcFunction == eNPCFunction.merchant) {
			// The NPC is put into talkWithPlayer with a fresh idleStart, so its own AI stays idle
			// while the store is open.
			AI.targetNPC.animator.SetTrigger("idle");
			AI.targetNPC.AI.state = eNPCState.talkWithPlayer;
			AI.targetNPC.AI.idleStart = Time.time;
			remote.merchantControl.OpenStore(AI.targetNPC, lvl);
			remote.merchantControl.waitMouseUp = true;

			remote.gameControl.setGUI(eGuiMode.merchant, true);
		} else if (!remote.gameControl.guiInfo[(int)eGuiMode.merchant].on && AI.targetNPC.npcFunction == eNPCFunction.crafter) {
			// The crafter branch also checks the merchant GUI flag, not the crafting flag, and
			// opens crafting and inventory together.
			remote.gameControl.setGUI(eGuiMode.crafting, true);
			remote.gameControl.setGUI(eGuiMode.inventory, true);
		}

		// Talking to NPC or waiting for Merchant to close
		animator.SetFloat("idleWalkFactor", 0.0f);

		// Observe is the resting state used both while talking and while the merchant window stays
		// open.
		AI.state = ePlayerState.observe;
	}
	/// <summary>
	/// Looks at the eight tiles around the goal tile and keeps the empty ones. It returns the one
	/// with the smallest Euclidean distance to the player's tile, or (0,0) if none is empty.
	/// Example: goal (5,5) and player at (2,5) with all neighbours empty gives (4,4)=2.24, (4,5)=2
	/// and (4,6)=2.24, so it returns (4,5).
	/// </summary>
	Vector2Int getNpcTalkPos(Vector3 goalPos) {
		Vector2Int goal = Dungeon_Control.Pos2Tile(goalPos);
		List<Vector2Int> candidates = new List<Vector2Int>();
		for(int h=-1; h<2; h++) {
			for(int v=-1; v<2; v++) {
				Vector2Int neighbour = new Vector2Int(goal.x + h, goal.y + v);
				// The goal tile itself is excluded, so the player stands next to the NPC rather
				// than on it.
				if (neighbour != goal && remote.dungeonControl.TileIsEmpty(neighbour)) {
					candidates.Add(neighbour);
				}
			}
		}
		if (candidates.Count > 0) {
			goal = candidates[0];
			foreach(Vector2Int pos in candidates) {
				// The comparison is strict, so among equally distant tiles the first one found
				// wins (h outer, v inner, both from -1 to 1).
				if (Vector2Int.Distance(movement.tile, pos) < Vector2Int.Distance(movement.tile, goal)) {
					goal = pos;
				}
			}
			return goal;
		} else {
			return new Vector2Int(0,0);
		}
	}


	/// <summary>
	/// Does nothing if the player already stands on the portal tile or no path is found. In those
	/// cases the state is not changed.
	/// </summary>
	void initGotoPortal() {
		if (AI.portalPos != movement.tile) {
			movement.path = GetNewPath(AI.portalPos);
			if (movement.path != null && movement.path.Count > 0) {
				// The step direction aims only at the first path tile; later tiles are handled by
				// the movement code as the path advances.
				movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));

				animator.SetFloat("idleWalkFactor", 1.0f);
				AI.state = ePlayerState.gotoPortal;
			}
		}
	}
	/// <summary>
	/// Direction from a to b on the ground plane, ignoring height. Example: a=(0,5,0) and b=(3,0,4)
	/// give (0.6,0.8). Identical points give a zero vector.
	/// </summary>
	Vector2 GetStep(Vector3 a, Vector3 b) {
		Vector2 A = new Vector2(a.x, a.z);
		Vector2 B = new Vector2(b.x, b.z);
		return (B - A).normalized;
	}

	/// <summary>
	/// Only sets up the skill: the animation trigger, the skill state and its start time and
	/// duration. Every mode except melee, fist included, shows the ranged hand.
	/// </summary>
	public void InitSkill(float skillClip, float duration, eAttackMode attackMode, Vector3 lookAt) {

		AI.attackMode = attackMode;

		animator.SetFloat("idleWalkFactor", 0.0f);
		if (attackMode == eAttackMode.melee) {
			activateHandMelee();
		} else {
			activateHandRanged();
		}

		// Set animation
		animator.SetFloat("SkillClip", skillClip);
		animator.SetTrigger("Skill");

		// Set player state 
		AI.state = ePlayerState.skill;

		// execute skill in x seconds!
		AI.skillDuration = duration;
		AI.skillStartTime = Time.time;
		AI.skillLookAtPos = lookAt;

		// Clearing both flags makes the skill start without leftovers from an attack that was
		// interrupted.
		AI.attackStarted = false;
		AI.attackEnding = false;
	}

	void InitObserveState() {
		animator.SetFloat("idleWalkFactor", 0.0f);
		AI.state = ePlayerState.observe;
	}
	/// <summary>
	/// A queued user attack (userAttackList[0]) takes priority over the automatic attack. With a
	/// living target, the method may switch to following instead of attacking when out of range.
	/// Without a target, only a user attack goes ahead. Once past those checks, it sets state,
	/// timing and animator values and fires the attack trigger.
	/// </summary>
	void InitAttackState(eAttackMode attackMode = eAttackMode.auto) {

		// check if player is dead or in wildblow
		if (AI.dead || wildblow.active) {
			InitObserveState();
			return;
		}

		UserAttack UserAttackSkill = null;
		if (userAttackList.Count > 0) {
			AI.currentAttackIsAutoAttack = false;
			// Only the first queued entry is read; it is not removed here.
			AI.currentAttackButtonID = userAttackList[0].skillButtonIndex;
			UserAttackSkill = userAttackList[0];
		} else {

			// check if autoattack skillbutton is still pressed
			if (AI.currentAttackButtonID >= 0 && remote.inputControl.skillButtonPressed[AI.currentAttackButtonID]) {
				InitObserveState();
				return;
			}

			// -1 marks an automatic attack that has no skill button.
			AI.currentAttackButtonID = -1;
			AI.currentAttackIsAutoAttack = true;
		}


		if (AI.targetEnemy != null && AI.targetEnemy.AI.isAlive) {

			// set basic attackMode 
			if (UserAttackSkill != null) { // attack was assigned by user!
			 	// Cast skills keep whatever AI.attackMode was set before.
			 	if (!UserAttackSkill.isCast) {
					AI.attackMode = UserAttackSkill.attackMode;
				}

				// attack start sfx
				if (UserAttackSkill.soundFXStartSkill != null) {
					soundClip[(int)ePlayerSoundType.skill].clip[0] = UserAttackSkill.soundFXStartSkill;
					SfxPlay(ePlayerSoundType.skill);					
				}
				if (UserAttackSkill.particleStartSkill != null) {
					// The start particle is destroyed one second after it is spawned.
					Destroy(Instantiate(UserAttackSkill.particleStartSkill, transform.position, transform.rotation), 1f);
				}
				if (UserAttackSkill.enableMoveFX) {
					moveFX.SetActive(true);
					// attSpeed is later set to 1/speed, so a speed of 0.2 makes that attack
					// animation play five times faster.
					movement.speed = init.rushSpeed;
					attack[1].speed = 0.2f; 
				}


			} else { // use postdefined attack -> autoattack !
				AI.attackMode = attackMode;
				// auto mode function !!!
				if (attackMode == eAttackMode.auto) {
					// Auto resolves to a concrete mode chosen for this target by GetAttackMode.
					AI.attackMode = GetAttackMode(AI.targetEnemy);
				}
			}

			// User/Game AI: move towards target / closest enemy
			if (UserAttackSkill != null && UserAttackSkill.isCast) {
				// A cast only needs the target on screen; range does not matter.
				if (!AI.targetEnemy.AI.isOnScreen) {
					initFollow();
					return;
				}
				
			} else if (AI.attackMode == eAttackMode.melee && AI.targetEnemy.distanceToPlayer > AI.meleeRange) {

				initFollow();
				return;
				
			} else if (AI.attackMode == eAttackMode.fist && AI.targetEnemy.distanceToPlayer > AI.meleeRange) {
				
				initFollow();
				return;
				
			} else if (AI.attackMode == eAttackMode.ranged && !AI.targetEnemy.AI.isOnScreen) {
				
				initFollow();
				return;
			

			// start InGame AI mode after full manually attack
			} else if (AI.autoFightModeOn) {
				AI.autoFight = true;
			}
		} else { // no targetEnemy: user assigned attack

			// Without a target, a user attack still runs, but an automatic attack falls back to
			// observe.
			if (UserAttackSkill != null) {
				if (!UserAttackSkill.isCast) {
					AI.attackMode = UserAttackSkill.attackMode;
				}
			} else {
				InitObserveState();
				return;
			}
		}


		// Equipment Sfx
		SetAnimStats();
		// The attack sound is chosen by indexing with the numeric value of the attack mode.
		updateAttackSound((int)AI.attackMode);

		AI.waitForSound = true;
		// Marks the attack as begun for the state code that runs while the attack plays.
		AI.attackStarted = true;

		animator.SetFloat("idleWalkFactor", 0.0f);
		if (UserAttackSkill != null && UserAttackSkill.isCast) {
			AI.state = ePlayerState.castAttack;
		} else {
			// The switch has no default, so a mode other than fist, melee or ranged leaves
			// AI.state as it was.
			switch (AI.attackMode) {
			case eAttackMode.fist: 
				AI.state = ePlayerState.meleeAttack;
				break;
			case eAttackMode.melee: 
				AI.state = ePlayerState.meleeAttack;
				break;
			case eAttackMode.ranged: 
				AI.state = ePlayerState.rangedAttack;
				break; 
			} 
		}


		if (UserAttackSkill != null && UserAttackSkill.isCast) {
			cast.startTime = Time.time;
			// Casts take their timing from cast.speed, not from the attack array.
			animator.SetFloat("attSpeed",  ((1.0f/cast.speed)));
		} else {
			// attSpeed is multiplied with attackClip Animation: if attack.speed = 2 -> wait only half of the duration!
			attack[(int)AI.attackMode].startTime = Time.time;
			animator.SetFloat("attSpeed",  ((1.0f/attack[(int)AI.attackMode].speed)));
		}

		// 0 or 1 -> works only for melee
		if (UserAttackSkill != null && UserAttackSkill.attackClip > 1f) {
			animator.SetFloat("attackClip", UserAttackSkill.attackClip);
		} else {
			if (UnityEngine.Random.value > 0.5f) 
				animator.SetFloat("attackClip", 0.0f);
			else 
				animator.SetFloat("attackClip", 1.0f);
		}
		// The trigger fires last, after every animator float is set, so the transition reads the
		// new values.
		animator.SetTrigger("attack");

	}

	/// <summary>
	/// Fist writes the animator's attackMode float directly, while melee and ranged go through the
	/// hand-activation methods. Any other mode changes nothing.
	/// </summary>
	public void SetAnimStats() {

		switch (AI.attackMode) {
		case eAttackMode.fist:
			animator.SetFloat("attackMode", 0.0f);
			break;
		case eAttackMode.melee:
			activateHandMelee();
			break;
		case eAttackMode.ranged:
			activateHandRanged();
			break;
		}
	}



	// characters are running: play WalkSound at time Point 1 : front toe of left foot touches the ground
	public void footStep () {
		// Called at the foot-contact point of the run animation.
		SfxPlay(ePlayerSoundType.walk);
	}

	// combat functions

	Vector3 GetDamageByType(List<DamageClass> damageList, eDamageType type) {

		// Packs the result for one damage type into a Vector3: x is the sum of scales, y is the
		// longest duration and z is the highest infectOther. An empty list gives zero. Example:
		// physic 10 (duration 0) and physic 5 (duration 2) give (15,2,0).
		float totalDamage = 0;
		float maxDuration = 0;
		float maxInfectOther = 0;

		foreach (DamageClass d in damageList) {
			if (d.type == type) {
				totalDamage += d.scale;
				if (d.duration > maxDuration) maxDuration = d.duration;
				if (d.infectOther > maxInfectOther) maxInfectOther = d.infectOther;
			}
		}

		return new Vector3(totalDamage, maxDuration, maxInfectOther);
	}
	/// <summary>
	/// Records hit statistics outside arena mode and turns on autoFight if that mode is enabled. It
	/// reflects damage back to the enemy and then applies the hit through GetDamage. It returns the
	/// raw physical total, read before GetDamage changes the list.
	/// </summary>
	public float GetHitByEnemy (Enemy_Control enemy, List<DamageClass> incomingDamage) {

		CheckReaction(0);

		// stats
		if (remote.gameControl.gameSettings.arcadeMode != eArcadeMode.arena) {
			if (enemy.attack.mode == eEnemyAttackMode.melee) {
				remote.gameControl.stats[remote.gameControl.arcade.stageIndex].gotHitMelee += 1;
			} else if (enemy.attack.mode == eEnemyAttackMode.ranged) {
				remote.gameControl.stats[remote.gameControl.arcade.stageIndex].gotHitRanged += 1;
			}
		}

		if (AI.autoFightModeOn) {
			AI.autoFight = true;
		}


		// Force Shield
		if (forceShield.life > 0 && forceShield.reflect > 0) {
			List<DamageClass> reflectDamage = new List<DamageClass> ();
			DamageClass d;
			foreach (DamageClass c in incomingDamage) {
				d = new DamageClass(c.type, (c.scale * forceShield.reflect), c.duration, 0f, 0f);
				reflectDamage.Add(d);
			}
			enemy.AttackFromPlayer(this, reflectDamage, 0, 0, false);
		}


		float attDamage = GetDamageByType(incomingDamage, eDamageType.physic).x;
		// Reflection here is a percentage: damReflectTotal plus the melee or ranged bonus.
		// Example: 5 + 10 = 15% of 40 physical damage reflects 6.
		if (attDamage > 0 && enemy != null && enemy.life > 0) {
			
			float damageReflect = defense.damReflectTotal;
			if (enemy.attack.mode == eEnemyAttackMode.melee) {
				damageReflect += defense.damReflectMelee;
			} else if (enemy.attack.mode == eEnemyAttackMode.ranged) {
				damageReflect += defense.damReflectRanged;
			}
			
			if (damageReflect > 0) {
				List<DamageClass> reflectDamage = new List<DamageClass> ();
				reflectDamage.Add(new DamageClass(eDamageType.physic, ((damageReflect / 100) * attDamage), 0, 0, 0));
				enemy.AttackFromPlayer(this, reflectDamage, 0f, 0f, false);
			}
		} 

		// GetDamage writes its scaled entries back into this same list, so the caller's list
		// changes too.
		GetDamage(incomingDamage, enemy.attack.mode);

		// Falling below half of lifeMax shows tutorial hint 5.
		if (life < lifeMax * 0.5f) {
			remote.gameControl.InitTutorialHint(5);
		}
		
		return attDamage;
	}

	/// <summary>
	/// Runs two passes. The first applies the event scale and, for physical damage, the defense
	/// reduction and hit sounds. The second turns every positive entry into a DoT record. Life is
	/// not lowered here; it drops only as GetDamageOverTime ticks through ApplyDamage2Life.
	/// </summary>
	public void GetDamage(List<DamageClass> incomingDamage, eEnemyAttackMode attackMode = eEnemyAttackMode.none) {

		// absorb or reduce damage
		for (int i = 0; i < incomingDamage.Count; i++) {

			// recheck: dungeon event: increase or decrease incomming damage 
			if (remote.eventControl.isActive) {
				// The event's damageScale array is indexed by the numeric damage type.
				float eventDamageScale = remote.eventControl.damageScale[(int)incomingDamage[i].type];
				if (eventDamageScale != 1) {
					// The entry is replaced by a scaled copy that keeps the type, duration, infect
					// and stun values.
					incomingDamage[i] = new DamageClass(incomingDamage[i].type, 
					                                    incomingDamage[i].scale * eventDamageScale,
					                                    incomingDamage[i].duration,
					                                    incomingDamage[i].infectOther,
														incomingDamage[i].stunChance);
				}
			}

			// reduce Damage if attack equipment defense active
			if (incomingDamage[i].type == eDamageType.physic) {
				// The reduction percent is the total plus the melee or ranged bonus, clamped to
				// [0, maxTarDamDecrease]. Example: 30 + 15 clamped to a maximum of 40 turns 100
				// damage into 60.
				float damDecFactor = defense.damDecTotal;
				if (attackMode == eEnemyAttackMode.melee) {
					damDecFactor += defense.damDecMelee;
				} else if (attackMode == eEnemyAttackMode.ranged) {
					damDecFactor += defense.damDecRanged;
				}
				// Damage target damage limit set in BasePlayerStats (bPS) Asset
				damDecFactor = Mathf.Clamp(damDecFactor, 0f, init.maxTarDamDecrease);

				// The rebuilt physical entry has duration, infectOther and stunChance set to zero.
				incomingDamage[i] = new DamageClass(eDamageType.physic, 
						incomingDamage[i].scale - ((incomingDamage[i].scale * damDecFactor) / 100f),
				                                    0f, 0f, 0f);

				// It is a serious hit when the player is not already in hit state, the reduced
				// damage is above a quarter of lifeMax and the recovery delay has passed. Example:
				// with lifeMax 200, 60 damage qualifies. An active shield mutes the sound but
				// still resets the recovery timer.
				if (AI.state != ePlayerState.hit && incomingDamage[i].scale > lifeMax * 0.25f && Time.time - defense.hitRecoveryLastTime > defense.hitRecoveryDelay) {
					if (forceShield.life <= 0) {
						SfxPlay(ePlayerSoundType.getSeriousHit);
					}
					defense.hitRecoveryLastTime = Time.time;
				} else if (forceShield.life <= 0) {
					SfxPlay(ePlayerSoundType.getHit);
				}
			} 
			// rest: fire, magic, lightning damages ar absorbed by forceShield
		}

		// Set Damage as DoT
		foreach (DamageClass d in incomingDamage) {
			// Entries at zero or below make no DoT.
			if (d.scale > 0) {
				DoTClass newDot = new DoTClass ();
				newDot.type = d.type;
				newDot.startTime = Time.time;
				newDot.damage = d.scale;
				// These types become 0.5 s DoTs and are always appended, so two quick hits stack
				// as separate entries.
				if (d.type == eDamageType.physic || d.type == eDamageType.fire || d.type == eDamageType.magic || d.type == eDamageType.ice || d.type == eDamageType.lightning) {
					if (forceShield.life <= 0) {
						// Durability wear is the hit's share of the defense rating, clamped to
						// 0–1, and applies only when no shield is up.
						remote.inventoryControl.UpdateDurability(eAttackMode.ranged, Mathf.Clamp01(d.scale / defense.rating));
					}
					
					// 0.5f: quasi emediate damage
					newDot.duration = 0.5f;

					DoT.Add(newDot);

					// ice damage slows down walking
					if (d.type == eDamageType.ice && d.scale > 0 && resistIce < init.resistIceMax && (forceShield.life <= 0 || forceShield.absorbIce == 0)) {
						AddComponentOverTime(eCompType.walkSpeed, -20f, 3f);
					}

				} else if (d.type == eDamageType.poison || d.type == eDamageType.bleeding) {

					// The shield takes damage × absorbPoison out of the poison DoT and out of its
					// own life, with no clamp. Example: 20 poison with absorb 0.5 leaves a shield
					// of 5 at -5, which disables it, and a DoT of 10.
					if (d.type == eDamageType.poison && forceShield.life > 0 && forceShield.absorbPoison > 0) {
						float poisonAbsorb = newDot.damage * forceShield.absorbPoison;
						forceShield.life -= poisonAbsorb;
						UpdateForceShield();
						if (forceShield.life <= 0) 
							DisableForceShield (true);
						newDot.damage -= poisonAbsorb;
					}


					newDot.duration = d.duration;

					// play poisened scream
					if (newDot.type == eDamageType.poison) {
						SfxPlay(ePlayerSoundType.poisoned, true);
					}

					// Check for same Type as allreaby existing damage over time effect
					bool hasType = false;
					for (int i = 0; i < DoT.Count; i++) {
						if (DoT[i].type == newDot.type) {
							hasType = true;
							if (newDot.damage > DoT[i].damage)
								DoT[i].damage = newDot.damage;
							if (newDot.duration > DoT[i].duration)
								DoT[i].duration = newDot.duration;
							DoT[i].startTime = Time.time;
						}
					}

					if (!hasType) { 
						DoT.Add(newDot);
					}
				} 
			}
		}
	}
	/// <summary>
	/// Used only for DoT ticks. An active shield absorbs first: all physical damage, and fire,
	/// magic, ice and lightning by their absorb ratios, capped at the shield's remaining life.
	/// Resistances then cut fire, ice and lightning by percent. Poison and bleeding are neither
	/// absorbed nor resisted.
	/// </summary>
	void ApplyDamage2Life (DamageClass damage) {
		// absorb damage when forceShield is on
		float tempDamage = damage.scale;
		if (forceShield.life > 0) {
			float absorb = 0;
			switch (damage.type) {
			case eDamageType.physic: 
				absorb = tempDamage;
				break;
			case eDamageType.fire: 
				absorb = tempDamage * forceShield.absorbFire;
				break;
			case eDamageType.magic: 
				absorb = tempDamage * forceShield.absorbMagic;
				break;
			case eDamageType.ice: 
				absorb = tempDamage * forceShield.absorbIce;
				break;
			case eDamageType.lightning: 
				absorb = tempDamage * forceShield.absorbLightning;
				break;
			}
			
			// Example: 30 fire with absorbFire 0.5 wants to absorb 15, but a shield with 10 life
			// absorbs 10, so 20 goes on.
			absorb = Mathf.Clamp(absorb, 0, forceShield.life);
			tempDamage -= absorb;
			forceShield.life -= absorb;
			UpdateForceShield();
			
			if (forceShield.life <= 0) { 
				DisableForceShield(true);
			}
		}
		// reduce Damage by resistance 
		if (damage.type == eDamageType.fire) {
			// Resistance is a percent: resistFire 25 multiplies the damage by 0.75.
			tempDamage *= ((float)(100 - resistFire) / 100);
		} else if (damage.type == eDamageType.ice) {
			tempDamage *= ((float)(100 - resistIce) / 100);
		} else if (damage.type == eDamageType.lightning) {
			tempDamage *= ((float)(100 - resistLightning) / 100);
		}

		// reduce life
		life -= tempDamage;
		if (remote.gameControl.gameSettings.arcadeMode != eArcadeMode.arena) {
			remote.gameControl.stats[remote.gameControl.arcade.stageIndex].gotDamage += tempDamage;
		}

		// Auto-heal drinks a potion as soon as life falls below the autoHealPercent fraction of
		// lifeMax.
		if (AI.autoHealActive && life < lifeMax * AI.autoHealPercent) {
			DrinkPotion(true);
		}


		if (life <= 0) {
			// PlayerDead returns early once AI.dead is set, so later ticks at or below zero life
			// do not repeat the death handling.
			PlayerDead();
		}
		UpdateDeathScreen();
	}

	/// <summary>
	/// Adds life and caps it at lifeMax, then refreshes the death screen.
	/// </summary>
	public void GetLife(float spentLife) {
		life += spentLife; 
		if (life > lifeMax) {
			life = lifeMax;
		}
		UpdateDeathScreen();
	}


	// player dead!!!
	void PlayerDead () {


		
		// This guard makes the death handling run only once until AI.dead is cleared again.
		if (AI.dead) {
			return;
		}
	
		// stop WILDBLOW incl. Sfx
		if (wildblow.active) {
			wildblow.active = false;
			activateHandMelee();
			meshWildBlow.SetActive(false);
			SfxStop(ePlayerSoundType.wildBlow);
			remote.skillButtonControl.UnlockSkillButtons();
		} 
		
		AI.dead = true;
		// The shield is zeroed and hidden directly here, without going through DisableForceShield.
		forceShield.life = 0f;
		forceShield.bubble.SetActive(false);


		// statistic & logs
		if (remote.gameControl.gameSettings.arcadeMode != eArcadeMode.arena) {
			Debug.Log("Player died, playtime + " + (Time.time - remote.gameControl.stats[remote.gameControl.arcade.stageIndex].startTime));
			// Playtime for the stage adds the time since the stage's recorded start.
			remote.gameControl.stats[remote.gameControl.arcade.stageIndex].playtime += Time.time - remote.gameControl.stats[remote.gameControl.arcade.stageIndex].startTime;
		} else {
			Debug.Log("Player died in arena(" + remote.gameControl.arcade.difficulty.ToString() + ") stage: " + (remote.gameControl.arenaControl.stageIndex + 1) + ", wave: " + (remote.gameControl.arenaControl.waveIndex + 1));
		}
		
		lifebarColor = new Color(1, 0, 0, 1);
		
		// first: notify all npcs and enemies with Sfx
		remote.gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.select, remote.gameControl.sfxDungeonEvent[3]);
		// Hostile enemies go back to observe with doInit set, and then every enemy is put to
		// sleep.
		foreach (Enemy_Control e in remote.spawnControl.enemies[(int)eEnemyFactionType.hostile]) {
			e.AI.state = eEnemyState.observe;
			e.AI.doInit = true;
		}
		remote.gameControl.allEnemiesSleep = true;
		remote.spawnControl.SetEnemiesSleep();
		
		
		// set movement and ai state
		animator.SetFloat("idleWalkFactor", 0.0f);
		AI.state = ePlayerState.observe;
		AI.attackStarted = false;
		AI.attackEnding = false;
		AI.autoFight = false;
		AI.spawnAfterDeath = true;
		
		AI.targetEnemy = null;
		remote.targetControl.InitEnemyInfo(null);
		
		
		// remove components bonus over time!
		EndPowerUp();
		// Each timed component is undone by subtracting its value from both x and y, going from
		// the end of the list. The list is cleared once afterwards instead of entry by entry.
		for (int i = CoT.Count-1; i>=0; i--) {
			setComp(component, CoT[i].type, (int)(getComp(component, CoT[i].type).x - CoT[i].value), (int)(getComp(component, CoT[i].type).y  - CoT[i].value));
			UpdateStats();
			
			if (CoT[i].type == eCompType.walkSpeed) {
				lifebarColor = new Color(1, 0, 0, 1);
			}
			
			if (CoT[i].type == eCompType.@base || CoT[i].type == eCompType.statVitality || CoT[i].type == eCompType.statDexterity) {
				remote.inventoryControl.CheckEquipRequirements();
			}
		}
		CoT.Clear();
		
		
		// third: play die sound 
		SfxPlay(ePlayerSoundType.die);
		// Animate before we start the charSelect deathscreen
		animator.SetTrigger("dead");
		
		remote.gameControl.HideInterfaces();

		int goldLossSum = 0;
		int xpLossSum = 0;

		// The gold and XP death penalty applies only on Inferno, above level 44, in a hell
		// dungeon.
		if (remote.gameControl.arcade.difficulty == eGameDifficulty.Inferno && lvl > 44 && remote.gameControl.dungeon.type == eLevelType.hell) {

			int lostGoldTemp = remote.inventoryControl.gold;

			float lostGoldFactor = 0f;

			// The divisor grows with distance from the maximum level. More than five levels below
			// the maximum, it stays 0 and no gold loss is computed.
			if (lvl == init.PlayerMaxLevel) {
				lostGoldFactor = 200;
			} else if (lvl == init.PlayerMaxLevel - 1) {
				lostGoldFactor = 250;
			} else if (lvl == init.PlayerMaxLevel - 2) {
				lostGoldFactor = 300;
			} else if (lvl == init.PlayerMaxLevel - 3) {
				lostGoldFactor = 350;
			} else if (lvl == init.PlayerMaxLevel - 4) {
				lostGoldFactor = 400;
			} else if (lvl == init.PlayerMaxLevel - 5) {
				lostGoldFactor = 450;
			}

			if (lostGoldFactor > 0f) {
				// Example: level 50 at the maximum level with 100000 gold loses 50 × 100000 / 200
				// = 25000.
				goldLossSum = (int) (lvl * lostGoldTemp / lostGoldFactor);
			}
			// Gold is taken only above a floor of 1000 × level, and it never drops below that
			// floor. Example: level 50 with 60000 gold and a loss of 15000 falls to 45000 and is
			// raised to 50000, so the real loss is 10000.
			int minGold = (int)(1000f * lvl);
			if (lostGoldTemp > minGold) {
				lostGoldTemp -= goldLossSum;
				
				if (lostGoldTemp < minGold) {
					lostGoldTemp = minGold;
				}
			}
			
			goldLossSum = remote.inventoryControl.gold - lostGoldTemp;
			remote.inventoryControl.gold = lostGoldTemp;
			
			// init.experience[lvl - 1] is the XP where the current level starts, and
			// init.experience[lvl] is where the next level starts.
			if (lvl < init.PlayerMaxLevel) {
				
				float lostXP = exp;

				// XP at cur lvl
				float xpNeed = init.experience[lvl] - init.experience[lvl - 1];

				// XP progress at cur lvl
				float curXP = exp - init.experience[lvl - 1];
				
				// XP fraction at cur lvl
				float xpFactor = curXP / xpNeed;

				// lost XP percentage
				float lossFactor = 0f;

				// lossFactor depends on the distance to the max lvl
				if (lvl == init.PlayerMaxLevel - 1) {
					lossFactor = 0.1f;
				} else if (lvl == init.PlayerMaxLevel - 2) {
					lossFactor = 0.08f;
				} else if (lvl == init.PlayerMaxLevel - 3) {
					lossFactor = 0.07f;
				} else if (lvl == init.PlayerMaxLevel - 4) {
					lossFactor = 0.06f;
				} else if (lvl == init.PlayerMaxLevel - 5) {
					lossFactor = 0.05f;
				}

				// The loss equals lossFactor times the XP earned inside the current level.
				// Example: thresholds 1000 and 2000, exp 1600, factor 0.1 gives a loss of 60,
				// leaving 1540.
				xpLossSum = (int)(xpNeed * xpFactor * lossFactor);

				lostXP -= xpLossSum;
				
				
				// do not lose lvl!
				if (lostXP <= init.experience[lvl - 1]) {
					// Example: exp 1005 minus 10 gives 995, which is at or below 1000, so exp
					// becomes 1001 and the reported loss is 4.
					lostXP = init.experience[lvl - 1] + 1;
				}

				xpLossSum = (int) (exp - lostXP);

				exp = lostXP;
				
				// update
				UpdateXPBar();
				
			}
		} 

		// Arena deaths show a message without gold or XP amounts.
		if (remote.gameControl.gameSettings.arcadeMode == eArcadeMode.arena) {
			remote.gameControl.InitOnScreenMessage(eMessageType.arenaDead, null, eMessagePos.up, 2f);
		} else {
			remote.gameControl.InitOnScreenMessage(eMessageType.revive, null, eMessagePos.up, 2f, goldLossSum, xpLossSum);
		}
	}

	/// <summary>
	/// Ticks at most once per dotInterval. Each live record deals damage / duration × dotInterval
	/// per tick. Example: 20 damage over 4 s with a 0.5 s interval deals 2.5 per tick. poisonCure
	/// shortens the poison's lifetime by percent but not its per-tick rate, so poisonCure 50 ends a
	/// 4 s poison after 2 s at about half its total damage.
	/// </summary>
	void GetDamageOverTime() {

		// DoT: execute time!
		if (DoT.Count > 0 && Time.time - lastDotTime >= dotInterval) {
			lastDotTime = Time.time;
			// Going backwards keeps the remaining indices valid after RemoveAt.
			for (int i = DoT.Count - 1; i >= 0; i--) {
				
				int timeTableDummy = 0;
				if (DoT[i].type == eDamageType.poison) {
					timeTableDummy = poisonCure;
				}
				
				// DoT is over..
				if (Time.time - DoT[i].startTime > DoT[i].duration * ((100 - timeTableDummy) / 100f)) {

					if (DoT[i].type == eDamageType.poison) {
						lifebarColor = new Color(1, 0, 0, 1);
					} else {
						DisableBodyFX(DoT[i].type);
					}

					DoT.RemoveAt(i);
					// An expired entry is removed and deals no damage; the remaining effects still
					// apply on this interval.
					continue;
				}
				
				// poison DoT lasts longer
				if (DoT[i].type == eDamageType.poison) {
					// The lifebar is tinted green on every tick while poison is still running.
					lifebarColor = new Color(0, 1, 0, 1);
				}
				
				// calc Damage per dotInterval rate
				float dotDamage = (DoT[i].damage / DoT[i].duration) * dotInterval;
				
				ApplyDamage2Life(new DamageClass(DoT[i].type, dotDamage, 0, 0, 0f));
			}
		}
	}

	/// <summary>
	/// Removes every DoT and undoes its visual: poison resets the lifebar to red, and other types
	/// disable their body FX.
	/// </summary>
	public void EndDamageOverTime() {
		// DoT: all stopped!
		if (DoT.Count > 0) {
			for (int i = DoT.Count - 1; i >= 0; i--) {
				if (DoT[i].type == eDamageType.poison) {
					lifebarColor = new Color(1, 0, 0, 1);
				} else {
					DisableBodyFX(DoT[i].type);
				}
				DoT.RemoveAt(i);
			}
		}
		DoT.Clear();
	}

	/// <summary>
	/// Entries of the same type and sign replace each other, while a buff and a debuff of one type
	/// can coexist. Example: a second -20 walkSpeed first reverses the old -20, so the net stays
	/// -20. The value is added at once to both x and y, truncated to an int.
	/// </summary>
	public void AddComponentOverTime(eCompType type, float scale, float duration) {

		// Check for same component type : negative and positve
		structComponentOverTime newComp = new structComponentOverTime ();
		newComp.type = type;
		newComp.value = scale;
		newComp.duration = duration;
		newComp.startTime = Time.time;



		// Check for same type - positive & negative
		for (int i = CoT.Count-1; i >= 0; i--) {
			if (CoT[i].type == newComp.type) {
				if (CoT[i].value > 0 && newComp.value > 0) {
					RemoveComponentOverTime(i);
				} else if (CoT[i].value < 0 && newComp.value < 0) {
					RemoveComponentOverTime(i);
				}
			}
		}

		// The cast truncates toward zero, so 10 + 2.7 is stored as 12.
		setComp(component, type, (int)(getComp(component, type).x + scale), (int)(getComp(component, type).y + scale));
		UpdateStats();

		CoT.Add(newComp);
		
		
		if (newComp.type == eCompType.walkSpeed && newComp.value < 0) {
			lifebarColor = new Color(0, 0, 1, 1);
		}
	}

	// default behaviour oneTime enabled -> auto remove
	public void RemoveComponentOverTime(int index = 0, bool slowDown = false) {
		
		if (index < CoT.Count) {

			if (slowDown) {
				
				// special case for walkSpeed only - multiple instances 
				for (int i = CoT.Count - 1; i >=0; i--) {
					// The recursive calls use slowDown false, and iterating from the end keeps the
					// indices valid as entries are removed.
					if (CoT[i].type == eCompType.walkSpeed && CoT[i].value < 0) {
						RemoveComponentOverTime(i);
					}
				}				
				return;
			}
			
			setComp(component, CoT[index].type, (int)(getComp(component, CoT[index].type).x - CoT[index].value), (int)(getComp(component, CoT[index].type).y - CoT[index].value));

			// remove lifebarColor ->> if walkspeed was removed
			if (CoT[index].type == eCompType.walkSpeed) {
				// Removing any walkSpeed entry, a positive one too, resets the lifebar to red.
				lifebarColor = new Color(1, 0, 0, 1);
			}
			
			// Removing a positive base entry rechecks equipment requirements, and so does removing
			// dexterity, spirituality or vitality of either sign.
			if ((CoT[index].value > 0 && CoT[index].type == eCompType.@base) || CoT[index].type == eCompType.statDexterity || CoT[index].type == eCompType.statSpirituality || CoT[index].type == eCompType.statVitality) {
				remote.inventoryControl.CheckEquipRequirements();
			}

			// remove from CoT list
			CoT.RemoveAt(index);
			UpdateStats();
		} else {
			Debug.LogError("Function: RemoveComponentOverTime.index out of range");
		}
	}
	/// <summary>
	/// Removes each entry whose duration has passed and plays the buff-uncast sound once per entry
	/// removed.
	/// </summary>
	void CheckComponentsOverTime() {

		// COT: check if over!
		if (CoT.Count > 0) {
			for (int i = CoT.Count-1; i >= 0; i--) {

				if (Time.time - CoT[i].startTime > CoT[i].duration) {
					RemoveComponentOverTime(i);
					remote.gameControl.SfxPlay(eUIsoundType.buffUncast);
				}
				
			}
		}
	}
	
	/// <summary>
	/// During an attack, skill or cast started by the user, the new target is only queued.
	/// Otherwise the current attack is cancelled, the queue and autoFight are cleared and the
	/// target is handled by its type.
	/// </summary>
	public void userGotoTarget(strQueuedTarget target) {
		// save target position to follow and attack after skill execution
		if (AI.state == ePlayerState.meleeAttack || AI.state == ePlayerState.rangedAttack || AI.state == ePlayerState.skill || AI.state == ePlayerState.castAttack) {
			if (AI.currentAttackIsAutoAttack == false) {
				queuedTarget = target;
				AI.hasQueuedTarget = true;
				return;
			}
		}
		
		AI.attackStarted = false;
		AI.attackEnding = false;
		
		// remove user Attack!
		RemoveUserAttack(true);
		
		// reset queued status
		AI.hasQueuedTarget = false;
		AI.autoFight = false;
		
		switch (target.type) {
		case eQueuedTargetType.position:
			AdjustAutoTargeting(eTargetingWeight.max, eTargetingWeight.min);
			
			// check for empty tile, block hell thing!
			if (remote.dungeonControl.TileIsEmpty(target.pos) && target.pos != movement.tile) {
					
					AdjustAutoTargeting(eTargetingWeight.max, eTargetingWeight.min);

					initWalk(target.pos);
			}
			break;
			
		case eQueuedTargetType.trigger:

				AdjustAutoTargeting(eTargetingWeight.min, eTargetingWeight.min);
				// Picks the trigger tile closest to the player, keeping the first one on ties,
				// which needs at least one tile. Example: player (3,3) with tiles (3,5) and (4,4)
				// gives distances 2 and 1.41, so it picks (4,4). Since 1.41 < 2, the trigger fires
				// on the spot.
				Vector2Int selectStandPos = target.trigger.tiles[0];
				float standDist = Vector2Int.Distance(selectStandPos, movement.tile);
				
				foreach (Vector2Int tile in target.trigger.tiles) {
					float dist = Vector2Int.Distance(movement.tile, tile);
					if (dist < standDist) {
						standDist = dist;
						selectStandPos = tile;
					}
				}
				
				// The chosen tile is stored on the trigger object itself.
				target.trigger.bestPos = selectStandPos;
				
				
				
				// Position targeting 
				AI.targetTrigger = target.trigger;
				// already near ?/ activate button !
				if (standDist < 2f) {
					if (!AI.targetTrigger.activated) {
						remote.triggerControl.ExecTrigger(AI.targetTrigger);
					}
				} else {
					initGotoTrigger();
				}
			break;
			
		case eQueuedTargetType.npc:
			AI.targetNPC = target.npc;
			initGotoNPC();
			break;
			
		case eQueuedTargetType.portal:
			
			AdjustAutoTargeting(eTargetingWeight.min, eTargetingWeight.min);
			
			// The portal position must be stored before initGotoPortal, which reads AI.portalPos.
			AI.portalPos = target.pos;
			initGotoPortal();
			break;
			
		default:
			break;
		}
	}
	
	/// <summary>
	/// During an attack, skill or cast, a click on a different enemy only queues it as the next
	/// target and moves the selection highlight. A click on the current target is ignored there.
	/// Outside those states, the target switches at once and an automatic attack starts, which
	/// needs a non-null enemy.
	/// </summary>
	public void UserAttackEnemy(Enemy_Control enemy) {
		
		// save new target for after skill execution
		if (AI.state == ePlayerState.meleeAttack || AI.state == ePlayerState.rangedAttack || AI.state == ePlayerState.skill || AI.state == ePlayerState.castAttack) {
			if (enemy != AI.targetEnemy) {
				// remove previous seleted
				if (AI.nextTargetEnemy != null)
					AI.nextTargetEnemy.Select(false);
				
				AI.nextTargetEnemy = enemy;
				AI.haveNextTargetEnemy = true;
				AI.nextTargetEnemy.Select(true);
			}
		} else {
			AI.attackStarted = false;
			AI.attackEnding = false;
			
			if (AI.targetEnemy != null)
				AI.targetEnemy.Select(false);
			
			AI.targetEnemy = enemy;
			remote.targetControl.InitEnemyInfo(AI.targetEnemy);
			AI.targetEnemy.Select(true);
			
			InitAttackState(eAttackMode.auto);
		}
	}

	/// <summary>
	/// Returns the point Distance units ahead of the player. Example: position (0,0,0), forward
	/// (0,0,1) and 3 give (0,0,3).
	/// </summary>
	Vector3 getLookAtPos(float Distance) {

		return (transform.position + (Distance * transform.forward));
	}
}
