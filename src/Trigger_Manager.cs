/*
 * Runs the interactive objects of a dungeon: shrines, chests, breakables, plain triggers, stashes,
 * merchants and level exits. ExecTrigger is the entry point when a trigger fires. It picks the
 * behaviour by trigger type, calls SwitchTriggerComponent to change the visuals and colliders of
 * the trigger's children, runs shrine effects through ExecShrine, rolls loot through DropLoot and
 * sends events to the quest manager. SwitchTriggerComponent also handles outlines, markers,
 * open/close animations and shrine cooldowns, and records opened and timed triggers in two lists.
 * Update walks those lists each frame to close opened triggers and to reset shrine cooldowns.
 */
using System.Collections.Generic;
using UnityEngine;

public class Trigger_Manager : MonoBehaviour
{
    /// <summary>
    /// Holds the localized shrine messages. It is built in Start, so ExecShrine relies on Start
    /// having run first.
    /// </summary>
    Key keyword;
    Spawn_Control spawnControl;
    Game_Control gameControl;
    item_control itemControl;
    floorLoot lootControl;
    Quest_Manager questManager;

    /// <summary>
    /// The one trigger whose outline is currently shown. showOutline sets it; hideOutline hides
    /// that trigger's outline children and clears it, whatever trigger argument is passed then.
    /// </summary>
    public TriggerClass outlineTrigger;

    /// <summary>
    /// Triggers opened by the open function, each waiting in Update to be closed again. The check
    /// on trigger.open in SwitchTriggerComponent keeps a trigger from being added twice.
    /// </summary>
    List<TriggerClass> openedTriggers;
    /// <summary>
    /// Shrines put on cooldown by setTimer. The activated flag keeps a shrine from being added
    /// twice, and Update removes each one when its interval runs out.
    /// </summary>
    List<TriggerClass> timedTrigger;

    private AudioSource thisAudio;
    private Player_Control playerControl;
    private GUI_Inventory inventoryControl;
    private GUI_merchant merchantControl;
    private Dungeon_Control dungeonControl;
    /// <summary>
    /// Reused by ExecTrigger for each quest event it sends. A fresh EventClass is made before every
    /// send, so the field only carries the current event.
    /// </summary>
    private EventClass newEvent;

    /// <summary>
    /// Each string is looked up once, when a Key instance is constructed, so the translation in
    /// effect at that moment is the one shown later.
    /// </summary>
    class Key
    {
        public string shrineText_Heal = Localization.Translate("shrine.text.heal");
        /// <summary>
        /// A format string; ExecShrine fills placeholder zero with the amount of gold taken.
        /// </summary>
        public string shrineText_HealCost = Localization.Translate("shrine.text.healCost");
        public string shrineText_Attack = Localization.Translate("shrine.text.attack");
        public string shrineText_Defend = Localization.Translate("shrine.text.defend");
        public string shrineText_Repair = Localization.Translate("shrine.text.repair");
        public string shrineText_Identify = Localization.Translate("shrine.text.identify");
        public string shrineText_Mastery = Localization.Translate("shrine.text.mastery");
        public string shrineText_forceShield = Localization.Translate("shrine.text.forceShield");
        public string shrineText_monsterHard = Localization.Translate("shrine.text.monsterHard");
        public string shrineText_monster = Localization.Translate("shrine.text.monster");
        public string shrineText_resistance = Localization.Translate("shrine.text.resistance");
        public string shrineText_walkspeed = Localization.Translate("shrine.text.walkspeed");
    }


    /// <summary>
    /// The count of names sizes the per-component lists in SwitchTriggerComponent. Those lists are
    /// indexed by casting eTriggerComponent values, so every value used there must be below this
    /// count.
    /// </summary>
    private static readonly string[] eTriggerComponentNames = System.Enum.GetNames(typeof(eTriggerComponent));

    /// <summary>
    /// Caches the scene controllers and adds a dedicated AudioSource for trigger and shrine sounds.
    /// playerControl is not fetched here; each public entry point looks it up again.
    /// </summary>
    void Start()
    {
        keyword = new Key();
        questManager = InstanceFinder.Find<Quest_Manager>();
        dungeonControl = InstanceFinder.Find<Dungeon_Control>();
        spawnControl = InstanceFinder.Find<Spawn_Control>();
        gameControl = InstanceFinder.Find<Game_Control>();
        itemControl = InstanceFinder.Find<item_control>();
        lootControl = InstanceFinder.Find<floorLoot>();
        inventoryControl = InstanceFinder.Find<GUI_Inventory>();
        // The new source is routed through the game mixer group, so gameControl must already be
        // found before the next line runs.
        thisAudio = gameObject.AddComponent<AudioSource>();
        thisAudio.outputAudioMixerGroup = gameControl.mixerGame;
        merchantControl = InstanceFinder.Find<GUI_merchant>();
        // Both lists must exist before Update runs, since Update reads their counts every frame.
        openedTriggers = new List<TriggerClass>();
        timedTrigger = new List<TriggerClass>();
    }

