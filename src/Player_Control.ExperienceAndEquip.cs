/*
 * Handles the player's progression and gear: experience from kills, level-ups, the XP and flask
 * bars, stat-requirement checks for items, and applying an item's stats, models and properties to
 * the character. EnemyDied feeds experience into CheckLvlUp, which, like LvlUp, recomputes stats
 * and refreshes life and the bars. AddItem writes weapon values into attEquip (index 1 melee,
 * index 2 ranged) and castEquip, adds defense, and swaps models through KillEquip and AddEquip. It
 * then folds set, item and socket properties into the shared component array before UpdateStats
 * runs. GetAttackMode and the hand/holster helpers read the same attEquip slots to pick how the
 * player fights and which model copy is visible.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;

public partial class Player_Control : MonoBehaviour
{
    /// <summary>
    /// Picks the attack style from the weapon slots in priority order: slot 2 (ranged), then slot 1
    /// (melee), then fists. Without an enemy, a ranged weapon is chosen whenever one is equipped.
    /// </summary>
    eAttackMode GetAttackMode(Enemy_Control enemy = null)
    {
        eAttackMode result = eAttackMode.melee;
        if (enemy == null)
        {
            if (attEquip[2].weapon)
                result = eAttackMode.ranged;
            else if (attEquip[1].weapon)
                result = eAttackMode.melee;
            else
                result = eAttackMode.fist;
        }
        else 
        {
            if (attEquip[2].weapon)
            {
                // With an enemy, ranged is kept when autofightStyle is 0 or when distance >
                // meleeRange + distance * autofightStyle, which is the same as distance * (1 -
                // style) > meleeRange. Example with meleeRange 2 and style 0.5: at distance 5, 5 >
                // 4.5 so ranged is used; at distance 3, 3 > 3.5 fails, so melee (or fists) is
                // used.
                if (AI.autofightStyle == 0 || enemy.distanceToPlayer > AI.meleeRange + enemy.distanceToPlayer * AI.autofightStyle)
                    result = eAttackMode.ranged;
                else if (attEquip[1].weapon)
                    result = eAttackMode.melee;
                else
                    result = eAttackMode.fist;
            }
            else if (attEquip[1].weapon)
                result = eAttackMode.melee;
            else
                result = eAttackMode.fist;
        }
        return result;
    }


    /// <summary>
    /// Reacts to an enemy death by retargeting if it was the current target, refilling the potion,
    /// and granting experience. Nothing happens while the player is dead, so a dead player gets
    /// neither experience nor a refill.
    /// </summary>
    public void EnemyDied(Enemy_Control deadAi)
    {
        if (AI.dead)
            return;

        if (AI.targetEnemy == deadAi)
        {
            // ChooseAttacker supplies the next target. Auto-fight restarts only if auto-fight mode
            // is on and that target is inside agroRange. A new target outside agroRange leaves
            // autoFight as it was. No target at all stops auto-fight and clears any user-issued
            // attack.
            AI.targetEnemy = ChooseAttacker();
            if (AI.targetEnemy != null && AI.autoFightModeOn && AI.targetEnemy.distanceToPlayer < AI.agroRange)
                AI.autoFight = true;
            else if (AI.targetEnemy == null)
            {
                AI.autoFight = false;
                RemoveUserAttack();
            }
            
        }

        // The potion refill applies only while a potion is equipped.
        if (potion.equiped)
        {
            // The refill grows with the dead enemy's quality: the enum value cast to int plus one,
            // so quality 0 gives 1.
            potionRegeneration((int)deadAi.quality +1);
        }

        // Experience is granted only outside arena mode, only below the max player level, and only
        // when the enemy is at most three levels below the player. Outside hell dungeons the
        // player must also be under level 45. Example: a level 10 player gains from a level 7
        // enemy (7 + 3 >= 10) but not from a level 6 one.
        if (remote.gameControl.gameSettings.arcadeMode != eArcadeMode.arena &&
            deadAi.lvl + 3 >= lvl &&
            lvl < remote.gameControl.basePlayerStats.PlayerMaxLevel &&
            (remote.gameControl.dungeon.type == eLevelType.hell || lvl<45))
        {           
            // The player's experience is scaled by the dungeon's experienceScale, while the arcade
            // score gets the unscaled xp.
            exp += deadAi.xp* remote.gameControl.dungeon.experienceScale;
            remote.gameControl.arcade.score += deadAi.xp;
            CheckLvlUp();
            UpdateXPBar();
        }
    }

    /// <summary>
    /// init.experience[lvl] is the total needed to leave level lvl, and exp must exceed it, not
    /// just reach it. Each call raises at most one level, granting that level's stat and skill
    /// points and refilling life and potion.
    /// </summary>
    public void CheckLvlUp()
    {
        if (exp > init.experience[lvl])
        {
            remote.gameControl.SfxPlay(eUIsoundType.levelUp);
            lvl++;
            statPoints.avaliable += init.statPointPerLevel;
            remote.gameControl.goStatsButton.SetActive(true);
            remote.gameControl.InitTutorialHint(9);
            skillPointsAvaliable += init.skillPointPerLevel;            
            remote.gameControl.goSkillButton.SetActive(true);
            remote.gameControl.InitTutorialHint(10);
            // UpdateStats runs before life is set to lifeMax so that the refill uses the maximum
            // computed after the level and points change.
            UpdateStats();
            life = lifeMax;
            potion.life = potion.lifeMax;
            UpdateDeathScreen();
            UpdateXPBar();
            updatePotionBar();
            remote.gameControl.InitOnScreenMessage(eMessageType.lvlUp);
        }
    }

    /// <summary>
    /// Adds levelAdd levels at once while keeping the progress made inside the current level.
    /// Example: at level 5 with experience[4] = 1000 and exp = 1200, 200 points are kept; after
    /// LvlUp(2) the player is level 7 with exp = experience[6] + 200. Points scale with levelAdd;
    /// life is refilled but the potion is not, and no level-up message is shown.
    /// </summary>
    public void LvlUp(int levelAdd)
    {
        float curPoints = exp - init.experience[lvl-1];
        lvl += levelAdd;
        exp = init.experience[lvl-1] + curPoints;
        statPoints.avaliable += init.statPointPerLevel * levelAdd;
        skillPointsAvaliable += init.skillPointPerLevel * levelAdd;
        UpdateStats();
        life = lifeMax;
        UpdateDeathScreen();
        UpdateXPBar();
        remote.gameControl.SfxPlay(eUIsoundType.levelUp);
    }

    /// <summary>
    /// Maps progress within the current level to a shader offset from 0.5 (empty) down to 0 (full).
    /// Example: experience[lvl-1] = 1000, experience[lvl] = 2000, exp = 1250 gives cur 250 and max
    /// 1000, so the offset is 0.5 - 0.25 / 2 = 0.375. Needs lvl &gt;= 1 for the lvl - 1 index.
    /// </summary>
    public void UpdateXPBar()
    {
        float cur = exp - init.experience[lvl - 1];
        float max = init.experience[lvl] - init.experience[lvl - 1];
        xpBarMaterial.SetFloat("_uOffset", 0.5F - cur / max / 2f);
    }

    /// <summary>
    /// Uses the same mapping as the XP bar, on the vertical offset: a full flask gives 0 and an
    /// empty one 0.5; for example, 30 of 60 gives 0.25.
    /// </summary>
    public void updatePotionBar()
    {
        flaskFxMaterial.SetFloat("_vOffset", 0.5F - (potion.life / potion.lifeMax / 2f));
    }

    /// <summary>
    /// Read-only test. It returns true only when the item is identified, is not a socket item, and
    /// the player's current str, dex, vit, spi and level all meet its requirements.
    /// </summary>
    public bool checkItem(ItemClass newItem)
    {
        if (!newItem.identified ||
            newItem.type == eItemType.socket ||
            newItem.reqStrength > str ||
            newItem.reqDexterity > dex ||
            newItem.reqVitality > vit ||
            newItem.reqSpirituality > spi ||
            newItem.reqLevel > lvl ||
            !newItem.identified
            )
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Tries to make an item wearable by spending unallocated stat points on exactly the missing
    /// amounts. It returns false with nothing changed if the adjustStatsForItems setting is off,
    /// the level requirement is not met, or the item is unidentified or a socket item.
    /// </summary>
    public bool TryFitItem(ItemClass newItem)
    {
        if (!remote.gameControl.gameSettings.adjustStatsForItems ||
            newItem.reqLevel > lvl ||
            !newItem.identified ||
            newItem.type == eItemType.socket)
            return false;

        // statDif is the total shortfall across the four stats; a stat already at or above its
        // requirement adds nothing. Example: requirements str 30 and dex 20 against str 25 and dex
        // 22 give 5.
        int statDif = 0;
        if (newItem.reqStrength > str)
            statDif += newItem.reqStrength - str;
        if (newItem.reqDexterity > dex)
            statDif += newItem.reqDexterity - dex;
        if (newItem.reqVitality > vit)
            statDif += newItem.reqVitality - vit;
        if (newItem.reqSpirituality > spi)
            statDif += newItem.reqSpirituality - spi;

        // Only this local copy is capped, so the level cap limits the test but not the stored
        // pool.
        int avaliable = statPoints.avaliable;

        // With a shop level cap, spendable points are limited to what the capped level grants
        // minus the points already allocated. Example: cap 10 at 5 points per level gives (10 - 1)
        // * 5 = 45; with 30 spent, 15 remain, so 20 available is cut to 15. If the allocations
        // already exceed the cap, the value goes negative and even an item with no shortfall
        // returns false.
        if (remote.shopControl.shopInfo.levelCap > 0)
        {
            int leftForLife = (remote.shopControl.shopInfo.levelCap-1) * init.statPointPerLevel - statPoints.dex - statPoints.str - statPoints.vit - statPoints.spi;
            if (leftForLife < avaliable)
                avaliable = leftForLife;
        }

        // On success, each short stat gets exactly its gap moved from statPoints.avaliable into
        // its allocation.
        if (avaliable >= statDif)
        {
            if (newItem.reqStrength > str)
            {
                statPoints.avaliable -= newItem.reqStrength - str;
                statPoints.str += newItem.reqStrength - str;
            }
            if (newItem.reqDexterity > dex)
            {
                statPoints.avaliable -= newItem.reqDexterity - dex;
                statPoints.dex += newItem.reqDexterity - dex;
            }
            if (newItem.reqVitality > vit)
            {
                statPoints.avaliable -= newItem.reqVitality - vit;
                statPoints.vit += newItem.reqVitality - vit;
            }
            if (newItem.reqSpirituality > spi)
            {
                statPoints.avaliable -= newItem.reqSpirituality - spi;
                statPoints.spi += newItem.reqSpirituality - spi;
            }
            // UpdateStats runs so the values it derives see the new allocations.
            UpdateStats();
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Applies one item to the character: weapon, defense or potion values first, then every
    /// property, then a stat update. With statsCheck false, the closing requirement check is
    /// skipped even when a stat component changed.
    /// </summary>
    public void AddItem(ItemClass newItem, bool statsCheck = true)
    {
        // Set when removing set bonuses or adding a property changed one of the stat-type
        // components; it gates CheckEquipRequirements at the end.
        bool needStatCheck = false;

        switch (newItem.type)
        {
            case eItemType.melee:
            case eItemType.ranged:

                // Slot 1 holds the melee weapon and slot 2 the ranged one; each listed field of
                // that slot is overwritten by the new item.
                int equipMode = 1;
                if (newItem.type == eItemType.ranged)
                    equipMode = 2;

                attEquip[equipMode].weapon = true;
                attEquip[equipMode].twoHand = newItem.twoHand;
                attEquip[equipMode].weaponType = newItem.wType;
                attEquip[equipMode].damMax = newItem.damMax;
                attEquip[equipMode].damMin = newItem.damMin;
                attEquip[equipMode].strDamBonus = newItem.strDamBonus;
                attEquip[equipMode].dexDamBonus = newItem.dexDamBonus;
                attEquip[equipMode].range = newItem.attackRange;
                attEquip[equipMode].speed = newItem.attSpeed;
                attEquip[equipMode].damFire = newItem.fireDamage;
                attEquip[equipMode].damFireMax = newItem.fireDamageMax;
                attEquip[equipMode].damIce = newItem.iceDamage;
                attEquip[equipMode].damIceMax = newItem.iceDamageMax;
                attEquip[equipMode].damPoison = newItem.poisonDamage;
                attEquip[equipMode].damLightning = newItem.lightningDamage;
                attEquip[equipMode].damLightningMax = newItem.lightningDamageMax;
                attEquip[equipMode].damMagic = newItem.magicDamage;
                // Component-driven values take the x of getItemComp for that component type. Bleed
                // chance adds the item's base bleedChance to that component value.
                attEquip[equipMode].chanceBleeding = newItem.bleedChance + getItemComp(newItem.component, eItemCompType.Item_bleedChance).x;
                attEquip[equipMode].rating = newItem.attackRating;
                attEquip[equipMode].critChance = getItemComp(newItem.component, eItemCompType.Item_critChance).x;
                attEquip[equipMode].critDamage = getItemComp(newItem.component, eItemCompType.Item_critDamage).x;
                attEquip[equipMode].stunChance = getItemComp(newItem.component, eItemCompType.Item_stunChance).x;
                attEquip[equipMode].knockBack = getItemComp(newItem.component, eItemCompType.Item_knockBackChance).x;
                attEquip[equipMode].lifeLeech = getItemComp(newItem.component, eItemCompType.Item_lifeLeech).x;
                updateItemSound(newItem, equipMode);
                if (newItem.type == eItemType.melee)
                {
                    // Scepters and staves also fill the casting slot with force and the same crit,
                    // stun and knockback components, in addition to the melee slot.
                    if (newItem.wType == eWeaponType.scepter || newItem.wType == eWeaponType.staff)
                    {
                        castEquip.equiped = true;
                        castEquip.force = newItem.force;
                        castEquip.psiForceBonus = newItem.psiForceBonus;
                        castEquip.attackRating = newItem.attackRating;
                        castEquip.critChance = getItemComp(newItem.component, eItemCompType.Item_critChance).x;
                        castEquip.critDamage = getItemComp(newItem.component, eItemCompType.Item_critDamage).x;
                        castEquip.stunChance = getItemComp(newItem.component, eItemCompType.Item_stunChance).x;
                        castEquip.knockBack = getItemComp(newItem.component, eItemCompType.Item_knockBackChance).x;
                    }
                    // meleeRange follows the new weapon, and attackRange is only raised to it
                    // here, never lowered; a ranged weapon instead sets attackRange directly.
                    AI.meleeRange = newItem.attackRange;
                    if (AI.meleeRange > AI.attackRange)
                        AI.attackRange = AI.meleeRange;
                    // The old model of the same kind is destroyed before the new one is added.
                    // Two-handed spears use their own spear model slot, separate from other
                    // two-handers.
                    if (newItem.twoHand)
                    {
                        if (newItem.wType == eWeaponType.spear)
                        {
                            KillEquip(eEquipType.spear);
                            AddEquip(eEquipType.spear, newItem.modelBody);
                        }
                        else
                        {
                            KillEquip(eEquipType.twoHand);
                            AddEquip(eEquipType.twoHand, newItem.modelBody);
                        }
                    }
                    else
                    {
                        KillEquip(eEquipType.oneHand);
                        AddEquip(eEquipType.oneHand, newItem.modelBody);
                    }
                    // activateHandMelee chooses the animator mode from the twoHand and weaponType
                    // just written to attEquip[1], so it must run after those assignments.
                    activateHandMelee();
                }
                else if (newItem.type == eItemType.ranged)
                {
                    AI.attackRange = newItem.attackRange;
                    KillEquip(eEquipType.bow);
                    AddEquip(eEquipType.bow, newItem.modelBody);
                    activateHandRanged();
                }
                
                break;

            case eItemType.armor:

                // Armor defense adds to the running total rather than replacing it. All armor
                // objects are hidden first, leaving only the one at armorSlot visible.
                defEquip.rating += newItem.defense;
                foreach(GameObject go in armorSlot)
                    go.SetActive(false);
                armorSlot[newItem.armorSlot].SetActive(true);
                break;

            case eItemType.helm:

                defEquip.rating += newItem.defense;
                KillEquip(eEquipType.helmet);
                AddEquip(eEquipType.helmet, newItem.modelBody);
                break;

            // Gloves and boots add defense but have no model here.
            case eItemType.gloves:
            case eItemType.boots:

                defEquip.rating += newItem.defense;
                break;

            case eItemType.shield:

                // Shield block chance and delay accumulate the same way; hasShield lets the AI
                // know a shield is present.
                defEquip.rating += newItem.defense;
                defEquip.blockChance += newItem.blockChance;
                defEquip.blockDelay += newItem.blockRate;
                AI.hasShield = true;
                KillEquip(eEquipType.shield);
                AddEquip(eEquipType.shield, newItem.modelBody);
                break;

            case eItemType.potion:

                // The starting potion life is clamped to lifeMax before the flask UI is shown and
                // redrawn.
                potion.equiped = true;
                potion.lifeMax = newItem.potionLifeMax;
                potion.lifeReg = newItem.potionLifeReg;
                potion.pullSize = newItem.potionPullSize;
                potion.life = newItem.potionLife;
                if (potion.life > potion.lifeMax)
                    potion.life = potion.lifeMax;
                goFlaskFx.SetActive(true);
                goFlaskBg.SetActive(true);
                updatePotionBar();
                break;
        }

        //add set properties
        List<PropertyClassNew> allItemProperties = new List<PropertyClassNew>();
        // A set item first strips the bonuses of the set as it was, then joins the set and takes
        // its whole new bonus list. The list read before AddSetItem is the one subtracted, and the
        // list read after it is the one added back, so the set's earlier bonuses are not counted
        // twice.
        if (newItem.setData != null)
        {
            if (RemoveSetProperties())
                needStatCheck = true;
            remote.inventoryControl.AddSetItem(newItem);
            List<PropertyClassNew> setProp = remote.inventoryControl.GetSetProperties();
            foreach (PropertyClassNew setProp2 in setProp)
            {
                allItemProperties.Add(setProp2);
            }
        }

        // Item properties and socket properties join the set bonuses in one combined list, so all
        // three pass through the same rules below.
        if (newItem.property != null && newItem.property.Count > 0)
        {
            foreach (PropertyClassNew powerItem in newItem.property)
            {
                allItemProperties.Add(powerItem);   
            }
        }
        if (newItem.propertyFromSocket != null && newItem.propertyFromSocket.Count > 0)
        {
            foreach (PropertyClassNew powerItem in newItem.propertyFromSocket)
            {
                allItemProperties.Add(powerItem);
            }
        }

        if (allItemProperties != null && allItemProperties.Count > 0)
        {
            foreach (PropertyClassNew powerItem in allItemProperties)
            {
                // Properties with a power-up effect become reactions: on-hit when chanceOnHit is
                // positive, otherwise on-strike when chanceOnStrike is positive. A power-up with
                // neither chance does nothing. Only non-reaction properties with execMode none
                // change components.
                if (powerItem.powerUpEffect != PowerUpCondition.none)
                {
                    if (powerItem.chanceOnHit > 0)
                        AddReaction(true, powerItem.powerUpEffect, powerItem.chanceOnHit, powerItem.value);
                    else if (powerItem.chanceOnStrike > 0)
                        AddReaction(false, powerItem.powerUpEffect, powerItem.chanceOnStrike, powerItem.value);
                }
                else if (powerItem.execMode == eExecMode.none)
                {
                    if (powerItem.modType == ePropModType.add)
                    {
                        // For each target type, only the first component entry with that type
                        // receives the values, because the break stops the search. A type with no
                        // matching entry is skipped without notice.
                        for (int i2 = 0; i2 < powerItem.totalComponent.Count; i2++)
                        {
                            for (int i1 = 0; i1 < component.Length; i1++)
                            {
                                if (powerItem.totalComponent[i2] == component[i1].type)
                                {
                                    // These stat-type components set needStatCheck because they
                                    // can change whether requirements are met.
                                    if (powerItem.totalComponent[i2] == eCompType.none || powerItem.totalComponent[i2] == eCompType.statDexterity || powerItem.totalComponent[i2] == eCompType.statVitality)
                                    {
                                        component[i1].value += powerItem.value;
                                        component[i1].value2 += powerItem.value2;
                                        needStatCheck = true;
                                    }
                                    else if (powerItem.totalComponent[i2] == eCompType.skillTree1 || powerItem.totalComponent[i2] == eCompType.skillTree2 || powerItem.totalComponent[i2] == eCompType.skillTree3 || powerItem.totalComponent[i2] == eCompType.skillTree4)
                                    {
                                        //remove old bonus
                                        remote.skillTreeControl.ResetPassiveSkillEffects(new SkillClass());
                                        //add new
                                        component[i1].value += powerItem.value;
                                        component[i1].value2 += powerItem.value2;
                                        //pass to remote
                                        remote.skillTreeControl.allSkillsAdd[0] = (int)getComp(component, eCompType.skillTree1).x;
                                        // allSkillsAdd is rebuilt from the totals of all four
                                        // skill-tree components, not just the one changed. This
                                        // happens between the reset and the re-apply of passive
                                        // skill effects, so the passives are recomputed with the
                                        // new bonus.
                                        remote.skillTreeControl.allSkillsAdd[1] = (int)getComp(component, eCompType.skillTree2).x;
                                        remote.skillTreeControl.allSkillsAdd[2] = (int)getComp(component, eCompType.skillTree3).x;
                                        remote.skillTreeControl.allSkillsAdd[3] = (int)getComp(component, eCompType.skillTree4).x;
                                        //refresh
                                        remote.skillTreeControl.SetPassiveSkillEffects(new SkillClass());
                                    }
                                    else
                                    {
                                        // Other component types simply accumulate, without
                                        // triggering a requirement check.
                                        component[i1].value += powerItem.value;
                                        component[i1].value2 += powerItem.value2;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    else if (powerItem.modType == ePropModType.assign)
                    {
                        // Assign properties overwrite each listed component through setComp,
                        // whatever value it held before.
                        for (int i2 = 0; i2 < powerItem.totalComponent.Count; i2++)
                        {
                            setComp(component, powerItem.totalComponent[i2], powerItem.value, powerItem.value2);
                        }
                    }
                }
                
            }
        }

        // In the hub, all equipment is holstered and the animator is set to mode 5. This overrides
        // the mode set by the hand helpers above.
        if(remote.gameControl.dungeon.type == eLevelType.hub)
        {
            animator.SetFloat("attackMode", 5);            
            HolsterAllEquip();            
        }

        // UpdateStats runs after every component change so stats include all new properties. The
        // requirement check, when enabled, comes after it.
        UpdateStats();

        if (needStatCheck)
            if (statsCheck)
                remote.inventoryControl.CheckEquipRequirements();
    }

    /// <summary>
    /// Undoes the current set bonus list: reactions are removed, add-type components are
    /// subtracted, and assign-type ones are reset to 0 and 0. It returns true when a stat-type
    /// component changed. AddItem calls it before AddSetItem, so it subtracts the list read before
    /// the new item joins.
    /// </summary>
    bool RemoveSetProperties()
    {
        bool needStatCheck = false;
        List<PropertyClassNew> setProp = remote.inventoryControl.GetSetProperties();
        if (setProp != null && setProp.Count > 0)
        {
            foreach (PropertyClassNew powerItem in setProp)
            {
                if (powerItem.powerUpEffect != PowerUpCondition.none)
                {
                    if (powerItem.chanceOnHit > 0)
                        RemoveReaction(true, powerItem.powerUpEffect, powerItem.chanceOnHit, powerItem.value);
                    else if (powerItem.chanceOnStrike > 0)
                        RemoveReaction(false, powerItem.powerUpEffect, powerItem.chanceOnStrike, powerItem.value);
                }
                else if (powerItem.execMode == eExecMode.none)
                {
                    if (powerItem.modType == ePropModType.add)
                    {
                        for (int i2 = 0; i2 < powerItem.totalComponent.Count; i2++)
                        {
                            for (int i1 = 0; i1 < component.Length; i1++)
                            {
                                if (powerItem.totalComponent[i2] == component[i1].type)
                                {
                                    if (powerItem.totalComponent[i2] == eCompType.none || powerItem.totalComponent[i2] == eCompType.statDexterity || powerItem.totalComponent[i2] == eCompType.statVitality)
                                    {
                                        component[i1].value -= powerItem.value;
                                        component[i1].value2 -= powerItem.value2;
                                        needStatCheck = true;
                                    }
                                    else if (powerItem.totalComponent[i2] == eCompType.skillTree1 || powerItem.totalComponent[i2] == eCompType.skillTree2 || powerItem.totalComponent[i2] == eCompType.skillTree3 || powerItem.totalComponent[i2] == eCompType.skillTree4)
                                    {
                                        // If the skill with key name "Portare" has any level,
                                        // DropBagToFloor(2) runs before the skill-tree bonus is
                                        // reduced.
                                        if (remote.skillTreeControl.GetSkillLevelByKeyName("Portare") > 0)
                                        {
                                            remote.inventoryControl.DropBagToFloor(2);
                                        }
                                        //remove old bonus
                                        remote.skillTreeControl.ResetPassiveSkillEffects(new SkillClass());

                                        // Follows the same reset, change, rebuild and refresh
                                        // order as AddItem, with subtraction instead of addition.
                                        component[i1].value -= powerItem.value;
                                        component[i1].value2 -= powerItem.value2;
                                        //pass to remote
                                        remote.skillTreeControl.allSkillsAdd[0] = (int)getComp(component, eCompType.skillTree1).x;
                                        remote.skillTreeControl.allSkillsAdd[1] = (int)getComp(component, eCompType.skillTree2).x;
                                        remote.skillTreeControl.allSkillsAdd[2] = (int)getComp(component, eCompType.skillTree3).x;
                                        remote.skillTreeControl.allSkillsAdd[3] = (int)getComp(component, eCompType.skillTree4).x;
                                        //refresh
                                        remote.skillTreeControl.SetPassiveSkillEffects(new SkillClass());
                                    }
                                    else if (powerItem.totalComponent[i2] == eCompType.s_assault || powerItem.totalComponent[i2] == eCompType.s_bash || powerItem.totalComponent[i2] == eCompType.s_elementStrike || powerItem.totalComponent[i2] == eCompType.s_firearrow || powerItem.totalComponent[i2] == eCompType.s_iceBolt || powerItem.totalComponent[i2] == eCompType.s_multishot || powerItem.totalComponent[i2] == eCompType.s_poisonarrow || powerItem.totalComponent[i2] == eCompType.s_poisonCast || powerItem.totalComponent[i2] == eCompType.s_sweep || powerItem.totalComponent[i2] == eCompType.s_phlebotomy || powerItem.totalComponent[i2] == eCompType.s_sparks || powerItem.totalComponent[i2] == eCompType.s_chainL || powerItem.totalComponent[i2] == eCompType.s_fireBall || powerItem.totalComponent[i2] == eCompType.s_frostOrb || powerItem.totalComponent[i2] == eCompType.s_wildblow)
                                    {
                                        // Each skill-granting component maps to a player skill
                                        // type. Every type in the condition above has a case, so
                                        // the initial value is always replaced.
                                        ePlayerSkillType type = ePlayerSkillType.defaultRanged;
                                        switch (powerItem.totalComponent[i2])
                                        {
                                            case eCompType.s_assault:
                                                type = ePlayerSkillType.assault;
                                                break;
                                            case eCompType.s_bash:
                                                type = ePlayerSkillType.bash;
                                                break;
                                            case eCompType.s_elementStrike:
                                                type = ePlayerSkillType.elementalStrike;
                                                break;
                                            case eCompType.s_firearrow:
                                                type = ePlayerSkillType.fireArrow;
                                                break;
                                            case eCompType.s_iceBolt:
                                                type = ePlayerSkillType.iceBolt;
                                                break;
                                            case eCompType.s_multishot:
                                                type = ePlayerSkillType.multishot;
                                                break;
                                            case eCompType.s_poisonarrow:
                                                type = ePlayerSkillType.poisonArrow;
                                                break;
                                            case eCompType.s_poisonCast:
                                                type = ePlayerSkillType.poisonCast;
                                                break;
                                            case eCompType.s_sparks:
                                                type = ePlayerSkillType.lightningBolt;
                                                break;
                                            case eCompType.s_chainL:
                                                type = ePlayerSkillType.chainLightning;
                                                break;
                                            case eCompType.s_fireBall:
                                                type = ePlayerSkillType.fireBall;
                                                break;
                                            case eCompType.s_frostOrb:
                                                type = ePlayerSkillType.frostsphere;
                                                break;
                                            case eCompType.s_sweep:
                                                type = ePlayerSkillType.sweep;
                                                break;
                                            case eCompType.s_phlebotomy:
                                                type = ePlayerSkillType.teeth;
                                                break;
                                            case eCompType.s_wildblow:
                                                type = ePlayerSkillType.wildBlow;
                                                break;
                                        }
                                        // The equipped skill is removed when its level equals
                                        // exactly the bonus being subtracted. For example, a bonus
                                        // of 2 at level 2 removes it, while at level 5 it stays
                                        // equipped.
                                        if (remote.skillTreeControl.GetSkillLevelByAttackType(type) == powerItem.value)
                                            remote.skillTreeControl.RemoveEquipedSkill(type);
                                        component[i1].value -= powerItem.value;
                                        component[i1].value2 -= powerItem.value2;
                                    }
                                    else
                                    {
                                        component[i1].value -= powerItem.value;
                                        component[i1].value2 -= powerItem.value2;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    else if (powerItem.modType == ePropModType.assign)
                    {
                        for (int i2 = 0; i2 < powerItem.totalComponent.Count; i2++)
                        {
                            // Assign-type set properties are undone by writing 0 and 0, not by
                            // restoring an earlier value.
                            setComp(component, powerItem.totalComponent[i2], 0, 0);
                        }
                    }
                }

            }
        }
        return needStatCheck;
    }

    /// <summary>
    /// Re-applies the current set bonus list with the same rules as the set part of AddItem,
    /// returning true when a stat-type component changed. For add-type entries only value is added;
    /// value2 is left unchanged.
    /// </summary>
    bool AddSetProperties()
    {
        bool needCheck = false;
        List<PropertyClassNew> setProp = remote.inventoryControl.GetSetProperties();
        if (setProp != null && setProp.Count > 0)
        {
            foreach (PropertyClassNew powerItem in setProp)
            {
                if (powerItem.powerUpEffect != PowerUpCondition.none)
                {
                    if (powerItem.chanceOnHit > 0)
                        AddReaction(true, powerItem.powerUpEffect, powerItem.chanceOnHit, powerItem.value);
                    else if (powerItem.chanceOnStrike > 0)
                        AddReaction(false, powerItem.powerUpEffect, powerItem.chanceOnStrike, powerItem.value);
                }
                else if (powerItem.execMode == eExecMode.none)
                {
                    if (powerItem.modType == ePropModType.add)
                    {
                        for (int i2 = 0; i2 < powerItem.totalComponent.Count; i2++)
                        {
                            for (int i1 = 0; i1 < component.Length; i1++)
                            {
                                if (powerItem.totalComponent[i2] == component[i1].type)
                                {
                                    if (powerItem.totalComponent[i2] == eCompType.none || powerItem.totalComponent[i2] == eCompType.statDexterity || powerItem.totalComponent[i2] == eCompType.statVitality)
                                    {
                                        component[i1].value += powerItem.value;
                                        needCheck = true;
                                    }
                                    else if (powerItem.totalComponent[i2] == eCompType.skillTree1 || powerItem.totalComponent[i2] == eCompType.skillTree2 || powerItem.totalComponent[i2] == eCompType.skillTree3 || powerItem.totalComponent[i2] == eCompType.skillTree4)
                                    {
                                        //remove old bonus
                                        remote.skillTreeControl.ResetPassiveSkillEffects(new SkillClass());
                                        //add new
                                        component[i1].value += powerItem.value;
                                        //pass to remote
                                        remote.skillTreeControl.allSkillsAdd[0] = (int)getComp(component, eCompType.skillTree1).x;
                                        remote.skillTreeControl.allSkillsAdd[1] = (int)getComp(component, eCompType.skillTree2).x;
                                        remote.skillTreeControl.allSkillsAdd[2] = (int)getComp(component, eCompType.skillTree3).x;
                                        remote.skillTreeControl.allSkillsAdd[3] = (int)getComp(component, eCompType.skillTree4).x;
                                        //refresh
                                        remote.skillTreeControl.SetPassiveSkillEffects(new SkillClass());
                                    }
                                    else
                                    {
                                        component[i1].value += powerItem.value;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    else if (powerItem.modType == ePropModType.assign)
                    {
                        for (int i2 = 0; i2 < powerItem.totalComponent.Count; i2++)
                        {
                            setComp(component, powerItem.totalComponent[i2], powerItem.value, powerItem.value2);
                        }
                    }
                }

            }
        }
        return needCheck;
    }

    /// <summary>
    /// Shows hand pivots 0 to 2 and holsters pivot 3, the one activateHandRanged puts in hand. It
    /// then sets the shield and animator mode from attEquip[1]: a one-hander gives mode 1 with the
    /// shield in hand; a two-hander gives 2 and a spear 3, both with the shield holstered.
    /// </summary>
    void activateHandMelee()
    {
        for (int i = 0; i < 3; i++)
        {
            handWeapon[i].SetActive(true);
            holsterWeapon[i].SetActive(false);
        }
        handWeapon[3].SetActive(false);
        holsterWeapon[3].SetActive(true);
        if (!attEquip[1].twoHand)
        {
            handShield.SetActive(true);
            holsterShield.SetActive(false);
            animator.SetFloat("attackMode", 1);
        }
        else
        {
            if (attEquip[1].weaponType == eWeaponType.spear)
                animator.SetFloat("attackMode", 3);
            else
                animator.SetFloat("attackMode", 2);
            handShield.SetActive(false);
            holsterShield.SetActive(true);
        }
    }

    /// <summary>
    /// Moves all four weapon pivots and the shield to their holster side, with nothing left in
    /// hand.
    /// </summary>
    public void HolsterAllEquip()
    {
        for (int i = 0; i < 4; i++)
        {
            handWeapon[i].SetActive(false);
            holsterWeapon[i].SetActive(true);
        }
        handShield.SetActive(false);
        holsterShield.SetActive(true);
    }

    /// <summary>
    /// Mirrors activateHandMelee for the ranged weapon: only pivot 3 is in hand, the shield is
    /// holstered, and the animator mode is 4.
    /// </summary>
    void activateHandRanged()
    {            
        for (int i = 0; i < 3; i++)
        {
            handWeapon[i].SetActive(false);
            holsterWeapon[i].SetActive(true);
        }
        handWeapon[3].SetActive(true);
        holsterWeapon[3].SetActive(false);
        handShield.SetActive(false);
        holsterShield.SetActive(true);
        animator.SetFloat("attackMode", 4);
    }

    /// <summary>
    /// Instantiates a model prefab at a pivot and parents it there. Weapons and shields get two
    /// copies, one under the hand pivot and one under the holster pivot, so deactivating a pivot
    /// hides its copy; the helmet gets one. A null prefab is only logged. Weapon and bow pivots are
    /// indexed by the eEquipType value cast to int, so that enum's order must match the handWeapon
    /// and holsterWeapon arrays.
    /// </summary>
    void AddEquip(eEquipType type, GameObject newItem)
    {
        if (newItem == null)
        {
            UnityEngine.Debug.Log("Item: no GameObject found for " + type);
            return;
        }
        GameObject equipPivotedItem = null;
        GameObject holsterPivotedItem = null;
        switch (type)
        {
            case eEquipType.oneHand:
            case eEquipType.twoHand:
            case eEquipType.spear:
                equipPivotedItem = Instantiate(newItem, handWeapon[(int)type].transform.position, handWeapon[(int)type].transform.rotation) as GameObject;
                equipPivotedItem.transform.parent = handWeapon[(int)type].transform;
                holsterPivotedItem = Instantiate(newItem, holsterWeapon[(int)type].transform.position, holsterWeapon[(int)type].transform.rotation) as GameObject;
                holsterPivotedItem.transform.parent = holsterWeapon[(int)type].transform;
                break;
            case eEquipType.bow:
                equipPivotedItem = Instantiate(newItem, handWeapon[(int)type].transform.position, handWeapon[(int)type].transform.rotation) as GameObject;
                equipPivotedItem.transform.parent = handWeapon[(int)type].transform;
                holsterPivotedItem = Instantiate(newItem, holsterWeapon[(int)type].transform.position, holsterWeapon[(int)type].transform.rotation) as GameObject;
                holsterPivotedItem.transform.parent = holsterWeapon[(int)type].transform;
                break;
            case eEquipType.shield:
                equipPivotedItem = Instantiate(newItem, handShield.transform.position, handShield.transform.rotation) as GameObject;
                equipPivotedItem.transform.parent = handShield.transform;
                holsterPivotedItem = Instantiate(newItem, holsterShield.transform.position, holsterShield.transform.rotation) as GameObject;
                holsterPivotedItem.transform.parent = holsterShield.transform;
                break;
            case eEquipType.helmet:
                equipPivotedItem = Instantiate(newItem, helmet.transform.position, helmet.transform.rotation) as GameObject;
                equipPivotedItem.transform.parent = helmet.transform;
                break;
        }
        // Each copy is scaled by 1.2 relative to the prefab's own scale and renamed with an
        // "equip." or "holster." prefix before the prefab name.
        if (equipPivotedItem != null)
        {
            equipPivotedItem.transform.localScale *= 1.2F;
            equipPivotedItem.name = "equip." + newItem.name;
        }
            
        if (holsterPivotedItem != null)
        {
            holsterPivotedItem.transform.localScale *= 1.2F;
            holsterPivotedItem.name = "holster." + newItem.name;
        }
            
    }
}
