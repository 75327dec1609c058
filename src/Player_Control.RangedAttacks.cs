/*
 * Fires the player's ranged attacks (missiles, grenades and splinter hits) and manages the queue
 * of pending user attacks that shapes them. AddUserAttack fills userAttackList and may start an
 * attack state, and the launch methods then consume the head entry through RemoveUserAttack.
 * LaunchMissile takes its effect, sound, spread and homing settings from that head entry, or falls
 * back to attack slot 2 and a plain weapon sound. SplinterDamage only queues delayed hits on
 * missControl.splinterList for other enemies and applies no damage itself.
 */
using UnityEngine;
using UnityEngine.Events;


public partial class Player_Control : MonoBehaviour {



	/*********************************
	******	Attack Functions
	********************************/

	
	void LaunchMissile() { // attack type 2 only
		
		// Picks the missile effect from whichever element of attack slot 2 has the highest average
		// damage; physic stays if none is above zero.
		float highestComparedDam = 0;
		eMissFX missileFX = eMissFX.physic;
		
		if((attack[2].damFire + attack[2].damFireMax)/2 > highestComparedDam) {
			highestComparedDam = (attack[2].damFire + attack[2].damFireMax)/2;
			missileFX = eMissFX.fire;
		}
		
		// Poison counts per turn, spread over 6 turns, so 60 poison compares as 10.
		if(attack[2].damPoison / 6 > highestComparedDam) { // 6 Turns
			highestComparedDam = attack[2].damPoison / 6;
			missileFX = eMissFX.poison;
		}
		
		if((attack[2].damIce + attack[2].damIceMax)/2 > highestComparedDam) {
			highestComparedDam = (attack[2].damIce + attack[2].damIceMax)/2;
			missileFX = eMissFX.ice;
		}
		
		if((attack[2].damLightning + attack[2].damLightningMax)/2 > highestComparedDam) {
			missileFX = eMissFX.lightning;
		}



		// Without a live target, the missile aims 20 units along the look direction.
		Vector3 firePos = transform.position + addHeight;

		Vector3 shootDir = new Vector3();
		
		// Target
		Vector3 shootTarget = getLookAtPos (20) + addHeight;
		float targetDistance = 20;
		
		if(AI.targetEnemy != null && AI.targetEnemy.AI.isAlive) {
			shootTarget = AI.targetEnemy.transform.position + addHeight;
			targetDistance = Vector3.Distance(shootTarget, firePos);
		}



		// Attack FX


		UserAttack userAttack = null;


		if(userAttackList.Count > 0 && userAttackList[0] != null) {
			
			if(userAttackList[0].isCast) {


				// Keeps a reference before dequeuing, so the entry's settings are still usable
				// after RemoveUserAttack runs.
				userAttack = userAttackList[0];

				RemoveUserAttack();
				
				
				// Missile FX
				if(userAttack.missileFX != eMissFX.none) {
					missileFX = userAttack.missileFX;
				}
				

				// Sound
				if(userAttack.soundFXStartAttack != null) {
					// Puts the attack's clip into sound slot 9 so that the skill sound type plays
					// it.
					soundClip[9].clip[0] = userAttack.soundFXStartAttack;
					SfxPlay(ePlayerSoundType.skill, false);
				} else {
					SfxPlay(ePlayerSoundType.weapon, false);
				}


				// Attack Shape

				if(userAttack.multiShotArrowCount > 0) {
					// The extra shots alternate sides and widen every second shot: i=1 gives -6°,
					// i=2 +6°, i=3 -12°, i=4 +12°. They are fired in addition to the central
					// missile launched below.
					float angleSong = 6;

					for(int i=1; i < userAttack.multiShotArrowCount+1; i++) {
						angleSong = angleSong * -1;

						shootDir = (shootTarget - firePos).normalized;
						shootDir = (Quaternion.AngleAxis(angleSong * Mathf.CeilToInt(i/2f), Vector3.up) * shootDir);

						
						remote.missControl.InitLaunchMissilePlayer(firePos, Quaternion.LookRotation(shootDir), AI.pierceChance/100, userAttack, missileFX);	
					}
					
				}

				


				
			} else if(userAttackList[0].attackMode == eAttackMode.ranged) {
			

				userAttack = userAttackList[0];

				RemoveUserAttack();
				
				
				// Missile FX
				if(userAttack.missileFX != eMissFX.none) {
					missileFX = userAttack.missileFX;
				}
				

				// Sound
				if(userAttack.soundFXStartAttack != null) {
					soundClip[9].clip[0] = userAttack.soundFXStartAttack;
					SfxPlay(ePlayerSoundType.skill, false);
				} else {
					SfxPlay(ePlayerSoundType.weapon, false);
				}



				// Attack Shape
				if(userAttack.multiShotArrowCount > 0) {
					// Spread shrinks as the target gets farther away. With attackRange 10 and
					// distance 20 it is 2°, and at distance 5 it is 8°, clamped to 2–10°.
					float angleSong = AI.attackRange/targetDistance * 4;
					if(angleSong > 10) {
						angleSong = 10;
					}
					if(angleSong < 2) {
						angleSong = 2;
					}



					for(int i=1; i < userAttack.multiShotArrowCount+1; i++) {
						angleSong = angleSong * -1;


						shootDir = (shootTarget - firePos).normalized;
						shootDir = (Quaternion.AngleAxis(angleSong * Mathf.CeilToInt(i/2f), Vector3.up) * shootDir);


						remote.missControl.InitLaunchMissilePlayer(firePos, Quaternion.LookRotation(shootDir), AI.pierceChance/100, userAttack, missileFX);	
					}
				}


				

			} else {
				// The head entry is neither a cast nor a ranged attack, so it stays queued and
				// only the weapon sound plays.
				SfxPlay(ePlayerSoundType.weapon, false);
			}
			
		} else {
			SfxPlay(ePlayerSoundType.weapon, false);
		}




		// Launch Missile



		
		shootDir = (shootTarget - firePos).normalized;


		// Homing to a fixed number of targets is used only with a live target and a dequeued
		// attack that asks for it; userAttack may still be null here.
		if(AI.targetEnemy != null && AI.targetEnemy.AI.isAlive && userAttack != null && userAttack.staticTargetCount > 0) {
			remote.missControl.InitLaunchMissilePlayer(firePos, Quaternion.LookRotation(shootDir), AI.pierceChance/100, userAttack, missileFX, AI.targetEnemy, userAttack.staticTargetCount);
		} else {
			remote.missControl.InitLaunchMissilePlayer(firePos, Quaternion.LookRotation(shootDir), AI.pierceChance/100, userAttack, missileFX);
		}


		

	}
	
	

	

