/*
 * Recomputes the player's derived stats from base values in init, allocated statPoints, item
 * components read through getComp, and the levels spent in each skill-tree tier, writing the
 * results onto this controller and onto remote subsystems. The four attributes are computed first
 * because life, damage, rating, resistances and other blocks read them afterwards. Three attack
 * slots are then built in turn: slot 0 from fixed base damage, slot 1 from the melee weapon in
 * attEquip[1], slot 2 from the ranged weapon in attEquip[2], followed by casting from castEquip,
 * defense from defEquip, resistances, pierce, skill bonuses and cooldowns. Most bonuses follow one
 * pattern: a component value acts as a percentage applied as (value + 100) / 100, and the result
 * is then limited by a cap from init.
 */
using UnityEngine;

public partial class Player_Control : MonoBehaviour
{
	/// <summary>
	/// Every value written here is assigned from its inputs before any scaling rather than adjusted
	/// from its previous value, so calling it again with the same inputs gives the same results.
	/// </summary>
	public void UpdateStats()
     {
     	// Levels spent in the four skill-tree tiers, indexed 0 to 3 as warrior, hunter, exorcist
     	// and magus; each feeds flat per-tier bonuses further down.
     	int levelUpsWarrior		= remote.skillTreeControl.tier[0].lvl;
	    int levelUpsHunter	  	= remote.skillTreeControl.tier[1].lvl;
     	int levelUpsExorcist 	= remote.skillTreeControl.tier[2].lvl;
     	int levelUpsMagus 		= remote.skillTreeControl.tier[3].lvl;

			// Each attribute is base plus allocated points plus the component bonus truncated to
			// an int; these four must be set before everything below, which reads them.
			str = init.str + statPoints.str + (int)getComp( component, eCompType.statStrength ).x;
			dex = init.dex + statPoints.dex + (int)getComp( component, eCompType.statDexterity ).x;
			vit = init.vit + statPoints.vit + (int)getComp( component, eCompType.statVitality ).x;
			spi = init.spi + statPoints.spi + (int)getComp( component, eCompType.statSpirituality ).x;

			// Example: init.life 50 at lvl 3 with lifePerLevel 5, and vit 4 above init.vit with
			// lifePerVit 2, gives 50 + (2*5 + 4*2) = 68; only vitality gained above the base
			// counts.
			lifeMax = init.life + ( ( lvl-1 ) * init.lifePerLevel + ( vit - init.vit ) * init.lifePerVit );
			// lifeProc is a percentage: 50 scales the 68 by (50 + 100) / 100 to 102. Flat life and
			// tier life are added afterwards, so the percentage does not scale them.
			lifeMax *= ( getComp( component, eCompType.lifeProc ).x + 100 ) / 100;
			lifeMax += getComp( component, eCompType.lifeAdd ).x + levelUpsWarrior * init.lifePerWarriorTier + levelUpsHunter	* init.lifePerHunterTier + levelUpsExorcist * init.lifePerExorcistTier + levelUpsMagus * init.lifePerMagusTier;
			// Floor of 10, however far negative components pull the maximum down.
			if ( lifeMax < 10f ) lifeMax = 10f;

			// Only warrior tiers raise regeneration; it is capped at lifeRegMax but has no lower
			// bound.
			lifeReg = init.lifeReg + getComp( component, eCompType.lifeReg ).x + levelUpsWarrior * init.lifeRegPerWarriorTier;
			if ( lifeReg > init.lifeRegMax ) lifeReg = init.lifeRegMax;

			dotInterval = init.dotInterval;
			potionRefillPerHit = getComp( component, eCompType.potionRegPerHit ).x;
			durabilityFactor = getComp( component, eCompType.durabilityFactor ).x;

			// The walkSpeed component and the hunter and exorcist tier bonuses form one combined
			// percentage on top of the base: base 4 with 25 in total gives 4 + 4*25/100 = 5, then
			// clamped between walkSpeedMin and walkSpeedMax.
			movement.speed 	= init.walkSpeed + init.walkSpeed * ( getComp( component, eCompType.walkSpeed ).x + levelUpsHunter * init.walkspeedPerHunterTier + levelUpsExorcist * init.walkspeedPerExorcistTier ) / 100;
			movement.speed	= Mathf.Clamp( movement.speed, init.walkSpeedMin, init.walkSpeedMax );
			// The animator parameter is the clamped speed divided by 4, so a speed of 4 plays at
			// 1.
			animator.SetFloat("walkSpeed", movement.speed/4 );

			// Gold find stays a signed percentage in findGoldProc, but itemControl receives it as
			// a fraction clamped to 0..1, so negative gold find reaches it as 0 and 150 as 1.
			findGoldProc = Mathf.Clamp( getComp( component, eCompType.findGold ).x, -init.maxGoldFind, init.maxGoldFind );
			remote.itemControl.findGold = Mathf.Clamp( findGoldProc / 100, 0, 1 );

			// Magic find adds a bonus looked up by the current difficulty before clamping to plus
			// or minus maxMagicFind, and unlike gold find is passed on as the raw percentage.
			findMagicProc = Mathf.Clamp( getComp( component, eCompType.findMagic ).x + remote.gameControl.arcade.findMagicBonusOnDifficulty[(int) remote.gameControl.arcade.difficulty], -init.maxMagicFind, init.maxMagicFind );
			remote.itemControl.findMagic = findMagicProc;

			AI.pierceChance		= getComp( component, eCompType.pierceChance ).x;
			AI.splinterCount 	= init.splinterCount  + getComp( component, eCompType.splinterCount ).x;
			AI.splinterDamage   = init.splinterDamage + getComp( component, eCompType.splinterDamage ).x;

			// Slot 0 starts from a fixed 1 to 2 damage scaled by strength plus the total and melee
			// damage percentages: str 20 with no components gives 1.2 to 2.4. Warrior tiers are
			// not included here, unlike slot 1.
			attack[0].damMin 		= 1;
			attack[0].damMin 		*= (( str + getComp( component, eCompType.damageTotal ).x + getComp( component, eCompType.damageMelee ).x ) + 100 ) / 100;
			attack[0].damMax 		= 2;
			attack[0].damMax 		*= (( str + getComp( component, eCompType.damageTotal ).x + getComp( component, eCompType.damageMelee ).x ) + 100 ) / 100;
			// Rating is the base plus dex times its bonus, plus flat rating, and only then scaled
			// by the attackTotal percentage.
			attack[0].rating		= init.attackRating + dex * init.dexBonAttRating;
			attack[0].rating		+= getComp( component, eCompType.attackRatingAdd ).x;
			attack[0].rating 		*= (( getComp( component, eCompType.attackTotal ).x + 100 ) / 100);
			attack[0].range			= attEquip[0].range;
			// A zero range on attEquip[0] falls back to 1.
			if ( attEquip[0].range == 0 ) attack[0].range = 1;
			// Speed here shrinks as attack-speed bonuses grow: fist speed 1 with aSpeedTotal 20
			// gives 0.8. attackSpeedMeleeMax therefore acts as the floor.
			attack[0].speed			= init.attackSpeedFist - init.attackSpeedFist * ( getComp( component, eCompType.aSpeedTotal ).x )/100;
			if ( attack[0].speed < init.attackSpeedMeleeMax )
			 attack[0].speed		= init.attackSpeedMeleeMax;
			// Life leech, knockback and stun chance below are capped from above only.
			attack[0].lifeLeech 	= getComp( component, eCompType.lDrainTotal ).x;
			if ( attack[0].lifeLeech > init.lifeDrainMax )
			 attack[0].lifeLeech	= init.lifeDrainMax;
			// These three are reset to zero on each call, so slot 0 carries no fire, bleeding or
			// poison.
			attack[0].damFire 		= 0;
			attack[0].chanceBleeding= 0;
			attack[0].damPoison 	= 0;
			attack[0].knockBack 	= getComp( component, eCompType.knBackTotal ).x;
			if ( attack[0].knockBack > init.knockBackChanceMax )
			 attack[0].knockBack 	= init.knockBackChanceMax;
			attack[0].stunChance 	= getComp( component, eCompType.stunChTotal ).x;
			if ( attack[0].stunChance > init.stunChanceMax )
			 attack[0].stunChance 	= init.stunChanceMax;
			// Crit chance is half of dex held between 5 and 25 (dex 30 gives 15, dex 60 gives 25);
			// crit damage is str held between 100 and 200.
			attack[0].critChance 	= Mathf.Clamp(dex * 0.5f, 5, 25);
			attack[0].critDamage 	= Mathf.Clamp( str, 100, 200);

		// attack[1]
			// all weapons
				var damageMeleeMod	= getComp( component, eCompType.damageTotal ).x + getComp( component, eCompType.damageMelee ).x + levelUpsWarrior * init.damMeleePerWarriorTier;
				// Slot 1 modifiers start as the sum of the Total and Melee component for each
				// stat, with warrior tiers in the damage term; the switch and the two-hand block
				// then add to them, and the same locals are reassigned later for slot 2.
				var meleeRatingAdd	= getComp( component, eCompType.attackTotal ).x + getComp( component, eCompType.attackMelee ).x;
				var aSpeedMod 		= getComp( component, eCompType.aSpeedTotal ).x + getComp( component, eCompType.aSpeedMelee ).x;
				var bleedingMod 	= getComp( component, eCompType.bleedTotal ).x + getComp( component, eCompType.bleedMelee ).x;
				var stunChMod		= getComp( component, eCompType.stunChTotal ).x + getComp( component, eCompType.stunChMelee ).x;
				var knBackMod		= getComp( component, eCompType.knBackTotal ).x + getComp( component, eCompType.knBackMelee ).x;
				var critCh 			= getComp( component, eCompType.critChTotal ).x + getComp( component, eCompType.critChMelee ).x;
				var critDg 			= getComp( component, eCompType.critDmTotal ).x + getComp( component, eCompType.critDmMelee ).x;
				var lDrain 			= getComp( component, eCompType.lDrainTotal ).x + getComp( component, eCompType.lDrainMelee ).x;
			// weapons affected by specific skills
				switch( attEquip[ 1 ].weaponType ){
					// Mace, staff and scepter share one bonus set. Weapon types with no case get
					// no type-specific bonus, and no case adds knockback or life drain.
					case eWeaponType.mace: case eWeaponType.staff: case eWeaponType.scepter:
							damageMeleeMod 	+= getComp( component, eCompType.damageMace ).x;
							meleeRatingAdd 	+= getComp( component, eCompType.attackMace ).x;
							aSpeedMod 		+= getComp( component, eCompType.aSpeedMace ).x;
							bleedingMod 	+= getComp( component, eCompType.bleedMace ).x;
							stunChMod 		+= getComp( component, eCompType.stunChMace ).x;
							critCh 			+= getComp( component, eCompType.critChMace ).x;
							critDg 			+= getComp( component, eCompType.critDmMace ).x;
							break;

					case eWeaponType.sword:
							damageMeleeMod 	+= getComp( component, eCompType.damageSword ).x;
							meleeRatingAdd 	+= getComp( component, eCompType.attackSword ).x;
							aSpeedMod 		+= getComp( component, eCompType.aSpeedSword ).x;
							bleedingMod 	+= getComp( component, eCompType.bleedSword ).x;
							stunChMod 		+= getComp( component, eCompType.stunChSword ).x;
							critCh 			+= getComp( component, eCompType.critChSword ).x;
							critDg 			+= getComp( component, eCompType.critDmSword ).x;
							break;

					case eWeaponType.spear:
							damageMeleeMod 	+= getComp( component, eCompType.damageSpear ).x;
							meleeRatingAdd 	+= getComp( component, eCompType.attackSpear ).x;
							// Only spears gain attack speed from hunter tiers.
							aSpeedMod 		+= getComp( component, eCompType.aSpeedSpear ).x + levelUpsHunter * init.attackSpeedSpearPerHunterTier;
							bleedingMod 	+= getComp( component, eCompType.bleedSpear ).x;
							stunChMod 		+= getComp( component, eCompType.stunChSpear ).x;
							critCh 			+= getComp( component, eCompType.critChSpear ).x;
							critDg 			+= getComp( component, eCompType.critDmSpear ).x;
							break;

					case eWeaponType.axe:
							damageMeleeMod 	+= getComp( component, eCompType.damageAxe ).x;
							meleeRatingAdd 	+= getComp( component, eCompType.attackAxe ).x;
							aSpeedMod 		+= getComp( component, eCompType.aSpeedAxe ).x;
							bleedingMod 	+= getComp( component, eCompType.bleedAxe ).x;
							stunChMod 		+= getComp( component, eCompType.stunChAxe ).x;
							critCh 			+= getComp( component, eCompType.critChAxe ).x;
							critDg 			+= getComp( component, eCompType.critDmAxe ).x;
							break;
				}

				// 2 handed weapons
				if ( attEquip[ 1 ].twoHand ){
					// Two-hand bonuses stack on top of the type bonus above, and two-handers also
					// gain attack speed from warrior tiers.
					damageMeleeMod 	+= getComp( component, eCompType.damage2Hand ).x;
					meleeRatingAdd 	+= getComp( component, eCompType.attack2Hand ).x;
					aSpeedMod 		+= getComp( component, eCompType.aSpeed2Hand ).x + levelUpsWarrior * init.attackSpeed2handPerWarriorTier;
					bleedingMod 	+= getComp( component, eCompType.bleed2Hand ).x;
					stunChMod 		+= getComp( component, eCompType.stunCh2Hand ).x;
					critCh 			+= getComp( component, eCompType.critCh2Hand ).x;
					critDg 			+= getComp( component, eCompType.critDm2Hand ).x;
				}

			// Weapon damage is scaled by one combined percentage: damMin 10 with damageMeleeMod
			// 20, strDamBonus 1 and str 30 gives 10 * (20 + 30 + 100) / 100 = 15. The same factor
			// scales damMax.
			attack[1].damMin 		= attEquip[ 1 ].damMin;
			attack[1].damMin 		*= (( damageMeleeMod + attEquip[ 1 ].strDamBonus * str + attEquip[ 1 ].dexDamBonus * dex ) + 100 ) / 100;
			attack[1].damMax 		= attEquip[ 1 ].damMax;
			attack[1].damMax 		*= (( damageMeleeMod + attEquip[ 1 ].strDamBonus * str + attEquip[ 1 ].dexDamBonus * dex ) + 100 ) / 100;
			// rating and speed
			attack[1].rating		= init.attackRating + dex * init.dexBonAttRating;
			// Weapon rating and flat rating are added to the dex-based base before the
			// meleeRatingAdd percentage scales the whole sum.
			attack[1].rating		+= attEquip[1].rating + getComp( component, eCompType.attackRatingAdd ).x ;
			attack[1].rating 		*= (( meleeRatingAdd + 100 ) / 100);
			attack[1].speed			= attEquip[ 1 ].speed;
			// aSpeedMod shortens the weapon speed by its percentage; passing the value itself as
			// the maximum makes the clamp enforce only the attackSpeedMeleeMax floor.
			attack[1].speed			-= ( attack[1].speed * aSpeedMod ) / 100;
			attack[1].speed			= Mathf.Clamp( attack[1].speed, init.attackSpeedMeleeMax, attack[1].speed );
			// Bleeding chance has no cap, while stun and knockback below are clamped to 0 up to
			// their maximum.
			attack[1].chanceBleeding= attEquip[1].chanceBleeding + bleedingMod;
			attack[1].stunChance	= attEquip[ 1 ].stunChance + stunChMod;
			attack[1].stunChance	= Mathf.Clamp( attack[1].stunChance, 0, init.stunChanceMax );
			attack[1].knockBack		= attEquip[ 1 ].knockBack + knBackMod;
			attack[1].knockBack		= Mathf.Clamp( attack[1].knockBack, 0, init.knockBackChanceMax );
			// Crit chance is clamped to 0..chanceToCritMeleeMax; crit damage is left unclamped.
			attack[1].critChance	= init.chanceToCritMelee + attEquip[ 1 ].critChance + critCh;
			attack[1].critChance	= Mathf.Clamp( attack[1].critChance, 0, init.chanceToCritMeleeMax );
			attack[1].critDamage	= init.critDamageMelee + attEquip[ 1 ].critDamage + critDg;
			attack[1].range			= attEquip[ 1 ].range;
			attack[1].lifeLeech		= attEquip[ 1 ].lifeLeech + lDrain;
			attack[1].lifeLeech		= Mathf.Clamp( attack[1].lifeLeech, 0, init.lifeDrainMax );

			// specials
				attack[1].damFire 		= attEquip[ 1 ].damFire 	+ getComp( component, eCompType.fireTotal ).x + getComp( component, eCompType.fireMelee).x;
				// Each elemental range takes its minimum from a component's x and its maximum from
				// its y, added to the weapon's own values.
				attack[1].damFireMax 	= attEquip[ 1 ].damFireMax 	+ getComp( component, eCompType.fireTotal ).y + getComp( component, eCompType.fireMelee).y;
				attack[1].damIce 		= attEquip[ 1 ].damIce 		+ getComp( component, eCompType.iceTotal ).x + getComp( component, eCompType.iceMelee).x;
				attack[1].damIceMax 	= attEquip[ 1 ].damIceMax 	+ getComp( component, eCompType.iceTotal ).y + getComp( component, eCompType.iceMelee).y;
				attack[1].damPoison 	= attEquip[ 1 ].damPoison 	+ getComp( component, eCompType.poisonTotal ).x + getComp( component, eCompType.poisonMelee).x;
				attack[1].damLightning 	= attEquip[ 1 ].damLightning+  getComp( component, eCompType.lightningTotal ).x + getComp( component, eCompType.lightningMelee).x;
				// Any positive lightning minimum is set to 1, while damLightningMax keeps the full
				// sum.
				if ( attack[1].damLightning > 0 )
					attack[1].damLightning = 1;
				attack[1].damLightningMax = attEquip[ 1 ].damLightningMax+  getComp( component, eCompType.lightningTotal ).y + getComp( component, eCompType.lightningMelee).y;
				attack[1].damMagic 		= attEquip[ 1 ].damMagic 		+ getComp( component, eCompType.magicTotal ).x + getComp( component, eCompType.magicMelee).x;
				// Positive magic damage is written to the Unity log on every call.
				if ( attack[1].damMagic > 0)
					Debug.Log("stats magic damage: " + attack[1].damMagic);

				// Slot 1 splinter chance comes only from the melee component.
				attack[1].splinterChance 	= getComp( component, eCompType.splinterChanceMelee).x;
				attack[1].splinterChance 	= Mathf.Clamp( attack[1].splinterChance, 0, init.splinterChanceMax );

		// attack[2]
			 // shared ranged
				damageMeleeMod 	= getComp( component, eCompType.damageTotal ).x + getComp( component, eCompType.damageRanged ).x + levelUpsHunter * init.damRangedPerHunterTier;
				// Reassigned, not added to: from here the locals hold Total plus Ranged sums for
				// slot 2, with hunter tiers in the damage term. Slot 1 has already stored its
				// values.
				meleeRatingAdd 	= getComp( component, eCompType.attackTotal ).x + getComp( component, eCompType.attackRanged ).x;
				aSpeedMod 		= getComp( component, eCompType.aSpeedTotal ).x + getComp( component, eCompType.aSpeedRanged ).x;
				bleedingMod 	= getComp( component, eCompType.bleedTotal ).x + getComp( component, eCompType.bleedRanged ).x;
				stunChMod		= getComp( component, eCompType.stunChTotal ).x + getComp( component, eCompType.stunChRanged ).x;
				knBackMod		= getComp( component, eCompType.knBackTotal ).x + getComp( component, eCompType.knBackRanged ).x;
				critCh 			= getComp( component, eCompType.critChTotal ).x + getComp( component, eCompType.critChRanged ).x;
				critDg 			= getComp( component, eCompType.critDmTotal ).x + getComp( component, eCompType.critDmRanged ).x;
				lDrain 			= getComp( component, eCompType.lDrainTotal ).x + getComp( component, eCompType.lDrainRanged ).x;
			// weapon range
				if ( attEquip[ 2 ].weaponType == eWeaponType.bow ){
					// Bow components apply only to a bow; any other ranged weapon type gets the
					// crossbow set.
					damageMeleeMod 	+= getComp( component, eCompType.damageBow ).x;
					meleeRatingAdd 	+= getComp( component, eCompType.attackBow ).x;
					aSpeedMod 		+= getComp( component, eCompType.aSpeedBow ).x;
					bleedingMod 	+= getComp( component, eCompType.bleedBow ).x;
					stunChMod		+= getComp( component, eCompType.stunChBow ).x;
					critCh 			+= getComp( component, eCompType.critChBow ).x;
					critDg 			+= getComp( component, eCompType.critDmBow ).x;
				} else {
					damageMeleeMod 	+= getComp( component, eCompType.damageXbow ).x;
					meleeRatingAdd 	+= getComp( component, eCompType.attackXbow ).x;
					aSpeedMod 		+= getComp( component, eCompType.aSpeedXbow ).x;
					bleedingMod 	+= getComp( component, eCompType.bleedXbow ).x;
					stunChMod		+= getComp( component, eCompType.stunChXbow ).x;
					critCh 			+= getComp( component, eCompType.critChXbow ).x;
					critDg 			+= getComp( component, eCompType.critDmXbow ).x;
				}

			// Same damage and rating formulas as slot 1, driven by attEquip[2] and the ranged
			// modifiers.
			attack[2].damMin 		= attEquip[ 2 ].damMin;
			attack[2].damMin 		*= (( damageMeleeMod + attEquip[ 2 ].strDamBonus * str + attEquip[ 2 ].dexDamBonus * dex ) + 100 ) / 100;
			attack[2].damMax 		= attEquip[ 2 ].damMax;
			attack[2].damMax 		*= (( damageMeleeMod + attEquip[ 2 ].strDamBonus * str + attEquip[ 2 ].dexDamBonus * dex ) + 100 ) / 100;
			attack[2].rating		= init.attackRating + dex * init.dexBonAttRating;
			attack[2].rating		+= attEquip[2].rating + getComp( component, eCompType.attackRatingAdd ).x;
			attack[2].rating 		*= (( meleeRatingAdd + 100 ) / 100);
			attack[2].range			= attEquip[ 2 ].range;
			attack[2].speed			= attEquip[ 2 ].speed;
			attack[2].speed			-= ( attack[2].speed * aSpeedMod ) / 100;
			// attackSpeedRangedMax is the floor for ranged speed, in the same way as the melee
			// one.
			attack[2].speed			= Mathf.Clamp( attack[2].speed, init.attackSpeedRangedMax, attack[2].speed );
			attack[2].chanceBleeding= attEquip[ 2 ].chanceBleeding + bleedingMod;
			attack[2].lifeLeech		= attEquip[ 2 ].lifeLeech + lDrain;
			attack[2].lifeLeech		= Mathf.Clamp( attack[2].lifeLeech, 0, init.lifeDrainMax );

			// specials
				attack[2].damFire 		= attEquip[ 2 ].damFire 	+ getComp( component, eCompType.fireTotal ).x 	    + getComp( component, eCompType.fireRanged).x;
				// Same elemental pattern as slot 1 using the Ranged components, with the lightning
				// minimum again set to 1 when positive.
				attack[2].damFireMax 	= attEquip[ 2 ].damFireMax 	+ getComp( component, eCompType.fireTotal ).y 	    + getComp( component, eCompType.fireRanged).y;
				attack[2].damIce 		= attEquip[ 2 ].damIce 		+ getComp( component, eCompType.iceTotal ).x   	+ getComp( component, eCompType.iceRanged).x;
				attack[2].damIceMax 	= attEquip[ 2 ].damIceMax 	+ getComp( component, eCompType.iceTotal ).y 		+ getComp( component, eCompType.iceRanged).y;
				attack[2].damPoison 	= attEquip[ 2 ].damPoison 	+ getComp( component, eCompType.poisonTotal ).x     + getComp( component, eCompType.poisonRanged).x;
				attack[2].damLightning 	= attEquip[ 2 ].damLightning+  getComp( component, eCompType.lightningTotal ).x + getComp( component, eCompType.lightningRanged).x;
				if ( attack[2].damLightning > 0)
					attack[2].damLightning = 1;
				attack[2].damLightningMax= attEquip[ 2 ].damLightningMax +  getComp( component, eCompType.lightningTotal ).y+ getComp( component, eCompType.lightningRanged).y;
				attack[2].damMagic 		= attEquip[ 2 ].damMagic 	+ getComp( component, eCompType.magicTotal ).x + getComp( component, eCompType.magicRanged).x;

			attack[2].knockBack		= attEquip[ 2 ].knockBack + knBackMod;
			attack[2].knockBack		= Mathf.Clamp( attack[2].knockBack, 0, init.knockBackChanceMax );
			attack[2].stunChance	= attEquip[ 2 ].stunChance + stunChMod;
			attack[2].stunChance	= Mathf.Clamp( attack[2].stunChance, 0, init.stunChanceMax );
			attack[2].critChance	= init.chanceToCritRanged + attEquip[ 2 ].critChance + critCh;
			attack[2].critChance	= Mathf.Clamp( attack[2].critChance, 0, init.chanceToCritRangedMax );
			attack[2].critDamage	= init.critDamageRanged + attEquip[ 2 ].critDamage + critDg;
			// Ranged splinter chance includes the melee splinter component as well as the ranged
			// one.
			attack[2].splinterChance= getComp( component, eCompType.splinterChanceRanged).x + getComp( component, eCompType.splinterChanceMelee).x;
			attack[2].splinterChance= Mathf.Clamp( attack[2].splinterChance, 0, init.splinterChanceMax );

		// cast
			cast.attackRating 	= init.attackRating + dex * init.dexBonAttRating;
			// Cast rating adds castEquip and flat rating to the dex-based base, then scales by the
			// attackTotal plus attackRatingForce percentages.
			cast.attackRating 	+= castEquip.attackRating + getComp( component, eCompType.attackRatingAdd ).x;
			cast.attackRating 	*= (( getComp( component, eCompType.attackTotal ).x + getComp( component, eCompType.attackRatingForce ).x + 100 ) / 100);
			float mod 			= getComp( component, eCompType.forceMod).x;
			// Force percentage example: forceMod 10 plus psiForceBonus 0.5 times spi 20 gives 20,
			// so mod becomes 1.2.
			mod 				+= castEquip.psiForceBonus * spi;
			mod 				= ( mod + 100 ) / 100;
			cast.force 			= init.initialForce;
			// castEquip.force replaces initialForce only when it is positive.
			if ( castEquip.force > 0 )
			 cast.force 		= castEquip.force;
			cast.force			*= mod;
			// Flat and tier force are added after mod is applied, so they are not scaled by it.
			cast.force			+= getComp( component, eCompType.forceAdd ).x + levelUpsExorcist * init.forcePerExorcistTier + levelUpsMagus * init.forcePerMagusTier;
			cast.speed			= init.initialCastSpeed;
			// castSpeedMod plus exorcist and magus tier percentages shorten the cast speed, with
			// limitCastSpeed as the floor.
			cast.speed			-= (cast.speed * (getComp( component, eCompType.castSpeedMod ).x + levelUpsExorcist * init.castSpeedPerExorcistTier + levelUpsMagus * init.castSpeedPerMagusTier ))/100;
			cast.speed			= Mathf.Clamp( cast.speed, init.limitCastSpeed, cast.speed );
			// Casting reuses the ranged crit base and cap, and draws only on the Total crit, stun
			// and knockback components.
			cast.critChance 	= init.chanceToCritRanged + getComp( component, eCompType.critChTotal ).x + castEquip.critChance;
			cast.critChance		= Mathf.Clamp( cast.critChance, 0, init.chanceToCritRangedMax );
			cast.critDamage 	= init.critDamageRanged + getComp( component, eCompType.critDmTotal ).x + castEquip.critDamage;
			cast.stunChance 	= castEquip.stunChance + getComp( component, eCompType.stunChTotal ).x;
			cast.stunChance 	= Mathf.Clamp( cast.stunChance, 0, init.stunChanceMax );
			cast.knockBack 		= castEquip.knockBack + getComp( component, eCompType.knBackTotal ).x;
			cast.knockBack		= Mathf.Clamp( cast.knockBack, 0, init.knockBackChanceMax );

		// defense
			defense.rating		= dex * init.dexBonDefRating + defEquip.rating;
			// Dex-based and defEquip rating are scaled by the defense percentage; warrior tier
			// rating is added after, unscaled.
			defense.rating		*= (( getComp( component, eCompType.defense ).x + 100 ) / 100);
			defense.rating 		+= levelUpsWarrior * init.defenseRatingPerWarriorTier;
			defense.blockChance	= defEquip.blockChance + getComp( component, eCompType.blockChance ).x;
			// Block chance is capped from above only.
			if ( defense.blockChance > init.blockChanceMax )
				defense.blockChance = init.blockChanceMax;
			defense.blockDelay	= defEquip.blockDelay;
			// blockRate shortens the delay by its percentage down to a floor of 0.1: delay 1 with
			// 50 gives 0.5.
			defense.blockDelay 	-= defEquip.blockDelay * ( getComp( component, eCompType.blockRate ).x ) / 100;
			if ( defense.blockDelay < 0.1f ) defense.blockDelay = 0.1f;
			// hitRecovery 100 divides the recovery duration by 2, while the delay is
			// init.hitRecoveryDelay times hitRecovery/100 and so is 0 when the component is 0.
			defense.hitRecoveryDuration = init.hitRecoveryDuration / (( getComp( component, eCompType.hitRecovery ).x + 100 ) / 100);
			defense.hitRecoveryDelay	= init.hitRecoveryDelay * getComp( component, eCompType.hitRecovery ).x / 100;
			// Reflect, damage-decrease and target-decrease values are copied from components
			// without caps.
			defense.damReflectTotal 	= getComp( component, eCompType.tarDamRefTotal ).x;
			defense.damReflectMelee		= getComp( component, eCompType.tarDamRefMelee ).x;
			defense.damReflectRanged	= getComp( component, eCompType.tarDamRefRanged ).x;
			defense.damDecTotal			= getComp( component, eCompType.tarDamDecTotal ).x;
			defense.damDecMelee			= getComp( component, eCompType.tarDamDecMelee ).x;
			defense.damDecRanged		= getComp( component, eCompType.tarDamDecRanged ).x;
			float attDecByWeapon = 0;
			// A spear adds its component only to the melee attack-rate decrease.
			if ( attEquip[ 1 ].weaponType == eWeaponType.spear ) // spear
				attDecByWeapon += getComp( component, eCompType.spearAttDecMelee ).x;
			defense.attackRateDecMelee	= getComp( component, eCompType.tarAttDecTotal ).x + getComp( component, eCompType.tarAttDecMelee ).x + attDecByWeapon;
			defense.attackRateDecRanged	= getComp( component, eCompType.tarAttDecTotal ).x + getComp( component, eCompType.tarAttDecRanged ).x;
			defense.targetDefenseDecTotal	= getComp( component, eCompType.tarDefDecTotal ).x;
			defense.targetDefenseDecMelee	= getComp( component, eCompType.tarDefDecMelee ).x;
			defense.targetDefenseDecRanged	= getComp( component, eCompType.tarDefDecRanged ).x;

		// resist
			resistFire = (int) ( init.resistFire + getComp( component, eCompType.resistFire ).x +  init.resistMalusOnDiff[ (int) remote.gameControl.arcade.difficulty ] + spi );
			// Each resistance is base plus component plus the malus indexed by difficulty plus an
			// attribute, truncated to int. Its maximum is the base maximum plus a component,
			// capped at resistMaxAddCap, and is settled before the resistance is capped to it; no
			// lower bound applies.
			resistFireMax = (int)( init.resistFireMax + getComp( component, eCompType.resistFireMaxAdd ).x);
			if ( resistFireMax > init.resistMaxAddCap ) resistFireMax = (int) init.resistMaxAddCap;
			if ( resistFire > resistFireMax ) resistFire = resistFireMax;
			// Ice uses str as its attribute where fire used spi; lightning below uses the mean of
			// dex and str, and poison cure uses vit.
			resistIce = (int)(  init.resistIce + getComp( component, eCompType.resistIce ).x  +  init.resistMalusOnDiff[ (int) remote.gameControl.arcade.difficulty ] + str );
			resistIceMax = (int)( init.resistIceMax + getComp( component, eCompType.resistIceMaxAdd ).x);
			if ( resistIceMax > init.resistMaxAddCap ) resistIceMax = (int) init.resistMaxAddCap;
			if ( resistIce > resistIceMax ) resistIce = resistIceMax;
			resistLightning= (int)( init.resistLightning + getComp( component, eCompType.resistLightning ).x +  init.resistMalusOnDiff[ (int) remote.gameControl.arcade.difficulty ] + ( dex + str ) / 2 );
			resistLightningMax = (int)( init.resistLightningMax + getComp( component, eCompType.resistLightningMaxAdd ).x);
			if ( resistLightningMax > init.resistMaxAddCap ) resistLightningMax = (int) init.resistMaxAddCap;
			if ( resistLightning > resistLightningMax ) resistLightning = resistLightningMax;
			poisonCure = (int)( init.resistPoison + getComp( component, eCompType.poisonCure ).x +  init.resistMalusOnDiff[ (int) remote.gameControl.arcade.difficulty ] + vit );
			poisonCureMax = (int)( init.resistPoisonMax + getComp( component, eCompType.resistPoisonMaxAdd ).x);
			if ( poisonCureMax > init.resistMaxAddCap ) poisonCureMax = (int) init.resistMaxAddCap;
			if ( poisonCure > poisonCureMax ) poisonCure = poisonCureMax;

		// pierce
			pierceEnemyRes[ (int) eElement.fire ] 		= getComp( component, eCompType.pierceFire ).x / 100;
			// As for fire, pierce components are percentages stored as fractions: 25 becomes 0.25.
			pierceEnemyRes[ (int) eElement.ice  ] 		= getComp( component, eCompType.pierceIce ).x / 100;
			pierceEnemyRes[ (int) eElement.lightning ] 	= getComp( component, eCompType.pierceLightning ).x / 100;

		// skills
			remote.skillTreeControl.allSkillsAdd[ (int) eSkillTree.warrior ] 	= (int) getComp( component, eCompType.skillTree1 ).x;
			// Whole-tree and single-skill bonuses are truncated to int and handed to
			// skillTreeControl; tree slots are indexed by eSkillTree.
			remote.skillTreeControl.allSkillsAdd[ (int) eSkillTree.hunter ] 	= (int) getComp( component, eCompType.skillTree2 ).x;
			remote.skillTreeControl.allSkillsAdd[ (int) eSkillTree.exorcist ] 	= (int) getComp( component, eCompType.skillTree3 ).x;
			remote.skillTreeControl.allSkillsAdd[ (int) eSkillTree.magus ] 		= (int) getComp( component, eCompType.skillTree4 ).x;
			remote.skillTreeControl.skillAddMultishot   		= (int) getComp( component, eCompType.s_multishot ).x;
			remote.skillTreeControl.skillAddPoisonArrow 		= (int) getComp( component, eCompType.s_poisonarrow ).x;
			remote.skillTreeControl.skillAddPoisonCast 			= (int) getComp( component, eCompType.s_poisonCast ).x;
			remote.skillTreeControl.skillAddPhlebotomy  		= (int) getComp( component, eCompType.s_phlebotomy ).x;
			remote.skillTreeControl.skillAddSparks 		= (int) getComp( component, eCompType.s_sparks ).x;
			remote.skillTreeControl.skillAddChainL 		= (int) getComp( component, eCompType.s_chainL ).x;
			remote.skillTreeControl.skillAddFireBall 	= (int) getComp( component, eCompType.s_fireBall ).x;
			remote.skillTreeControl.skillAddFrostOrb 	= (int) getComp( component, eCompType.s_frostOrb ).x;
			remote.skillTreeControl.skillAddFireArrow 	= (int) getComp( component, eCompType.s_firearrow ).x;
			remote.skillTreeControl.skillAddIceBolt 	= (int) getComp( component, eCompType.s_iceBolt ).x;
			remote.skillTreeControl.skillAddAssault 	= (int) getComp( component, eCompType.s_assault ).x;
			remote.skillTreeControl.skillAddBash 		= (int) getComp( component, eCompType.s_bash ).x;
			remote.skillTreeControl.skillAddElementalStrike = (int) getComp( component, eCompType.s_elementStrike ).x;
			remote.skillTreeControl.skillAddSweep 			= (int) getComp( component, eCompType.s_sweep ).x;
			remote.skillTreeControl.skillAddWildblow 		= (int) getComp( component, eCompType.s_wildblow ).x;
			// Cooldown reduction percentage from components plus magus tiers, capped at
			// cooldownSkillMax.
			cooldownSkill	= getComp( component, eCompType.cooldownMultiplier ).x + levelUpsMagus * init.cooldownsPerMagusTier;
			if ( cooldownSkill > init.cooldownSkillMax ) cooldownSkill = init.cooldownSkillMax;
			// A positive reduction of 20 gives cooldownMulti 0.8; zero or negative leaves it at 1.
			if ( cooldownSkill > 0 )
				remote.skillTreeControl.cooldownMulti	= 1.0f - cooldownSkill / 100;
			else
				remote.skillTreeControl.cooldownMulti	= 1.0f;

			// Identify and portal cooldowns subtract their component first, then apply 1 -
			// cooldownSkill/100 without the positive check used for cooldownMulti, then are
			// floored at their minimum.
			cooldownIdentify 	= init.cooldownIdentify - getComp( component, eCompType.identify ).x;
			cooldownIdentify 	*= 1.0f - cooldownSkill / 100;
			if ( cooldownIdentify < init.cooldownIdentifyMin ) cooldownIdentify = init.cooldownIdentifyMin;
			cooldownPortal 		= init.cooldownPortal - getComp( component, eCompType.townPortal ).x;
			cooldownPortal 		*= 1.0f - cooldownSkill / 100;
			if ( cooldownPortal < init.cooldownPortalMin ) cooldownPortal = init.cooldownPortalMin;
			// barter 15 gives 0.85; the result stays between maxBarter/100 and 1, so a negative
			// barter component cannot push it above 1.
			barter				= 1.0f - getComp( component, eCompType.barter ).x/100;
			if ( barter < init.maxBarter / 100 )
				barter 	= init.maxBarter / 100;
			else if ( barter > 1.0f )
				barter = 1.0f;
    }
}