    /// <summary>
    /// Polls both pending lists each frame. The loops run backwards so that RemoveAt does not shift
    /// the next unvisited entry into an index that has already been passed.
    /// </summary>
    void Update()
    {
        if (openedTriggers.Count > 0)
        {
            for (int i = openedTriggers.Count - 1; i >= 0; i--)
            {
                // An opened trigger closes only after more than five seconds have passed since it
                // opened and only if the player's last stepped-on trigger is a different one, so
                // standing on it keeps it open. playerControl is set at the top of
                // SwitchTriggerComponent, which always runs before anything enters this list.
                if (Time.time - openedTriggers[i].lastTimeTriggered > 5f)
                {
                    if (playerControl.movement.lastStepOnTrigger != openedTriggers[i])
                    {
                        SwitchTriggerComponent(eTriggerFunction.close, openedTriggers[i]);
                        openedTriggers.RemoveAt(i);
                    }
                }
            }
        }

        if (timedTrigger.Count > 0)
        {
            for (int i = timedTrigger.Count - 1; i >= 0; i--)
            {
                // Example: with a shrine interval of 30 and a shrine timed at 100, the shrine
                // resets on the first frame after time 130.
                if (Time.time - timedTrigger[i].lastTimeTriggered > gameControl.arenaControl.shrineInterval)
                {
                    SwitchTriggerComponent(eTriggerFunction.resetTimer, timedTrigger[i]);
                    timedTrigger.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Applies one visual or state change to a trigger and its direct children. The checks run in a
    /// fixed order, and most branches return at once: hideOutline first, then a null trigger ends
    /// the call, then inactive, the outline and marker toggles, setTimer/resetTimer and open/close.
    /// Only getTriggered and activatedState reach the child sorting at the end.
    /// </summary>
    public void SwitchTriggerComponent(eTriggerFunction triggerFunction, TriggerClass trigger = null)
    {
        playerControl = InstanceFinder.Find<Player_Control>();

        // hideOutline is the only function that works without a trigger argument, because it acts
        // on the stored outlineTrigger.
        if (triggerFunction == eTriggerFunction.hideOutline && outlineTrigger != null)
        {
            foreach (Transform child in outlineTrigger.transform)
            {
                if (child.tag == "triggerVis")
                {
                    child.gameObject.SetActive(false);
                }
                else if (child.tag == "triggerOpenCloseOutline")
                {
                    child.GetComponent<Renderer>().enabled = false;
                }
            }
            outlineTrigger = null;
            return;
        }

        // Every later branch needs a trigger, so a missing one ends the call here.
        if (trigger == null)
        {
            return;
        }

        if (trigger != null && triggerFunction == eTriggerFunction.inactive)
        {
            // Disabling the children on the TriggerCol layer turns off the trigger's collision
            // objects and leaves its visuals as they are.
            foreach (Transform child in trigger.transform)
            {
                if (child.gameObject.layer == LayerMask.NameToLayer("TriggerCol"))
                {
                    child.gameObject.SetActive(false);
                }
            }
            return;
        }
        else
        if (trigger != null && triggerFunction == eTriggerFunction.showOutline)
        {
            foreach (Transform child in trigger.transform)
            {
                if (child.tag == "triggerVis")
                {
                    child.gameObject.SetActive(true);
                }
                else if (child.tag == "triggerOpenCloseOutline")
                {
                    child.GetComponent<Renderer>().enabled = true;
                }
            }
            // Recorded so that a later hideOutline can undo this without being given the trigger.
            outlineTrigger = trigger;

            return;
        }
        else
        if (trigger != null && triggerFunction == eTriggerFunction.showMarker)
        {
            foreach (Transform child in trigger.transform)
            {
                if (child.tag == "triggerMarker")
                {
                    child.gameObject.SetActive(true);
                }
            }
            return;
        }
        else
        if (trigger != null && triggerFunction == eTriggerFunction.hideMarker)
        {
            foreach (Transform child in trigger.transform)
            {
                if (child.tag == "triggerMarker")
                {
                    child.gameObject.SetActive(false);
                }
            }
            return;
        }
        // Starts a shrine cooldown. The shrine is marked activated and timed, its particles and
        // sound replay, its symbol renderer is hidden and its triggerVis children are turned off.
        // A shrine that is already activated skips this branch.
        if (trigger != null && !trigger.activated && triggerFunction == eTriggerFunction.setTimer)
        {
            // This timestamp starts the cooldown clock that Update compares with the arena shrine
            // interval.
            trigger.lastTimeTriggered = Time.time;
            trigger.activated = true;
            timedTrigger.Add(trigger);

            foreach (Transform child in trigger.transform)
            {
                ParticleSystem particle = child.GetComponent<ParticleSystem>();
                if (particle != null)
                {
                    particle.Play();
                }

                // The symbol is found by child name on the trigger, so every shrine that uses
                // setTimer or resetTimer needs a child called shrine_symbol.
                trigger.transform.Find("shrine_symbol").GetComponent<Renderer>().enabled = false;

                if (child.tag == "triggerVis")
                {
                    child.gameObject.SetActive(false);
                }
                AudioSource aSource = child.GetComponent<AudioSource>();
                if (aSource != null)
                {
                    aSource.Play();
                }
            }
            return;
        }
        else if(trigger != null && triggerFunction == eTriggerFunction.resetTimer)
        {
            // Ends the cooldown. Clearing activated lets setTimer run again, particles and sound
            // replay and the symbol shows again. The triggerVis children are not turned back on
            // here.
            trigger.activated = false;
            foreach (Transform child in trigger.transform)
            {
                ParticleSystem particle = child.GetComponent<ParticleSystem>();
                if (particle != null)
                {
                    particle.Play();
                }

                trigger.transform.Find("shrine_symbol").GetComponent<Renderer>().enabled = true;

                AudioSource aSource = child.GetComponent<AudioSource>();
                if (aSource != null)
                {
                    aSource.Play();
                }
            }
            return;
        }

        // Opening is skipped for a trigger that is already open, so its open time is not refreshed
        // and it is not listed twice.
        if (trigger != null && !trigger.open && triggerFunction == eTriggerFunction.open)
        {
            trigger.open = true;
            trigger.lastTimeTriggered = Time.time;
            openedTriggers.Add(trigger);

            foreach (Transform child in trigger.transform)
            {
                if (child.tag == "triggerOpenClose" || child.tag == "triggerOpenCloseOutline")
                {
                    // soundOnly starts as the hint setting and is cleared when the child has an
                    // Animation, ParticleSystem or AudioSource. Only a child with none of these is
                    // switched on, and only when hints are on.
                    bool soundOnly = gameControl.gameSettings.showHints;
                    Animation children = child.GetComponent<Animation>();
                    if (children != null)
                    {
                        soundOnly = false;
                        foreach (AnimationState state in children)
                        {
                            // Forward speed undoes any reverse speed left on the states by an
                            // earlier close.
                            state.speed = 1;
                        }
                        children.Play(children.clip.name);
                    }

                    ParticleSystem particle = child.GetComponent<ParticleSystem>();
                    if (particle != null)
                    {
                        soundOnly = false;
                        particle.Play();
                    }
                    AudioSource aSource = child.GetComponent<AudioSource>();
                    if (aSource != null)
                    {
                        soundOnly = false;
                        aSource.Play();
                    }
                    if (soundOnly)
                    {
                        child.gameObject.SetActive(true);
                    }
                }
            }
            return;
        }

        else if (trigger != null && triggerFunction == eTriggerFunction.close)
        {
            // Reverses the open effects: animations play backwards, particles stop and the sound
            // plays again. A child with none of those components is hidden, but only when hints
            // are on.
            trigger.open = false;
            foreach (Transform child in trigger.transform)
            {
                if (child.tag == "triggerOpenClose" || child.tag == "triggerOpenCloseOutline")
                {
                    bool soundOnly = gameControl.gameSettings.showHints;
                    Animation children = child.GetComponent<Animation>();
                    if (children != null)
                    {
                        soundOnly = false;
                        foreach (AnimationState state in children)
                        {
                            // A negative speed with the time set to the clip length makes the clip
                            // run from its end back to its start.
                            state.speed = -1;
                            state.time = state.length;
                        }
                        children.Play(children.clip.name);
                    }

                    ParticleSystem particle = child.GetComponent<ParticleSystem>();
                    if (particle != null)
                    {
                        soundOnly =  false;
                        particle.Stop();
                    }
                    AudioSource aSource = child.GetComponent<AudioSource>();
                    if (aSource != null)
                    {
                        soundOnly = false;
                        aSource.Play();
                    }

                    if (soundOnly)
                    {
                        child.gameObject.SetActive(false);
                    }
                }
            }
            return;
        }

        // A repeated open, a repeated setTimer and any function with no branch above also fall
        // through to here. The switch below has cases only for getTriggered and activatedState, so
        // for any other function this sorting changes nothing.
        var children2 = new List<GameObject>[eTriggerComponentNames.Length];
        for (int i = 0; i < children2.Length; i++)
        {
            children2[i] = new List<GameObject>();
        }

        // Children are sorted by tag and, separately, by the TriggerCol layer, so one child can
        // land in two lists. Only direct children are examined.
        foreach (Transform child in trigger.transform)
        {
            switch(child.tag)
            {
                case "triggerVis":
                    children2[(int)eTriggerComponent.trigger].Add(child.gameObject);
                    break;
                case "triggerMarker":
                    children2[(int)eTriggerComponent.marker].Add(child.gameObject);
                    break;
                case "triggerAnim":
                    children2[(int)eTriggerComponent.anim].Add(child.gameObject);
                    break;
                case "triggerAnimEnd":
                    children2[(int)eTriggerComponent.animEnd].Add(child.gameObject);
                    break;
                case "triggerStartObject":
                    children2[(int)eTriggerComponent.startObject].Add(child.gameObject);
                    break;
                case "triggerEndObject":
                    children2[(int)eTriggerComponent.endObject].Add(child.gameObject);
                    break;
                case "removableCol":
                    children2[(int)eTriggerComponent.removableCol].Add(child.gameObject);
                    break;
                case "triggerOpenClose":
                    children2[(int)eTriggerComponent.openClose].Add(child.gameObject);
                    break;
            }

            if (child.gameObject.layer == LayerMask.NameToLayer("TriggerCol"))
            {
                children2[(int)eTriggerComponent.collider].Add(child.gameObject);
            }
        }


        switch (triggerFunction)
        {
            // getTriggered plays the triggered sequence. Open/close children run their effects,
            // removable colliders are cleared from the tile map and hidden, anim children start
            // and end objects appear. Start objects, markers and the trigger's triggerVis objects
            // are hidden.
            case eTriggerFunction.getTriggered:
                foreach (GameObject go in children2[(int)eTriggerComponent.openClose])
                {
                    // Same soundOnly rule as in open, except that here a child with no animation,
                    // particles or audio is hidden when hints are on.
                    bool soundOnly = gameControl.gameSettings.showHints;
                    Animation children1 = go.GetComponent<Animation>();
                    if (children1 != null)
                    {
                        soundOnly = false;
                        foreach (AnimationState state in children1)
                        {
                            state.speed = 1;
                        }
                        children1.Play(children1.clip.name);
                    }

                    ParticleSystem particle = go.GetComponent<ParticleSystem>();
                    if (particle != null)
                    {
                        soundOnly =  false;
                        particle.Play();
                    }
                    AudioSource aSource = go.GetComponent<AudioSource>();
                    if (aSource != null)
                    {
                        soundOnly = false;
                        aSource.Play();
                    }
                    if (soundOnly)
                    {
                        go.SetActive(false);
                    }
                }
                foreach (GameObject go in children2[(int)eTriggerComponent.removableCol])
                {
                    // The object's world position is converted to a tile, and that tile in the
                    // active map is set to empty before the object is hidden, so the map matches
                    // the scene.
                    Vector2Int tile = Dungeon_Control.Pos2Tile(go.transform.position);
                    dungeonControl.activeTileMap[tile.x, tile.y].type = eTileType.empty;
                    go.SetActive(false);
                }
                foreach (GameObject go in children2[(int)eTriggerComponent.anim])
                {
                    go.SetActive(true);
                    // An Animator takes precedence; a legacy Animation is played only when there
                    // is no Animator.
                    if (go.GetComponent<Animator>() != null)
                    {
                        go.GetComponent<Animator>().SetTrigger("open");
                    }
                    else if (go.GetComponent<Animation>() != null)
                    {
                        Animation anim = go.GetComponent<Animation>();
                        foreach (AnimationState state in anim)
                        {
                            state.speed = 1;
                        }
                        anim.Play(anim.clip.name);
                    }
                    if (go.GetComponent<ParticleSystem>() != null)
                    {
                        // Checking isPlaying avoids restarting a particle system that is already
                        // running.
                        if(!go.GetComponent<ParticleSystem>().isPlaying)
                        {
                            go.GetComponent<ParticleSystem>().Play();
                        }
                    }
                }
                foreach (GameObject go in children2[(int)eTriggerComponent.endObject])
                {
                    go.SetActive(true);
                    if (go.GetComponent<ParticleSystem>() != null)
                    {
                        if (!go.GetComponent<ParticleSystem>().isPlaying)
                        {
                            go.GetComponent<ParticleSystem>().Play();
                        }
                    }
                }
                foreach (GameObject go in children2[(int)eTriggerComponent.startObject])
                {
                    go.SetActive(false);
                }
                foreach (GameObject go in children2[(int)eTriggerComponent.marker])
                {
                    go.SetActive(false);
                }
                foreach (GameObject go in children2[(int)eTriggerComponent.collider])
                {
                    // Colliders stay on for checkpoints, entries, exits, arcade entries and exits,
                    // the D2 and D3 exits, hellgates and stashes, so these can be triggered again.
                    // Every other type loses its colliders once triggered.
                    if (trigger.type == eTriggerType.checkpoint || trigger.type == eTriggerType.entry || trigger.type == eTriggerType.exit || trigger.type == eTriggerType.arcadeEntry || trigger.type == eTriggerType.arcadeExit || trigger.type == eTriggerType.exitToD2 || trigger.type == eTriggerType.exitToD3 || trigger.type == eTriggerType.hellgate || trigger.type == eTriggerType.stash)
                    {
                        go.SetActive(true);
                    }
                    else
                    {
                        go.SetActive(false);
                    }
                }
                foreach (GameObject go in children2[(int)eTriggerComponent.trigger])
                {
                    go.SetActive(false);
                }
                break;
            // activatedState puts a trigger straight into its triggered look without playing open
            // effects or touching the tile map. For the reusable types, anim children stay visible
            // with their particles stopped; for other types they are hidden. animEnd and end
            // objects are shown, and start objects, markers and triggerVis objects are hidden.
            case eTriggerFunction.activatedState:
                trigger.activated = true;
                foreach (GameObject go in children2[(int)eTriggerComponent.removableCol])
                {
                    go.SetActive(false);
                }
                foreach (GameObject go in children2[(int)eTriggerComponent.anim])
                {
                    if (trigger.type == eTriggerType.checkpoint || trigger.type == eTriggerType.entry || trigger.type == eTriggerType.exit || trigger.type == eTriggerType.arcadeEntry || trigger.type == eTriggerType.arcadeExit || trigger.type == eTriggerType.exitToD2 || trigger.type == eTriggerType.exitToD3 || trigger.type == eTriggerType.hellgate || trigger.type == eTriggerType.stash)
                    {
                        go.SetActive(true);
                        if (go.GetComponent<ParticleSystem>() != null)
                        {
                            // The particles are stopped rather than played, so the anim child
                            // shows its end state without a running effect.
                            if (!go.GetComponent<ParticleSystem>().isStopped)
                            {
                                go.GetComponent<ParticleSystem>().Stop();
                            }
                        }
                    }
                    else
                    {
                        go.SetActive(false);
                    }
                }
                foreach (GameObject go in children2[(int)eTriggerComponent.animEnd])
                {
                    go.SetActive(true);
                }
                foreach (GameObject go in children2[(int)eTriggerComponent.endObject])
                {
                    go.SetActive(true);
                }
                foreach (GameObject go in children2[(int)eTriggerComponent.startObject])
                {
                    go.SetActive(false);
                }
                foreach (GameObject go in children2[(int)eTriggerComponent.marker])
                {
                    go.SetActive(false);
                }
                foreach (GameObject go in children2[(int)eTriggerComponent.collider])
                {
                    if (trigger.type == eTriggerType.checkpoint || trigger.type == eTriggerType.entry || trigger.type == eTriggerType.exit || trigger.type == eTriggerType.arcadeEntry || trigger.type == eTriggerType.arcadeExit || trigger.type == eTriggerType.exitToD2 || trigger.type == eTriggerType.exitToD3 || trigger.type == eTriggerType.hellgate || trigger.type == eTriggerType.stash)
                    {
                        go.SetActive(true);
                    }
                    else
                    {
                        go.SetActive(false);
                    }
                }
                foreach (GameObject go in children2[(int)eTriggerComponent.trigger])
                {
                    go.SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// Applies the effect of one shrine type at pos, then shows the message lines it collected.
    /// Most effects go through playerControl.StartPowerUp with a duration and a value array.
    /// Repair, identify and forceShield pass a duration of zero, and the monster shrine spawns
    /// enemies instead.
    /// </summary>
    void ExecShrine(eShrineType type, Vector3 pos)
    {
        playerControl = InstanceFinder.Find<Player_Control>();
        List<string> TXT = new List<string>();

        // Timed shrine effects get a duration of 60 outside the arena and 10 in arena mode.
        int publicTime = 60;
        if (gameControl.gameSettings.arcadeMode == eArcadeMode.arena)
        {
            publicTime = 10;
        }

        switch (type)
        {
            case eShrineType.heal:
                TXT.Add(keyword.shrineText_Heal);
                // Outside the arena, on Inferno with more than 1,000,000 gold, healing costs gold.
                // Example: with 2,000,000 gold, min is 40,000 and max is 44,000. The integer
                // Random.Range returns 40,000 to 43,999, and that amount is subtracted and
                // reported through the cost text.
                if (gameControl.gameSettings.arcadeMode != eArcadeMode.arena && gameControl.arcade.difficulty == eGameDifficulty.Inferno && inventoryControl.gold > 1000000)
                {
                    int min = (int)(0.02f * inventoryControl.gold);
                    int max = (int)(0.022f * inventoryControl.gold);
                    int amount = Random.Range(min, max);
                    inventoryControl.gold -= amount;
                    TXT.Add(string.Format(keyword.shrineText_HealCost, amount));
                }
                playerControl.StartPowerUp(ePowerUp.heal, publicTime, new float[] { 50f, 200f, 500f });
                break;
            case eShrineType.attack:
                TXT.Add(keyword.shrineText_Attack);
                playerControl.StartPowerUp(ePowerUp.attack, publicTime, new float[] { 30f, 30f, 100f, 100f, 300f });
                break;
            case eShrineType.defend:
                TXT.Add(keyword.shrineText_Defend);
                playerControl.StartPowerUp(ePowerUp.defend, publicTime, new float[] { 200f, 50f, 50f, 100f, 50f });
                break;
            case eShrineType.repair:
                TXT.Add(keyword.shrineText_Repair);
                playerControl.StartPowerUp(ePowerUp.repair, 0, new float[] { 100f });
                break;
            case eShrineType.identify:
                TXT.Add(keyword.shrineText_Identify);
                playerControl.StartPowerUp(ePowerUp.identify, 0, new float[] { 100f});
                break;
            case eShrineType.mastery:
                TXT.Add(keyword.shrineText_Mastery);
                playerControl.StartPowerUp(ePowerUp.stats, publicTime, new float[] { 30f, 30f, 30f, 30f }); 
                break;
            case eShrineType.forceShield:
                {
                    TXT.Add(keyword.shrineText_forceShield);
                    float forceShieldHP = 2500f;
                    float strength = 15f;
                    float dexterity = 15f;
                    float vitality = 15f;
                    float intelligence = 15f;
                    float armor = 15f;
                    float speed = 100f;
                    // Difficulties not listed keep the initial values, which equal Atrium's. Each
                    // step doubles the shield value (2500, 5000, 10000), adds five to each of the
                    // five stat values (15, 20, 25) and raises the last value (100, 200, 300).
                    switch (gameControl.arcade.difficulty)
                    {
                        case eGameDifficulty.Atrium:
                            forceShieldHP = 2500f;
                            strength = 15f;
                            dexterity = 15f;
                            vitality = 15f;
                            intelligence = 15f;
                            armor = 15f;
                            speed = 100f;
                            break;
                        case eGameDifficulty.Purgatory:
                            forceShieldHP = 5000f;
                            strength = 20f;
                            dexterity = 20f;
                            vitality = 20f;
                            intelligence = 20f;
                            armor = 20f;
                            speed = 200f;
                            break;
                        case eGameDifficulty.Inferno:
                            forceShieldHP = 10000f;
                            strength = 25f;
                            dexterity = 25f;
                            vitality = 25f;
                            intelligence = 25f;
                            armor = 25f;
                            speed = 300f;
                            break;
                    }
                    playerControl.StartPowerUp(ePowerUp.forceShield, 0, new float[] { forceShieldHP, strength, dexterity, vitality, intelligence, armor, speed });
                }
                break;
            case eShrineType.monster:
                gameControl.StartParticleFX(pos, eParticleFX.evilShrineFog, 0f);
                // The base level is the dungeon's spawn level plus five. From player level 50 up
                // it is replaced by the player's level plus five. Example: a level 52 player faces
                // level 57 enemies whatever the dungeon level.
                int lvl = gameControl.dungeon.spawnLvl + 5;
                if (playerControl.lvl >= 50)
                {
                    TXT.Add(keyword.shrineText_monsterHard);
                    lvl = playerControl.lvl + 5;
                    MonsterClass monClass = spawnControl.monClassStandard[Random.Range(0, spawnControl.monClassStandard.Length)];
                    eEnemyQualityType quality = eEnemyQualityType.normal;
                    // The bound is redrawn from 12, 13 or 14 on each pass, so this loop runs at
                    // least 12 and at most 14 times.
                    for(int i = 0; i < Random.Range(12, 15); i++)
                    {
                        monClass = spawnControl.monClassStandard[Random.Range(0, spawnControl.monClassStandard.Length)];
                        spawnControl.InitSpawnNewEnemy(pos, monClass, lvl, quality, 8, Random.Range(0.4f, 0.6f));
                    }
                    // The rare spawn uses the fixed entry at index 14, so monClassStandard needs
                    // at least 15 entries.
                    monClass = spawnControl.monClassStandard[14];
                    quality = eEnemyQualityType.rare;
                    spawnControl.InitSpawnNewEnemy(pos, monClass, lvl, quality, 8, Random.Range(0.6f, 0.8f));

                    //Minions
                    for (int i = 0; i < 8; i++)
                    {
                        // quality is still rare from the line above, so these eight spawns are
                        // rare as well.
                        monClass = spawnControl.monClassStandard[Random.Range(0, spawnControl.monClassStandard.Length)];
                        spawnControl.InitSpawnNewEnemy(pos, monClass, lvl, quality, 8, Random.Range(0.8f, 1.2f));
                    }
                    //Boss
                    quality = eEnemyQualityType.unique;
                    // The boss class is picked from the unique list, not the standard one.
                    monClass = spawnControl.monClassUnique[Random.Range(0, spawnControl.monClassUnique.Length)];
                    spawnControl.InitSpawnNewEnemy(pos, monClass, lvl, quality, 8, Random.Range(0.9f, 1.2f));
                }
                else
                {
                    TXT.Add(keyword.shrineText_monster);
                    MonsterClass monClass = spawnControl.monClassStandard[Random.Range(0, spawnControl.monClassStandard.Length)];
                    eEnemyQualityType quality = eEnemyQualityType.rare;
                    spawnControl.InitSpawnNewEnemy(pos, monClass, lvl, quality, 5, 1.3f);
                    quality = eEnemyQualityType.champion;
                    // Random.Range(4, 6) is redrawn on each pass, so four or five champions spawn
                    // alongside the single rare.
                    for (int i = 0; i < Random.Range(4, 6); i++)
                    {
                        monClass = spawnControl.monClassStandard[Random.Range(0, spawnControl.monClassStandard.Length)];
                        spawnControl.InitSpawnNewEnemy(pos, monClass, lvl, quality, 5, Random.Range(0.8f, 1.2f));
                    }
                }
                break;
            case eShrineType.resistance:
                TXT.Add(keyword.shrineText_resistance);
                playerControl.StartPowerUp(ePowerUp.resist, publicTime, new float[] {200f, 200f, 200f, 200f});
                break;
            case eShrineType.walkspeed:
                TXT.Add(keyword.shrineText_walkspeed);
                playerControl.StartPowerUp(ePowerUp.speed, publicTime, new float[] { 20f });
                break;
        }
        // Arena mode shows no shrine text.
        if (TXT.Count > 0 && gameControl.gameSettings.arcadeMode != eArcadeMode.arena)
        {
            gameControl.InitOnScreenMessage(eMessageType.center, TXT, eMessagePos.up);
        }
    }

    /// <summary>
    /// Entry point when the player uses a trigger; the behaviour is chosen by trigger.type. Types
    /// without a case below do nothing.
    /// </summary>
    public void ExecTrigger(TriggerClass trigger)
    {
        playerControl = InstanceFinder.Find<Player_Control>();
        switch (trigger.type)
        {
            case eTriggerType.shrine:
                // In rush mode a shrine is used up: it plays its triggered sequence, is marked
                // activated and loses its symbol. In arena mode it goes on the timed cooldown
                // instead, unless an arena request is active, in which case the method returns
                // with no effect. In other modes the effect runs without any state change here.
                if (gameControl.gameSettings.arcadeMode == eArcadeMode.rush)
                {
                    SwitchTriggerComponent(eTriggerFunction.getTriggered, trigger);
                    trigger.activated = true;
                    trigger.transform.Find("shrine_symbol").GetComponent<Renderer>().enabled = false;
                }
                else if(gameControl.gameSettings.arcadeMode == eArcadeMode.arena)
                {
                    if (gameControl.message.arenaRequestActive)
                    {
                        return;
                    }
                    SwitchTriggerComponent(eTriggerFunction.setTimer, trigger);
                }
                ExecShrine(trigger.shrineType, trigger.transform.position);
                thisAudio.clip = trigger.clip;
                thisAudio.Play();
                // Counts every use that reached the shrine effect.
                trigger.countTouch += 1;
                break;
            case eTriggerType.breakable:
                SwitchTriggerComponent(eTriggerFunction.getTriggered, trigger);
                // The treasure class is rolled on first use only and is stored on the trigger. The
                // quest event is sent and the sound plays only in that case. A trigger with a
                // preset TC goes straight to the drop.
                if(trigger.TC == null || trigger.TC.Length == 0 || trigger.TC[0] == null)
                {
                    newEvent = new EventClass();
                    newEvent.dungeon = gameControl.dungeon;
                    newEvent.entityID = trigger.entityID;
                    newEvent.eventID = eEventID.triggerTriggered;
                    if (trigger.isEntity)
                    {
                        newEvent.eventID = eEventID.dungeonEntityTriggered;
                    }
                    newEvent.triggerType = eTriggerType.breakable;
                    trigger.TC = new TreasureClass[1];
                    // Any chest quality not mapped below keeps monStandard as its loot type.
                    eLootType lootType = eLootType.monStandard;
                    thisAudio.clip = trigger.clip;
                    switch (trigger.TCChestQuality)
                    {
                        case eChestTC.normal:
                            newEvent.chestTC = eChestTC.normal;
                            lootType = eLootType.chestStandard;
                            break;
                        case eChestTC.treasure:
                            newEvent.chestTC = eChestTC.treasure;
                            lootType = eLootType.chestGood;
                            break;
                        case eChestTC.unique:
                            newEvent.chestTC = eChestTC.unique;
                            lootType = eLootType.chestUnique;
                            break;
                        case eChestTC.barrel:
                            newEvent.chestTC = eChestTC.barrel;
                            lootType = eLootType.chestStandard;
                            break;
                    }
                    thisAudio.Play();
                    TreasureClass[] TCsByTypeByClass = itemControl.treasureType[(int)lootType];
                    // Picks a treasure class by spawn level over a span of 40 levels. Example:
                    // spawnLvl 20 with 10 classes gives floor(20/40*10) = 5; spawnLvl 50 gives 12,
                    // clamped to 9; spawnLvl 0 gives 0.
                    int TCIndex = Mathf.Clamp(Mathf.FloorToInt((float)trigger.spawnLvl / 40 * TCsByTypeByClass.Length), 0, TCsByTypeByClass.Length - 1);
                    trigger.TC[0] = TCsByTypeByClass[TCIndex];
                    questManager.EventListener(newEvent);
                }
                // Loot drops on every use that reaches here, once for each stored treasure class.
                foreach (TreasureClass TC in trigger.TC)
                {
                    DropLoot(TC, trigger.spawnLvl, trigger.transform.position);
                }
                trigger.activated = true;
                break;
            case eTriggerType.trigger:
                SwitchTriggerComponent(eTriggerFunction.getTriggered, trigger);
                trigger.activated = true;
                // A plain trigger sends its quest event on every use, unlike chests and
                // breakables, which send it only when the treasure class is first rolled.
                newEvent = new EventClass();
                newEvent.dungeon = gameControl.dungeon;
                newEvent.entityID = trigger.entityID;
                newEvent.eventID = eEventID.triggerTriggered;
                if (trigger.isEntity)
                {
                    newEvent.eventID = eEventID.dungeonEntityTriggered;
                }
                newEvent.triggerType = eTriggerType.trigger;
                questManager.EventListener(newEvent);
                break;
            case eTriggerType.chest:
                SwitchTriggerComponent(eTriggerFunction.getTriggered, trigger);
                // Same flow as breakable, but the mapped qualities differ: barrel is not mapped
                // here, and arcade chests use the good chest loot.
                if (trigger.TC == null || trigger.TC.Length == 0 || trigger.TC[0] == null)
                {
                    newEvent = new EventClass();
                    newEvent.dungeon = gameControl.dungeon;
                    newEvent.entityID = trigger.entityID;
                    newEvent.eventID = eEventID.triggerTriggered;
                    if (trigger.isEntity)
                    {
                        newEvent.eventID = eEventID.dungeonEntityTriggered;
                    }
                    newEvent.triggerType = eTriggerType.chest;
                    trigger.TC = new TreasureClass[1];
                    eLootType lootType = eLootType.monStandard;
                    thisAudio.clip = trigger.clip;
                    switch (trigger.TCChestQuality)
                    {
                        case eChestTC.normal:
                            newEvent.chestTC = eChestTC.normal;
                            lootType = eLootType.chestStandard;
                            break;
                        case eChestTC.treasure:
                            newEvent.chestTC = eChestTC.treasure;
                            lootType = eLootType.chestGood;
                            break;
                        case eChestTC.unique:
                            newEvent.chestTC = eChestTC.unique;
                            lootType = eLootType.chestUnique;
                            break;
                        case eChestTC.arcade:
                            newEvent.chestTC = eChestTC.arcade;
                            lootType = eLootType.chestGood;
                            break;
                    }
                    thisAudio.Play();
                    TreasureClass[] TCsByTypeByClass = itemControl.treasureType[(int)lootType];
                    int TCIndex = Mathf.Clamp(Mathf.FloorToInt((float)trigger.spawnLvl / 40 * TCsByTypeByClass.Length), 0, TCsByTypeByClass.Length - 1);
                    trigger.TC[0] = TCsByTypeByClass[TCIndex];
                    questManager.EventListener(newEvent);
                }
                foreach (TreasureClass TC in trigger.TC)
                {
                    DropLoot(TC, trigger.spawnLvl, trigger.transform.position);
                }
                trigger.activated = true;
                break;
            case eTriggerType.stash:
                SwitchTriggerComponent(eTriggerFunction.getTriggered, trigger);
                thisAudio.clip = trigger.clip;
                thisAudio.Play();
                // The stash plays its triggered sequence before its window opens. Stash colliders
                // stay on, so it can be opened again.
                gameControl.setGUI(eGuiMode.stash, true);
                break;
            case eTriggerType.merchant:
                SwitchTriggerComponent(eTriggerFunction.getTriggered, trigger);
                gameControl.setGUI(eGuiMode.merchant, true);
                break;
            case eTriggerType.arcadeExit:
                // The message depends on the current level type; other level types get no message.
                if (gameControl.dungeon.type == eLevelType.arcade)
                {
                    gameControl.InitOnScreenMessage(eMessageType.finishStage);
                }
                else if (gameControl.dungeon.type == eLevelType.hub)
                {
                    gameControl.InitOnScreenMessage(eMessageType.enterStage);
                }
                else if (gameControl.dungeon.type == eLevelType.hell)
                {
                    gameControl.InitOnScreenMessage(eMessageType.backToHub);
                }
                break;
            case eTriggerType.arcadeEntry:
                // Only the hub reacts to an arcade entry.
                if(gameControl.dungeon.type == eLevelType.hub)
                {
                    gameControl.InitOnScreenMessage(eMessageType.repeatLastStage);
                }
                break;
            case eTriggerType.hellgate:
                gameControl.InitOnScreenMessage(eMessageType.gotoHell);
                break;
            case eTriggerType.arcadeUpgrade:
                gameControl.InitOnScreenMessage(eMessageType.upgradeDifficulty);
                break;
        }
    }

    /// <summary>
    /// Rolls items from TC at level lvl and places each on the floor near pos, offset 0.25 to 1 on
    /// x and -1 to -0.25 on z, at a height of 0.01. Example: pos (10, 0, 5) puts items between x
    /// 10.25 and 11 and between z 4 and 4.75.
    /// </summary>
    void DropLoot(TreasureClass TC, int lvl, Vector3 pos)
    {
        List<ItemClass> lootDrop = itemControl.ItemDrop(TC, lvl);
        if (lootDrop.Count > 0)
        {
            for (int i = 0; i < lootDrop.Count; i++)
            {
                lootControl.addToFloor(lootDrop[i], new Vector3(Random.Range(0.25f, 1f) + pos.x, 0.01f, Random.Range(-1f, -0.25f) + pos.z), true);
            }
        }
    }
}
