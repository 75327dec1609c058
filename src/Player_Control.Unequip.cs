/*
 * Takes an unequipped item's effects off the player. RemoveItem branches on the item type to clear
 * a weapon attack slot, lower defense values or empty the flask, and calls KillEquip to destroy
 * the models parented under the matching hand, holster, shield or helmet mounts. It then undoes
 * the item's set bonuses and the properties from the item and its sockets, subtracting stat and
 * skill bonuses from the shared component array and removing on-hit and on-strike reactions.
 * Animator attack mode and AI ranges follow whichever weapon slot is still filled, and in the hub
 * everything is holstered. UpdateStats runs last on every call, and equip requirements are
 * rechecked only when a relevant change was seen and statsCheck is true.
 */
using UnityEngine;

public partial class Player_Control : MonoBehaviour
{
    /// <summary>
    /// Destroys every child object under the mounts for one equip category and leaves the mount
    /// objects in place. One-hand, two-hand and spear all clear hand and holster indices 0 to 2, so
    /// removing any melee weapon empties all three melee mounts. The bow uses index 3 only. Any
    /// other eEquipType value matches no case and does nothing.
    /// </summary>
    void KillEquip(eEquipType type)
    {
        switch (type)
        {
            case eEquipType.oneHand:
            case eEquipType.twoHand:
            case eEquipType.spear:
                // The melee types clear indices 0, 1 and 2 of both arrays, and the bow case uses
                // index 3, so handWeapon and holsterWeapon need at least four entries.
                for (int i = 0; i < 3; i++)
                {
                    foreach (Transform child in handWeapon[i].transform)
                    {
                        // Unity's Destroy defers removal until the end of the frame, so each child
                        // stays in the hierarchy while the foreach runs and every child of the
                        // mount is visited.
                        Destroy(child.gameObject);
                    }

                    foreach (Transform child in holsterWeapon[i].transform)
                    {
                        Destroy(child.gameObject);
                    }
                }
                break;
            case eEquipType.bow:
                // The bow is kept only at index 3, apart from the melee mounts, so removing a bow
                // leaves any melee models in place.
                foreach (Transform child in handWeapon[3].transform)
                {
                    Destroy(child.gameObject);
                }

                foreach (Transform child in holsterWeapon[3].transform)
                {
                    Destroy(child.gameObject);
                }
                break;
            case eEquipType.shield:
                // The shield has one hand mount and one holster mount, and both are emptied so
                // neither a held nor a holstered shield model remains.
                foreach (Transform child in handShield.transform)
                {
                    Destroy(child.gameObject);
                }

                foreach (Transform child in holsterShield.transform)
                {
                    Destroy(child.gameObject);
                }
                break;
            case eEquipType.helmet:
                // Only the worn helmet mount is cleared, because helmets have no holster mount
                // here.
                foreach (Transform child in helmet.transform)
                {
                    Destroy(child.gameObject);
                }
                break;
        }
    }
    /// <summary>
    /// Reverses what the given item contributed while equipped, then rebuilds stats. statsCheck
    /// only gates the final CheckEquipRequirements call, so passing false still updates stats but
    /// skips the requirement check.
    /// </summary>
    public void RemoveItem(ItemClass removedItem,bool statsCheck = true)
    {
        // Set when a health, dexterity or vitality modifier is removed, or when either
        // set-property call returns true. It only matters together with statsCheck at the end.
        bool checkSkillChange = false;
        switch (removedItem.type)
        {
            case eItemType.melee:
            case eItemType.ranged:

                // attEquip index 1 is the melee slot and index 2 the ranged slot. A ranged item
                // picks 2, and a melee item keeps 1.
                int slotId = 1;
                if (removedItem.type == eItemType.ranged)
                {
                    slotId = 2;
                }
                // Every attack value of the slot is zeroed so that no bonus from the removed
                // weapon stays in the attack calculation.
                attEquip[slotId].weapon = false;
                attEquip[slotId].damMax = 0;
                attEquip[slotId].damMin = 0;
                attEquip[slotId].rating = 0;
                attEquip[slotId].strDamBonus = 0;
                attEquip[slotId].dexDamBonus = 0;
                attEquip[slotId].damFire = 0;
                attEquip[slotId].damIce = 0;
                attEquip[slotId].damPoison = 0;
                attEquip[slotId].chanceBleeding = 0;
                attEquip[slotId].critChance = 0;
                attEquip[slotId].critDamage = 0;
                attEquip[slotId].stunChance = 0;
                attEquip[slotId].knockBack = 0;
                attEquip[slotId].lifeLeech = 0;
                // An empty slot falls back to the fist range and speed from init instead of zero,
                // so the slot still has usable unarmed values.
                attEquip[slotId].range = init.attackRangeFist;
                attEquip[slotId].speed = init.attackSpeedFist;




                if (removedItem.type == eItemType.melee)
                {
                    // Wildblow is stopped only when a melee weapon is removed, and before its
                    // models are destroyed.
                    if (wildblow.active == true)
                    {
                        StopWildblow();
                    }

                    // Scepters and staffs also filled castEquip, so their casting values are
                    // zeroed here as well as the attack slot.
                    if(removedItem.wType == eWeaponType.scepter || removedItem.wType == eWeaponType.staff) //caster weapon
                    {
                        castEquip.equiped = false;
                        castEquip.force = 0;
                        castEquip.psiForceBonus = 0;
                        castEquip.attackRating = 0;
                        castEquip.critChance = 0;
                        castEquip.critDamage = 0;
                        castEquip.stunChance = 0;
                        castEquip.knockBack = 0;
                       
                    }


                    // The melee slot is now empty, so meleeRange goes back to fist range. The
                    // ranged-removal branch reads this field later when a melee weapon is still
                    // held.
                    AI.meleeRange = init.attackRangeFist;

                    // Spear is checked first among two-handers, but KillEquip treats oneHand,
                    // twoHand and spear the same, so each branch clears the same three mounts.
                    if (removedItem.twoHand)
                    {
                        if(removedItem.wType == eWeaponType.spear)
                        {
                            KillEquip(eEquipType.spear);
                        }
                        else
                        {
                            KillEquip(eEquipType.twoHand);
                        }
                    }
                    else
                    {
                        KillEquip(eEquipType.oneHand);
                    }

                    //fix animation and AI if ranged weapon is equiped
                    if (attEquip[2].weapon == true)
                    {
                        // A ranged weapon is still in slot 2, so the player switches to it.
                        // Otherwise the AI falls back to fist range and attackMode 0 selects
                        // unarmed animation.
                        activateHandRanged();
                    }
                    else
                    {
                        AI.attackRange = init.attackRangeFist;
                        animator.SetFloat("attackMode", 0f);
                    }



                }
                else if (removedItem.type == eItemType.ranged)
                {
                    // Clears only mount index 3 in hand and holster, so melee models stay.
                    KillEquip(eEquipType.bow);

                    //set animator and AI to melee if weapon in right hand
                    if (attEquip[1].weapon == true)
                    {
                        // With a melee weapon still in slot 1, the AI attack range becomes the
                        // stored meleeRange and the melee hand is activated.
                        AI.attackRange = AI.meleeRange;
                        if (attEquip[1].twoHand == true)
                        {
                            activateHandMelee();
                        }
                        else
                        {
                            activateHandMelee();
                        }
                    }
                    else
                    {
                        // No weapon is left in either slot, so the AI uses fist range and the
                        // animator uses attackMode 0.
                        AI.attackRange = init.attackRangeFist;
                        animator.SetFloat("attackMode", 0f);
                    }
                }


                break;
            case eItemType.armor:
                // Body armor subtracts its defense and hides the armor objects instead of
                // destroying them, so they can be shown again without new instances.
                defEquip.rating -= removedItem.defense;

                // Every entry in armorSlot is deactivated, whichever ones this item showed.
                foreach (GameObject go in armorSlot)
                {
                    go.SetActive(false);
                }

                break;
            case eItemType.helm:
                // Helmet defense is subtracted first, then the helmet model is destroyed through
                // KillEquip.
                defEquip.rating -= removedItem.defense;
                KillEquip(eEquipType.helmet);
                break;

            case eItemType.gloves:
            case eItemType.boots:
                // Gloves and boots have no model handled here, so only their defense is removed.
                defEquip.rating -= removedItem.defense;
                break;


            case eItemType.shield:
                KillEquip(eEquipType.shield);
                // Each shield value is lowered by the amount the item holds. blockDelay goes down
                // by the item's blockRate. For example, blockChance 25 with a shield giving 15
                // leaves 10.
                defEquip.rating -= removedItem.defense;
                defEquip.blockChance -= removedItem.blockChance;
                defEquip.blockDelay -= removedItem.blockRate;
                // Tells the AI that no shield is equipped any more.
                AI.hasShield = false;
                break;

            case eItemType.potion:

                // While no flask is equipped, lifeMax is set to 1 instead of 0 and regeneration
                // stops.
                potion.equiped = false;
                potion.lifeMax = 1;
                potion.lifeReg = 0;


                // The flask's remaining life is copied onto the item before potion.life is zeroed,
                // so the item carries its charge. For example, potion.life 40 stores potionLife 40
                // and leaves potion.life at 0.
                removedItem.potionLife = potion.life;
                potion.life = 0;

                // Both flask visuals are hidden so the empty flask slot shows nothing.
                goFlaskFx.SetActive(false);
                goFlaskBg.SetActive(false);

                break;

        }


        //handle set data
        if (removedItem.setData != null)
        {
            // Set properties are removed before RemoveSetItem and added again after it, so
            // whatever is re-added is computed once the item has been handed to RemoveSetItem. A
            // true result from either call flags the requirement recheck.
            if(RemoveSetProperties() == true)
            {
                checkSkillChange = true;
            }
            remote.inventoryControl.RemoveSetItem(removedItem);
            if (AddSetProperties() == true)
            {
                checkSkillChange = true;
            }

        }



        //reset stat values and skill points
        if (removedItem.property != null && removedItem.property.Count > 0)
        {

            // Each property is undone by one rule. A power-up removes its reaction. A property
            // without a power-up and with execMode none changes components. Any other property is
            // left untouched here.
            foreach (PropertyClassNew pp in removedItem.property)
            {
                //check if its a power up
                if (pp.powerUpEffect != ePowerUp.none)
                {
                    //is on hit effect??
                    if (pp.chanceOnHit > 0)
                    {
                        // When both chances are positive, only the on-hit reaction is removed,
                        // because on-strike sits in the else branch. The chance and value are
                        // passed along with the effect.
                        RemoveReaction(true, pp.powerUpEffect, pp.chanceOnHit, pp.value);
                    }

                    //is on strike effect??
                    else if (pp.chanceOnStrike > 0)
                    {
                        RemoveReaction(false, pp.powerUpEffect, pp.chanceOnStrike, pp.value);
                    }

                }

                //its not a power up but a stat modifier or skill modifier
                else if (pp.execMode == eExecMode.none)
                {
                    //direct change
                    if (pp.modType == ePropModType.modifier)
                    {
                        // Each component type the property lists is looked up in component, and a
                        // type with no matching entry is skipped without error.
                        for (int i = 0; i < pp.totalComponent.Count; i++)
                        {
                            for (int j = 0; j < component.Length; j++)
                            {
                                if (pp.totalComponent[i] == component[j].type)
                                {
                                    // Health, dexterity and vitality flag the requirement recheck.
                                    // Both value and value2 are subtracted, so a dexterity value
                                    // of 15 with a +5 item becomes 10.
                                    if (pp.totalComponent[i] == eCompType.baseVitalHealth || pp.totalComponent[i] == eCompType.statDexterity || pp.totalComponent[i] == eCompType.statVitality)
                                    {
                                        checkSkillChange = true;
                                        component[j].value -= pp.value;
                                        component[j].value2 -= pp.value2;
                                    }
                                    //Skill tree
                                    else if (pp.totalComponent[i] == eCompType.skillTree1 || pp.totalComponent[i] == eCompType.skillTree2 || pp.totalComponent[i] == eCompType.skillTree3 || pp.totalComponent[i] == eCompType.skillTree4)
                                    {
                                        // Before the skill-tree totals change, a positive level in
                                        // the skill keyed Portare leads to DropBagToFloor(2).
                                        if (remote.skillTreeControl.GetSkillLevelByKeyName("Portare") > 0)
                                        {
                                            remote.inventoryControl.DropBagToFloor(2);
                                        }

                                        // Passive effects are reset while the old totals are still
                                        // in place. The component is then lowered, the four tree
                                        // bonuses are copied into allSkillsAdd, and the effects
                                        // are set again, so the reset sees the old values and the
                                        // set sees the new ones.
                                        remote.skillTreeControl.ResetPassiveSkillEffects(new SkillClass(), true);
                                        component[j].value -= pp.value;
                                        component[j].value2 -= pp.value2;
                                        // The x of each getComp result is truncated to int, so a
                                        // total of 2.7 becomes 2. All four trees are refreshed
                                        // even though only one changed.
                                        remote.skillTreeControl.allSkillsAdd[0] = (int)getComp(component, eCompType.skillTree1).x;
                                        remote.skillTreeControl.allSkillsAdd[1] = (int)getComp(component, eCompType.skillTree2).x;
                                        remote.skillTreeControl.allSkillsAdd[2] = (int)getComp(component, eCompType.skillTree3).x;
                                        remote.skillTreeControl.allSkillsAdd[3] = (int)getComp(component, eCompType.skillTree4).x;

                                        remote.skillTreeControl.SetPassiveSkillEffects(new SkillClass(), true);
                                    }
                                    //Skill
                                    else if (pp.totalComponent[i] == eCompType.s_assault || pp.totalComponent[i] == eCompType.s_bash || pp.totalComponent[i] == eCompType.s_elementStrike || pp.totalComponent[i] == eCompType.s_firearrow || pp.totalComponent[i] == eCompType.s_iceBolt || pp.totalComponent[i] == eCompType.s_multishot || pp.totalComponent[i] == eCompType.s_poisonarrow || pp.totalComponent[i] == eCompType.s_poisonCast || pp.totalComponent[i] == eCompType.s_phlebotomy || pp.totalComponent[i] == eCompType.s_sparks || pp.totalComponent[i] == eCompType.s_chainL || pp.totalComponent[i] == eCompType.s_fireBall || pp.totalComponent[i] == eCompType.s_frostOrb || pp.totalComponent[i] == eCompType.s_sweep || pp.totalComponent[i] == eCompType.s_wildblow)
                                    {

                                        // defaultRanged is only a starting value. The enclosing
                                        // condition lists the same fifteen component types the
                                        // switch handles, so one case always overwrites it.
                                        ePlayerSkillType type = ePlayerSkillType.defaultRanged;
                                        switch (pp.totalComponent[i])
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

                                            case eCompType.s_phlebotomy:
                                                // The names differ between the enums here:
                                                // s_phlebotomy maps to teeth, s_sparks to
                                                // lightningBolt and s_frostOrb to frostsphere.
                                                type = ePlayerSkillType.teeth;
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
                                            case eCompType.s_wildblow:
                                                type = ePlayerSkillType.wildBlow;
                                                break;




                                        }

                                        //if its equal to what player already uses - unequip it for player
                                        if (remote.skillTreeControl.GetSkillLevelByAttackType(type,false) == pp.value)
                                        {
                                            // When the player's level in that skill, read with
                                            // false, equals the bonus being removed, the skill is
                                            // taken off its equip slot. For example, a +2 fireball
                                            // item and a level of 2 unequip it, and a level of 3
                                            // keeps it.
                                            remote.skillTreeControl.RemoveEquipedSkill(type);
                                        }
                                        // Subtracting value2 before value gives the same result as
                                        // the other branches, since the two fields are
                                        // independent.
                                        component[j].value2 -= pp.value2;
                                        component[j].value -= pp.value;
                                    }
                                    //ignore
                                    else
                                    {
                                        // Any other component type is only subtracted, with no
                                        // side effects. The break after this chain stops at the
                                        // first entry whose type matches, so only that one entry
                                        // is adjusted.
                                        component[j].value -= pp.value;
                                        component[j].value2 -= pp.value2;
                                    }
                                    //dont need to go on with the loop i found my component
                                    break;
                                }
                            }
                        }
                    }

                    //direct assign low usage
                    else if (pp.modType == ePropModType.assign)
                    {
                        for (int i = 0; i < pp.totalComponent.Count; i++)
                        {
                            // Assigned properties are undone by zeroing value and value2 of each
                            // listed component, whatever they held before, instead of restoring an
                            // earlier value.
                            setComp(component, pp.totalComponent[i], 0, 0);
                        }
                    }
                }
            }
        }

