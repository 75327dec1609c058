/*
 * Builds the player's runtime state in Initialize and declares the nested structs that hold that
 * state. Initialize looks up scene services once into remote and finds named scene objects. It
 * then creates audio sources, power-up symbol slots, component slots and three attack slots, and
 * seeds movement, level, points, AI and life from the init data. It reads the dungeon's active
 * tile map at the player's position, so that map and its sectors must already exist. Weapon sounds
 * pass from an item into attEquip through updateItemSound, then into the active soundClip entries
 * through updateAttackSound; the other helpers search component lists and sort enemy lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Player_Control : MonoBehaviour {

	/// <summary>
	/// A startLvl above zero sets the level directly; zero or below falls back to init.lvl. The
	/// resulting level must lie between 1 and the length of init.experience, because the point
	/// totals and the starting experience are both derived from it.
	/// </summary>
	public void Initialize(int startLvl)
	{
        // store scripts in remote struct to reduce overhead
        remote.stats = InstanceFinder.Find<playerStats>();
		remote.gameControl = InstanceFinder.Find<Game_Control>();
		remote.missControl = InstanceFinder.Find<missileControl>();
		remote.dungeonControl = InstanceFinder.Find<Dungeon_Control>();
		remote.spawnControl = InstanceFinder.Find<Spawn_Control>();
        remote.triggerControl = InstanceFinder.Find<Trigger_Manager>();
		remote.questControl = InstanceFinder.Find<Quest_Manager>();
		remote.itemControl = InstanceFinder.Find<item_control>();
		remote.skillTreeControl = InstanceFinder.Find<GUI_Skilltree>();
        remote.inventoryControl = InstanceFinder.Find<GUI_Inventory>();
        remote.merchantControl = InstanceFinder.Find<GUI_merchant>();
		remote.lootControl = InstanceFinder.Find<floorLoot>();
        remote.targetControl = InstanceFinder.Find<GUI_target>();
        remote.inputControl = InstanceFinder.Find<Input_Control>();
        remote.minimapControl = InstanceFinder.Find<MinimapControl>();
		remote.skillButtonControl = InstanceFinder.Find<Skillbutton_Control>();
        remote.shopControl = InstanceFinder.Find<GUI_shop>();
        remote.grenadeControl = InstanceFinder.Find<Grenade_Control>();
        remote.eventControl = InstanceFinder.Find<EventControl>();
        reactions = new List<Reaction>[2];
        reactions[0] = new List<Reaction>();
        reactions[1] = new List<Reaction>();

        // set up animator and controller
        animator = GetComponent<Animator>();
		// Resources.Load returns null when nothing exists at that path, which would leave the
		// Animator fetched above without a controller.
		RuntimeAnimatorController playerController = (RuntimeAnimatorController)Resources.Load("controller/hero_Controler", typeof(RuntimeAnimatorController));
		animator.runtimeAnimatorController = playerController;

        // init other stuff        
        meshWildBlow.SetActive(false);
	    // GameObject.Find matches by name among active objects only, so each named object here
	    // must be active in the scene or the chained GetComponent call throws.
	    lifeMat=GameObject.Find("lifeBarFX").GetComponent<Renderer>().material;
        xpBarMaterial = GameObject.Find("xpBar_fx").GetComponent<Renderer>().material;
		flaskFxMaterial = GameObject.Find("flask_fx").GetComponent<Renderer>().material;
		goFlaskFx = GameObject.Find("flask_fx");
		goFlaskBg = GameObject.Find("flask_bg");
        // The potion bar starts with a maximum of 1 and is drawn once through updatePotionBar
        // after both values are set.
        potion.lifeMax = 1f;
        potion.autoRefill = init.autoRefillPotion;
		updatePotionBar();
        deathScreen = GameObject.Find("deathScreen").GetComponent<Renderer>();
		powerUpAudioSource = gameObject.AddComponent<AudioSource>();
		remote.gameControl.SetupAudioSource(powerUpAudioSource, eAudioMixerType.Action, false, false);
        powerUpAudioSource.loop = false;
		powerUp = new PowerUpClass();
		powerUp.components = new List<PowerUpClass.structComponent>();
		// Gathered now but matched to slots only after powerUp.model is sized below.
		// GetComponentsInChildren also returns the powerUpSymbols transform itself and, by
		// default, skips inactive children.
		Transform[] powerUpTransforms = transform.Find("powerUpSymbols").GetComponentsInChildren<Transform>();
        forceShield = new ForceShield();
        forceShield.bubble = transform.Find("bubble").gameObject;
        forceShield.bubble.SetActive(false);
        forceShield.matFX = GameObject.Find("forceShieldFX").GetComponent<Renderer>().material;
        // The shield starts empty with a capacity of 10. UpdateForceShield is called only after
        // all shield fields, including its audio source and clips, are set.
        forceShield.life = 0;
        forceShield.lifeMax = 10f;
        forceShield.audioSource = gameObject.AddComponent<AudioSource>();
        remote.gameControl.SetupAudioSource(forceShield.audioSource, eAudioMixerType.Action, false, false);
        forceShield.audioSource.loop = false;
        forceShield.startClip = forceShieldStartClip;
        forceShield.endClip = forceShieldEndClip;
        UpdateForceShield();

        // create powerUp-symbols array
        powerUp.model = new GameObject[ePowerUpNames.Length];
		foreach (Transform tr in powerUpTransforms)
		{
			// Each child is matched by name against the ePowerUp names, and the slot index is that
			// name's position in the list. Children with other names, including the parent, are
			// ignored, and a power-up with no matching child keeps a null slot. Matched symbols
			// start hidden.
			int index = System.Array.IndexOf(ePowerUpNames, tr.name);
			if (index != -1)
			{
				powerUp.model[index] = tr.gameObject;
				powerUp.model[index].SetActive(false);
			}
		}

		// create component array
		component = new ComponentClass[eCompTypeNames.Length];
		// One ComponentClass per eCompType, and slot i takes enum value i. setComp and getComp
		// still search by type rather than by index.
		for (int i = 0; i < eCompTypeNames.Length; i++)
		{
			component[i] = new ComponentClass();
			component[i].type = (eCompType)i;
		}

        // setup sound effects
        soundPlayer = new SoundPlayer[ePlayerSpeakerTypeNames.Length];
        // SoundPlayer is a struct, so each array element is written in place through its index.
        // Each speaker type gets its own AudioSource on the player, and only the loop speaker
        // repeats.
        for (int a=0;a< ePlayerSpeakerTypeNames.Length; a++)
        {
            soundPlayer[a].speakerType = (ePlayerSpeakerType)a;
            soundPlayer[a].speaker = gameObject.AddComponent<AudioSource>();
			remote.gameControl.SetupAudioSource(soundPlayer[a].speaker,eAudioMixerType.Action, false, false);
            if (soundPlayer[a].speakerType == ePlayerSpeakerType.loop)
            {
                soundPlayer[a].speaker.loop = true;
            }
        }
		soundClip = new SoundClip[ePlayerSoundTypeNames.Length];
		// Clips come from init.soundClip at the same index, so that array needs at least one entry
		// per ePlayerSoundType, each with a non-null clip array. An empty clip list becomes a
		// one-element array whose entry is null, so every sound type ends with at least one slot.
		for (int a=0;a< ePlayerSoundTypeNames.Length; a++)
		{
			soundClip[a].soundType = ((ePlayerSoundType)a);
			soundClip[a].speakerType = init.soundClip[a].speakerType;
			soundClip[a].clip = init.soundClip[a].clip;
            if (soundClip[a].clip.Length == 0)
            {
                soundClip[a].clip = new AudioClip[1];
            }
        }
        
        // setup movement
        movement.path = new List<Vector2Int>();
        movement.AStarDepth = init.AStarDepth;
        // The tile under the world position selects the starting sector. sectorLast starts equal
        // to sectorNow, and the player is parented under that sector's LOGIC object.
        movement.tile = Dungeon_Control.Pos2Tile(transform.position);
        movement.sectorNow = remote.dungeonControl.activeTileMap[movement.tile.x, movement.tile.y].sector;
        movement.sectorLast = movement.sectorNow;
        transform.parent = remote.dungeonControl.activeSectors[movement.sectorNow].LOGIC.transform;
		movement.speed = init.walkSpeed;

        // setup projectile lists
        userAttackList = new List<UserAttack>();

        // setup DoT structure
        DoT = new List<DoTClass>();

        // setup auto-targeting weights
        targetWeightDirection = init.targetWeightDirection;
        targetWeightDistance = init.targetWeightDistance;
        AdjustAutoTargeting(eTargetingWeight.min,eTargetingWeight.min);

        // setup attack modes        
        attEquip = new AttackComponent[3];
        attack = new AttackComponent[3];
        // Both arrays get three slots, indexed by eAttackMode value. Sound arrays start empty
        // rather than null, and only slot 0 then receives the unarmed sounds from init.
        for (int i=0;i< 3;i++)
        {
            attEquip[i] = new AttackComponent();
            attack[i] = new AttackComponent();
            attack[i].mode = (eAttackMode)  i;
			attEquip[i].sfxBlock =   new AudioClip[0];
			attEquip[i].sfxWeapon =  new AudioClip[0];
			attEquip[i].sfxImpact =  new AudioClip[0];
		}
		attEquip[0].sfxBlock = init.sfxUnarmedBlock;
		attEquip[0].sfxImpact = init.sfxUnarmedImpact;
		attEquip[0].sfxWeapon = init.sfxUnarmedWeapon;

		// setup cast mode
		cast = new CastComponent();
        cast.force = init.initialForce;
		cast.speed = init.initialCastSpeed;

        // setup player-lvl
        if (startLvl > 0)
        {
            lvl = startLvl;
        }
        else
        {
            lvl = init.lvl;
        }

        // Points are granted for the levels already gained. For example, with statPointPerLevel 5
        // and lvl 4, the player gets 5 × 3 = 15 stat points; a start at level 1 grants none.
        statPoints.avaliable = init.statPointPerLevel * (lvl-1);
		skillPointsAvaliable = init.skillPointPerLevel * (lvl-1);

        // setup wildblow
        wildblow = new strWildBlow();
        wildblow.damage = new List<DamageClass>();
        wildblow.target = new List<Enemy_Control>();

        // setup genaral battle-stuff
        AI.autoFightModeOn = true;
        AI.agroRange = init.agroRange;
        AI.meleeRange = init.attackRangeFist;
        AI.attackRange = AI.meleeRange;
        AI.attackStarted = false;
        AI.splinterRange = init.splinterRange;
        attack[0].speed = init.attackSpeedFist;
        attack[0].range = AI.meleeRange;
        animator.SetFloat("attSpeed", attack[0].speed);
        animator.SetFloat("attackMode", 0);
        animator.SetFloat("attackClip", 0);
        animator.SetFloat("idleWalkFactor", 0);
        // Experience starts at the entry for the current level, at index lvl - 1; for example, lvl
        // 1 reads experience[0].
        exp = init.experience[lvl - 1];
        UpdateXPBar();
        UpdateStats();

		// full life
        life = lifeMax;
        lifeRegInterval = init.lifeRegInterval;

        // initial bar color
        lifebarColor = new Color(1, 0, 0, 1);
    }


    /// <summary>
    /// Enum names are cached once per type. Their Length gives the slot counts used in Initialize,
    /// and ePowerUpNames is also used to match symbol names.
    /// </summary>
    private static readonly string[] ePowerUpNames = Enum.GetNames(typeof(ePowerUp));
    private static readonly string[] eCompTypeNames = Enum.GetNames(typeof(eCompType));
    private static readonly string[] ePlayerSpeakerTypeNames = Enum.GetNames(typeof(ePlayerSpeakerType));
    private static readonly string[] ePlayerSoundTypeNames = Enum.GetNames(typeof(ePlayerSoundType));
    private static readonly string[] eDamageTypeNames = Enum.GetNames(typeof(eDamageType));


    // ############ enums and structs ###################

    public struct strQueuedTarget
    {
        public eQueuedTargetType type;
        public Vector2Int pos;
        public TriggerClass trigger;
        public NPC npc;
    };

    /// <summary>
    /// Serializable so Unity can show and store it as a field. Initialize sets autoFightModeOn and
    /// the agro, melee, attack and splinter ranges, and clears attackStarted; the remaining fields
    /// keep their default values at that point.
    /// </summary>
    [System.Serializable]
    public struct AIComponent
    {
        public ePlayerState state;
        public eAttackMode attackMode;
        public Enemy_Control targetEnemy;
        public UnityEngine.Vector3 targetEnemyLastPos;
        public Enemy_Control nextTargetEnemy;
        public bool haveNextTargetEnemy;
        public bool attackStarted;
        public bool waitForSound;
        public bool attackEnding;
        public bool autoFight;
        public bool autoFightModeOn;
        public float autofightStyle;
        public float attackRange;
        public float meleeRange;
        public float agroRange;
        public bool sleep;
        public bool dead;
        public bool spawnAfterDeath;
    	public TriggerClass targetTrigger;
        public NPC targetNPC;
    	public Vector2Int portalPos;
        public float splinterCount;
        public float splinterDamage;
        public float splinterRange;
        public float pierceChance;

        public bool hasShield;

        public bool hasQueuedTarget;

        public float skillDuration;
        public float skillStartTime;
        public Vector3 skillLookAtPos;
        public bool skillCalledWithoutTarget;

        public bool currentAttackIsAutoAttack;
        public int currentAttackButtonID;

        public bool autoHealActive;
        public float autoHealPercent;

        public bool autoOpenChests;
        public bool autoOpenShrines;
    }

    /// <summary>
    /// Initialize creates path empty, starts sectorNow and sectorLast equal at the starting sector,
    /// and takes speed from init.walkSpeed.
    /// </summary>
    [System.Serializable]
    public struct Movement
    {
        public List<Vector2Int> path;
        public Vector2 step;
        public Vector2Int tile;
        public int AStarDepth;
        public int sectorNow; // sector of player center
        public int sectorLast; // sector of player center last frame
        public Vector2Int minimapTileLast;
		public float speed;
        public Vector2Int oldAttackerTile;
        public TriggerClass lastStepOnTrigger;
    };

    /// <summary>
    /// Used for both attack and attEquip, three of each. The attEquip entries carry the weapon
    /// sound arrays that updateItemSound fills and updateAttackSound passes on.
    /// </summary>
    [System.Serializable]
    public struct AttackComponent
    {
        public eAttackMode mode;
        public float damMin;
        public float damMax;
        public float strDamBonus;
        public float dexDamBonus;
        public float rating;
        public float range;
        public float speed;
        public float startTime;
        public float lifeLeech;
        public float knockBack;
        public float stunChance;
        public float damFire;
        public float damFireMax;
        public float damIce;
        public float damIceMax;
        public float damPoison;
        public float damLightning;
        public float damLightningMax;
        public float damMagic;
        public float chanceBleeding;
        public bool twoHand;
        public eWeaponType weaponType;
        public bool weapon;
        public float critChance;
        public float critDamage;
        public float splinterChance;
        public AudioClip[] sfxWeapon;
        public AudioClip[] sfxImpact;
		public AudioClip[] sfxBlock;
    }

    [System.Serializable]
    public struct DefenseComponent
    {
        public float rating;
        public float blockChance;
        public float blockDelay;
        public float blockLastTime;
        public float hitRecoveryDuration;
        public float hitRecoveryDelay;
        public float hitRecoveryLastTime;
        public float hitRecoveryStartTime;
        public float damReflectTotal;
        public float damReflectMelee;
        public float damReflectRanged;
        public float damDecTotal;
        public float damDecMelee;
        public float damDecRanged;
        public float attackRateDecTotal;
        public float attackRateDecMelee;
        public float attackRateDecRanged;
        public float targetDefenseDecTotal;
        public float targetDefenseDecMelee;
        public float targetDefenseDecRanged;
    }
    
    /// <summary>
    /// Initialize seeds force and speed from init; the remaining fields start at zero.
    /// </summary>
    [System.Serializable]
    public struct CastComponent
    {
        public bool equiped;
        public float force;
        public float attackRating;
        public float psiForceBonus;
        public float speed;
        public float startTime;
        public float knockBack;
        public float stunChance;
        public float critChance;
        public float critDamage;
    }

    /// <summary>
    /// Not serializable. Initialize gives it empty damage and target lists.
    /// </summary>
    public struct strWildBlow
    {
        public bool init;
        public bool active;
        public float startTime;
        public float duration;
        public float lastAttack;
        public float damMultiplier;
        public List<DamageClass> damage;
        public List<Enemy_Control> target;
        public float knockBackChance;
        public float stunChance;
    }

    /// <summary>
    /// Initialize sets lifeMax to 1 and takes autoRefill from init.
    /// </summary>
    [System.Serializable]
    public struct Potion
    {
        public bool equiped;
        public float life;
        public float lifeMax;
        public float lifeReg;       // gain'd be applied on player component
        public float pullSize;
        public float autoRefill;
    }

    /// <summary>
    /// avaliable starts at the points earned for each level above 1.
    /// </summary>
    [System.Serializable]
    public struct Stats
    {
        public int avaliable;
        public int str;
        public int dex;
        public int vit;
        public int spi;
    }

    [System.Serializable]
    public struct structComponentOverTime
    {
        public eCompType type;
        public float value;
        public float startTime;
        public float duration;    // seconds
    }

    /// <summary>
    /// life starts at 0 of a lifeMax of 10. The shield has its own non-looping audio source with
    /// start and end clips.
    /// </summary>
    [System.Serializable]
    public struct ForceShield
    {
        public GameObject bubble;
        public float lifeMax;
        public float life;
        public Material matFX;
        public float absorbFire;
        public float absorbLightning;
        public float absorbIce;
        public float absorbPoison;
        public float absorbMagic;
        public float reflect;
        public AudioClip startClip;
        public AudioClip endClip;
        public AudioSource audioSource;
    }

    [System.Serializable]
    public struct Reaction
    {
        public ePowerUp powerup;
        public int chance;
        public int value;
    }
    /// <summary>
    /// Each field is filled once by Initialize from InstanceFinder.
    /// </summary>
    private struct RemoteScript
	{
		public playerStats stats;
		public Game_Control gameControl;
		public missileControl missControl;
		public Dungeon_Control dungeonControl;
		public Spawn_Control spawnControl;
        public Trigger_Manager triggerControl;
		public Quest_Manager questControl;
		public item_control itemControl;
		public GUI_Skilltree skillTreeControl;
        public GUI_Inventory inventoryControl;
        public GUI_merchant merchantControl;
		public floorLoot lootControl;
        public GUI_target targetControl;
        public Input_Control inputControl;
        public MinimapControl minimapControl;
		public Skillbutton_Control skillButtonControl;
        public GUI_shop shopControl;
        public Grenade_Control grenadeControl;
        public EventControl eventControl;
    }
    private struct SoundPlayer
	{
		public ePlayerSpeakerType speakerType;
		public AudioSource speaker;
	}
	/// <summary>
	/// After Initialize, each clip array has at least one slot. updateAttackSound later swaps in
	/// the block, weapon and impact arrays of the chosen attack slot.
	/// </summary>
	[System.Serializable]
	public struct SoundClip
	{
		public ePlayerSoundType soundType;
		public ePlayerSpeakerType speakerType;
		public AudioClip[] clip;
	}


    // #################### Setups ########################

    // function to update settings on selecting a weapon
    private void updateItemSound(ItemClass newItem, int attMode)
    {
        // The arrays are assigned by reference, so attEquip shares the item's arrays. attMode must
        // be 0, 1 or 2.
        attEquip[attMode].sfxBlock = newItem.sfxBlock;
        attEquip[attMode].sfxWeapon = newItem.sfxAttack;
        attEquip[attMode].sfxImpact = newItem.sfxImpact;
    }

    private void updateAttackSound(int attMode)
    {
        // Points the active block, weapon and impact clips at the arrays stored for attMode,
        // sharing them rather than copying. A slot that never received weapon sounds still holds
        // the empty arrays from Initialize, so these clip arrays can become empty.
        soundClip[(int)ePlayerSoundType.block].clip = attEquip[attMode].sfxBlock;
        soundClip[(int)ePlayerSoundType.attackWeapon].clip = attEquip[attMode].sfxWeapon;
        soundClip[(int)ePlayerSoundType.attackImpact].clip = attEquip[attMode].sfxImpact;
    } 


    // ################# System functions ######################
    
    // component setter and getter
    public void setComp(ComponentClass[] comp, eCompType type, int value,int value2)
	{
        // Linear search: the first component of that type receives both values, and the method
        // returns at once. Later duplicates are left untouched, and a missing type only logs and
        // changes nothing.
        for (int i=0; i<comp.Length;i++)
        {
            if (comp[i].type == type)
            {
                comp[i].value = value;
                comp[i].value2 = value2;
                return;
            }
        }
        Debug.Log("setComp():cannot find Component(" + type.ToString() + ")");
		return;
    }
    public Vector2 getComp(ComponentClass[] comp, eCompType type)
	{
        // Returns value and value2 of the first matching component as x and y. A missing type logs
        // and yields (0, 0), which looks the same as a stored pair of zeros.
        for (int i=0; i<comp.Length;i++)
        {
            if (comp[i].type == type)
            {
                return new Vector2(comp[i].value, comp[i].value2);
            }
        }
        Debug.Log("getComp():cannot find Component(" + type.ToString() + ")");
		return Vector2.zero;
    }
    public Vector2 getItemComp(List<ItemComponent> comp, eItemCompType type)
	{
        // Unlike getComp, a miss changes the caller's list: a new ItemComponent with this type is
        // appended, so the next lookup finds it, and (0, 0) is returned.
        for (int i=0; i<comp.Count;i++)
        {
            if (comp[i].type == type)
            {
                return new Vector2(comp[i].value, comp[i].value2);
            }
        }
		ItemComponent newComp = new ItemComponent();
		newComp.type = type;
		comp.Add(newComp);
        Debug.Log("getComp():cannot find ItemComponent(" + type.ToString() + ") .. added with value 0");
        return Vector2.zero;
    }

    // #################### sorter ##########################
    public void sortAiDistance(List<Enemy_Control> aiList)
    {
        // Sorts the caller's list in place with Enemy_Control's comparison. List.Sort is not
        // stable, so enemies that compare equal may swap order; the two sorters below behave the
        // same way with other comparisons.
        Comparison<Enemy_Control> comparison = new Comparison<Enemy_Control>(Enemy_Control.CompareAIDistHP);
        aiList.Sort(comparison);
    }

    public void sortAiLowLife(List<Enemy_Control> aiList)
    {
        Comparison<Enemy_Control> comparison = new Comparison<Enemy_Control>(Enemy_Control.CompareAILife);
        aiList.Sort(comparison);
    }

    public void sortAiWeight(List<Enemy_Control> aiList)
    {
        Comparison<Enemy_Control> comparison = new Comparison<Enemy_Control>(Enemy_Control.CompareWeight);
        aiList.Sort(comparison);
    }

}
