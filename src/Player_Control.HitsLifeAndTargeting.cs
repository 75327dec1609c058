/*
 * Resolves one player strike against an enemy and manages the player's life, potion, sounds,
 * target choice and grenade landing tile. HitEnemy checks range and liveness, rolls hit and block
 * chances, builds physical, fire, magic, ice, poison, lightning and bleeding values from either
 * the weapon slot for the current attack mode or the cast stats, then passes the damage list to
 * the main target and any extra targets. Life gained on a hit goes through the same `life` and
 * `lifeMax` fields that regeneration and potions raise, and UpdateDeathScreen is called after
 * those changes so the low-life overlay follows them. ChooseAttacker picks and selects the next
 * target from the spawn lists, and GetGrenadeTarget pulls a throw point back onto a usable tile.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Player_Control : MonoBehaviour
{
    /// <summary>
    /// Deals one hit to enemyToAttack. newUserAttack carries a skill's extra effects, and a
    /// positive forceDamage replaces every computed damage value with one fixed amount of
    /// forceDamageType. Nothing happens if the player is dead, the target is null or dead, or the
    /// target is out of range.
    /// </summary>
    public void HitEnemy(Enemy_Control enemyToAttack, UserAttack newUserAttack = null, float forceDamage = 0f, eDamageType forceDamageType = eDamageType.bleeding)
    {
        // Melee range is the default. Casts and ranged attacks both reach 20 units, and the melee,
        // ranged or cast counters for the current stage are skipped in arena mode.
        float attackRange = AI.meleeRange;

        if (newUserAttack != null && newUserAttack.isCast)
        {
            attackRange = 20f;
            if (remote.gameControl.gameSettings.arcadeMode != eArcadeMode.arena)
            {
                remote.gameControl.stats[remote.gameControl.arcade.stageIndex].attackRanged += 1;
            }
        }
        else if (AI.attackMode == eAttackMode.melee)
        {
            if (remote.gameControl.gameSettings.arcadeMode != eArcadeMode.arena)
            {
                remote.gameControl.stats[remote.gameControl.arcade.stageIndex].attackMelee += 1;
            }
        }
        else if (AI.attackMode == eAttackMode.ranged)
        {
            attackRange = 20f;
            if (remote.gameControl.gameSettings.arcadeMode != eArcadeMode.arena)
            {
                remote.gameControl.stats[remote.gameControl.arcade.stageIndex].attackRanged += 1;
            }
        }

        // Each failed check overwrites the message, so only the last failing condition is kept;
        // any failure ends the hit.
        string error = string.Empty;
        if (AI.dead)
        {
            error = "AI.dead";
        }
        if (enemyToAttack == null)
        {
            error = "Enemy NULL";
        }
        else
        {
            if (!enemyToAttack.AI.isAlive)
            {
                error = "enemyToAttack.AI.isAlive FALSE";
            }
            if (enemyToAttack.distanceToPlayer > attackRange)
            {
                error = "enemyToAttack.distanceToPlayer > newAttackRange";
            }
        }

        if (!string.IsNullOrEmpty(error))
        {
            if (newUserAttack != null)
            {
                error += ", is UserAttack";
            }
            // A user attack that fails is dropped from the queue so it does not stay pending; an
            // auto-attack just returns.
            if (!AI.currentAttackIsAutoAttack)
            {
                RemoveUserAttack(false);
            }
            else
            {
                error += ", is AutoAttack";
            }
            return;
        }

        //WAKE UP!
        if (enemyToAttack.AI.state == eEnemyState.observe)
        {
            // An idle observing enemy turns aggressive and re-initialises its AI as soon as it is
            // hit.
            enemyToAttack.AI.state = eEnemyState.goAgressive;
            enemyToAttack.AI.doInit = true;
        }

        // Base stun and knockback chances come from the weapon slot for the current attack mode; a
        // user attack's bonuses are added later.
        float knockBackChance = attack[(int)AI.attackMode].knockBack;
        float stunChance = attack[(int)AI.attackMode].stunChance;
        
        //REPLACE UserAttack with AutoAttack😉
        if (AI.attackMode == eAttackMode.melee && userAttackList.Count > 0 && userAttackList[0].attackMode == eAttackMode.melee)
        {
            newUserAttack = userAttackList[0];
            RemoveUserAttack(false);
        }

        //DEFENSE
        float baseDefenseRating = 0;
        // The defence cut uses the melee or ranged bonus according to the enemy's attack mode, not
        // the player's, and is capped at init.maxTarDefDecrease.
        float targetSecDefenseTotal = defense.targetDefenseDecTotal + defense.targetDefenseDecMelee;
        if (enemyToAttack.attack.mode == eEnemyAttackMode.ranged)
        {
            targetSecDefenseTotal = defense.targetDefenseDecTotal + defense.targetDefenseDecRanged;
        }
        targetSecDefenseTotal = Mathf.Clamp(targetSecDefenseTotal, 0f, init.maxTarDefDecrease);

        float enemyDef = enemyToAttack.defense.rating;
        // The cut is a percentage of the enemy's rating: with rating 100 and a total of 20,
        // enemyDef becomes 80.
        enemyDef -= enemyDef * targetSecDefenseTotal / 100f;   //rating decrease by tarDefMod
        float baseOpponentRating = 0;
        if (newUserAttack != null && newUserAttack.isCast)
        {
            baseOpponentRating = cast.attackRating;
        }
        else
        {
            baseOpponentRating = attack[(int)AI.attackMode].rating;
        }

        // Hit chance is attack share times level share, doubled: rating 100 against defence 100 at
        // equal levels gives 2 × 0.5 × 0.5 = 0.5, and the result is clamped to 5–95%.
        baseDefenseRating = 2f * (baseOpponentRating / (baseOpponentRating + enemyDef))
                * (float)lvl / ((float)lvl + (float)enemyToAttack.lvl);
        baseDefenseRating = Mathf.Clamp(baseDefenseRating, 0.05f, 0.95f);
        // defenseRating true means the enemy's defence won this roll; later it removes physical
        // and bleeding damage.
        bool defenseRating = Random.value > baseDefenseRating;
        float toBlock = enemyToAttack.defense.toBlock;
        if (AI.attackMode == eAttackMode.ranged && AI.pierceChance > 0)
        {
            // Ranged pierce lowers the block chance by a percentage: block 0.3 with pierce 50
            // becomes 0.15.
            toBlock *= (1f - AI.pierceChance / 100f);
        }
        bool BLOCK = Random.value < toBlock;

        //DAMAGE
        float damageModifierPhysic = 1f;
        List<DamageClass> damageList = new List<DamageClass>();

        if (newUserAttack != null)
        {
            // One entry is built for each damage type, copying the skill's x, y and z values, so
            // GetDamageByType below can look up every type from this list.
            for (int i = 0; i < eDamageTypeNames.Length; i++)
            {
                damageList.Add(new DamageClass((eDamageType)i, GetDamageByType(newUserAttack.damageList, (eDamageType)i).x, GetDamageByType(newUserAttack.damageList, (eDamageType)i).y, GetDamageByType(newUserAttack.damageList, (eDamageType)i).z, 0f));
            }
            damageModifierPhysic = newUserAttack.damageModifierPhysic;
            // A zero modifier is read as 1, so physical damage is not multiplied away by it.
            if (damageModifierPhysic == 0)
            {
                damageModifierPhysic = 1f;
            }
            if (newUserAttack.ignoreDefenseRating)
            {
                defenseRating = false;
            }
            if (newUserAttack.ignoreCtB)
            {
                BLOCK = false;
            }
            knockBackChance += newUserAttack.knockBackChance;
            stunChance += newUserAttack.stunChance;
        }

        // Blinded, stunned, fleeing or frozen enemies can neither defend nor block.
        if (enemyToAttack.AI.state == eEnemyState.blinded || enemyToAttack.AI.state == eEnemyState.stunned || enemyToAttack.AI.state == eEnemyState.flee || enemyToAttack.AI.state == eEnemyState.frozen)
        {
            defenseRating = false;
            BLOCK = false;
        }

        // A two-handed melee weapon in equipment slot 1 also gets past both defence and block.
        if (AI.attackMode == eAttackMode.melee && attEquip[1].twoHand) //2H melee
        {
            defenseRating = false;
            BLOCK = false;
        }

        //Calc
        float damPhys = 0f;
        float damFire = 0f;
        float damMag = 0f;
        Vector3 damIce = Vector3.zero;
        Vector3 damPoison = Vector3.zero;
        Vector3 damLightning = Vector3.zero;
        Vector2 damBleeding = Vector2.zero;

        // Forced damage skips the whole calculation, including crits, durability and bleeding. The
        // y value of poison, ice and lightning is set to 6, 3 and 1 respectively.
        if (forceDamage > 0f)
        {
            switch (forceDamageType)
            {
                case eDamageType.physic:
                    damPhys = forceDamage;
                    break;
                case eDamageType.fire:
                    damFire = forceDamage;
                    break;
                case eDamageType.poison:
                    damPoison = new Vector3(forceDamage, 6f, 0f);
                    break;
                case eDamageType.magic:
                    damMag = forceDamage;
                    break;
                case eDamageType.ice:
                    damIce = new Vector3(forceDamage, 3f, 0f);
                    break;
                case eDamageType.lightning:
                    damLightning = new Vector3(forceDamage, 1f, 0f);
                    break;
            }
        }
        else
        {
            //PHYSICAL DAMAGE
            if (newUserAttack == null || !newUserAttack.isCast)
            {
                // Weapon damage is rolled between damMin and damMax, the skill's physical bonus is
                // added, and the sum is multiplied by the modifier.
                damPhys = Random.Range(attack[(int)AI.attackMode].damMin,
                    attack[(int)AI.attackMode].damMax) + GetDamageByType(damageList, eDamageType.physic).x;
                if (damageModifierPhysic != 0)
                {
                    damPhys *= damageModifierPhysic;
                }

                critHappened = false;
                // critChance is a percentage. The multiplier is rolled between 1.5 and (critDamage
                // + 100) / 100, so critDamage 100 gives between 1.5× and 2×.
                if (Random.value < attack[(int)AI.attackMode].critChance/100f)
                {
                    critHappened = true;
                    damPhys *= Random.Range(1.5f, (attack[(int)AI.attackMode].critDamage + 100f) / 100f);
                }

                // Only non-cast skills wear equipment. A multishot divides the wear by the arrow
                // count, so three arrows pass a factor of 1/3.
                if (newUserAttack != null && !newUserAttack.isCast)
                {
                    float durabilityFactor = 1f;
                    if (newUserAttack.multiShotArrowCount > 0)
                    {
                        durabilityFactor = durabilityFactor / newUserAttack.multiShotArrowCount;
                    }
                    remote.inventoryControl.UpdateDurability(AI.attackMode, 0f, durabilityFactor);
                }
            }
            else if (newUserAttack != null && newUserAttack.isCast)
            {
                // Cast physical damage is cast.force scaled by the skill's modifier plus a flat
                // bonus. It is then raised by the damageTotal percentage, so 40 with damageTotal
                // 25 becomes 50.
                if (newUserAttack.damageModifierPhysic > 0f)
                {
                    damPhys += cast.force * damageModifierPhysic;
                }
                if (newUserAttack.addPhysDam > 0f)
                {
                    damPhys += newUserAttack.addPhysDam;
                }
                if (damPhys > 0f)
                {
                    damPhys *= ((getComp(component, eCompType.damageTotal).x + 100f) / 100f);
                    critHappened = false;
                    // Cast crits roll against the component crit chance but use the weapon slot's
                    // critDamage as a fixed multiplier, with no random range.
                    if (Random.value < getComp(component, eCompType.critChTotal).x / 100f)
                    {
                        critHappened = true;
                        damPhys *= (attack[(int)AI.attackMode].critDamage + 100f) / 100f;
                    }
                }
            }

            //FIRE DAMAGE
            if (newUserAttack == null || !newUserAttack.isCast)
            {
                // Fire and the other "FromPhys" conversions below read damPhys after the crit, so
                // physical damage must be computed before them.
                damFire = Random.Range(attack[(int)AI.attackMode].damFire, attack[(int)AI.attackMode].damFireMax) + GetDamageByType(damageList, eDamageType.fire).x;

                if (newUserAttack != null && newUserAttack.damageFireFromPhys > 0f)
                {
                    damFire += damPhys * newUserAttack.damageFireFromPhys;
                }
                if (newUserAttack != null && newUserAttack.addFireDam > 0f)
                {
                    damFire += newUserAttack.addFireDam;
                }
            }
            else if (newUserAttack != null && newUserAttack.isCast)
            {
                if (newUserAttack.addFireDam > 0f)
                {
                    damFire += newUserAttack.addFireDam;
                }
                if (newUserAttack.damageFireFromPhys > 0f)
                {
                    damFire += cast.force * newUserAttack.damageFireFromPhys;
                }
                if (damFire > 0f)
                {
                    // The component's fire range is added only when the cast already deals fire
                    // damage, so a cast without fire gains none from the component.
                    damFire = damFire + Random.Range(getComp(component, eCompType.fireTotal).x, getComp(component, eCompType.fireTotal).y); // +zusätzlicher Bereich
                }
            }

            //MAGIC DAMAGE
            if (newUserAttack == null || !newUserAttack.isCast)
            {
                // Magic from the weapon slot is a fixed value, not a rolled range.
                damMag = attack[(int)AI.attackMode].damMagic + GetDamageByType(damageList, eDamageType.magic).x;

                if (newUserAttack != null && newUserAttack.damageMagicFromPhys > 0f)
                {
                    damMag += damPhys * newUserAttack.damageMagicFromPhys;
                }
                if (newUserAttack != null && newUserAttack.addMagicDam > 0f)
                {
                    damMag += newUserAttack.addMagicDam;
                }
            }
            else if (newUserAttack != null && newUserAttack.isCast)
            {
                if (newUserAttack.addMagicDam > 0f)
                {
                    damMag += newUserAttack.addMagicDam;
                }
                if (newUserAttack.damageMagicFromPhys > 0f)
                {
                    damMag += cast.force * newUserAttack.damageMagicFromPhys;
                }
                if (damMag > 0f)
                {
                    damMag += getComp(component, eCompType.magicTotal).x;
                }
            }

            //ICE DAMAGE - x = damage, y = realeaseTime
            if (newUserAttack == null || !newUserAttack.isCast)
            {
                // y is the release time, starting at 3; a skill only replaces it when its duration
                // is longer.
                damIce = new Vector3(0f, 3f, 0f);
                damIce.x = Random.Range(attack[(int)AI.attackMode].damIce, attack[(int)AI.attackMode].damIceMax) + GetDamageByType(damageList, eDamageType.ice).x;

                if (newUserAttack != null && newUserAttack.damageIceFromPhys > 0f)
                {
                    damIce.x += damPhys * newUserAttack.damageIceFromPhys;
                    if (newUserAttack.damageIceDuration > damIce.y)
                    {
                        damIce.y = newUserAttack.damageIceDuration;
                    }
                }
                if (newUserAttack != null && newUserAttack.addIceDam > 0f)
                {
                    damIce.x += newUserAttack.addIceDam;
                }
            }
            else if (newUserAttack != null && newUserAttack.isCast)
            {
                if (newUserAttack.addIceDam > 0f)
                {
                    damIce.x += newUserAttack.addIceDam;
                }
                if (newUserAttack.damageIceFromPhys > 0f)
                {
                    damIce.x += cast.force * newUserAttack.damageIceFromPhys;
                }
                if (damIce.x > 0f)
                {
                    // As with fire, the component's ice range is added only when the cast already
                    // deals ice damage.
                    damIce.x = damIce.x + Random.Range(getComp(component, eCompType.iceTotal).x, getComp(component, eCompType.iceTotal).y);  // Burst Damage +zusätzlicher Bereich
                    if (newUserAttack.damageIceDuration > damIce.y)
                    {
                        damIce.y = newUserAttack.damageIceDuration;
                    }
                }
            }

            //POISON DAMAGE
            if (newUserAttack == null || !newUserAttack.isCast)
            {
                // Poison starts from the skill's full vector, so its duration (y) and infect value
                // (z) carry over; the skill's own values only replace them when larger.
                damPoison = GetDamageByType(damageList, eDamageType.poison);
                damPoison.x += attack[(int)AI.attackMode].damPoison;

                if (newUserAttack != null && newUserAttack.damagePoisonFromPhys > 0f)
                {
                    damPoison.x += damPhys * newUserAttack.damagePoisonFromPhys;

                    if (newUserAttack.damagePoisonDuration > damPoison.y)
                    {
                        damPoison.y = newUserAttack.damagePoisonDuration;
                    }
                    if (newUserAttack.infectOther > damPoison.z)
                    {
                        damPoison.z = newUserAttack.infectOther;
                    }
                }
                if (newUserAttack != null && newUserAttack.addPoisonDam > 0f)
                {
                    damPoison.x += newUserAttack.addPoisonDam;
                }
            }
            else if (newUserAttack != null && newUserAttack.isCast)
            {
                if (newUserAttack.addPoisonDam > 0f)
                {
                    damPoison.x += newUserAttack.addPoisonDam;
                }
                if (newUserAttack.damagePoisonFromPhys > 0f)
                {
                    damPoison.x += cast.force * newUserAttack.damagePoisonFromPhys;
                }
                if (damPoison.x > 0f)
                {
                    damPoison.x += getComp(component, eCompType.poisonTotal).x;
                    // Cast poison takes its duration from addPoisonDamDuration, not
                    // damagePoisonDuration, and only when that value is longer.
                    if (newUserAttack.addPoisonDamDuration > damPoison.y)
                    {
                        damPoison.y = newUserAttack.addPoisonDamDuration;
                    }
                }
            }

            //LIGHTNING DAMAGE
            if (newUserAttack == null || !newUserAttack.isCast)
            {
                // The lightning duration starts at 3 here, unlike the 1 used for forced lightning.
                damLightning = new Vector3(0f, 3f, 0f);
                damLightning.x = Random.Range(attack[(int)AI.attackMode].damLightning, attack[(int)AI.attackMode].damLightningMax) + GetDamageByType(damageList, eDamageType.lightning).x;

                if (newUserAttack != null && newUserAttack.damageLightningFromPhys > 0f)
                {
                    damLightning.x += damPhys * newUserAttack.damageLightningFromPhys;
                    if (newUserAttack.damageLightningDuration > damLightning.y)
                    {
                        damLightning.y = newUserAttack.damageLightningDuration;
                    }
                }
                if (newUserAttack != null && newUserAttack.addLightningDam > 0f)
                {
                    damLightning.x += newUserAttack.addLightningDam;
                }
            }
            else if (newUserAttack != null && newUserAttack.isCast)
            {
                if (newUserAttack.addLightningDam > 0f)
                {
                    damLightning.x += newUserAttack.addLightningDam;
                }
                if (newUserAttack.damageLightningFromPhys > 0f)
                {
                    damLightning.x += cast.force * newUserAttack.damageLightningFromPhys;
                }
                if (damLightning.x > 0f)
                {
                    // The component's y value is added first, then the total is rerolled between 1
                    // and itself, so 10 becomes a random value from 1 to 10.
                    damLightning.x += getComp(component, eCompType.lightningTotal).y;  // Burst Damage
                    damLightning.x = Random.Range(1f, damLightning.x);
                    if (newUserAttack.damageLightningDuration > damLightning.y) //replace time
                    {
                        damLightning.y = newUserAttack.damageLightningDuration;
                    }
                }
            }

            //BLEEDING DAMAGE - x = damage per second, y = time
            damBleeding.x = GetDamageByType(damageList, eDamageType.bleeding).x;
            //auto bleeding
            if (Random.value < attack[(int)AI.attackMode].chanceBleeding / 100f)
            {
                // Auto bleeding is a share of physical damage: 40 physical with bleedingStrength
                // 25 adds 10 per second.
                damBleeding.x += damPhys * init.bleedingStrength / 100f;
            }
            //UserAttack bleeding
            damBleeding.y = GetDamageByType(damageList, eDamageType.bleeding).y;
            // Bleeding from a skill needs damageBleedingFromPhys; it replaces the duration when
            // the skill sets one, and spendLife also puts the bleed on the enemy as a timed
            // modifier.
            if (newUserAttack != null && newUserAttack.damageBleedingFromPhys > 0f)
            {
                damBleeding.x += damPhys * newUserAttack.damageBleedingFromPhys;
                if (newUserAttack.damageBleedingDuration > 0)
                {
                    damBleeding.y = newUserAttack.damageBleedingDuration;
                }
                if (newUserAttack.spendLife)
                {
                    enemyToAttack.AddModOverTime(eEnemyMod.spendLife, damBleeding.x, damBleeding.y, eAuraType.none);
                }
            }

            // Physical damage is zeroed only after every conversion has read it, so the skill
            // keeps its derived elemental and bleed damage while dealing no physical hit.
            if (newUserAttack != null && newUserAttack.removePhysDamage)
            {
                damPhys = 0f;
            }
        }

        //set to opponent 
        List<DamageClass> damages = new List<DamageClass>();
        // A block stops fire, physical and bleeding damage. A lost defence roll stops only
        // physical and bleeding damage and zeroes stun and knockback. Poison, ice, lightning and
        // magic are always added.
        if (!BLOCK)
        {
            if (damFire > 0f)
            {
                damages.Add(new DamageClass(eDamageType.fire, damFire, 0f, 0f, 0f));
            }
            if (!defenseRating)
            {
                if (damPhys > 0f)
                {
                    damages.Add(new DamageClass(eDamageType.physic, damPhys, 0f, 0f, 0f));
                }
                if (damBleeding.x > 0f)
                {
                    damages.Add(new DamageClass(eDamageType.bleeding, damBleeding.x, damBleeding.y, 0f, 0f));
                }
            }
            else
            {
                stunChance = 0f;
                knockBackChance = 0f;
            }
        }
        if (damPoison.x > 0f)
        {
            damages.Add(new DamageClass(eDamageType.poison, damPoison.x, damPoison.y, damPoison.z, 0f));
        }
        if (damIce.x > 0f)
        {
            damages.Add(new DamageClass(eDamageType.ice, damIce.x, damIce.y, 0f, 0f));
        }
        if (damLightning.x > 0f)
        {
            damages.Add(new DamageClass(eDamageType.lightning, damLightning.x, damLightning.y, 0f, 0f));
            // Any lightning damage adds a flat 5 to the stun chance, whether or not the hit was
            // blocked.
            stunChance += 5f;   //chance of lightning to stun
        }
        if (damMag > 0f)
        {
            damages.Add(new DamageClass(eDamageType.magic, damMag, 0f, 0f, 0f));
        }

        // The block and defence feedback in the else branch appears only when no damage at all was
        // added, so a blocked hit that still poisons shows no block message.
        if (damages.Count > 0)
        {
            List<DamageClass> secondDamages = new List<DamageClass>();
            float secondScale = 1f;
            // Extra targets take reduced damage only when secondDamageMod is below 1: 0.5 halves
            // each scale, while 1 or more leaves them at full damage.
            if (newUserAttack != null && newUserAttack.secondDamageMod < 1f)
            {
                secondScale = newUserAttack.secondDamageMod;
            }
            foreach (DamageClass d in damages)
            {
                secondDamages.Add(new DamageClass(d.type, d.scale * secondScale, d.duration, d.infectOther, 0f));
            }

            //multi hit
            List<Enemy_Control> enemiesToHit = new List<Enemy_Control>();
            // The main target is always first in this list, and the hit loop depends on that to
            // tell the primary hit from the secondary hits.
            enemiesToHit.Add(enemyToAttack);

            //additional frozen chance
            float frozenChance = 0;
            if (newUserAttack != null)
            {
                frozenChance = newUserAttack.frozenChance;
                if (newUserAttack.particleImpactAttack != null)
                {
                    if (newUserAttack.particleImpactOnPlayer)
                    {
                        // Impact particles spawn on the player or at the target's collider centre
                        // and are destroyed after one second.
                        Destroy(Instantiate(newUserAttack.particleImpactAttack, transform.position, transform.rotation), 1f);
                    }
                    else
                    {
                        Destroy(Instantiate(newUserAttack.particleImpactAttack, enemyToAttack.transform.position + enemyToAttack.GetComponent<CapsuleCollider>().center, Quaternion.identity), 1f);
                    }
                }
                if (newUserAttack.soundFXImpactAttack != null)
                {
                    // The skill's impact sound is written into clip slot 0 of the skill sound
                    // entry before it is played.
                    soundClip[(int)ePlayerSoundType.skill].clip[0] = newUserAttack.soundFXImpactAttack;
                    SfxPlay(ePlayerSoundType.skill);
                }
                if (newUserAttack.range > 0f)
                {
                    // onEnemyPos gathers enemies within range of the target itself. An ice bolt
                    // slows them (attack speed −50, speed −0.5 for 3 seconds) instead of adding
                    // them as targets.
                    if (newUserAttack.posType == eAttackEffectPosType.onEnemyPos)
                    {
                        for (int i = 0; i < remote.spawnControl.enemies[1].Count; i++)
                        {
                            if (remote.spawnControl.enemies[1][i] != enemyToAttack && Vector3.Distance(enemyToAttack.transform.position, remote.spawnControl.enemies[1][i].transform.position) <= newUserAttack.range)
                            {
                                if (newUserAttack.activeSkill == ePlayerSkillType.iceBolt)
                                {
                                    remote.spawnControl.enemies[1][i].AddModOverTime(eEnemyMod.attackSpeed, -50f, 3f);
                                    remote.spawnControl.enemies[1][i].AddModOverTime(eEnemyMod.speed, -0.5f, 3f);
                                }
                                else
                                {
                                    enemiesToHit.Add(remote.spawnControl.enemies[1][i]);
                                }
                            }
                        }
                    }
                    else if (newUserAttack.posType == eAttackEffectPosType.onPlayerPos)
                    {
                        // onPlayerPos measures from the player, and a nonzero frustum also limits
                        // the angle; frustum 0 means no angle limit.
                        for (int i = 0; i < remote.spawnControl.enemies[1].Count; i++)
                        {
                            if (remote.spawnControl.enemies[1][i] != enemyToAttack && remote.spawnControl.enemies[1][i].distanceToPlayer <= newUserAttack.range)
                            {
                                if (newUserAttack.frustum == 0 || (remote.spawnControl.enemies[1][i].angleToPlayer <= newUserAttack.frustum))
                                {
                                    enemiesToHit.Add(remote.spawnControl.enemies[1][i]);
                                }
                            }
                        }
                    }
                }
            }

            Vector2 effectIndex = new Vector2(0f, 0f);
            // Only the first target gets the full damage list and the freeze chance; the others
            // get the scaled list and a freeze chance of 0.
            for (int i = 0; i < enemiesToHit.Count; i++)
            {
                if (i == 0)
                {
                    effectIndex = enemiesToHit[i].AttackFromPlayer(this, damages, stunChance, knockBackChance, critHappened, frozenChance);
                }
                else
                {
                    effectIndex = enemiesToHit[i].AttackFromPlayer(this, secondDamages, stunChance, knockBackChance, critHappened, 0f);   //second hit
                }

                if (newUserAttack != null)
                {
                    if (newUserAttack.chargeAttackBooster)
                    {
                        // The skill boost is pushed once per target hit, but always with the main
                        // target's quality.
                        remote.gameControl.PushSkillBoost(enemyToAttack.quality);
                    }
                    if (newUserAttack.getDamage > 0f)
                    {
                        // Self-damage is a share of max life for each target hit: getDamage 0.05
                        // with 200 max life costs 10 per enemy.
                        ApplyDamage2Life(new DamageClass(eDamageType.physic, (lifeMax * newUserAttack.getDamage), 0f, 0f, 0f));
                    }
                }

                // The potion refills once per target hit and is capped at its maximum; a potion
                // with zero capacity is skipped.
                if (potionRefillPerHit > 0f)
                {
                    if (potion.lifeMax > 0f && potion.life < potion.lifeMax)
                    {
                        potion.life += potionRefillPerHit;
                        if (potion.life > potion.lifeMax)
                        {
                            potion.life = potion.lifeMax;
                        }
                        updatePotionBar();
                    }
                }

                // The target's response puts the life drained by this hit in y.
                if (effectIndex.y > 0f)   // LifeDrain in DamagePos.y
                {
                    if (remote.eventControl.isActive)
                    {
                        if (remote.eventControl.activeEvent.type == eActionEventType.noLifeLeech)
                        {
                            // The drain amount is zeroed for this hit. Remaining targets are still
                            // processed and CheckReaction is still called.
                            effectIndex.y = 0f;
                        }
                    }
                    if (newUserAttack != null)
                    {
                        if (newUserAttack.lifeDrain > 0f)
                        {
                            // A skill's lifeDrain multiplies the drained amount directly into
                            // life, capped at max life.
                            life += effectIndex.y * newUserAttack.lifeDrain;
                            if (life > lifeMax)
                            {
                                life = lifeMax;
                            }
                            UpdateDeathScreen();
                        }
                    }
                    // Weapon leech is applied on top of the skill drain, through DrainLife.
                    if (attack[(int)AI.attackMode].lifeLeech > 0f)   //from weapon
                    {
                        DrainLife(effectIndex.y);
                    }
                }

                if (newUserAttack == null || !newUserAttack.isCast)
                {
                    //SFX strike
                    if (i == 0)
                    {
                        if (critHappened)
                        {
                            SfxPlay(ePlayerSoundType.crit);
                        }
                        else
                        {
                            SfxPlay(ePlayerSoundType.impact);
                        }
                    }
                    else if (i == 1)
                    {
                        if (AI.attackMode == eAttackMode.ranged)
                        {
                            SfxPlay(ePlayerSoundType.multiArrow);
                        }
                        else
                        {
                            // Bow, staff and sword share the blade sound; other weapon types play
                            // nothing here.
                            switch (attEquip[1].weaponType)
                            {
                                case eWeaponType.bow:
                                case eWeaponType.staff:
                                case eWeaponType.sword:
                                    SfxPlay(ePlayerSoundType.multiBlade);
                                    break;
                                case eWeaponType.mace:
                                    SfxPlay(ePlayerSoundType.multiBlunt);
                                    break;
                                case eWeaponType.spear:
                                    SfxPlay(ePlayerSoundType.multiStab);
                                    break;
                            }
                        }
                    }
                }
            }
            // The strike reaction runs once per attack, after every target has been processed.
            CheckReaction(1);   //Strike
        }
        else
        {
            if (BLOCK)
            {
                // Block feedback is shown at the enemy's position, and a lost defence roll shows
                // its message at the player's position; both use zero-damage placeholders.
                SfxPlay(ePlayerSoundType.block);
                DamageClass nothing = new DamageClass(eDamageType.bleeding, 0f, 0f, 0f, 0f);
                remote.gameControl.InitDamageMessage(enemyToAttack.transform.position, nothing, false, false, true);
            }
            if (defenseRating)
            {
                DamageClass nothing = new DamageClass(eDamageType.fire, 0f, 0f, 0f, 0f);
                remote.gameControl.InitDamageMessage(transform.position, nothing, false, true);
            }
        }
    }

    /// <summary>
    /// Maps the life ratio to a shader offset: full life gives 0, half life 0.25 and empty 0.5. It
    /// also reapplies the bar colour.
    /// </summary>
    public void UpdateLifeBar()
    {
        lifeMat.SetFloat("_vOffset", 0.5f - (life / lifeMax) / 2f);
        lifeMat.SetColor("_Color", lifebarColor);
    }

    /// <summary>
    /// Adds lifeReg tenths of the potion's capacity, scaled by amount: capacity 100, lifeReg 1 and
    /// amount 2 add 20, capped at capacity. A potion with zero capacity is ignored.
    /// </summary>
    private void potionRegeneration(float amount)
    {
        if (potion.lifeMax > 0f)
        {
            potion.life += potion.lifeMax * potion.lifeReg / 10f * amount;
            if (potion.life > potion.lifeMax)
            {
                potion.life = potion.lifeMax;
            }
            updatePotionBar();
        }
    }

    /// <summary>
    /// The overlay is shown only below 25% life, and its strength grows as life falls: 10% life
    /// sets _life to 0.9.
    /// </summary>
    public void UpdateDeathScreen()
    {
        if ((life / lifeMax) < 0.25f)
        {
            deathScreen.enabled = true;
            deathScreen.material.SetFloat("_life", 1f - (life / lifeMax));
        }
        else
        {
            deathScreen.enabled = false;
        }
    }

    /// <summary>
    /// A sip needs one portion, lifeMax / pullSize, in the potion: with capacity 100 and pullSize 4
    /// that is 25. A full drink empties the whole remaining potion into life.
    /// </summary>
    public void DrinkPotion(bool fullPotion = false)
    {
        if (potion.life >= (potion.lifeMax / potion.pullSize))
        {
            remote.gameControl.SfxPlay(eUIsoundType.potionDrink, eUIspeakerType.ambient);
            if (fullPotion)
            {
                life += potion.life;
                potion.life = 0f;
            }
            else
            {
                life += potion.lifeMax / potion.pullSize;
                // Subtracting lifeMax / (pullSize + 0.001) takes slightly less than the life
                // given. This leaves a tiny remainder, so the last portion still passes the check
                // at the top despite float rounding.
                potion.life = potion.life - (potion.lifeMax / (potion.pullSize + 0.001f));
            }

            if (life > lifeMax)
            {
                life = lifeMax;
            }
            if (potion.life < 0f)
            {
                potion.life = 0f;
            }

            updatePotionBar();
            UpdateDeathScreen();
        }
    }

    /// <summary>
    /// Runs a tick at most once per lifeRegInterval, so the per-second rates below are multiplied
    /// by the interval length.
    /// </summary>
    private void LifeRegeneration()
    {
        if (Time.time - lifeRegIntervalLastTime > lifeRegInterval)
        {
            lifeRegIntervalLastTime = Time.time;
            if (potion.autoRefill > 0f)
            {
                // Auto refill needs a potion capacity above 1 and stops at full.
                if (potion.lifeMax > 1f && potion.life < potion.lifeMax)
                {
                    potion.life += potion.autoRefill * lifeRegInterval;
                    if (potion.life > potion.lifeMax)
                    {
                        potion.life = potion.lifeMax;
                    }
                    updatePotionBar();
                }
            }
            if (lifeReg != 0f)
            {
                // Negative regeneration stops below 20% of max life, and the return also skips the
                // auto heal below. Positive regeneration is blocked while a noLifereg event is
                // active.
                if (lifeReg < 0f && life < lifeMax * 0.2f)
                {
                    return;
                }
                if (lifeReg > 0f && remote.eventControl.isActive)
                {
                    if (remote.eventControl.activeEvent.type == eActionEventType.noLifereg)
                    {
                        return;
                    }
                }
                life += lifeReg * lifeRegInterval;
                if (life > lifeMax)
                {
                    life = lifeMax;
                }
                
                UpdateDeathScreen();

                // Auto heal drinks the whole potion at once when life falls below autoHealPercent
                // of max; DrinkPotion does nothing if less than one portion remains.
                if (AI.autoHealActive && life < lifeMax * AI.autoHealPercent)
                {
                    DrinkPotion(true);
                }
            }
        }
    }

    /// <summary>
    /// Converts leeched damage into life by the weapon slot's percentage: 200 damage at 5% leech
    /// heals 10, capped at max life.
    /// </summary>
    private void DrainLife(float dam)
    {
        life += dam * (attack[(int)AI.attackMode].lifeLeech/100f);
        if (life > lifeMax)
        {
            life = lifeMax;
        }
        UpdateDeathScreen();
    }

    private void EnableBodyFX(eDamageType type)
    {
    }

    private void DisableBodyFX(eDamageType type)
    {
    }

    /// <summary>
    /// Plays a random clip of the sound type on that type's speaker. With checkReady set, nothing
    /// plays while the speaker is busy, so the current clip is not cut off.
    /// </summary>
    public void SfxPlay(ePlayerSoundType soundType, bool checkReady = false)
    {
        int i = (int)soundClip[(int)soundType].speakerType;
        bool reallyPlay = true;
        if (checkReady)
        {
            if (soundPlayer[i].speaker.isPlaying)
            {
                reallyPlay = false;
            }
        }
        if (reallyPlay)
        {
            soundPlayer[i].speaker.clip = soundClip[(int)soundType].clip[Random.Range(0, soundClip[(int)soundType].clip.Length)];
            soundPlayer[i].speaker.Play();
        }
    }

    /// <summary>
    /// Stops the speaker assigned to the sound type, whichever clip it is playing.
    /// </summary>
    public void SfxStop(ePlayerSoundType soundType)
    {
        int i = (int)soundClip[(int)soundType].speakerType;
        if (soundPlayer[i].speaker.isPlaying)
        {
            soundPlayer[i].speaker.Stop();
        }
    }

    /// <summary>
    /// Looks up the direction and distance weights for targeting from tables indexed by the enum
    /// values; distance defaults to the min entry.
    /// </summary>
    public void AdjustAutoTargeting(eTargetingWeight newDirection, eTargetingWeight newDistance = eTargetingWeight.min)
    {
        weightDirection = targetWeightDirection[(int)newDirection];
        weightDistance = targetWeightDistance[(int)newDistance];
    }

    /// <summary>
    /// Picks a target in this order: a pinned next target that is still in list 1, then the
    /// lowest-life enemy within melee range, then a comparison between queued enemies and list 1,
    /// and finally list 1's first entry. With list 1 empty it returns null.
    /// </summary>
    public Enemy_Control ChooseAttacker()
    {
        Enemy_Control chosenEnemy = null;
        if (remote.spawnControl.enemies[1].Count > 0)   //at least one enemy alive
        {
            if (AI.haveNextTargetEnemy && remote.spawnControl.enemies[1].Contains(AI.nextTargetEnemy))
            {
                chosenEnemy = AI.nextTargetEnemy;
            }
            else
            {
                List<Enemy_Control> sortList = new List<Enemy_Control>();
                foreach (Enemy_Control e in remote.spawnControl.enemies[1])
                {
                    // Only enemies within melee range take part in the low-life choice;
                    // sortAiLowLife decides the order of sortList, and its first entry is taken.
                    if (e.distanceToPlayer <= AI.meleeRange)
                    {
                        sortList.Add(e);
                    }
                }
                if (sortList.Count > 0)
                {
                    sortAiLowLife(sortList);
                    chosenEnemy = sortList[0];
                }

                if (chosenEnemy == null)
                {
                    sortList.Clear();
                    if (remote.spawnControl.enemies[2].Count > 0)   //enemies enter the attack queue
                    {
                        foreach (Enemy_Control e in remote.spawnControl.enemies[2])
                        {
                            // Queued enemies count only when they have line of sight to the player
                            // and are on screen.
                            if (e.AI.lineOfSightToPlayer && e.AI.isOnScreen)
                            {
                                sortList.Add(e);
                            }
                        }
                        if (sortList.Count > 0)
                        {
                            sortAiWeight(sortList);
                            // List 1 itself is reordered in place here, so its order stays changed
                            // for other code that uses it.
                            sortAiWeight(remote.spawnControl.enemies[1]);
                            // The queued candidate wins only when its weight is strictly lower
                            // than list 1's first entry; on a tie list 1 keeps it.
                            if (sortList[0].sortWeight < remote.spawnControl.enemies[1][0].sortWeight)
                            {
                                chosenEnemy = sortList[0];
                            }
                            else
                            {
                                chosenEnemy = remote.spawnControl.enemies[1][0];
                            }
                        }
                    }
                }
                if (chosenEnemy == null)
                {
                    chosenEnemy = remote.spawnControl.enemies[1][0];
                }
            }
        }
        // Target info is refreshed even when no enemy was chosen, so null is passed through; only
        // a real target is selected.
        remote.targetControl.InitEnemyInfo(chosenEnemy);
        if (chosenEnemy != null)
        {
            chosenEnemy.Select(true);
        }
        return chosenEnemy;
    }

    public Vector2Int GetGrenadeTarget(Vector3 posGoal, float maxDistance = 6f)
    {
        return GetGrenadeTarget(posGoal, transform.position, maxDistance);
    }

    /// <summary>
    /// Returns the landing tile for a throw. The goal is first pulled in to maxDistance: from
    /// (0,0,0) toward (10,0,0) with maxDistance 6 it becomes (6,0,0).
    /// </summary>
    public Vector2Int GetGrenadeTarget(Vector3 posGoal, Vector3 posStart, float maxDistance = 6f)
    {
        if (Vector3.Distance(posStart, posGoal) > maxDistance) //scale to skill
        {
            posGoal = posStart + (posGoal - posStart).normalized * maxDistance;
        }
        RaycastHit hit;
        // The bitmask 1 << 9 limits the line check to layer 9 only.
        int layerMask = 1 << 9;
        if (Dungeon_Control.GetHeightCheck(posGoal) < -50f || Physics.Linecast(posStart, posGoal, out hit, layerMask))
        {
            // On a bad height or a blocked line, the goal steps back toward the start by one world
            // unit on the flat plane, at most once per tile of distance, and stops at the first
            // empty tile with a valid height.
            Vector3 toCenter = (new Vector3(posGoal.x, 0f, posGoal.z) - new Vector3(posStart.x, 0f, posStart.z)).normalized;
            float tileDistance = Vector2Int.Distance(Dungeon_Control.Pos2Tile(posStart), Dungeon_Control.Pos2Tile(posGoal));
            for (int i = 0; i < tileDistance; i++)
            {
                posGoal -= toCenter;
                if (remote.dungeonControl.TileIsEmpty(Dungeon_Control.Pos2Tile(posGoal)) && Dungeon_Control.GetHeightCheck(posGoal) > -50f)
                {
                    break;
                }
            }
        }
        // If the final point still has no valid height, the throw falls back to the start
        // position's tile.
        if (Dungeon_Control.GetHeight(posGoal) < -50)
        {
            posGoal = posStart;
        }

        return Dungeon_Control.Pos2Tile(posGoal);
    }
}