	/// <summary>
	/// Reads userAttackList[0] without checking the count, so the queue must hold at least one
	/// entry when this is called.
	/// </summary>
	void LaunchGrenade() {

		
		// Attack FX
		UserAttack userAttack = userAttackList[0];
		RemoveUserAttack();
		
	


		// Launch Grenade
	
	
		Vector3 targetTile = transform.position + transform.forward*6;
		
		// The enemy's position is used even when the enemy is not alive; otherwise the target is 6
		// units ahead.
		if(AI.targetEnemy != null) {
			targetTile = AI.targetEnemy.transform.position;
		}
		
		// GetGrenadeTarget gets the wanted point and its distance, and its tile result is turned
		// back into a world position.
		targetTile = Dungeon_Control.Tile2Pos(GetGrenadeTarget(targetTile, Vector3.Distance(targetTile, transform.position)));

		remote.grenadeControl.launchGrenade(transform.position, targetTile, transform.rotation, userAttack.castGrenadeType, userAttack.castGrenadeDamage, userAttack.castGrenadeDuration, userAttack.castGrenadeRange, false, userAttack.castGrenadeLife, userAttack.castGrenadeExplosion, userAttack.castGrenadeNewGrenades, userAttack.castGrenadeNewGrenadesRange, userAttack.castGrenadeNewGrenadesDamage, userAttack.castGrenadeNewGrenadesDuration, userAttack.castGrenadeNewGrenadesExplosion, userAttack.castGrenadeExplosionStunChance);


	}
	

	

	