        // Properties from sockets are undone with the same rules as the item's own properties
        // above, including reaction removal, the Portare check, passive reset and skill unequip.
        if (removedItem.propertyFromSocket != null && removedItem.propertyFromSocket.Count > 0)
        {

            foreach (PropertyClassNew pp in removedItem.propertyFromSocket)
            {
                //check if its a power up
                if (pp.powerUpEffect != ePowerUp.none)
                {
                    //is on hit effect??
                    if (pp.chanceOnHit > 0)
                    {
                        // On-hit again takes precedence over on-strike when both chances are
                        // positive.
                        RemoveReaction(true, pp.powerUpEffect, pp.chanceOnHit, pp.value);
                    }

                    //is on strike effect??
                    else if (pp.chanceOnStrike > 0)
                    {
                        RemoveReaction(false, pp.powerUpEffect, pp.chanceOnStrike, pp.value);
                    }

                }

                //its not a power up but a stat modifier or skill modifier
                else if (pp.execMode == eExecMode.none)
                {
                    //direct change
                    if (pp.modType == ePropModType.modifier)
                    {
                        for (int i = 0; i < pp.totalComponent.Count; i++)
                        {
                            for (int j = 0; j < component.Length; j++)
                            {
                                if (pp.totalComponent[i] == component[j].type)
                                {
                                    // Only these three stat types set checkSkillChange among the
                                    // socket modifiers.
                                    if (pp.totalComponent[i] == eCompType.baseVitalHealth || pp.totalComponent[i] == eCompType.statDexterity || pp.totalComponent[i] == eCompType.statVitality)
                                    {
                                        checkSkillChange = true;
                                        component[j].value -= pp.value;
                                        component[j].value2 -= pp.value2;
                                    }
                                    //Skill tree
                                    else if (pp.totalComponent[i] == eCompType.skillTree1 || pp.totalComponent[i] == eCompType.skillTree2 || pp.totalComponent[i] == eCompType.skillTree3 || pp.totalComponent[i] == eCompType.skillTree4)
                                    {
                                        if (remote.skillTreeControl.GetSkillLevelByKeyName("Portare") > 0)
                                        {
                                            remote.inventoryControl.DropBagToFloor(2);
                                        }

                                        // The reset, subtract, copy and set order here matches the
                                        // item-property branch, so passive effects are rebuilt
                                        // from the lowered totals.
                                        remote.skillTreeControl.ResetPassiveSkillEffects(new SkillClass(), true);
                                        component[j].value -= pp.value;
                                        component[j].value2 -= pp.value2;
                                        remote.skillTreeControl.allSkillsAdd[0] = (int)getComp(component, eCompType.skillTree1).x;
                                        remote.skillTreeControl.allSkillsAdd[1] = (int)getComp(component, eCompType.skillTree2).x;
                                        remote.skillTreeControl.allSkillsAdd[2] = (int)getComp(component, eCompType.skillTree3).x;
                                        remote.skillTreeControl.allSkillsAdd[3] = (int)getComp(component, eCompType.skillTree4).x;

                                        remote.skillTreeControl.SetPassiveSkillEffects(new SkillClass(), true);
                                    }
                                    //Skill
                                    else if (pp.totalComponent[i] == eCompType.s_assault || pp.totalComponent[i] == eCompType.s_bash || pp.totalComponent[i] == eCompType.s_elementStrike || pp.totalComponent[i] == eCompType.s_firearrow || pp.totalComponent[i] == eCompType.s_iceBolt || pp.totalComponent[i] == eCompType.s_multishot || pp.totalComponent[i] == eCompType.s_poisonarrow || pp.totalComponent[i] == eCompType.s_poisonCast || pp.totalComponent[i] == eCompType.s_phlebotomy || pp.totalComponent[i] == eCompType.s_sparks || pp.totalComponent[i] == eCompType.s_chainL || pp.totalComponent[i] == eCompType.s_fireBall || pp.totalComponent[i] == eCompType.s_frostOrb || pp.totalComponent[i] == eCompType.s_sweep || pp.totalComponent[i] == eCompType.s_wildblow)
                                    {

                                        // As above, one of the fifteen cases always replaces this
                                        // starting value.
                                        ePlayerSkillType type = ePlayerSkillType.defaultRanged;
                                        switch (pp.totalComponent[i])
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

                                            case eCompType.s_phlebotomy:
                                                type = ePlayerSkillType.teeth;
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
                                            case eCompType.s_wildblow:
                                                type = ePlayerSkillType.wildBlow;
                                                break;




                                        }

                                        //if its equal to what player already uses - unequip it for player
                                        if (remote.skillTreeControl.GetSkillLevelByAttackType(type, false) == pp.value)
                                        {
                                            // The skill leaves its equip slot only when its level
                                            // equals the socket bonus exactly.
                                            remote.skillTreeControl.RemoveEquipedSkill(type);
                                        }
                                        component[j].value2 -= pp.value2;
                                        component[j].value -= pp.value;
                                    }
                                    //ignore
                                    else
                                    {
                                        component[j].value -= pp.value;
                                        component[j].value2 -= pp.value2;
                                    }
                                    //dont need to go on with the loop i found my component
                                    break;
                                }
                            }
                        }
                    }

                    //direct assign low usage
                    else if (pp.modType == ePropModType.assign)
                    {
                        for (int i = 0; i < pp.totalComponent.Count; i++)
                        {
                            // Every listed component is forced to 0 and 0.
                            setComp(component, pp.totalComponent[i], 0, 0);
                        }
                    }
                }
            }
        }

        //Holster all weapons if player is in the hub
        if (remote.gameControl.dungeon.type == eLevelType.hub)
        {
            // In the hub, attackMode 5 and HolsterAllEquip replace whatever mode the weapon
            // branches set above, including the 0 set for fists.
            animator.SetFloat("attackMode", 5);
            HolsterAllEquip();
        }

        // Stats are recomputed on every call after all slot and component changes, so UpdateStats
        // reads the final values.
        UpdateStats();

        if(checkSkillChange == true)
        {
            // The requirement check runs after UpdateStats, so it reads the recalculated stats,
            // and it is skipped whenever the caller passes statsCheck as false.
            if (statsCheck == true)
                remote.inventoryControl.CheckEquipRequirements();
        }


    }
}
