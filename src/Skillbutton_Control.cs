/*
 * Drives a bar of five skill buttons. It tracks each button's cooldown and wind-up timers, shows
 * why a button can't be used, and turns a pressed skill into its game effect. Start builds the
 * buttons from the inspector arrays. Update advances the timers and refreshes the disabled
 * overlays each frame. InitSkillStart or pushSkill begin a skill, and SkillExecute applies it,
 * reading its numbers through GetSkillParameterValue. AssignSkill, UpdateUsedSkills and usedSkills
 * together keep a skill's timer state when it is moved off a button and later put back.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// The skillButton array and keystate are both sized 5, and every per-button loop here is written
/// for exactly five buttons.
/// </summary>
public class Skillbutton_Control : MonoBehaviour {
	/// <summary>
	/// Built in Start from the five inspector arrays, so each of those arrays must hold at least
	/// five entries.
	/// </summary>
	private SkillButton[] skillButton; 
	/// <summary>
	/// One saved entry per skill ever assigned. AssignSkill looks a skill up here to restore its
	/// timers, and UpdateUsedSkills refreshes the entries.
	/// </summary>
	private List<SkillButton> usedSkills; 
	private Ray ray;
	private RaycastHit hit;
	
	[Header("used GameObjects")]
	public GameObject gameCam;
	public GameObject[] fxObject;
	public GameObject[] buttonGO;
	public GameObject[] iconObject;
	public GameObject[] overlayObject;
	public GameObject[] disabledObject;
	/// <summary>
	/// Set from outside. Update does nothing while it is null, so timers only start running once a
	/// player is attached.
	/// </summary>
	[HideInInspector]public Player_Control playerControl;
	public Spawn_Control spawnControl;
	GUI_Skilltree skillControl;
	Dungeon_Control dungeonControl;
	Grenade_Control grenadeControl;
	TileEffect_Control tileEffectControl;
	Input_Control inputControl;

	[Header("used Textures")]
	public Texture2D noTime;
	public Texture2D noMelee;
	public Texture2D noRanged;
	public Texture2D noShield;
	/// <summary>
	/// Played instead of the skill when an assault has no reachable target.
	/// </summary>
	public AudioClip sfxSkillFail;
	
	/// <summary>
	/// Snapshot of one button's overlay, taken by LockSkillButtons and put back by
	/// UnlockSkillButtons.
	/// </summary>
	private struct strKeyState
	{
		public Texture texture;
		/// <summary>
		/// True means the disabled overlay was showing, because the button was not both ready and
		/// usable when the lock was taken.
		/// </summary>
		public bool active;
	}

	private strKeyState[] keystate;
	/// <summary>
	/// While true, Update still runs the timers but stops rewriting overlays, so the lock's noTime
	/// overlay stays on screen.
	/// </summary>
	private bool keysLocked;

	
	private void Start ()
	{
		keystate = new strKeyState[5];
		for (int i = 0; i < keystate.Length; i++)
			keystate[i] = new strKeyState();

		// init stuff
		usedSkills = new List<SkillButton>();
		skillControl = InstanceFinder.Find<GUI_Skilltree>();
		dungeonControl = InstanceFinder.Find<Dungeon_Control>();
		spawnControl = InstanceFinder.Find<Spawn_Control>();
		grenadeControl = InstanceFinder.Find<Grenade_Control>();
		tileEffectControl = InstanceFinder.Find<TileEffect_Control>();
		inputControl = InstanceFinder.Find<Input_Control>();

		skillButton = new SkillButton[5];
		for(int i = 0; i < 5; i++){
			skillButton[i] = new SkillButton();
			skillButton[i].iconObject = iconObject[i];
			skillButton[i].fxObject = fxObject[i];
			// Renderer.material gives each renderer its own material instance, so moving the
			// texture offset later animates only this button.
			skillButton[i].fxMaterial = skillButton[i].fxObject.GetComponent<Renderer>().material;
			skillButton[i].buttonGO = buttonGO[i];
			skillButton[i].overlayObject = overlayObject[i];
			// All overlays and buttons start hidden. A button appears only when AssignSkill gives
			// it a skill.
			skillButton[i].overlayObject.SetActive(false);
			skillButton[i].disabledObject = disabledObject[i];
			skillButton[i].disabledObject.SetActive(false);
			skillButton[i].buttonGO.gameObject.SetActive(false);	
		}
	}
	
	/// <summary>
	/// The default of -1 resets every button, and any other index resets only that slot; an index
	/// of 5 or more matches nothing. Only active buttons with a running cooldown are touched, and
	/// they end the same way a cooldown that runs out in Update ends.
	/// </summary>
	public void ResetCooldowns(int skillButtonIndex = -1)
	{
		for(int i = 0; i < 5; i ++){
			if(skillButtonIndex >= 0 && skillButtonIndex != i){
				continue;
			}
			if(skillButton[i].active && skillButton[i].cooldownON){
				skillButton[i].cooldownON = false;
				skillButton[i].fxMaterial.mainTextureOffset = new Vector2(0.5f, 0.5f);
				skillButton[i].ready = true;
				skillButton[i].cooldown = 0f;
			}
		}
	}
	
	/// <summary>
	/// Stores each overlay's current texture and visibility, then shows the noTime overlay on all
	/// five buttons.
	/// </summary>
	public void LockSkillButtons(){
		for(int i=0; i < skillButton.Length; i++){
			// This must be read before noTime is written below, or the restore would bring back
			// noTime.
			keystate[i].texture = skillButton[i].disabledObject.GetComponent<Renderer>().material.mainTexture;
			
			if(skillButton[i].ready && skillButton[i].usable){
				keystate[i].active = false;
			}else{
				keystate[i].active = true;
			}
			skillButton[i].disabledObject.GetComponent<Renderer>().material.mainTexture = noTime;
			skillButton[i].disabledObject.SetActive(true);
		}
		keysLocked = true;
	}
	/// <summary>
	/// Puts back what LockSkillButtons saved. Called without a prior lock, it would use the default
	/// keystate values, a null texture and hidden overlays.
	/// </summary>
	public void UnlockSkillButtons(){
		for(int i=0; i < skillButton.Length; i++){
			skillButton[i].disabledObject.GetComponent<Renderer>().material.mainTexture = keystate[i].texture;
			skillButton[i].disabledObject.SetActive(keystate[i].active);
		}
		keysLocked = false;
	}
	
	/// <summary>
	/// Per active button, a running cooldown takes priority over a wind-up. After that, unless the
	/// keys are locked, the overlay shows whether the skill can be used with the current equipment.
	/// </summary>
	private void Update ()
	{
		if(playerControl == null){return;}
		for(int i = 0; i < 5; i ++){
			if(skillButton[i].active){
				if(skillButton[i].cooldownON){
					if(skillButton[i].cooldown < skillButton[i].cooldownMax){
						skillButton[i].cooldown += Time.deltaTime;
						// Cooldown animates the y offset from 0 to 0.5 with x at 0. For example,
						// cooldownMax 4 and cooldown 2 give an offset of (0, 0.25).
						skillButton[i].fxMaterial.mainTextureOffset = new Vector2(0f, skillButton[i].cooldown / skillButton[i].cooldownMax / 2);
					}else{
						skillButton[i].cooldownON = false;
						skillButton[i].fxMaterial.mainTextureOffset = new Vector2(0.5f, 0.5f);
						skillButton[i].ready = true;
						// The offset (0.5, 0.5) marks a ready button, and the same values are set
						// by ResetCooldowns.
						skillButton[i].cooldown = 0f;
					}
				}else if(skillButton[i].inductionON){
					if(skillButton[i].induction < skillButton[i].inductionMax){
						skillButton[i].induction += Time.deltaTime;
						// Wind-up uses x 0.5 and moves y down from 0.5 to 0. For example,
						// inductionMax 2 and induction 0.5 give (0.5, (1 - 0.25) / 2) = (0.5,
						// 0.375).
						skillButton[i].fxMaterial.mainTextureOffset = new Vector2(0.5f, (1.0f - skillButton[i].induction / skillButton[i].inductionMax) / 2);
					}else{
						skillButton[i].inductionON = false;
						skillButton[i].fxMaterial.mainTextureOffset = new Vector2(0f, 0.5f);
						skillButton[i].induction = 0f;
						// A finished wind-up is where a skill started through pushSkill with
						// inductionMax above zero actually takes effect. SkillExecute then turns
						// the cooldown on.
						SkillExecute(i);
					}
				}
				
				if(!keysLocked){
					if(skillButton[i].ready){
						// Starts as usable and each equipment check below can only clear it. The
						// texture is picked even when usable, because it is only seen once the
						// overlay is shown.
						skillButton[i].usable = true;
						if(skillButton[i].skill.attackMode == eAttackMode.melee){
								skillButton[i].disabledObject.GetComponent<Renderer>().material.mainTexture = noMelee;
							// Slot 1 of attEquip is read as the melee weapon here. Any weapon lock
							// that matches its hand count or type blocks the skill, as does an
							// empty slot.
							if(playerControl.attEquip[1].weapon == false ||
							(skillButton[i].skill.locked1Hand == true && playerControl.attEquip[1].twoHand == false) ||
							(skillButton[i].skill.locked2Hand == true && playerControl.attEquip[1].twoHand == true) ||
							(skillButton[i].skill.lockedAxe == true && playerControl.attEquip[1].weaponType == eWeaponType.axe) ||
							(skillButton[i].skill.lockedBlunt == true && playerControl.attEquip[1].weaponType == eWeaponType.mace) ||
							(skillButton[i].skill.lockedSword == true && playerControl.attEquip[1].weaponType == eWeaponType.sword) ||
							(skillButton[i].skill.lockedSpear == true && playerControl.attEquip[1].weaponType == eWeaponType.spear)){
								skillButton[i].usable = false;
							}
						}
						else if(skillButton[i].skill.attackMode == eAttackMode.ranged){
							skillButton[i].disabledObject.GetComponent<Renderer>().material.mainTexture = noRanged;
							// Slot 2 of attEquip is checked the same way against the bow and
							// crossbow locks.
							if(playerControl.attEquip[2].weapon == false ||
							(skillButton[i].skill.lockedBow == true && playerControl.attEquip[2].weaponType == eWeaponType.bow) ||
							(skillButton[i].skill.lockedXBow == true && playerControl.attEquip[2].weaponType == eWeaponType.xbow)){
								skillButton[i].usable = false;
							}
						}
						
						// Runs after the attack-mode checks, so a shield requirement's texture
						// wins over noMelee or noRanged. A two-handed melee weapon counts as
						// having no free shield.
						if(skillButton[i].skill.needShield){
							skillButton[i].disabledObject.GetComponent<Renderer>().material.mainTexture = noShield;
							if(playerControl.AI.hasShield == false || (playerControl.attEquip[1].weapon && playerControl.attEquip[1].twoHand)){
								skillButton[i].usable = false;
							}
						}
					}else{
						// Not ready means waiting on cooldown or wind-up. usable is left as it
						// was, and the overlay below shows anyway.
						skillButton[i].disabledObject.GetComponent<Renderer>().material.mainTexture = noTime;
					}
					
					if(skillButton[i].ready && skillButton[i].usable){
						skillButton[i].disabledObject.SetActive(false);
					}else{
						skillButton[i].disabledObject.SetActive(true);
					}
				}
			}
		}		
	}
	/// <summary>
	/// Entry point for a button press. It is ignored while wildblow is active or starting, and it
	/// needs the button both usable and ready, as judged by the last Update.
	/// </summary>
	public void InitSkillStart(int skillID)
	{
		if(!playerControl.wildblow.active && !playerControl.wildblow.init){
			if(skillButton[skillID].usable && skillButton[skillID].ready){
				if(inputControl.joystickColPressed){
					// Tells the input side to wait for the attack to end. The grenade branch of
					// SkillExecute sets backFromAttack for skills that have no animation.
					inputControl.waitForBackFromAttack = true;
				}
				pushSkill(skillID);
			}
		}
	}
	/// <summary>
	/// Applies the skill on the button according to its effect kind: stat components on enemies and
	/// the player, tile effects around the player, a grenade, or a queued player attack. Every path
	/// except a failed assault ends by turning the cooldown on.
	/// </summary>
	public void SkillExecute(int skillID)
	{
		SkillClass skill = skillButton[skillID].skill;
		if (skill.effect == eSkillEffect.Components) {
			Vector3 playerPos = playerControl.transform.position;
			if(skill.particleFX[1] != null){
				// The spawned effect is destroyed after 3 seconds.
				Destroy (Instantiate(skill.particleFX[1], playerPos, Quaternion.identity), 3f);
			}
			if(skill.soundClip[1] != null){
				// The skill's sound is played by swapping it into slot 9 of the player's sound
				// list.
				playerControl.soundClip[9].clip[0] = skill.soundClip[1];
				playerControl.SfxPlay(ePlayerSoundType.skill, false);
			}

			float range = GetSkillParameterValue(skill, eSkillParamType.Range);
			int targetCount = (int)GetSkillParameterValue(skill, eSkillParamType.TargetCount);
			// Enemy components from the skill come first, with no duplicates. Those found only in
			// the booster are added after them.
			List<eEnemyMod> enemyComponentsList = new List<eEnemyMod>();
			for (int i = 0; i < skill.param.Count; i++) {
				if (skill.param [i].paramType == eSkillParamType.EnemyComponent) {
					if (enemyComponentsList.Contains (skill.param [i].enemyComponent) == false) {
						enemyComponentsList.Add (skill.param [i].enemyComponent);
					}
				}
			}
			// Marks where the base skill's components end in the list. Later, an index below this
			// takes its strength from the skill, and one at or above it from the booster.
			int baseEnemyCompCount = enemyComponentsList.Count;
			if (skill.boosterSkill != null && skill.boosterSkill.lvl > 0) {
				for (int i = 0; i < skill.boosterSkill.param.Count; i++) {
					if (skill.boosterSkill.param [i].paramType == eSkillParamType.EnemyComponent) {
						if (enemyComponentsList.Contains (skill.boosterSkill.param [i].enemyComponent) == false) {
							enemyComponentsList.Add (skill.boosterSkill.param [i].enemyComponent);
						}
					}
				}
			}
			List<StructForceState> forceStatesList = new List<StructForceState> ();
			for (int i = 0; i < skill.param.Count; i++) {
				if (skill.param [i].paramType == eSkillParamType.forceEnemyState) {
					StructForceState tempForceStates = new StructForceState ();
					tempForceStates.state = skill.param [i].enemyState;
					// Indexes the value table by level plus the skill tree bonus only; the item
					// bonus that GetSkillParameterValue adds is not used here.
					tempForceStates.value = skill.param [i].value [skill.lvl+skillControl.allSkillsAdd[(int)skill.skillTree]];
					forceStatesList.Add (tempForceStates);
				}
			}
			int inRangeCount = 0;
			// Walks spawnControl.enemies[1] in list order. Each enemy within range gets every
			// component, scaled from percent, with the base skill's Duration, and every forced
			// state.
			foreach (Enemy_Control e in spawnControl.enemies[1]) {
				if (Vector3.Distance (e.transform.position, playerPos) <= range) {
					if (enemyComponentsList.Count > 0) {
						foreach (eEnemyMod c in enemyComponentsList) {
							SkillClass compSkill = enemyComponentsList.IndexOf (c) < baseEnemyCompCount ? skill : skill.boosterSkill;
							e.AddModOverTime (c, GetSkillParameterValue (compSkill, eSkillParamType.EnemyComponent, eCompType.statStrength, c) / 100f, GetSkillParameterValue (skill, eSkillParamType.Duration), eAuraType.none);
						}
					}
					if (forceStatesList.Count > 0) {
						foreach (StructForceState f in forceStatesList) {
							e.ForceState (f.state, f.value);
						}
					}
					inRangeCount++;
					// The count rises before the check, so at least one enemy in range is always
					// affected. For example, a TargetCount of 3 with five enemies in range affects
					// only the first three in the list.
					if (inRangeCount >= targetCount) {
						break;
					}
				}
			}

			List<eCompType> playerComponentsList = new List<eCompType>();
			float playerComponentsDuration = 0f;
			for (int i = 0; i < skill.param.Count; i++) {
				if (skill.param [i].paramType == eSkillParamType.PlayerComponent) {
					if (playerComponentsList.Contains (skill.param [i].playerComponent) == false) {
						playerComponentsList.Add (skill.param [i].playerComponent);
					}
				}
				if (skill.param [i].paramType == eSkillParamType.Duration) {
					// Duration is set once a Duration entry exists, and the value comes from
					// GetSkillParameterValue, not from this entry.
					playerComponentsDuration = GetSkillParameterValue (skill, eSkillParamType.Duration);
				}
			}

			List<eCompType> playerComponentsListSkill = new List<eCompType>();
			float playerComponentsDurationSkill = 0f;
			if (skill.boosterSkill != null && skill.boosterSkill.lvl > 0) {
				for (int i = 0; i < skill.boosterSkill.param.Count; i++) {
					if (skill.boosterSkill.param [i].paramType == eSkillParamType.PlayerComponent) {
						if (!playerComponentsListSkill.Contains (skill.boosterSkill.param [i].playerComponent)) {
							playerComponentsListSkill.Add (skill.boosterSkill.param [i].playerComponent);
						}
					}
					if (skill.boosterSkill.param [i].paramType == eSkillParamType.Duration) {
						playerComponentsDurationSkill = GetSkillParameterValue (skill.boosterSkill, eSkillParamType.Duration);
					}
				}
			}
			// Booster components are applied only inside this block, so they need at least one
			// base player component. Both sets use the longer of the two durations; for example, a
			// skill duration of 5 and a booster duration of 8 give 8.
			if (playerComponentsList.Count > 0) {
				float compDur = playerComponentsDuration;
				if (playerComponentsDurationSkill > playerComponentsDuration) {
					compDur = playerComponentsDurationSkill;
				}
				foreach (eCompType p in playerComponentsList) {
					playerControl.AddComponentOverTime (p,  GetSkillParameterValue(skill, eSkillParamType.PlayerComponent, p), compDur);
				}
				foreach (eCompType p in playerComponentsListSkill) {
					playerControl.AddComponentOverTime (p,  GetSkillParameterValue(skill.boosterSkill, eSkillParamType.PlayerComponent, p), compDur);
				}
				playerControl.UpdateStats ();
			}

			// For the skill with this key, refills the potion and life to their maxima, then
			// grants four resistances with the skill's Special1 value for its Duration.
			if (skill.keyNameID == "Skills.00.42") {
				playerControl.potion.life = playerControl.potion.lifeMax;
				playerControl.updatePotionBar ();
				playerControl.life = playerControl.lifeMax;
				playerControl.UpdateDeathScreen ();
				float dur = GetSkillParameterValue (skill, eSkillParamType.Duration);
				playerControl.AddComponentOverTime (eCompType.resistFire, GetSkillParameterValue (skill, eSkillParamType.Special1), dur);
				playerControl.AddComponentOverTime (eCompType.resistIce, GetSkillParameterValue (skill, eSkillParamType.Special1), dur);
				playerControl.AddComponentOverTime (eCompType.poisonCure, GetSkillParameterValue (skill, eSkillParamType.Special1), dur);
				playerControl.AddComponentOverTime (eCompType.resistLightning, GetSkillParameterValue (skill, eSkillParamType.Special1), dur);
				playerControl.UpdateStats ();
			}

			if(skill.keyNameID == "Skills.02.21"){ //Purify
				playerControl.EndDamageOverTime();
				playerControl.RemoveComponentOverTime(0, true);
				playerControl.updatePotionBar();
			}
			if(skill.keyNameID == "Skills.02.06"){ //forceshield
				// The base shield amount is spi times Special1. Each deeper booster level adds its
				// own Special1, read only while the booster before it has a level above 0.
				float hpPercent = playerControl.spi * GetSkillParameterValue(skill, eSkillParamType.Special1);
				float hpPercent2 = 0f;
				float hpPercent3 = 0f;
				float hpPercent4 = 0f;
				float hpPercent5 = 0f;
				float duration2 = 0f;
				float duration4 = 0f;
				
				if(skill.boosterSkill.lvl > 0){
					hpPercent2 = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Special1);
					if(skill.boosterSkill.boosterSkill.lvl > 0){
						hpPercent3 = GetSkillParameterValue(skill.boosterSkill.boosterSkill, eSkillParamType.Special1);
						// The second duration passed on is the third level's Special1 value.
						// duration4 stays 0.
						duration2 = hpPercent3;
						if(skill.boosterSkill.boosterSkill.boosterSkill.lvl > 0){
							hpPercent4 = GetSkillParameterValue(skill.boosterSkill.boosterSkill.boosterSkill, eSkillParamType.Special1);
							if(skill.boosterSkill.boosterSkill.boosterSkill.boosterSkill.lvl > 0){
								hpPercent5 = GetSkillParameterValue(skill.boosterSkill.boosterSkill.boosterSkill.boosterSkill, eSkillParamType.Special1);
							}
						}
					}
				}
				playerControl.InitForceShield(hpPercent, hpPercent2, hpPercent3, duration2, duration4, hpPercent4, hpPercent5);
			}
		}
		else if (skill.effect == eSkillEffect.TileEffect) {
			// Covers a square of tiles around the player that is 2 × range + 1 wide and keeps
			// those inside the circle, where the squared distance is strictly below range squared.
			Vector2Int playerTile = Dungeon_Control.Pos2Tile(playerControl.transform.position);
			int range = (int)GetSkillParameterValue(skill, eSkillParamType.Range);
			int tileCount = 0;
            for (int x = playerTile.x - range; x <= playerTile.x + range; x++) {
                for (int y = playerTile.y - range; y <= playerTile.y + range; y++) {
					// With range 2, the offset (1,1) gives 2 < 4 and is kept, while (2,0) gives 4,
					// which is not below 4, and is dropped. A range of 0 keeps no tile, not even
					// the player's own.
					bool insideCircle = (y - playerTile.y) * (y - playerTile.y) + (x - playerTile.x) * (x - playerTile.x) < range * range;
					bool heightControl = false;
					if (insideCircle){
	                    if(dungeonControl.TileIsEmpty(new Vector2Int(x, y))) {
							tileCount ++;
							heightControl = false;
							// A coin flip per tile decides the heightControl flag passed to the
							// tile effect.
							if(Random.value > 0.5f){
								heightControl = true;
							}
	                        tileEffectControl.AddTileEffect(new Vector2Int(x, y), skill.TileEffectDamageType, GetSkillParameterValue(skill, eSkillParamType.Damage), GetSkillParameterValue(skill, eSkillParamType.Duration), heightControl);
	                    }
					}
                }
            }
		}
		else if (skill.effect == eSkillEffect.Grenade) {
			// Aims 6 units ahead of the player, or at the AI's target enemy if there is one.
			// GetGrenadeTarget then turns that into a tile, using the same 6 as its limit.
			Vector3 target = playerControl.transform.position + playerControl.transform.forward * 6f;
			if (playerControl.AI.targetEnemy != null) {
				target = playerControl.AI.targetEnemy.transform.position;
			}

			Vector2Int tile = playerControl.GetGrenadeTarget(target, 6f);
			int range = (int)GetSkillParameterValue(skill, eSkillParamType.Range);
			Vector3 start = playerControl.transform.position;
			Vector3 end = Dungeon_Control.Tile2Pos(tile);
			Quaternion rot = playerControl.transform.rotation;
			
			float dam = 0f;
			if(skill.GrenadeType == eGrenadeType.magic){
				// Magic grenade damage is a percentage of the cast force. For example, Damage 40
				// with force 50 gives 20. Other grenade types use Damage as it stands.
				dam = GetSkillParameterValue(skill, eSkillParamType.Damage) * playerControl.cast.force / 100f;
			}else{
				dam = GetSkillParameterValue(skill, eSkillParamType.Damage);
			}
			
			float spawnR = GetSkillParameterValue(skill, eSkillParamType.Special1);
			float dur = GetSkillParameterValue(skill, eSkillParamType.Duration);
			float explo = 0f;
			if(skill.grenadeExplode){
				// Explosion damage exists only for grenadeExplode skills and is Special3 percent
				// of cast force.
				explo = GetSkillParameterValue(skill, eSkillParamType.Special3) / 100f * playerControl.cast.force;
			}
			
			if(skill.boosterSkill != null && skill.boosterSkill.lvl > 0){
				range += (int)GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Range);
				// The booster adds its Range and adds its Damage unscaled, after the magic scaling
				// above.
				dam += GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Damage);
			}
			
			grenadeControl.launchGrenade(start, end, rot, skill.GrenadeType, dam, dur, range, false, spawnR, explo, 0, 0f, 0f, 0f, 0f, 0f);
			// The cooldown is set after launch from the skill's cooldown times the tree
			// multiplier. For example, 10 × 0.8 gives 8 seconds.
			skillButton[skillID].cooldownMax = skill.cooldown * skillControl.cooldownMulti;
			if(!skill.hasAnim && inputControl.waitForBackFromAttack){
				inputControl.backFromAttack = true;
			}
		}
		else if (skill.effect == eSkillEffect.AttackEffect) {
			if(skill.playerSkillType == ePlayerSkillType.wildBlow){
				playerControl.InitWildBlow(GetSkillParameterValue(skill, eSkillParamType.Damage), GetSkillParameterValue(skill, eSkillParamType.Duration));
			}else {
				// A UserAttack describes the attack that playerControl.AddUserAttack will carry
				// out. Its fields are filled from the skill, its boosters and the case for its
				// type below.
				UserAttack tempUserAttack = new UserAttack ();
				tempUserAttack.activeSkill = skill.playerSkillType;
				tempUserAttack.damageList = new List<DamageClass>();
				tempUserAttack.primeAttack = true;
				tempUserAttack.attackMode = skill.attackMode;
				tempUserAttack.soundFXStartAttack = skill.soundClip[0];
				tempUserAttack.soundFXImpactAttack = skill.soundClip[1];
				tempUserAttack.soundFXStartSkill = skill.soundClip[2];
				tempUserAttack.particleStartAttack = skill.particleFX[0];
				tempUserAttack.particleImpactAttack = skill.particleFX[1];
				tempUserAttack.particleStartSkill = skill.particleFX[2];
				
				// Sounds and particles are overridden from the first booster and then from the
				// second booster, each only where not null. The deepest active booster therefore
				// wins per slot.
				if(skill.boosterSkill != null && skill.boosterSkill.lvl > 0){
					if(skill.boosterSkill.soundClip[0] != null){tempUserAttack.soundFXStartAttack = skill.boosterSkill.soundClip[0];}
					if(skill.boosterSkill.soundClip[1] != null){tempUserAttack.soundFXImpactAttack = skill.boosterSkill.soundClip[1];}
					if(skill.boosterSkill.soundClip[2] != null){tempUserAttack.soundFXStartSkill = skill.boosterSkill.soundClip[2];}
					if(skill.boosterSkill.particleFX[0] != null){tempUserAttack.particleStartAttack = skill.boosterSkill.particleFX[0];}
					if(skill.boosterSkill.particleFX[1] != null){tempUserAttack.particleImpactAttack = skill.boosterSkill.particleFX[1];}
					if(skill.boosterSkill.particleFX[2] != null){tempUserAttack.particleStartSkill = skill.boosterSkill.particleFX[2];}
					if(skill.boosterSkill.boosterSkill != null && skill.boosterSkill.boosterSkill.lvl > 0){
						if(skill.boosterSkill.boosterSkill.soundClip[0] != null){tempUserAttack.soundFXStartAttack = skill.boosterSkill.boosterSkill.soundClip[0];}
						if(skill.boosterSkill.boosterSkill.soundClip[1] != null){tempUserAttack.soundFXImpactAttack = skill.boosterSkill.boosterSkill.soundClip[1];}
						if(skill.boosterSkill.boosterSkill.soundClip[2] != null){tempUserAttack.soundFXStartSkill = skill.boosterSkill.boosterSkill.soundClip[2];}
						if(skill.boosterSkill.boosterSkill.particleFX[0] != null){tempUserAttack.particleStartAttack = skill.boosterSkill.boosterSkill.particleFX[0];}
						if(skill.boosterSkill.boosterSkill.particleFX[1] != null){tempUserAttack.particleImpactAttack = skill.boosterSkill.boosterSkill.particleFX[1];}
						if(skill.boosterSkill.boosterSkill.particleFX[2] != null){tempUserAttack.particleStartSkill = skill.boosterSkill.boosterSkill.particleFX[2];}
					}
				}
				
				switch(skill.playerSkillType){
					case ePlayerSkillType.defaultRanged :
						tempUserAttack.damageModifierPhysic = 1.0f;
						tempUserAttack.missileFX = eMissFX.physic;
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;
						break;
					case ePlayerSkillType.defaultMelee :
						tempUserAttack.damageModifierPhysic = 1.0f;
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;					
						break;

					case ePlayerSkillType.fireArrow :
						tempUserAttack.damageModifierPhysic = 1.0f;
						tempUserAttack.missileFX = eMissFX.fire;
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;
						tempUserAttack.removePhysDamage = true;
						// Percent parameters are divided by 100 here. For example, Damage 150
						// turns 150% of the physical damage into fire.
						tempUserAttack.damageFireFromPhys = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100f;
						if(skill.boosterSkill.lvl > 0){
							tempUserAttack.range = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Range);
							if(skill.boosterSkill.boosterSkill.lvl > 0){
								tempUserAttack.tileEffectAtTarget = new TileEffectClass {
									chance = 100f,
									damage = GetSkillParameterValue(skill.boosterSkill.boosterSkill, eSkillParamType.Damage),
									type = eDamageType.fire,
									spawnRange = tempUserAttack.range
								};
							}
						}
						break;
					
					case ePlayerSkillType.iceBolt :
						tempUserAttack.damageModifierPhysic = 1.0f;
						tempUserAttack.missileFX = eMissFX.ice;
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;
						tempUserAttack.removePhysDamage = true;
						tempUserAttack.damageIceFromPhys = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100f;
						tempUserAttack.damageIceDuration = GetSkillParameterValue(skill, eSkillParamType.Duration);
						if(skill.boosterSkill.lvl > 0){
							tempUserAttack.range = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Range);
							// An active booster makes the ice duration 1.5 times longer. For
							// example, 4 seconds becomes 6.
							tempUserAttack.damageIceDuration *= 1.5f;
							if(skill.boosterSkill.boosterSkill.lvl > 0){
								tempUserAttack.damageIceFromPhys += GetSkillParameterValue(skill.boosterSkill.boosterSkill, eSkillParamType.Damage) / 100f;
							}
						}
						break;

					case ePlayerSkillType.poisonArrow :
						tempUserAttack.damageModifierPhysic = 1.0f;
						tempUserAttack.missileFX = eMissFX.poison;
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;
						tempUserAttack.removePhysDamage = true;
						tempUserAttack.damagePoisonFromPhys = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100f;
						tempUserAttack.damagePoisonDuration = GetSkillParameterValue(skill, eSkillParamType.Duration);
						if(skill.boosterSkill.lvl > 0){
							tempUserAttack.infectOther = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Special1);
						}
						break;
						
					case ePlayerSkillType.multishot :
						tempUserAttack.missileFX = eMissFX.physic;
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;
						tempUserAttack.multiShotArrowCount = (int)GetSkillParameterValue(skill, eSkillParamType.Special1);
						tempUserAttack.damageModifierPhysic = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100f;
						if(skill.boosterSkill.lvl > 0){
							tempUserAttack.multiShotArrowCount = (int)GetSkillParameterValue(skill, eSkillParamType.Special1) + (int)GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Special1);
						}
						break;
					
					case ePlayerSkillType.impale :
						tempUserAttack.ignoreCtB = true;
						tempUserAttack.ignoreDefenseRating = true;
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;
						// The modifier is one plus the percent bonus. For example, Damage 50 gives
						// 1.5 times the physical damage.
						tempUserAttack.damageModifierPhysic = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100f + 1f;
						if(skill.boosterSkill.lvl > 0){
							tempUserAttack.damageBleedingFromPhys = 1f;
							tempUserAttack.damageBleedingDuration = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Duration);
						}
						break;
						
					case ePlayerSkillType.bash :
						tempUserAttack.ignoreCtB = true;
						tempUserAttack.ignoreDefenseRating = true;
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;
						tempUserAttack.damageModifierPhysic = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100f + 1f;
						tempUserAttack.getDamage = GetSkillParameterValue(skill, eSkillParamType.Special1) / 100f;
						break;
						
					case ePlayerSkillType.elementalStrike :
						tempUserAttack.damageModifierPhysic = 1f;
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;
						tempUserAttack.damageFireFromPhys = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100f;
						tempUserAttack.chargeAttackBooster = true;
						if(skill.boosterSkill.lvl > 0){
							tempUserAttack.removePhysDamage = true;
							tempUserAttack.damageIceFromPhys = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Damage) / 100f;
							if(skill.boosterSkill.boosterSkill.lvl > 0){
								tempUserAttack.stunChance = GetSkillParameterValue(skill.boosterSkill.boosterSkill, eSkillParamType.Special1);
								tempUserAttack.damageLightningFromPhys = GetSkillParameterValue(skill.boosterSkill.boosterSkill, eSkillParamType.Damage) / 100f;
							}
						}
						break;
						
					case ePlayerSkillType.sweep :
						tempUserAttack.posType = eAttackEffectPosType.onPlayerPos;
						tempUserAttack.damageModifierPhysic = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100f;
						// Sweep reaches 1.5 times the range of the equipped weapon for this attack
						// mode. frustum narrows the area hit in front of the player.
						tempUserAttack.range = playerControl.attEquip[(int)tempUserAttack.attackMode].range * 1.5f;
						tempUserAttack.frustum = 0.6f;
						tempUserAttack.particleImpactOnPlayer = true;
						
						if(skill.boosterSkill.lvl > 0){
							tempUserAttack.damageBleedingFromPhys = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Damage) / 100f;
							tempUserAttack.damageBleedingDuration = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Duration);
							if(skill.boosterSkill.boosterSkill.lvl > 0){
								tempUserAttack.lifeDrain = GetSkillParameterValue(skill.boosterSkill.boosterSkill, eSkillParamType.Special1) / 100f;
							}
						}
						break;
						
					case ePlayerSkillType.assault :
						// Fails unless there is a target and the linear tile check from the player
						// toward it ends within 1.5 tiles of the target's tile.
						if(playerControl.AI.targetEnemy == null || Vector2Int.Distance(dungeonControl.checkLinearTileDistance(playerControl.movement.tile, playerControl.AI.targetEnemy.movement.tile, 100), playerControl.AI.targetEnemy.movement.tile) > 1.5f){
							playerControl.soundClip[9].clip[0] = sfxSkillFail;
							playerControl.SfxPlay(ePlayerSoundType.skill, false);
							// A failed assault gets a short retry cooldown of one tenth of the
							// attack speed, for example 1.2 becomes 0.12. It returns early, so no
							// attack is queued.
							skillButton[skillID].cooldownMax = playerControl.attack[(int)tempUserAttack.attackMode].speed*0.1f;
							skillButton[skillID].cooldownON = true;
							return;
						}
						tempUserAttack.primeAttack = true;
						tempUserAttack.updatePlayerStats = true;
						tempUserAttack.enableMoveFX = true;
						tempUserAttack.ignoreCtB = true;
						tempUserAttack.ignoreDefenseRating = true;
						tempUserAttack.stunChance = 100f;
						tempUserAttack.damageModifierPhysic = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100f + 1f;
						if(skill.boosterSkill.lvl > 0){
							tempUserAttack.stunChance = 0f;
							tempUserAttack.knockBackChance = 100f;
							tempUserAttack.range = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Range);
						}
						break;
						
						
					case ePlayerSkillType.defaultCast :
						tempUserAttack.isCast = true;
						tempUserAttack.castMissile = true;
						tempUserAttack.missileFX = eMissFX.magic;
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;
						tempUserAttack.damageMagicFromPhys = 1f;
						break;
						
					case ePlayerSkillType.poisonCast :
						tempUserAttack.isCast = true;
						tempUserAttack.castMissile = true;
						tempUserAttack.missileFX = eMissFX.castPoison;
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;
						tempUserAttack.damagePoisonFromPhys = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100f;
						tempUserAttack.addPoisonDamDuration = GetSkillParameterValue(skill, eSkillParamType.Duration);
						if(skill.boosterSkill.lvl > 0){
							tempUserAttack.pierceChance = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Special1) / 100f;
							if(skill.boosterSkill.boosterSkill.lvl > 0){
								tempUserAttack.range = 3f;
								tempUserAttack.secondDamageMod = GetSkillParameterValue(skill.boosterSkill.boosterSkill, eSkillParamType.Damage) / 100f;
							}
						}
						break;
					case ePlayerSkillType.teeth :
						tempUserAttack.isCast = true;
						tempUserAttack.castMissile = true;
						tempUserAttack.missileFX = eMissFX.castTeeth;
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;
						tempUserAttack.multiShotArrowCount = (int)GetSkillParameterValue(skill, eSkillParamType.Special1);
						tempUserAttack.damageModifierPhysic = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100f;
						if(skill.boosterSkill.lvl > 0){
							tempUserAttack.damageBleedingFromPhys = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Damage) / 100f;
							tempUserAttack.damageBleedingDuration = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Duration);
							tempUserAttack.spendLife = true;
							if(skill.boosterSkill.boosterSkill.lvl > 0){
								tempUserAttack.splinterChance = GetSkillParameterValue(skill.boosterSkill.boosterSkill, eSkillParamType.Special1);
								tempUserAttack.splinterCount = GetSkillParameterValue(skill.boosterSkill.boosterSkill, eSkillParamType.Special2);
								tempUserAttack.splinterDamage = GetSkillParameterValue(skill.boosterSkill.boosterSkill, eSkillParamType.Special3);
							}
						}
						break;
						
					case ePlayerSkillType.magicGrenade :
						tempUserAttack.isCast = true;
						tempUserAttack.castGrenade = true;
						tempUserAttack.castGrenadeType = eGrenadeType.magic;
						tempUserAttack.castGrenadeDamage = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100f * playerControl.cast.force;
						tempUserAttack.castGrenadeDuration = GetSkillParameterValue(skill, eSkillParamType.Duration);
						tempUserAttack.castGrenadeRange = GetSkillParameterValue(skill, eSkillParamType.Range);
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;
						if(skill.boosterSkill.lvl > 0){
							tempUserAttack.castGrenadeDamage += GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Damage) / 100f * playerControl.cast.force;
							tempUserAttack.castGrenadeRange += GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Range);
						}
						break;

					case ePlayerSkillType.lightningBolt :
						tempUserAttack.isCast = true;
						tempUserAttack.castMissile = true;
						tempUserAttack.missileFX = eMissFX.sparks;
						// Special1 is reduced by one before being stored. For example, Special1 3
						// gives a count of 2, and a booster adds its own Special1 on top.
						tempUserAttack.multiShotArrowCount = (int)GetSkillParameterValue(skill, eSkillParamType.Special1)-1;
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;
						tempUserAttack.damageLightningFromPhys = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100f;
						if(skill.boosterSkill.lvl > 0){
							tempUserAttack.multiShotArrowCount += (int)GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Special1);
							tempUserAttack.damageLightningFromPhys += GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Damage) / 100f;
						}
						break;
						
					case ePlayerSkillType.chainLightning :
						tempUserAttack.isCast = true;
						tempUserAttack.castMissile = true;
						tempUserAttack.missileFX = eMissFX.chainLightning;
						// TargetCount is reduced by one, so the default TargetCount of 1 gives 0.
						tempUserAttack.staticTargetCount = (int)GetSkillParameterValue(skill, eSkillParamType.TargetCount)-1;
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;
						tempUserAttack.damageLightningFromPhys = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100f;
						tempUserAttack.stunChance = GetSkillParameterValue(skill, eSkillParamType.Special1);
						if(skill.boosterSkill.lvl > 0){
							tempUserAttack.staticTargetCount += (int)GetSkillParameterValue(skill.boosterSkill, eSkillParamType.TargetCount);
							tempUserAttack.damageLightningFromPhys += GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Damage) / 100f;
						}
						break;

					case ePlayerSkillType.fireBall :
						tempUserAttack.isCast = true;
						tempUserAttack.castGrenade = true;
						tempUserAttack.castGrenadeType = eGrenadeType.fireball;
						// Here the base Damage goes into the explosion value, and
						// castGrenadeDamage is only set when the booster has a level.
						tempUserAttack.castGrenadeExplosion = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100f * playerControl.cast.force;
						tempUserAttack.castGrenadeRange = GetSkillParameterValue(skill, eSkillParamType.Range);
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;
						if(skill.boosterSkill.lvl > 0){
							tempUserAttack.castGrenadeDamage = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Damage) / 100f * playerControl.cast.force;
							tempUserAttack.castGrenadeDuration += GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Duration);
							if(skill.boosterSkill.boosterSkill.lvl > 0){
								tempUserAttack.castGrenadeNewGrenades = (int)GetSkillParameterValue(skill.boosterSkill.boosterSkill, eSkillParamType.Special1);
								tempUserAttack.castGrenadeNewGrenadesDamage = GetSkillParameterValue(skill.boosterSkill.boosterSkill, eSkillParamType.Special2) / 100f * playerControl.cast.force;
								tempUserAttack.castGrenadeNewGrenadesRange = GetSkillParameterValue(skill.boosterSkill.boosterSkill, eSkillParamType.Range);
								tempUserAttack.castGrenadeNewGrenadesExplosion = GetSkillParameterValue(skill.boosterSkill.boosterSkill, eSkillParamType.Damage) / 100f * playerControl.cast.force;
								tempUserAttack.castGrenadeNewGrenadesDuration = GetSkillParameterValue(skill.boosterSkill.boosterSkill, eSkillParamType.Duration);
							}
						}
						break;
						
					case ePlayerSkillType.frostsphere :
						tempUserAttack.isCast = true;
						tempUserAttack.pierceChance = 1f;
						tempUserAttack.frozenChance = 1f;
						tempUserAttack.castMissile = true;
						tempUserAttack.missileFX = eMissFX.frostSphere;
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;
						tempUserAttack.damageIceFromPhys = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100f;
						if(skill.boosterSkill.lvl > 0){
							tempUserAttack.multiShotImpactCount = (int)GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Special1);
							tempUserAttack.multiShotImpactDamage = GetSkillParameterValue(skill.boosterSkill, eSkillParamType.Damage) / 100f * playerControl.cast.force;
							tempUserAttack.multiShotImpactDamageType = eDamageType.ice;
							tempUserAttack.multiShotImpactSpeed = 15f;
						}
						break;
					case ePlayerSkillType.blizzard :
						tempUserAttack.isCast = true;
						tempUserAttack.castGrenade = true;
						tempUserAttack.castGrenadeType = eGrenadeType.blizzard;
						tempUserAttack.castGrenadeExplosion = 1f;
						tempUserAttack.castGrenadeExplosionStunChance = GetSkillParameterValue(skill, eSkillParamType.Special1) / 100f;
						tempUserAttack.castGrenadeRange = GetSkillParameterValue(skill, eSkillParamType.Range);
						tempUserAttack.posType = eAttackEffectPosType.onTargetPos;
						tempUserAttack.castGrenadeDamage = GetSkillParameterValue(skill, eSkillParamType.Damage) / 100f * playerControl.cast.force;
						tempUserAttack.castGrenadeDuration = GetSkillParameterValue(skill, eSkillParamType.Duration);
						break;
				}

				// A cooldown of zero or less falls back to the player's cast speed for cast
				// attacks, or to the weapon's attack speed for its mode. Otherwise the skill
				// cooldown is scaled by the tree multiplier.
				if(skill.cooldown <= 0f){
					if(tempUserAttack.isCast){
						skillButton[skillID].cooldownMax = playerControl.cast.speed;
					}else{
						skillButton[skillID].cooldownMax = playerControl.attack[(int)tempUserAttack.attackMode].speed;
					}
				}else{
					skillButton[skillID].cooldownMax = skill.cooldown * skillControl.cooldownMulti;
				}
				tempUserAttack.attackClip = skill.attackClip;
				// Passes the button slot along with the attack.
				tempUserAttack.skillButtonIndex = skillID;
				playerControl.AddUserAttack (tempUserAttack);
				
			}
		}
		// Starts the cooldown that Update counts up to cooldownMax. After that the button turns
		// ready again.
		skillButton[skillID].cooldownON = true;
	}
	
	/// <summary>
	/// Finds a parameter's value for the skill's effective level, which is its level plus the item
	/// bonus plus the skill tree bonus. For example, level 2, item bonus 1 and tree bonus 1 read
	/// value[4]. The first matching entry wins.
	/// </summary>
	public float GetSkillParameterValue(SkillClass skill, eSkillParamType param, eCompType playerComponent = eCompType.attackMelee, eEnemyMod enemyComponent = eEnemyMod.agroRange){
		int skillAdd = skillControl.GetItemSkillBonus(skill);
		for(int i = 0; i < skill.param.Count; i++){
			// For AttackEffect or TileEffect skills, or for any of the generic parameter types, an
			// entry matches on its type alone. In that case the component arguments are ignored.
			if(skill.effect == eSkillEffect.AttackEffect || skill.effect == eSkillEffect.TileEffect || skill.param[i].paramType == eSkillParamType.Duration || skill.param[i].paramType == eSkillParamType.Damage || skill.param[i].paramType == eSkillParamType.Range || skill.param[i].paramType == eSkillParamType.Special1 || skill.param[i].paramType == eSkillParamType.Special2 || skill.param[i].paramType == eSkillParamType.Special3 || skill.param[i].paramType == eSkillParamType.TargetCount){
				if(skill.param[i].paramType == param){
					return skill.param[i].value[skill.lvl+skillAdd+skillControl.allSkillsAdd[(int)skill.skillTree]];
				}
			}else{
				// For other skills, component entries match only when both the type and the
				// requested enemy or player component agree.
				if(skill.param[i].paramType == eSkillParamType.EnemyComponent){
					if(param == eSkillParamType.EnemyComponent){
						if(skill.param[i].enemyComponent == enemyComponent){
							return skill.param[i].value[skill.lvl+skillAdd+skillControl.allSkillsAdd[(int)skill.skillTree]];
						}
					}
				}else if(skill.param[i].paramType == eSkillParamType.PlayerComponent && param == eSkillParamType.PlayerComponent){
					if(skill.param[i].playerComponent == playerComponent){
						return skill.param[i].value[skill.lvl+skillAdd+skillControl.allSkillsAdd[(int)skill.skillTree]];
					}
				}
			}
		}
		
		// Defaults when no entry matches: Range falls back to the range of
		// playerControl.attack[1], TargetCount to 1, and everything else to 0.
		switch (param) {
			case eSkillParamType.PlayerComponent:
				return 0f;
			case eSkillParamType.EnemyComponent:
				return 0f;
			case eSkillParamType.Duration:
				return 0f;
			case eSkillParamType.Damage:
				return 0f;
			case eSkillParamType.Range:
				return playerControl.attack[1].range;
			case eSkillParamType.Special1:
				return 0f;
			case eSkillParamType.Special2:
				return 0f;
			case eSkillParamType.Special3:
				return 0f;
			case eSkillParamType.TargetCount:
				return 1f;
			default :
				return 0f;
		}
	}
	
	
	/// <summary>
	/// Starts a ready skill: its animation, if it has one, then its start sound, then either the
	/// wind-up or the skill itself.
	/// </summary>
	public void pushSkill(int skillID)
	{
		if(skillButton[skillID].ready){
			if(skillButton[skillID].skill.hasAnim){
				SkillClass tempSkill = skillButton[skillID].skill;
				eAttackMode tempAtkMode = tempSkill.attackMode;
				// An auto attack mode takes whichever mode the AI is currently using.
				if(tempAtkMode == eAttackMode.auto){
					tempAtkMode = playerControl.AI.attackMode;
				}
				Vector3 tempEnemyPos = Vector3.zero;
				if(playerControl.AI.targetEnemy != null){
					tempEnemyPos = playerControl.AI.targetEnemy.transform.position;
				}
				playerControl.InitSkill(tempSkill.skillClip, 1f, tempAtkMode, tempEnemyPos);
			}
			// AttackEffect skills are skipped here because their start sound travels inside the
			// UserAttack built in SkillExecute.
			if(skillButton[skillID].skill.soundClip[0] != null && skillButton[skillID].skill.effect != eSkillEffect.AttackEffect){
				playerControl.soundClip[9].clip[0] = skillButton[skillID].skill.soundClip[0];
				playerControl.SfxPlay(ePlayerSoundType.skill, false);
			}
			
			// ready is cleared before executing, so a repeated press during the wind-up or right
			// after it fails the ready check.
			skillButton[skillID].ready = false;
			// With a wind-up, the skill is run later by Update once induction reaches
			// inductionMax.
			if(skillButton[skillID].inductionMax > 0){
				skillButton[skillID].inductionON = true;
			}else{
				SkillExecute(skillID);
			}
		}
	}
	
	/// <summary>
	/// Puts a skill on a button. A skill seen before has its saved timers, ready flag and fx offset
	/// restored, with cooldownMax recomputed from the current multiplier.
	/// </summary>
	public void AssignSkill(SkillClass skill, int buttonIndex)
	{
		for (int i = 0; i < usedSkills.Count; i++) {
			if (usedSkills [i].skill == skill) {
				skillButton[buttonIndex].skill = skill;
				skillButton[buttonIndex].buttonGO.gameObject.SetActive(true);
				skillButton[buttonIndex].cooldownMax = usedSkills [i].skill.cooldown * skillControl.cooldownMulti;
				skillButton[buttonIndex].cooldown = usedSkills [i].cooldown;
				skillButton[buttonIndex].cooldownON = usedSkills [i].cooldownON;
				skillButton[buttonIndex].inductionMax = usedSkills [i].inductionMax ;
				skillButton[buttonIndex].induction = usedSkills [i].induction;
				skillButton[buttonIndex].inductionON = usedSkills [i].inductionON;
				skillButton[buttonIndex].active = true;
				skillButton[buttonIndex].ready = usedSkills [i].ready;
				skillButton[buttonIndex].icon = skill.iconButton;
				skillButton[buttonIndex].iconObject.GetComponent<Renderer>().material.mainTexture = skillButton[buttonIndex].icon;
				skillButton[buttonIndex].fxMaterial.mainTextureOffset = usedSkills [i].uvOffset;
				return;
			}
		}
		// A skill never assigned before starts with a full cooldown running from 0 and is not
		// ready, so it can't fire until that cooldown ends. It is then recorded in usedSkills.
		skillButton[buttonIndex].skill = skill;
		skillButton[buttonIndex].buttonGO.gameObject.SetActive(true);
		skillButton[buttonIndex].cooldownMax = skill.cooldown * skillControl.cooldownMulti;
		skillButton[buttonIndex].cooldown = 0f;
		skillButton[buttonIndex].cooldownON = true;
		skillButton[buttonIndex].inductionMax = skill.induction;
		skillButton[buttonIndex].induction = 0f;
		skillButton[buttonIndex].inductionON = false;
		skillButton[buttonIndex].active = true;
		skillButton[buttonIndex].ready = false;
		skillButton[buttonIndex].icon = skill.iconButton;
		skillButton[buttonIndex].iconObject.GetComponent<Renderer>().material.mainTexture = skillButton[buttonIndex].icon;
		skillButton[buttonIndex].fxMaterial.mainTextureOffset = new Vector2(0f, 0.5f);
		skillButton[buttonIndex].uvOffset = new Vector2(0f, 0.5f);
		usedSkills.Add (skillButton[buttonIndex]);
	}
	/// <summary>
	/// Copies the timers, ready flag and fx offset of each active button into the usedSkills entry
	/// for the same skill. Only the first matching entry per button is updated.
	/// </summary>
	public void UpdateUsedSkills()
	{
		for(int i = 0; i < 5; i ++){
			if(skillButton[i].active){
				for (int j = 0; j < usedSkills.Count; j++) {
					if(usedSkills[j].skill == skillButton[i].skill){
						// The slot gets a new SkillButton that carries only timer state and no
						// GameObject fields; AssignSkill reads only those state fields back.
						usedSkills[j] = new SkillButton();
						usedSkills[j].skill = skillButton[i].skill;
						usedSkills[j].cooldownMax = skillButton[i].skill.cooldown * skillControl.cooldownMulti;
						usedSkills[j].cooldown = skillButton[i].cooldown;
						usedSkills[j].cooldownON = skillButton[i].cooldownON;
						usedSkills[j].inductionMax = skillButton[i].inductionMax;
						usedSkills[j].induction = skillButton[i].induction;
						usedSkills[j].inductionON = skillButton[i].inductionON;
						usedSkills[j].ready = skillButton[i].ready;
						usedSkills[j].uvOffset = skillButton[i].fxMaterial.mainTextureOffset;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Hides the button and marks it inactive so Update skips it. Its timer values stay on the
	/// button until the next AssignSkill.
	/// </summary>
	public void disableSkill(int skillID){
		skillButton[skillID].buttonGO.gameObject.SetActive( false );
		skillButton[skillID].active = false;
	}
	/// <summary>
	/// One state to force on enemies and its value, gathered from forceEnemyState parameters in
	/// SkillExecute.
	/// </summary>
	private struct StructForceState {
		public eEnemyState state;
		public float value;
	}
}