	public void SplinterDamage(Enemy_Control enemy, float newSplinterDamage=0, float newSplinterCount=0) { // attack type 2 only

		
		// With one or no enemy, there is nothing other than the hit enemy to splinter to.
		if(remote.spawnControl.enemies[1].Count <= 1) {
			return;
		}
		
		
		int splinterCount = 0;
		// The damage is a percentage of slot 2's maximum damage plus a bonus: splinterDamage 50
		// and damMax 40 give 20 plus newSplinterDamage.
		float splinterDmg = AI.splinterDamage * attack[2].damMax / 100 + newSplinterDamage;

		float splinterRage = AI.splinterRange;
		
		float AISplinterCount = AI.splinterCount + newSplinterCount;
		
		// Enemies are taken in list order, not by distance, until the splinter count is reached.
		for(int i=0; i < remote.spawnControl.enemies[1].Count; i++) {
		
			if(remote.spawnControl.enemies[1][i] != null && remote.spawnControl.enemies[1][i].AI.isAlive && remote.spawnControl.enemies[1][i] != enemy) {

				float dist = Vector3.Distance(remote.spawnControl.enemies[1][i].transform.position, enemy.transform.position);
				
				if(dist <= splinterRage) {
					
					splinterCount++;
					
					missileControl.strSplinter newSplinter = new missileControl.strSplinter();
					
					newSplinter.damage = splinterDmg;
					newSplinter.enemy = remote.spawnControl.enemies[1][i];
					
					// Each splinter lands later the farther away its enemy is: 10 units away
					// delays it by 0.7 s.
					newSplinter.startTime = Time.time + dist * 0.07f;

					remote.missControl.splinterList.Add(newSplinter);
					
				}
				
				if(splinterCount >= AISplinterCount) {
					break;
				}
				
			}
		}
	}





	public void AddUserAttack(UserAttack newUserAttack) {
		

		// Slot 0 is the attack in progress, so only the waiting slot 1 is replaced, which keeps
		// the queue at most two long through this path.
		if(userAttackList.Count > 1) { // replace ability, that is not currently in use
			userAttackList[1] = newUserAttack;
		} else {
			userAttackList.Add(newUserAttack);
		}


		// A prime attack clears the queue and becomes the only entry.
		if(newUserAttack.primeAttack) {
			RemoveUserAttack(true);
			userAttackList.Add(newUserAttack);
		}




		if(newUserAttack.attackMode == eAttackMode.ranged || newUserAttack.isCast) { // Melee to ranged shifting attack
			// A ranged, non-cast attack also takes over at once when the current head is not
			// ranged.
			if(userAttackList[0].attackMode != eAttackMode.ranged && newUserAttack.isCast == false) {
				RemoveUserAttack(true);
				userAttackList.Add(newUserAttack);
			}
		}




		bool initAttackState = true;

		// don't interrupt: should not interrupt some attack states
		if((AI.state == ePlayerState.meleeAttack || AI.state == ePlayerState.rangedAttack || AI.state == ePlayerState.castAttack || AI.attackStarted || AI.attackEnding) && AI.currentAttackIsAutoAttack == false && newUserAttack.primeAttack == false) {
			initAttackState = false; 
		}

		if(AI.state == ePlayerState.skill) {
			initAttackState = false;
		}



		if(initAttackState) {
			InitAttackState(newUserAttack.attackMode);
		}


	}


	void RemoveUserAttack(bool all=false) {
		
		if(userAttackList.Count > 0) {

			// Only the head entry's flags are checked, even when all entries are cleared.
			if(userAttackList[0].updatePlayerStats) {
				UpdateStats();
			}
			

			if(userAttackList[0].enableMoveFX) {
				moveFX.SetActive(false);
			}

			
			
			if(all) {
				userAttackList.Clear();
			} else {
				userAttackList.RemoveAt(0);
			}

		
		}
	}



 


}
