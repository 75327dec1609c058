/*
 * Runs the player character each frame. Update first ticks regeneration, the life bar, damage over
 * time, the timed power-up and wild blow. It then advances a state machine covering skills,
 * walking, going to a trigger, NPC or portal, hit recovery, following an enemy, three kinds of
 * attack and observing. Attacks run in two timed phases measured from the attack's start time and
 * speed. When an attack finishes, the next step is chosen in this order: a pending wild blow, a
 * queued target, the same enemy again, or a return to observe. The init methods fill movement.path
 * and movement.step and set a state, and move() then advances the player along that path one frame
 * at a time. move() also keeps the player's tile in the shared tile map, fires triggers it steps
 * on, and returns false when the path ends or is blocked so the calling state can settle.
 * Power-ups add flat bonuses to components, and EndPowerUp subtracts the same bonuses again.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Player_Control : MonoBehaviour {

    void Update() {

        // Nothing below runs while asleep or dead, including the power-up and wild-blow checks.
        // Those timers compare against Time.time, so time still elapses for them, and a power-up
        // can expire on the first frame after waking.
        if (AI.sleep || AI.dead) {
            return;
        }

        LifeRegeneration();

        UpdateLifeBar();

        GetDamageOverTime();

        CheckComponentsOverTime();

        if (powerUp.active) {

            if (!powerUp.ending) {
                // The power-up enters its ending phase five seconds before its duration runs out.
                // Example: duration 60 started at t=100 starts pulsing after t=155 and ends after
                // t=160. A duration under 5 goes straight to the ending phase.
                if (Time.time - powerUp.startTime > powerUp.duration - 5) {
                    powerUp.ending = true;
                }
            }

            if (powerUp.ending) {
                // Sin(t*10) is mapped into 0..1, so red and green pulse together with no blue,
                // between black and yellow, about every 0.63 seconds.
                float colVal = (Mathf.Sin(Time.time * 10) + 1) / 2;
                powerUp.mat.color = new Color(colVal, colVal, 0, 1);
                
                if (Time.time - powerUp.startTime > powerUp.duration) {
                    EndPowerUp();
                }
            }
        }

        if (wildblow.active) {
            // Both checks run only once wildBlowDamageInterval has passed since the last wild-blow
            // attack. The duration check sits inside that gate, so stopping can lag by up to one
            // interval.
            if (Time.time - wildblow.lastAttack > init.wildBlowDamageInterval) {
                if (Time.time - wildblow.startTime > wildblow.duration) {
                    StopWildblow();
                } else {
                    UpdateWildBlow();
                }
            }
        }

        switch (AI.state) {
            case ePlayerState.skill:

                // The skill ends once skillDuration has elapsed since skillStartTime; until then
                // only the look-at below runs.
                if (Time.time - AI.skillStartTime > AI.skillDuration) {

                    // Tells the input side that the player is back from an attack, but only if it
                    // asked to be told.
                    if (remote.inputControl.waitForBackFromAttack) {
                        remote.inputControl.backFromAttack = true;
                    }

                    // In the hub, the animator's attackMode parameter is set to 5 and all
                    // equipment is holstered after a skill.
                    if (remote.gameControl.dungeon.type == eLevelType.hub) {
                        animator.SetFloat("attackMode", 5);
                        HolsterAllEquip();
                    }

                    animator.SetFloat("idleWalkFactor", 0);

                    AI.state = ePlayerState.observe;

                    // A pending wild blow wins over a queued target. Returning here skips the
                    // look-at below for this frame.
                    if (wildblow.init) {
                        StartWildBlow();
                        return;
                    } else if (AI.hasQueuedTarget) {
                        userGotoTarget(queuedTarget);
                        return;
                    }
                }

                // Vector3.zero is treated as "no look-at position for this skill".
                if(AI.skillLookAtPos != Vector3.zero) {
                    LookAtPos(AI.skillLookAtPos);
                }

                break;


            case ePlayerState.walk:

                // move() returns false when the path is used up or blocked, so walking always ends
                // in observe.
                if (!move()) {
                    animator.SetFloat("idleWalkFactor", 0);
                    AI.state = ePlayerState.observe;
                }
                break;

            case ePlayerState.gotoTrigger:

                if (!move()) {
                    // Arrival counts within a Euclidean distance of 2 tiles of bestPos, so a
                    // diagonal neighbour (about 1.41) qualifies. When the player stopped farther
                    // away, initGotoTrigger builds a new path and re-enters this state.
                    if (Vector2Int.Distance(movement.tile, AI.targetTrigger.bestPos) < 2.0f) {
                        if (!AI.targetTrigger.activated) { // could be activated during player move - THIS WASN'T TRUE - // by monster approaching -> must cancel movement (see clearTriggerOutline())
                            remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.hideOutline, null);
                            remote.triggerControl.ExecTrigger(AI.targetTrigger);
                        }

                        animator.SetFloat("idleWalkFactor", 0);
                        AI.state = ePlayerState.observe;
                    } else {
                        initGotoTrigger();
                    }
                }
                break;

            case ePlayerState.gotoNPC:

                if (!move()) {
                    // The talk starts only within 2 world units and after the NPC has been idle
                    // longer than its talkDelay. Otherwise initGotoNPC retries; it checks the same
                    // condition and may start the talk itself.
                    if (Vector3.Distance(transform.position, AI.targetNPC.transform.position) < 2.0f && Time.time - AI.targetNPC.AI.idleStart > AI.targetNPC.AI.talkDelay) {
                        InitTalkToNPC();
                        animator.SetFloat("idleWalkFactor", 0);
                        AI.state = ePlayerState.observe;
                    } else {
                        initGotoNPC();
                    }
                }
                break;

            case ePlayerState.gotoPortal:

                if (!move()) {
                    // On reaching the portal, state is reset and the game saved before the
                    // level-load event is filled in. The event gets the stage index to save, the
                    // playerPortal spawn type and the save_dungeon stage. Hell leads to the hub,
                    // and every other level type leads to hell.
                    if (Vector2Int.Distance(movement.tile, AI.portalPos) < 2.0f) {
                        remote.gameControl.ResetOnDeathOrLeave();
                        remote.gameControl.SaveGame();
                        remote.gameControl.LevelLoadingEvent.dungeonStageToSave = remote.gameControl.arcade.stageIndex;
                        remote.gameControl.LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerPortal;
                        remote.gameControl.LevelLoadingEvent.stage = eLoadLevelStage.save_dungeon;
                        remote.gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.select, remote.gameControl.sfxDungeonEvent[2]);
                        if (remote.gameControl.dungeon.type == eLevelType.hell) {
                            remote.gameControl.InitLoadDungeon(eLevelType.hub);
                        } else {
                            remote.gameControl.InitLoadDungeon(eLevelType.hell);
                        }
                    } else {
                        initGotoPortal();
                    }
                }

                break;

            case ePlayerState.hit:

                // hitRecoveryLastTime is stamped at the moment recovery ends, not when the hit
                // landed.
                if (Time.time - defense.hitRecoveryStartTime > defense.hitRecoveryDuration) {

                    defense.hitRecoveryLastTime = Time.time;

                    if (remote.inputControl.waitForBackFromAttack) {
                        remote.inputControl.backFromAttack = true;
                    }

                    if (AI.hasQueuedTarget) {
                        userGotoTarget(queuedTarget);
                    } else {
                        AI.state = ePlayerState.observe;
                    }
                }

                break;

            case ePlayerState.following:

                if (AI.targetEnemy != null) {

                    // All three attack rules need line of sight. A cast attack as the next user
                    // attack needs only the enemy on screen. Otherwise ranged mode also needs the
                    // enemy on screen, and melee needs distanceToPlayer below meleeRange. When
                    // none of these holds, the player keeps following.
                    if (AI.targetEnemy.AI.lineOfSightToPlayer) {
                        if (userAttackList.Count > 0 && userAttackList[0].isCast) {
                            if (AI.targetEnemy.AI.isOnScreen) {
                                InitAttackState(eAttackMode.auto);
                                return;
                            }
                        } else {

                            if (AI.attackMode == eAttackMode.ranged) {
                                if (AI.targetEnemy.AI.isOnScreen) {
                                    InitAttackState(eAttackMode.auto);
                                    return;
                                }
                            } else {
                                if (AI.targetEnemy.distanceToPlayer < AI.meleeRange) {
                                    InitAttackState(eAttackMode.auto);
                                    return;
                                }
                            }
                        }
                    }

                    // With follow=true, move() rebuilds the path whenever the target's tile
                    // changes at a tile crossing, and it stops when no attacker is found.
                    if (!move((true))) { // follow
                        animator.SetFloat("idleWalkFactor", 0);
                        AI.state = ePlayerState.observe; // sets new target in Observe state (prevent lock on empty targetEnemy that ran out of meleeAttack range while leave mode)
                    }
                } else {
                    animator.SetFloat("idleWalkFactor", 0);
                    AI.state = ePlayerState.observe;
                    AI.autoFight = false; // reset key if target is no longer available
                }

                break;

            case ePlayerState.meleeAttack:

                // Melee has two phases. While attackStarted, the start sound plays at 45% of the
                // attack speed and the hit lands at 66%. While attackEnding, the attack finishes
                // at 100%. Example: speed 1.0 started at t=10 plays the sound after 10.45, hits
                // after 10.66 and finishes after 11.0.
                if (AI.attackStarted) {

                    if (AI.waitForSound) {
                        if ((Time.time - attack[(int)AI.attackMode].startTime) > (attack[(int)AI.attackMode].speed * 0.45f)) {

                            if(userAttackList.Count > 0 ) {
                                if (userAttackList[0].particleStartAttack != null) {
                                    GameObject fx = Instantiate(userAttackList[0].particleStartAttack, transform.position, transform.rotation);
                                    Destroy(fx, 1.0f);
                                }

                                if (userAttackList[0].soundFXStartAttack != null) {
                                    // The skill sound slot's first clip is overwritten with the
                                    // attack's start sound before playing, so that slot holds the
                                    // last attack's sound afterwards.
                                    soundClip[(int)ePlayerSoundType.skill].clip[0] = userAttackList[0].soundFXStartAttack;
                                    SfxPlay(ePlayerSoundType.skill, false);
                                } else {
                                    SfxPlay(ePlayerSoundType.weapon, false);
                                }
                                
                            } else {
                                SfxPlay(ePlayerSoundType.weapon, false);
                            }

                            AI.waitForSound = false;
                        }
                    }

                    if ((Time.time - attack[(int)AI.attackMode].startTime) > (attack[(int)AI.attackMode].speed * 0.66f)) {
                                
                        AI.attackStarted = false;
                        AI.attackEnding = true;
                        // Damage is applied once, on the frame the phase flips from started to
                        // ending.
                        HitEnemy(AI.targetEnemy, null, 0, eDamageType.bleeding); // damageType is only 4x multi for monster impact effect (blood/spark)

                    } else {
                        if (AI.targetEnemy != null) {
                            // While winding up, the player keeps turning toward the target.
                            LookAtPos(AI.targetEnemy.transform.position);
                        }
                    }

                } else if (AI.attackEnding) {

                    if ((Time.time - attack[(int)AI.attackMode].startTime) > attack[(int)AI.attackMode].speed) {

                        // finishedAttack stays set only if no branch below picks a new state, as
                        // in the hub holster branch. The switch has no case for finishedAttack, so
                        // the player idles there until another call changes the state.
                        AI.state = ePlayerState.finishedAttack;
                        AI.attackEnding = false;
                        if (remote.inputControl.waitForBackFromAttack) {
                            remote.inputControl.backFromAttack = true;
                        }

                        if (wildblow.init) {
                            StartWildBlow();
                        } else if (AI.hasQueuedTarget) {
                            // Before walking to a queued target, auto-targeting is set to minimum
                            // and autoFight is cleared, so the walk is not interrupted by
                            // auto-engaging.
                            AdjustAutoTargeting(eTargetingWeight.min, eTargetingWeight.min);
                            AI.autoFight = false; // goto state
                            userGotoTarget(queuedTarget);
                        } else {

                            // The same enemy is attacked again only when it is also
                            // nextTargetEnemy and still alive. break leaves the switch, not
                            // Update. A dead next target clears the flag and falls through.
                            if (AI.targetEnemy != null && AI.targetEnemy == AI.nextTargetEnemy) {
                                if (AI.targetEnemy.AI.isAlive) {
                                    InitAttackState(eAttackMode.auto);
                                    break;
                                } else {
                                    AI.haveNextTargetEnemy = false;
                                }
                            }
                                                 
                            // Remaining queued user attacks take priority over falling back to
                            // observe.
                            if (userAttackList.Count > 0) {
                                InitAttackState(eAttackMode.auto);
                            } else {
                                // Outside the hub, setting autoFight=true before observe lets
                                // observe engage at full agroRange on the next frame.
                                if (remote.gameControl.dungeon.type == eLevelType.hub) {
                                    animator.SetFloat("attackMode", 5);
                                    HolsterAllEquip();
                                } else {
                                    AdjustAutoTargeting(eTargetingWeight.min, eTargetingWeight.min);
                                    AI.autoFight = true; // start state Observe -> turns back to false in Update, if...
                                    AI.state = ePlayerState.observe; // ... observe state initiates a new followState, setting auto flag to false
                                }
                            }
                        }
                    }
                }

                break;

            case ePlayerState.rangedAttack:

                if (AI.attackStarted) {
                    // Ranged attacks always read attack[2] rather than indexing by attackMode.
                    // They use the same 66% and 100% timing but have no sound phase.
                    if ((Time.time - attack[2].startTime) > (attack[2].speed * 0.66f)) {
                                
                        AI.attackStarted = false;
                        AI.attackEnding = true;
                        LaunchMissile();

                    } else {
                        if (AI.targetEnemy != null) {
                            LookAtPos(AI.targetEnemy.transform.position);
                        }
                    }

                } else if (AI.attackEnding) {

                    if ((Time.time - attack[2].startTime) > attack[2].speed) {

                        // Finishing follows the same order as melee: wild blow, queued target, the
                        // same next target, queued user attacks, then hub holster or observe.
                        AI.state = ePlayerState.finishedAttack;
                        AI.attackEnding = false;
                        if (remote.inputControl.waitForBackFromAttack) {
                            remote.inputControl.backFromAttack = true;
                        }

                        if (wildblow.init) {
                            StartWildBlow();
                        } else if (AI.hasQueuedTarget) {
                            AdjustAutoTargeting(eTargetingWeight.min, eTargetingWeight.min);
                            AI.autoFight = false; // goto state
                            userGotoTarget(queuedTarget);
                        } else {

                            if (AI.targetEnemy != null && AI.targetEnemy == AI.nextTargetEnemy) {
                                if (AI.targetEnemy.AI.isAlive) {
                                    InitAttackState(eAttackMode.auto);
                                    break;
                                } else {
                                    AI.haveNextTargetEnemy = false;
                                }
                            }

                            if (userAttackList.Count > 0) {
                                InitAttackState(eAttackMode.auto);
                            } else {
                                if (remote.gameControl.dungeon.type == eLevelType.hub) {
                                    animator.SetFloat("attackMode", 5);
                                    HolsterAllEquip();
                                } else {
                                    AdjustAutoTargeting(eTargetingWeight.min, eTargetingWeight.min);
                                    AI.autoFight = true; // start state Observe -> turns back to false in Update, if...
                                    AI.state = ePlayerState.observe; // ... observe state initiates a new followState, setting auto flag to false
                                }
                            }
                        }
                    }
                }

                break;

            case ePlayerState.castAttack:

                if (AI.attackStarted) {
                    // Casts are timed from cast.startTime and cast.speed instead of the attack
                    // array.
                    if ((Time.time - cast.startTime) > (cast.speed * 0.66f)) {

                        AI.attackStarted = false;
                        AI.attackEnding = true;
                        // A grenade is thrown only when the first user attack is a cast flagged
                        // castGrenade; every other cast launches a missile.
                        if (userAttackList.Count > 0 && userAttackList[0].isCast && userAttackList[0].castGrenade) {
                            LaunchGrenade();
                        } else {
                            LaunchMissile();
                        }

                    } else {
                        if (AI.targetEnemy != null) {
                            LookAtPos(AI.targetEnemy.transform.position);
                        }
                    }

                } else if (AI.attackEnding) {

                    if ((Time.time - cast.startTime) > cast.speed) {

                        // Same finishing order as the melee and ranged states.
                        AI.state = ePlayerState.finishedAttack;
                        AI.attackEnding = false;
                        if (remote.inputControl.waitForBackFromAttack) {
                            remote.inputControl.backFromAttack = true;
                        }

                        if (wildblow.init) {
                            StartWildBlow();
                        } else if (AI.hasQueuedTarget) {
                            AdjustAutoTargeting(eTargetingWeight.min, eTargetingWeight.min);
                            AI.autoFight = false; // goto state
                            userGotoTarget(queuedTarget);
                        } else {

                            if (AI.targetEnemy != null && AI.targetEnemy == AI.nextTargetEnemy) {
                                if (AI.targetEnemy.AI.isAlive) {
                                    InitAttackState(eAttackMode.auto);
                                    break;
                                } else {
                                    AI.haveNextTargetEnemy = false;
                                }
                            }

                            if (userAttackList.Count > 0) {
                                InitAttackState(eAttackMode.auto);
                            } else {
                                if (remote.gameControl.dungeon.type == eLevelType.hub) {
                                    animator.SetFloat("attackMode", 5);
                                    HolsterAllEquip();
                                } else {
                                    AdjustAutoTargeting(eTargetingWeight.min, eTargetingWeight.min);
                                    AI.autoFight = true; // start state Observe -> turns back to false in Update, if...
                                    AI.state = ePlayerState.observe; // ... observe state initiates a new followState, setting auto flag to false
                                }
                            }
                        }
                    }
                }

                break;

            case ePlayerState.observe:

                // Observe does nothing while the playerSpawn enemy list is empty. Otherwise it
                // deselects the old target and picks a new one every frame.
                if (remote.spawnControl.enemies[(int)eSpawnType.playerSpawn].Count > 0) {

                    if (AI.targetEnemy != null) {
                        AI.targetEnemy.Select(false);
                    }

                    AI.targetEnemy = ChooseAttacker();

                    if(AI.targetEnemy== null) {
                        // With no attacker chosen, the state stays observe and the next frame
                        // tries again.
                        return;
                    }

                    // The attack mode is chosen for each new target before any engage decision, so
                    // following and attacking use the mode for the current target.
                    AI.attackMode = GetAttackMode(AI.targetEnemy);

                    // Two engage rules. With autoFight set, engaging reaches the full agroRange,
                    // and the player attacks directly only if the target is on screen, in sight
                    // and alive. Without it, engaging reaches only half the range, and the player
                    // attacks directly when within attackRange and in sight. Example with
                    // agroRange 10: auto engages at 9, manual only below 5. When autoFightModeOn
                    // is off, nothing engages.
                    if (AI.autoFightModeOn && AI.autoFight && AI.targetEnemy.distanceToPlayer < AI.agroRange) {
                        if (AI.targetEnemy.AI.isOnScreen && AI.targetEnemy.AI.lineOfSightToPlayer && AI.targetEnemy.AI.isAlive) {
                            InitAttackState(eAttackMode.auto);
                        } else {
                            initFollow();
                        }
                    } else if (AI.autoFightModeOn && !AI.autoFight && AI.targetEnemy.distanceToPlayer < AI.agroRange / 2.0f) {
                        if (AI.targetEnemy.distanceToPlayer < AI.attackRange && AI.targetEnemy.AI.lineOfSightToPlayer) { // no path yet
                            InitAttackState(eAttackMode.auto);
                        } else {
                            initFollow();
                        }
                    }
                }

                break;
        }
    }

    #region componentOverTime
    /// <summary>
    /// Builds the bonus list from value, whose length must match the type: attack 5, resist 4,
    /// defend 5, stats 4, speed 1, heal 3. forceShield, repair and identify act at once and return,
    /// leaving the power-up state untouched. A null or wrong-length array leaves the list empty and
    /// only logs the error below.
    /// </summary>
    public void StartPowerUp(ePowerUp type, float duration = 60, float[] value = null) {
        List<PowerUpClass.structComponent> tmp = new List<PowerUpClass.structComponent>();

        switch (type) {
            case ePowerUp.attack:
                // The empty then-branches are the reject path. tmp stays empty and the error log
                // at the end is reached.
                if (value == null || value.Length != 5) {
                } else {
                    tmp.Add(new PowerUpClass.structComponent(eCompType.aSpeedTotal, value[0]));
                    tmp.Add(new PowerUpClass.structComponent(eCompType.castSpeedMod, value[1]));
                    tmp.Add(new PowerUpClass.structComponent(eCompType.damageTotal, value[2]));
                    tmp.Add(new PowerUpClass.structComponent(eCompType.forceMod, value[3]));
                    tmp.Add(new PowerUpClass.structComponent(eCompType.attackTotal, value[4]));
                }
                break;

            case ePowerUp.resist:
                if (value == null || value.Length != 4) {
                } else {
                    tmp.Add(new PowerUpClass.structComponent(eCompType.poisonCure, value[0]));
                    tmp.Add(new PowerUpClass.structComponent(eCompType.resistFire, value[1]));
                    tmp.Add(new PowerUpClass.structComponent(eCompType.resistIce, value[2]));
                    tmp.Add(new PowerUpClass.structComponent(eCompType.resistLightning, value[3]));
                }
                break;

            case ePowerUp.defend:
                if (value == null || value.Length != 5) {
                } else {
                    tmp.Add(new PowerUpClass.structComponent(eCompType.defense, value[0]));
                    tmp.Add(new PowerUpClass.structComponent(eCompType.tarAttDecTotal, value[1]));
                    tmp.Add(new PowerUpClass.structComponent(eCompType.tarDamDecTotal, value[2]));
                    tmp.Add(new PowerUpClass.structComponent(eCompType.blockChance, value[3]));
                    tmp.Add(new PowerUpClass.structComponent(eCompType.blockRate, value[4]));
                }
                break;

            case ePowerUp.stats:
                if (value == null || value.Length !=4) {
                } else {
                    tmp.Add(new PowerUpClass.structComponent(eCompType.statStrength, value[0]));
                    tmp.Add(new PowerUpClass.structComponent(eCompType.statDexterity, value[1]));
                    tmp.Add(new PowerUpClass.structComponent(eCompType.statVitality, value[2]));
                    tmp.Add(new PowerUpClass.structComponent(eCompType.statSpirituality, value[3]));
                }
                break;

            case ePowerUp.forceShield:
                if (value == null || value.Length != 7) {
                } else {
                    // The seven values go to InitForceShield in order, and no power-up model or
                    // timer is started.
                    InitForceShield(value[0], value[1], value[2], value[3], value[4], value[5], value[6]);
                    return;
                }
                break;

            case ePowerUp.repair:
                if (value == null || value.Length != 1) {
                } else {
                    
                    // list of equipped items that heal
                    List<ItemClass> tmpIC = new List<ItemClass>();
                    // Null slot entries are allowed here; the loop below skips them.
                    tmpIC.Add(remote.inventoryControl.body[(int)eItemSlot.weaponMain]);
                    tmpIC.Add(remote.inventoryControl.body[(int)eItemSlot.weaponOff]);
                    tmpIC.Add(remote.inventoryControl.body[(int)eItemSlot.hands]);
                    tmpIC.Add(remote.inventoryControl.body[(int)eItemSlot.torso]);
                    tmpIC.Add(remote.inventoryControl.body[(int)eItemSlot.head]);
                    tmpIC.Add(remote.inventoryControl.body[(int)eItemSlot.feet]);
                    tmpIC.Add(remote.inventoryControl.body[(int)eItemSlot.shoulder]);

                    // repair items
                    for (int i = 0; i < tmpIC.Count; i++) {
                        // Durability is raised to value[0] percent of max and never lowered.
                        // Example: max 80 and value 50 give a floor of 40, so an item at 25
                        // becomes 40 and one at 60 stays 60.
                        if (tmpIC[i] != null && tmpIC[i].durability < tmpIC[i].maxDurability * value[0] / 100) {
                            tmpIC[i].durability = tmpIC[i].maxDurability * value[0] / 100;
                        }
                    }
                    return;
                }
                break;

            case ePowerUp.identify:
                if (value == null || value.Length != 1) {
                } else {
                    // Only the array length is checked; value[0] itself is not read.
                    remote.merchantControl.IdentifyAll(true);
                    return;
                }
                break;

            case ePowerUp.speed:
                if (value == null || value.Length != 1) {
                } else {
                    tmp.Add(new PowerUpClass.structComponent(eCompType.walkSpeed, value[0]));
                }
                break;

            case ePowerUp.heal:
                if (value == null || value.Length != 3) {
                } else {
                    // The difficulty, cast to int, indexes the three-value array, so it must lie
                    // in 0..2.
                    tmp.Add(new PowerUpClass.structComponent(eCompType.lifeReg, value[(int)remote.gameControl.arcade.difficulty]));
                }
                break;
        }

        if (tmp.Count > 0) {
            // The running power-up is ended first because EndPowerUp subtracts powerUp.components.
            // Once that list is replaced on the next line, the old bonuses could no longer be
            // removed.
            if (powerUp.active) {
                EndPowerUp();
            }

            powerUp.components = tmp;

            foreach (PowerUpClass.structComponent pwrTmp in powerUp.components) {
                // The bonus is added to both x and y of the component, and the sum is cast to int.
                // Example: x=10 with value 2.7 becomes 12, and EndPowerUp later computes
                // (int)(12-2.7)=9.
                setComp(component, pwrTmp.type, (int)(getComp(component, pwrTmp.type).x + pwrTmp.value), (int)(getComp(component, pwrTmp.type).y + pwrTmp.value));
                UpdateStats();
                // These assignments sit inside the loop and repeat with the same values for each
                // component. UpdateStats runs after every single component change.
                powerUp.startTime = Time.time;
                powerUp.duration = duration;

                powerUp.type = type;
                powerUp.model[(int)type].SetActive(true);
                powerUp.mat = powerUp.model[(int)type].transform.GetComponent<Renderer>().material;
                // A new power-up starts cyan; the yellow pulsing in Update begins only in the
                // ending phase.
                powerUp.mat.color = new Color(0, 1, 1, 1);

                powerUp.active = true;
                powerUp.ending = false;
            }
        } else {
            Debug.Log("Error: powerUp value.array = NULL");
        }
    }

    public void EndPowerUp() {
        
        // Inactive power-ups return early, so calling this twice subtracts the bonuses only once.
        if (!powerUp.active) {
            return;
        }

        powerUp.active = false;

        bool recheck = false;
        foreach (PowerUpClass.structComponent pwrTmp in powerUp.components) {
            setComp(component, pwrTmp.type, (int)(getComp(component, pwrTmp.type).x - pwrTmp.value), (int)(getComp(component, pwrTmp.type).y - pwrTmp.value));
            UpdateStats();

            // Only strength, dexterity and vitality trigger the equip-requirement recheck after
            // the loop. Lowering them can leave worn items above the player's stats.
            if (pwrTmp.type == eCompType.statStrength || pwrTmp.type == eCompType.statDexterity || pwrTmp.type == eCompType.statVitality) {
                recheck = true;
            }
        }
        powerUp.components.Clear();
        powerUp.model[(int)powerUp.type].SetActive(false);

        if (recheck) {
            remote.inventoryControl.CheckEquipRequirements();
        }

        remote.gameControl.SfxPlay(eUIsoundType.buffUncast, eUIspeakerType.ambient, null);
    }
    #endregion

    public void ClearTarget() {
        AI.targetEnemy = null;
        // The target info is reset together with the reference, so the display does not keep
        // showing the old enemy.
        remote.targetControl.InitEnemyInfo(null);
    }

    public void ClearCoT() {
        // Entries are removed from the last index down, so removing index i does not shift the
        // entries still to be visited. Clear then empties the list.
        for (int i = CoT.Count - 1; i >= 0; i--) {
            RemoveComponentOverTime(i);
        }

        CoT.Clear();
    }

    #region movement
    /// <summary>
    /// Advances one frame along movement.step, scaled by speed and deltaTime, with step.y mapped to
    /// world z. It returns true while moving and false when there is no path, when blocked, when
    /// the last waypoint is consumed, or when following finds no attacker. Blocking is checked only
    /// when the move would cross into another tile.
    /// </summary>
    bool move(bool follow = false) {
        if (movement.path != null && movement.path.Count > 0) {

            Vector2 step = movement.step;
            Vector3 nextPos = transform.position + new Vector3(step.x, 0, step.y) * movement.speed * Time.deltaTime;
            Vector2Int nextTile = Dungeon_Control.Pos2Tile(nextPos);
            if (movement.tile != nextTile) {
                // A blocked tile means an enemy on it or a tile that is not empty. The diagonal is
                // then dropped: the player tries x only with step.x forced to ±1, then z only with
                // step.y forced to ±1. A zero component counts as -1. If all three are blocked,
                // the path is cleared. step is a local copy, so movement.step keeps the diagonal
                // for the next frame.
                if (remote.dungeonControl.TileHasEntity(nextTile, eTileEntity.enemy) || !remote.dungeonControl.TileIsEmpty(nextTile)) {
                    // stop diagonal move if blocked to enhance pathfinding
                    // set new values and check for obstruction of straight movement
                    if (step.x > 0) {
                        step.x = 1;
                    } else {
                        step.x = -1;
                    }
                    nextPos = transform.position + new Vector3(step.x, 0, 0) * movement.speed * Time.deltaTime;
                    nextTile = Dungeon_Control.Pos2Tile(nextPos);
                    if (movement.tile != nextTile) {
                        if (remote.dungeonControl.TileHasEntity(nextTile, eTileEntity.enemy) || !remote.dungeonControl.TileIsEmpty(nextTile)) {
                            if (step.y > 0) {
                                step.y = 1;
                            } else {
                                step.y = -1;
                            }
                            nextPos = transform.position + new Vector3(0, 0, step.y) * movement.speed * Time.deltaTime;
                            nextTile = Dungeon_Control.Pos2Tile(nextPos);
                            if (movement.tile != nextTile) {
                                if (remote.dungeonControl.TileHasEntity(nextTile, eTileEntity.enemy) || !remote.dungeonControl.TileIsEmpty(nextTile)) {
                                    movement.path.Clear();
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            // Trigger handling and tile bookkeeping happen only on the frame the player crosses
            // into a new tile.
            if (movement.tile != nextTile) {
                TriggerClass trigger = remote.dungeonControl.TileHasUntouchedTrigger(nextTile);

                if (trigger != null && !trigger.activated) {
                    switch (trigger.type) {
                        case eTriggerType.shrine:
                            // Shrines run only with autoOpenShrines. Chests and breakables run
                            // with autoOpenChests, and otherwise they are switched open once.
                            // Arcade doors and the stash are only switched open.
                            if (AI.autoOpenShrines && !trigger.activated) {
                                remote.triggerControl.ExecTrigger(trigger);
                            }

                            break;

                        case eTriggerType.chest:
                        case eTriggerType.breakable:
                            if (AI.autoOpenChests) {
                                remote.triggerControl.ExecTrigger(trigger);
                            } else if (!trigger.open) {
                                remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.open, trigger);
                            }

                            break;

                        case eTriggerType.arcadeEntry:
                        case eTriggerType.arcadeExit:
                        case eTriggerType.stash:
                            if (!trigger.open) {
                                remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.open, trigger);
                            }

                            break;
                    }

                    // An untouched trigger is remembered as lastStepOnTrigger. An already
                    // activated trigger leaves the previous value in place, and only an empty tile
                    // clears it.
                    movement.lastStepOnTrigger = trigger;
                } else if(trigger == null) {
                    movement.lastStepOnTrigger = null;
                }


                // The player's mark moves from the old tile to the new one in the shared tile map,
                // and SetTile also drives the minimap and sector updates.
                ClearTile(movement.tile);
                movement.tile = nextTile;
                SetTile(movement.tile);

                if (remote.spawnControl.enemies[(int)eSpawnType.playerSpawn].Count > 0) {

                    if (AI.targetEnemy != null) {
                        AI.targetEnemy.Select(false);
                    }

                    // The attacker is chosen again at every tile crossing, not just in observe.
                    AI.targetEnemy = ChooseAttacker();

                    if (AI.targetEnemy != null) {
                        if (follow) {

                            // While following, a new path is requested only when the target's tile
                            // differs from the last tile pathed to.
                            if (AI.targetEnemy.movement.tile != movement.oldAttackerTile) { // update path only if monster moves

                                movement.oldAttackerTile = AI.targetEnemy.movement.tile;

                                List<Vector2Int> path = GetNewPath(AI.targetEnemy.movement.tile);

                                if (path.Count > 0) {

                                    movement.path = path;
                                    movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));

                                }
                            }
                        }
                    } else {
                        if (follow) {
                            // While following with no attacker, movement stops and the following
                            // state falls back to observe.
                            return false; // N.B. gates are not monsters and return null on checkAttacker
                        }
                    }
                }

                // next step
                if (movement.tile == movement.path[0]) {
                    movement.path.RemoveAt(0);

                    if (movement.path.Count == 0) {
                        return false;
                    }

                    movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));
                }
            }
            // Only x and z come from the step; the height is resampled from the dungeon so the
            // player follows the ground.
            nextPos.y = Dungeon_Control.GetHeight(nextPos);
            LookAtPos(nextPos);
            transform.position = nextPos;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Any trigger outline is hidden first. If checkTileLoS returns the target itself, the result
    /// is a one-entry path straight to it; otherwise an A* path with AStarDepth is requested. If A*
    /// returns nothing, the tile checkTileLoS returned is used, so the result always has at least
    /// one entry.
    /// </summary>
    List<Vector2Int> GetNewPath(Vector2Int target) {

        if (remote.triggerControl.outlineTrigger != null) {
            remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.hideOutline, null);
        }
        
        List<Vector2Int> ret = null;
        Vector2Int goal = remote.dungeonControl.checkTileLoS(movement.tile, target);
        if (goal != target) {
            ret = remote.dungeonControl.MakePath(transform.position, Dungeon_Control.Tile2Pos(target), movement.AStarDepth);
        }
        if (ret == null || ret.Count < 1) {
            ret = new List<Vector2Int>(1);
            ret.Add(goal);
        }

        return ret;
    }

    void ClearTile(Vector2Int pos) {
        remote.dungeonControl.activeTileMap[pos.x, pos.y].entity = eTileEntity.none;
    }

    void SetTile(Vector2Int pos) {
        // Marks the tile as player-occupied so move() and others see it taken.
        remote.dungeonControl.activeTileMap[pos.x, pos.y].entity = eTileEntity.player;

        // set map tile to draw fog of war
        Vector2Int decTilePos = pos / remote.minimapControl.scaleFoW;
        if (decTilePos != movement.minimapTileLast) {
            movement.minimapTileLast = decTilePos;
            if (remote.gameControl.dungeon.type != eLevelType.hub) {
                remote.minimapControl.UpdateMinimap(new Vector2(movement.tile.x, movement.tile.y), true);
            }
        } else {
            if (remote.gameControl.dungeon.type != eLevelType.hub) {
                remote.minimapControl.UpdateMinimap(new Vector2(movement.tile.x, movement.tile.y), false);
            }
        }
        
        
        // set sector info
        int sectorNow = remote.dungeonControl.activeTileMap[pos.x, pos.y].sector;
        // On entering another sector, the player shows tutorial hint 7 and is reparented under the
        // new sector's LOGIC object. Occlusion is then updated with the new and previous sector.
        if (movement.sectorNow != sectorNow) {
            remote.gameControl.InitTutorialHint(7);
            movement.sectorLast = movement.sectorNow;
            movement.sectorNow = sectorNow;
            transform.parent = remote.dungeonControl.activeSectors[movement.sectorNow].LOGIC.transform; // needed for point l collision volume (direct collision enter does unity not detect on init transform.position)
            remote.dungeonControl.UpdateSectorOcclusion(movement.sectorNow, movement.sectorLast);
        }

    }

    void LookAtPos(Vector3 target) {
        // Height is flattened out so the player only yaws. A zero direction (standing on the
        // target) is skipped, and Slerp by deltaTime*10 turns the player gradually, about 0.17 of
        // the way per frame at 60 fps.
        Vector3 destination = (new Vector3(target.x, 0, target.z) - new Vector3(transform.position.x, 0, transform.position.z)).normalized;

        if (destination != Vector3.zero) {
            Quaternion rot = Quaternion.LookRotation(destination);
            transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * 10);
        }
    }

    void initFollow() {
        movement.path = GetNewPath(AI.targetEnemy.movement.tile);
        // The state switches to following only for a non-empty path. autoFight is set true, so
        // observe later keeps engaging at full range.
        if (movement.path != null && movement.path.Count > 0) {
            movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));

            movement.oldAttackerTile = AI.targetEnemy.movement.tile;
            animator.SetFloat("idleWalkFactor", 1);
            AI.state = ePlayerState.following;
            AI.attackStarted = false;
            AI.attackEnding = false;
            AI.autoFight = true;
        }
    }

    void initWalk(Vector2Int gotoPos) {
        movement.path = GetNewPath(gotoPos);
        // Walking clears autoFight, so a manual walk does not fall back into auto-engaging at full
        // agroRange.
        if (movement.path != null && movement.path.Count > 0) {
            movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));
            AI.state = ePlayerState.walk;
            AI.attackStarted = false;
            AI.attackEnding = false;
            animator.SetFloat("idleWalkFactor", 1);
            AI.autoFight = false;
        }
    }

    public void initJoystickMove(Vector2 origin, Vector2 pos, float joystickAngle) {

        AdjustAutoTargeting(eTargetingWeight.max, eTargetingWeight.min);

        // The stick's direction is rotated by joystickAngle about the screen's Z axis; move() then
        // reads its x and y as world x and z.
        movement.step = Quaternion.AngleAxis(joystickAngle, Vector3.forward) * (pos - origin).normalized;

        // Only the first call outside walk resets the path and state; later calls only change the
        // direction. The single waypoint makes move() see a non-empty path, and it is consumed
        // only if the player's tile equals it.
        if (AI.state != ePlayerState.walk) {
            movement.path.Clear();
            movement.path.Add(new Vector2Int(1000, 1000));
            AI.state = ePlayerState.walk;
            AI.attackStarted = false;
            AI.attackEnding = false;
            animator.SetFloat("idleWalkFactor", 1);
            AI.autoFight = false;
            RemoveUserAttack(true);
        }
    }

    public void initJoystickStop() {
        movement.path.Clear();
        animator.SetFloat("idleWalkFactor", 0);
        AI.state = ePlayerState.observe;
        // Stopping the stick drops targeting to low instead of the max used while moving.
        AdjustAutoTargeting(eTargetingWeight.low, eTargetingWeight.min);
    }

    void initGotoTrigger() {
        // GetNewPath hides any outline first, so the outline must be shown after the path request
        // or it would be hidden at once.
        movement.path = GetNewPath(AI.targetTrigger.bestPos);
        if (movement.path != null && movement.path.Count > 0) {
            movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));
            animator.SetFloat("idleWalkFactor", 1);
            remote.triggerControl.SwitchTriggerComponent(eTriggerFunction.showOutline, AI.targetTrigger);
            AI.state = ePlayerState.gotoTrigger;
        }
    }


    void initGotoNPC() {

        // When the player is already close enough and the NPC is ready, the talk starts without a
        // path.
        if (Vector3.Distance(transform.position, AI.targetNPC.transform.position) < 2.0f && Time.time - AI.targetNPC.AI.idleStart > AI.targetNPC.AI.talkDelay) {
            animator.SetFloat("idleWalkFactor", 0);
            AI.state = ePlayerState.observe;
            InitTalkToNPC();
        } else {
            movement.path = GetNewPath(getNpcTalkPos(AI.targetNPC.transform.position));
            if (movement.path != null && movement.path.Count > 0) {
                movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));
                animator.SetFloat("idleWalkFactor", 1);
                AI.state = ePlayerState.gotoNPC;
            } else {
                // The empty-path branch clears the path and plays the cannot-do sound, leaving the
                // state unchanged.
                movement.path.Clear();
                remote.gameControl.SfxPlay(eUIsoundType.cannotDo, eUIspeakerType.ambient, null);
            }
        }
    }
    #endregion
}
