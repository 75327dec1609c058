/*
 * Builds the runtime level table from LevelEditor assets, then drives level loading, UI sound
 * playback, particle effects, per-stage statistics, the skill-boost meter, GUI window switching,
 * damage popups and dungeon lighting for the game controller. InitializeLevels_rush fills
 * gameLevel, and InitLoadDungeon later picks one of its entries by level type and difficulty to
 * start a loading event. SfxPlay is the shared sound path used by particle effects, the skill
 * boost and GUI toggles, with soundPlayer slots indexed by eUIspeakerType values. The skill-boost
 * value rises through PushSkillBoost and is drained each frame by ManageSkillBoost, which switches
 * stage bonuses through AdjustSkillBoost.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.Advertisements;


public partial class Game_Control : MonoBehaviour {

    /// <summary>
    /// Replaces gameLevel with one LevelClass per LevelEditor asset found under "Game/Levels Rush",
    /// in load order, so dungeonIndex equals the array position. Two passes are needed because a
    /// hellgate link may name an asset later in the list, whose LevelClass does not exist yet
    /// during the first pass.
    /// </summary>
    private void InitializeLevels_rush()
    {
        List<LevelEditor> levelEditors = new List<LevelEditor>();
        levelEditors.AddRange(Resources.LoadAll<LevelEditor>("Game/Levels Rush"));
        // Sized to the asset count; with zero assets the array is empty and both loops do nothing.
        gameLevel = new LevelClass[levelEditors.Count];
        for (int i = 0; i < levelEditors.Count; i++)
        {
            gameLevel[i] = new LevelClass();
            gameLevel[i].sectorDir = levelEditors[i].sectorDir;
            gameLevel[i].setType = levelEditors[i].setType;

            gameLevel[i].loadingScreen = levelEditors[i].loadingScreen;
            gameLevel[i].nameID = levelEditors[i].dungeonName;
            gameLevel[i].spawnLvl = levelEditors[i].spawnLvl;
            gameLevel[i].type = levelEditors[i].type;
            gameLevel[i].pathToHub = levelEditors[i].pathToSector;
            gameLevel[i].stageIndex = 0;
            // tier is only overwritten when the asset has one, otherwise the LevelClass keeps
            // whatever its constructor gave it.
            if (levelEditors[i].tier != null)
                gameLevel[i].tier = levelEditors[i].tier;
            gameLevel[i].dungeonIndex = i;
            gameLevel[i].blueprints = levelEditors[i].blueprints;

            gameLevel[i].hasCheckpoint = levelEditors[i].hasCheckpoint;

            // Starts with an empty list so entities is never null; ImportEntities replaces it only
            // when the asset lists at least one entity.
            gameLevel[i].entities = new List<LevelClass.strEntities>();
            if (levelEditors[i].entities.Count > 0) gameLevel[i].entities = ImportEntities(levelEditors[i].entities);

            gameLevel[i].maxEnemyCount = levelEditors[i].maxEnemyCount;
            // ToArray builds a new array, so later changes to the asset's list do not change this
            // level's enemyGroup; randomChest below is handled the same way.
            gameLevel[i].enemyGroup = levelEditors[i].enemyGroup.ToArray();
            gameLevel[i].championChance = levelEditors[i].championChance;
            gameLevel[i].championMax = levelEditors[i].championMax;
            gameLevel[i].championMaxSector = levelEditors[i].championMaxSector;
            gameLevel[i].rareChance = levelEditors[i].rareChance;
            gameLevel[i].rareMax = levelEditors[i].rareMax;
            gameLevel[i].rareMaxSector = levelEditors[i].rareMaxSector;

            gameLevel[i].maxBreakableCount = levelEditors[i].maxBreakableCount;

            gameLevel[i].maxChestCount = levelEditors[i].maxChestCount;
            gameLevel[i].randomChest = levelEditors[i].randomChest.ToArray();
            gameLevel[i].treasureChance = levelEditors[i].treasureChance;
            gameLevel[i].treasure = levelEditors[i].treasure;

            gameLevel[i].hellgateChance = levelEditors[i].hellgateChance;
            // A fresh LevelClass is stored here; the second loop swaps it for the linked asset's
            // own LevelClass unless this level's type is hell.
            if (levelEditors[i].hellgateLevel != null) gameLevel[i].hellgateLevel = new LevelClass();

            gameLevel[i].shrineChance = levelEditors[i].shrineChance;
            // Shrines go into a new list, so adding or removing shrines on the level leaves the
            // asset's list untouched.
            gameLevel[i].shrineList = new List<LevelEditor.strShrine>();
            foreach (LevelEditor.strShrine shrine in levelEditors[i].shrineList)
            {
                gameLevel[i].shrineList.Add(shrine);
            }

            gameLevel[i].experienceScale = levelEditors[i].experienceScale;
            gameLevel[i].gold = levelEditors[i].gold;

            gameLevel[i].startMessage = levelEditors[i].startMessage;
            gameLevel[i].endMessage = levelEditors[i].endMessage;

            gameLevel[i].sfxOnLoaded = levelEditors[i].sfxOnLoaded;
            gameLevel[i].sfxAmbientMusic = levelEditors[i].sfxAmbientMusic;
            gameLevel[i].ambientLoop = levelEditors[i].ambientLoop;
            gameLevel[i].ambientClips = levelEditors[i].ambientClips;
            gameLevel[i].ambientDelay = levelEditors[i].ambientDelay;

            gameLevel[i].ambientLightIntensity = levelEditors[i].ambientLightIntensity;
            gameLevel[i].torchLightIntensity = levelEditors[i].torchLightIntensity;
            gameLevel[i].torchLightRange = levelEditors[i].torchLightRange;
            gameLevel[i].torchLightHeight = levelEditors[i].torchLightHeight;

            // Links the asset to its built LevelClass so the second pass can turn a hellgateLevel
            // asset reference into the matching LevelClass.
            levelEditors[i].thisLevelClass = gameLevel[i];
        }

        for (int i = 0; i < levelEditors.Count; i++)
        {
            if (gameLevel[i].type != eLevelType.hell)
            {
                if (levelEditors[i].hellgateLevel != null) gameLevel[i].hellgateLevel = levelEditors[i].hellgateLevel.thisLevelClass;
            }
        }
    }

  /// <summary>
  /// Clears startEventMusic and sets stopEventMusic, the reverse of what SfxPlay sets when a
  /// musicEvent sound other than the loading music plays.
  /// </summary>
  public void initStopEventMusic()
  {
    this.stopEventMusic = true;
    this.startEventMusic = false;
  }

  /// <summary>
  /// For catalogue sounds (any soundType but user), the speaker comes from the soundClip entry's
  /// speakerType and one of its clips is picked at random; for user sounds the caller's clip goes
  /// to the requested speaker. A user call with a null clip leaves speakerIndex at 0, so speaker 0
  /// replays the clip it already holds.
  /// </summary>
  public void SfxPlay(eUIsoundType soundType, eUIspeakerType speaker = eUIspeakerType.ambient, AudioClip clip = null)
  {
    int speakerIndex = 0;
    if (soundType != eUIsoundType.user)
    {
      // Event music uses speakers 6 and 9, switched by setting one volume to 1 and the other to 0:
      // the loading music puts 9 at full and mutes 6, while any other event music sets
      // startEventMusic instead.
      if (this.soundClip[(int)soundType].speakerType == eUIspeakerType.musicEvent)
      {
        // When 6 is already at full volume, 9 is forced silent so only one of the two event
        // speakers is heard.
        if (this.soundPlayer[6].speaker.volume == 1f)
        {
          this.soundPlayer[9].speaker.volume = 0f;
          this.soundPlayer[6].speaker.volume = 1f;
        }
        if (soundType == eUIsoundType.eventMusicLoading)
        {
          this.soundPlayer[9].speaker.volume = 1f;
          this.soundPlayer[6].speaker.volume = 0f;
        }
        else
        {
          this.startEventMusic = true;
          this.stopEventMusic = false;
        }
      }
      speakerIndex = (int)this.soundClip[(int)soundType].speakerType;
      // The int overload of Random.Range excludes its upper bound, so with three clips the index
      // is 0, 1 or 2.
      this.soundPlayer[speakerIndex].speaker.clip = this.soundClip[(int)soundType].clip[UnityEngine.Random.Range(0, this.soundClip[(int)soundType].clip.Length)];
    }
    else
    {
      if (clip != null)
      {
        speakerIndex = (int)speaker;
        this.soundPlayer[speakerIndex].speaker.clip = clip;
      }
    }
    this.soundPlayer[speakerIndex].speaker.Play();
  }

  /// <summary>
  /// With all set, the speaker argument is ignored and every slot from 0 up to the count of
  /// eUIspeakerTypeNames is paused, so soundPlayer must have at least that many entries.
  /// </summary>
  public void SfxPause(eUIspeakerType speaker = eUIspeakerType.ambient, bool all = false)
  {
    if (all)
    {
      for (int i = 0; i < Game_Control.eUIspeakerTypeNames.Length; i++)
      {
        this.soundPlayer[i].speaker.Pause();
      }
    }
    else
    {
      this.soundPlayer[(int)speaker].speaker.Pause();
    }
  }

  /// <summary>
  /// Resumes only slot 6, not every speaker that SfxPause with all set paused.
  /// </summary>
  public void SfxUnPause()
  {
    this.soundPlayer[6].speaker.UnPause();
  }

  public bool SfxIsPlaying(eUIspeakerType speaker = eUIspeakerType.music)
  {
    return this.soundPlayer[(int)speaker].speaker.isPlaying;
  }

  /// <summary>
  /// Clears spawned temporary objects through each controller, removes bait, then destroys the
  /// tracked particle effects.
  /// </summary>
  private void CleanUpTempObjects()
  {
    this.remote.spawnControl.CleanUp();
    this.remote.missileControl.CleanUp();
    this.remote.grenadeControl.CleanUp();
    this.remote.tileEffectControl.CleanUp();
    this.remote.dungeonControl.removeBait();
    this.CleanParticleFX();
  }

  /// <summary>
  /// The player is detached from its parent before sector roots are destroyed, since Unity's
  /// Destroy on a parent also destroys its children. Null sector entries are skipped and the
  /// activeSectors array itself is left as is.
  /// </summary>
  private void CleanLevel()
  {
    if (this.remote.playerControl != null)
    {
      this.remote.playerControl.transform.parent = null;
      this.remote.playerControl.AI.sleep = true;
    }
    this.remote.lootControl.Reset();
    if (this.remote.dungeonControl.activeSectors != null)
    {
      for (int i = 0; i < this.remote.dungeonControl.activeSectors.Length; i++)
      {
        if (this.remote.dungeonControl.activeSectors[i] != null)
        {
          UnityEngine.Object.Destroy(this.remote.dungeonControl.activeSectors[i].ROOT);
        }
      }
    }
  }

  /// <summary>
  /// Gives a new character a bow, a scepter and a potion, each with sell price 1, in body slots 4,
  /// 5 and 3, and applies each to the player. It then fills the life potion, grants 3 skill resets
  /// and equips skill entries (0,0), (1,0) and (2,0) in skill slots 4, 3 and 2.
  /// </summary>
  private void SetUpDefaultPlayer()
  {
    // The new ItemClass is replaced at once by the result of GetItem.
    ItemClass starterItem = new ItemClass();
    starterItem = this.remote.itemControl.GetItem(eItemType.ranged, eItemQuality.lowQ, 1, eWeaponType.bow, true, 1, false, eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked);
    starterItem.priceSell = 1;
    this.remote.inventoryControl.body[4] = starterItem;
    this.remote.playerControl.AddItem(starterItem, true);
    starterItem = this.remote.itemControl.GetItem(eItemType.melee, eItemQuality.lowQ, 1, eWeaponType.scepter, false, 1, false, eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked);
    starterItem.priceSell = 1;
    this.remote.inventoryControl.body[5] = starterItem;
    this.remote.playerControl.AddItem(starterItem, true);
    starterItem = this.remote.itemControl.GetItem(eItemType.potion, eItemQuality.lowQ, 1, eWeaponType.all, false, 1, false, eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked);
    starterItem.priceSell = 1;
    this.remote.inventoryControl.body[3] = starterItem;
    this.remote.playerControl.AddItem(starterItem, true);
    // Potion life is filled after the potion item is added, and the bar and stats are refreshed
    // afterwards so they show the final values.
    this.remote.playerControl.potion.life = this.remote.playerControl.potion.lifeMax;
    this.remote.playerControl.updatePotionBar();
    this.remote.playerControl.UpdateStats();
    this.remote.playerControl.skillReset = 3;
    this.remote.skillControl.skillsEquip[4] = new Vector2Int(0, 0);
    this.remote.skillControl.skillsEquip[3] = new Vector2Int(1, 0);
    this.remote.skillControl.skillsEquip[2] = new Vector2Int(2, 0);
    this.remote.skillControl.UpdateSkillButtonControl();
  }

  /// <summary>
  /// Spawns a copy of the prefab for pType at pos and parents it to the VIS object of the sector
  /// holding pos, so destroying that sector also destroys the effect. The sector found by
  /// Pos2Sector must exist in activeSectors, since its entry is used without a null check. If the
  /// effect has a sound, it plays on the effect speaker.
  /// </summary>
  public void StartParticleFX(Vector3 pos, eParticleFX pType, float duration = 0f)
  {
    strParticleFX newParticleFX = default(strParticleFX);
    newParticleFX.go = UnityEngine.Object.Instantiate(this.particleFX[(int)pType].go);
    newParticleFX.go.transform.position = pos;
    newParticleFX.go.transform.parent = this.remote.dungeonControl.activeSectors[this.remote.dungeonControl.Pos2Sector(pos)].VIS.transform;
    newParticleFX.particleSystem = newParticleFX.go.transform.GetComponentInChildren<ParticleSystem>();
    newParticleFX.startTime = Time.time;
    newParticleFX.duration = duration;
    newParticleFX.sfx = this.particleFX[(int)pType].sfx;
    this.activeParticleFX.Add(newParticleFX);
    if (newParticleFX.sfx != null)
    {
      this.SfxPlay(eUIsoundType.user, eUIspeakerType.effect, newParticleFX.sfx);
    }
  }

  /// <summary>
  /// Destroys every tracked effect object, then empties the list so no destroyed object stays
  /// referenced.
  /// </summary>
  private void CleanParticleFX()
  {
    foreach (strParticleFX activeFX in this.activeParticleFX)
    {
      UnityEngine.Object.Destroy(activeFX.go);
    }
    this.activeParticleFX.Clear();
  }

  /// <summary>
  /// Starts loading a level of the given type: enemies and player are put to sleep, the ambient
  /// loop stops, loading music plays, the LevelLoadingEvent flags are reset and the HUD is hidden.
  /// Rush mode refreshes the dungeon tier and arena mode the arena data before a LevelClass is
  /// chosen, and the chosen level's loadingScreen is then shown.
  /// </summary>
  public void InitLoadDungeon(eLevelType type)
  {
    this.allEnemiesSleep = true;
    this.remote.spawnControl.SetEnemiesSleep();
    this.ambientLoopSpeaker.Stop();
    this.remote.tileEffectControl.CleanUp();
    if (this.remote.playerControl != null)
    {
      this.remote.playerControl.DoT.Clear();
      this.remote.playerControl.AI.sleep = true;
    }
    this.SfxPlay(eUIsoundType.eventMusicLoading, eUIspeakerType.ambient, null);
    this.LevelLoadingEvent.dungeonIsReadyToPlay = false;
    this.LevelLoadingEvent.inProgress = true;
    this.LevelLoadingEvent.newGameStart = false;
    this.LevelLoadingEvent.progress = 0.001f;
    this.ShowHUD(false);
    switch (this.gameSettings.arcadeMode)
    {
      case eArcadeMode.rush:
        this.UpdateDungeonTier();
        break;
      case eArcadeMode.arena:
        this.UpdateArena();
        break;
      case eArcadeMode.defend:
        break;
      default:
        break;
    }
    // Hub, standard and hell levels are found through per-difficulty index tables in arcade; arena
    // always uses gameLevel[0], sets dungeon at once and jumps the load stage to create_sectors.
    // Any other type keeps the previous levelToLoad.
    switch (type)
    {
      case eLevelType.hub:
        this.LevelLoadingEvent.levelToLoad = this.gameLevel[this.arcade.hubIndexOnDifficulty[(int)this.arcade.difficulty]];
        break;
      case eLevelType.standard:
        this.LevelLoadingEvent.levelToLoad = this.gameLevel[this.arcade.dungeonIndexOnDifficulty[(int)this.arcade.difficulty]];
        break;
      case eLevelType.hell:
        this.LevelLoadingEvent.levelToLoad = this.gameLevel[this.arcade.hellIndexOnDifficulty[(int)this.arcade.difficulty]];
        if (this.arcade.difficulty == eGameDifficulty.Inferno)
        {
          // On Inferno the hell level's spawn level follows the player's level; this writes into
          // the shared LevelClass in gameLevel, so the value stays for later loads of that entry.
          this.LevelLoadingEvent.levelToLoad.spawnLvl = this.remote.playerControl.lvl;
        }
        break;
      case eLevelType.arena:
        this.LevelLoadingEvent.levelToLoad = this.gameLevel[0];
        this.dungeon = this.LevelLoadingEvent.levelToLoad;
        this.LevelLoadingEvent.stage = eLoadLevelStage.create_sectors;
        break;
    }
    this.loadingScreen = this.LevelLoadingEvent.levelToLoad.loadingScreen;
    this.showLoadingScreen = true;
  }

  /// <summary>
  /// Zeros one stage's counters, or every stage's when all is true. With all false an out-of-range
  /// stageIndex changes nothing: for a Length of 3 only indices 0 to 2 pass the check.
  /// </summary>
  public void ResetDungeonStats(int stageIndex, bool all = false)
  {
    if (all)
    {
      for (int i = 0; i < this.stats.Length; i++)
      {
        this.stats[i].playtime = 0f;
        // totalEnemies is cleared in the same loop, bounded by killedEnemies.Length, so it must be
        // at least as long.
        for (int j = 0; j < this.stats[i].killedEnemies.Length; j++)
        {
          this.stats[i].killedEnemies[j] = 0;
          this.stats[i].totalEnemies[j] = 0;
        }
        this.stats[i].damageOutMelee = 0f;
        this.stats[i].damageOutRanged = 0f;
        this.stats[i].gotDamage = 0f;
        this.stats[i].attackMelee = 0;
        this.stats[i].attackRanged = 0;
        this.stats[i].averagePlayTime = 0;
        this.stats[i].gotHitMelee = 0;
        this.stats[i].gotHitRanged = 0;
        this.stats[i].gotHitTileEffect = 0;
      }
    }
    else
    {
      if (this.stats.Length >= stageIndex + 1)
      {
        this.stats[stageIndex].playtime = 0f;
        for (int k = 0; k < this.stats[stageIndex].killedEnemies.Length; k++)
        {
          this.stats[stageIndex].killedEnemies[k] = 0;
          this.stats[stageIndex].totalEnemies[k] = 0;
        }
        this.stats[stageIndex].damageOutMelee = 0f;
        this.stats[stageIndex].damageOutRanged = 0f;
        this.stats[stageIndex].gotDamage = 0f;
        this.stats[stageIndex].attackMelee = 0;
        this.stats[stageIndex].attackRanged = 0;
        this.stats[stageIndex].averagePlayTime = 0;
        this.stats[stageIndex].gotHitMelee = 0;
        this.stats[stageIndex].gotHitRanged = 0;
        this.stats[stageIndex].gotHitTileEffect = 0;
      }
    }
  }

  /// <summary>
  /// Repairs negative values in one stage's stats: negative playtime becomes 300, negative
  /// totalEnemies entries become 10, and every other negative counter becomes 0. There is no bounds
  /// check, so stageIndex must be a valid index into stats.
  /// </summary>
  public void CheckDungeonStats(int stageIndex)
  {
    if (this.stats[stageIndex].playtime < 0f)
    {
      this.stats[stageIndex].playtime = 300f;
    }
    for (int i = 0; i < this.stats[stageIndex].killedEnemies.Length; i++)
    {
      if (this.stats[stageIndex].killedEnemies[i] < 0)
      {
        this.stats[stageIndex].killedEnemies[i] = 0;
      }
      if (this.stats[stageIndex].totalEnemies[i] < 0)
      {
        this.stats[stageIndex].totalEnemies[i] = 10;
      }
    }
    if (this.stats[stageIndex].damageOutMelee < 0f)
    {
      this.stats[stageIndex].damageOutMelee = 0f;
    }
    if (this.stats[stageIndex].damageOutRanged < 0f)
    {
      this.stats[stageIndex].damageOutRanged = 0f;
    }
    if (this.stats[stageIndex].gotDamage < 0f)
    {
      this.stats[stageIndex].gotDamage = 0f;
    }
    if (this.stats[stageIndex].attackMelee < 0)
    {
      this.stats[stageIndex].attackMelee = 0;
    }
    if (this.stats[stageIndex].attackRanged < 0)
    {
      this.stats[stageIndex].attackRanged = 0;
    }
    if (this.stats[stageIndex].averagePlayTime < 0)
    {
      this.stats[stageIndex].averagePlayTime = 0;
    }
    if (this.stats[stageIndex].gotHitMelee < 0)
    {
      this.stats[stageIndex].gotHitMelee = 0;
    }
    if (this.stats[stageIndex].gotHitRanged < 0)
    {
      this.stats[stageIndex].gotHitRanged = 0;
    }
    if (this.stats[stageIndex].gotHitTileEffect < 0)
    {
      this.stats[stageIndex].gotHitTileEffect = 0;
    }
  }

  /// <summary>
  /// Adds the kill reward for the enemy quality, restarts draining from zero and caps the meter at
  /// 1; for example 0.9 plus a push of 0.25 gives 1.15, clamped to 1.
  /// </summary>
  public void PushSkillBoost(eEnemyQualityType enemyType)
  {
    this.skillBoost.value += this.skillBoost.killPush[(int)enemyType];
    this.skillBoost.drain = 0f;
    if (this.skillBoost.value > 1f)
    {
      this.skillBoost.value = 1f;
    }
  }

  /// <summary>
  /// Turns one boost stage on or off by adding its attack speed (also used for cast speed), crit
  /// chance and attack rating to the player's components as signed deltas, so a call with add false
  /// undoes a call with add true. Drain restarts and its rate becomes drainBase times that stage's
  /// factor. Turning on hides the previous stage's glow, and turning off shows it again.
  /// </summary>
  private void AdjustSkillBoost(int stage, bool add = true)
  {
    this.skillBoost.isActive[stage] = add;
    this.skillBoost.goGlow[stage].SetActive(add);
    int attackSpeed = this.skillBoost.attackSpeed[stage];
    int critChance = this.skillBoost.critChance[stage];
    int attackRating = this.skillBoost.attackRating[stage];
    this.skillBoost.drain = 0f;
    this.skillBoost.drainMod = this.skillBoost.drainBase * this.skillBoost.drainModStage[stage];
    if (!add)
    {
      attackSpeed *= -1;
      critChance *= -1;
      attackRating *= -1;
      if (stage > 0)
      {
        this.skillBoost.goGlow[stage - 1].SetActive(true);
      }
    }
    else
    {
      this.InitTutorialHint(4);
      this.skillBoost.particle.Play();
      this.SfxPlay(eUIsoundType.user, eUIspeakerType.skillBoost, this.skillBoost.clip[stage]);
      if (stage > 0)
      {
        this.skillBoost.goGlow[stage - 1].SetActive(false);
      }
    }
    // Each stat is read as the x of getComp, truncated to int, increased by the delta and written
    // back before UpdateStats recalculates.
    this.remote.playerControl.setComp(this.remote.playerControl.component, eCompType.aSpeedTotal, (int)this.remote.playerControl.getComp(this.remote.playerControl.component, eCompType.aSpeedTotal).x + attackSpeed, 0);
    this.remote.playerControl.setComp(this.remote.playerControl.component, eCompType.castSpeedMod, (int)this.remote.playerControl.getComp(this.remote.playerControl.component, eCompType.castSpeedMod).x + attackSpeed, 0);
    this.remote.playerControl.setComp(this.remote.playerControl.component, eCompType.critChTotal, (int)this.remote.playerControl.getComp(this.remote.playerControl.component, eCompType.critChTotal).x + critChance, 0);
    this.remote.playerControl.setComp(this.remote.playerControl.component, eCompType.attackTotal, (int)this.remote.playerControl.getComp(this.remote.playerControl.component, eCompType.attackTotal).x + attackRating, 0);
    this.remote.playerControl.UpdateStats();
  }

  /// <summary>
  /// Runs once per frame. Stages whose trigger is exceeded are switched on from the highest down,
  /// each arming a 5 second stayDelay, and active stages whose trigger is above the value are
  /// switched off; a value equal to a trigger changes nothing. Drain grows by drainMod per second
  /// up to drainMax, and the value only falls once stayDelay is below zero. For example, a drainMod
  /// of 0.1 gives a drain of 0.2 after 2 seconds, so the meter then loses 0.2 per second.
  /// </summary>
  private void ManageSkillBoost()
  {
    for (int i = 3; i >= 0; i--)
    {
      if (this.skillBoost.value > this.skillBoost.triggerValue[i] && !this.skillBoost.isActive[i])
      {
        this.skillBoost.stayDelay = 5f;
        this.AdjustSkillBoost(i, true);
      }
    }
    for (int j = 0; j < 4; j++)
    {
      if (this.skillBoost.value < this.skillBoost.triggerValue[j] && this.skillBoost.isActive[j])
      {
        this.AdjustSkillBoost(j, false);
      }
    }
    this.skillBoost.drain += this.skillBoost.drainMod * Time.deltaTime;
    if (this.skillBoost.drain > this.skillBoost.drainMax)
    {
      this.skillBoost.drain = this.skillBoost.drainMax;
    }
    if (this.skillBoost.stayDelay < 0f)
    {
      this.skillBoost.value -= this.skillBoost.drain * Time.deltaTime;
      // Reaching zero also resets drain, so the next fall starts slowly again.
      if (this.skillBoost.value < 0f)
      {
        this.skillBoost.value = 0f;
        this.skillBoost.drain = 0f;
      }
    }
    this.skillBoost.stayDelay -= Time.deltaTime;
    // The shader offset is half the meter, so a full meter of 1 gives 0.5.
    this.skillBoost.matEnergy.SetFloat("_vOffset", this.skillBoost.value / 2f);
  }

  /// <summary>
  /// Saves the arcade game under the current playerName through the settings controller.
  /// </summary>
  public void SaveGame()
  {
    this.remote.gameSettingsControl.SaveArcadeGame(this.playerName);
  }

  public void SaveStash()
  {
    this.remote.gameSettingsControl.SaveStash();
  }

  /// <summary>
  /// Shows the sector roots listed in the PVS of the player's current sector and hides all others,
  /// removing the hidden sectors' enemies from the active enemy list. The current sector itself
  /// stays visible only if it appears in its own PVS, and its activeSectors entry must not be null.
  /// </summary>
  private void SetupPVS()
  {
    for (int i = 0; i < this.remote.dungeonControl.activeSectors.Length; i++)
    {
      if (this.remote.dungeonControl.activeSectors[i] != null)
      {
        bool inPVS = false;
        foreach (int pvsSector in this.remote.dungeonControl.activeSectors[this.remote.playerControl.movement.sectorNow].PVS)
        {
          if (i == pvsSector)
          {
            inPVS = true;
            break;
          }
        }
        if (inPVS)
        {
          this.remote.dungeonControl.activeSectors[i].ROOT.SetActive(true);
        }
        else
        {
          this.remote.dungeonControl.activeSectors[i].ROOT.SetActive(false);
          foreach (Enemy_Control enemy in this.remote.dungeonControl.activeSectors[i].enemy)
          {
            this.remote.spawnControl.RemoveFromEnemyList(eEnemyList.active, enemy);
          }
        }
      }
    }
  }

  /// <summary>
  /// Opens or closes one GUI window. Opening hides controlsHUD and clears guiInfo[0]; closing turns
  /// guiInfo[0] and controlsHUD back on only when every guiInfo entry from 1 to 10 is off.
  /// waitMouseUp records whether the left mouse button is held at this moment and is handed to the
  /// window controller.
  /// </summary>
  public void setGUI(eGuiMode mode, bool state)
  {
    this.guiInfo[(int)mode].on = state;
    if (state)
    {
      this.controlsHUD.SetActive(false);
      this.SfxPlay(eUIsoundType.windowOpen, eUIspeakerType.ambient, null);
      this.guiInfo[0].on = false;
    }
    else
    {
      this.SfxPlay(eUIsoundType.windowClose, eUIspeakerType.ambient, null);
      if (!this.guiInfo[1].on && !this.guiInfo[2].on && !this.guiInfo[4].on && !this.guiInfo[5].on && !this.guiInfo[6].on && !this.guiInfo[3].on && !this.guiInfo[8].on && !this.guiInfo[9].on && !this.guiInfo[10].on && !this.guiInfo[7].on)
      {
        this.guiInfo[0].on = true;
        this.remote.inputControl.waitMouseUp = true;
        this.controlsHUD.SetActive(true);
      }
    }
    bool waitMouseUp = Input.GetMouseButton(0);
    switch (mode)
    {
      case eGuiMode.inventory:
        this.remote.inventoryControl.guiActive = state;
        this.remote.inventoryControl.waitMouseUp = waitMouseUp;
        this.remote.inventoryControl.bagNumber = 0;
        break;
      case eGuiMode.trade:
        this.remote.tradeControl.guiActive = state;
        this.remote.tradeControl.waitMouseUp = waitMouseUp;
        // Opening trade closes the banner and calls ShowInsert, and closing it shows the banner
        // again; stats, skills and options close and reshow the banner the same way, without
        // ShowInsert.
        if (state)
        {
          ADHelper.Instance.CloseBanner();
          ADHelper.Instance.ShowInsert("");
        }
        else
        {
          ADHelper.Instance.ShowBanner("");
        }
        break;
      case eGuiMode.stats:
        this.remote.statControl.guiActive = state;
        if (state)
        {
          ADHelper.Instance.CloseBanner();
        }
        else
        {
          ADHelper.Instance.ShowBanner("");
        }
        break;
      case eGuiMode.skills:
        {
          if (state)
          {
            this.remote.targetInfoControl.InitEnemyInfo(null);
            // Player_Control is looked up again each time the skills window opens, so the skill
            // controller points at the current player object.
            this.remote.skillControl.remote.playerControl = InstanceFinder.Find<Player_Control>();
            ADHelper.Instance.CloseBanner();
          }
          else
          {
            ADHelper.Instance.ShowBanner("");
          }
          this.ShowHUD(!state);
          this.remote.skillControl.guiActive = state;
          this.remote.skillControl.waitMouseUp = waitMouseUp;
          break;
        }
      case eGuiMode.questLog:
        this.remote.questControl.guiActive = state;
        break;
      case eGuiMode.options:
        {
          if (state)
          {
            // The graphics quality at the moment options opens is kept in oldGraphicsQuality.
            this.remote.gameSettingsControl.oldGraphicsQuality = this.gameSettings.graphicsQuality;
            this.remote.targetInfoControl.InitEnemyInfo(null);
            ADHelper.Instance.CloseBanner();
          }
          else
          {
            ADHelper.Instance.ShowBanner("");
          }
          this.ShowHUD(!state);
          this.remote.gameSettingsControl.guiActive = state;
          this.remote.gameSettingsControl.waitMouseUp = waitMouseUp;
          break;
        }
      case eGuiMode.stash:
        this.remote.stashControl.guiActive = state;
        this.remote.stashControl.bagNumber = 0;
        this.remote.stashControl.waitMouseUp = waitMouseUp;
        break;
      case eGuiMode.merchant:
        this.remote.merchantControl.guiActive = state;
        this.remote.merchantControl.bagNumber = 0;
        this.remote.merchantControl.waitMouseUp = waitMouseUp;
        break;
      case eGuiMode.cheat:
        this.guiCheatActive = state;
        this.command = string.Empty;
        break;
      case eGuiMode.crafting:
        this.remote.craftingControl.guiActive = state;
        this.remote.craftingControl.waitMouseUp = waitMouseUp;
        break;
    }
  }

  /// <summary>
  /// Closes nine windows in turn; each call plays the close sound and may restore the HUD, and the
  /// item info panel is then hidden.
  /// </summary>
  private void CloseGUIInterfaces()
  {
    this.setGUI(eGuiMode.inventory, false);
    this.setGUI(eGuiMode.trade, false);
    this.setGUI(eGuiMode.skills, false);
    this.setGUI(eGuiMode.questLog, false);
    this.setGUI(eGuiMode.options, false);
    this.setGUI(eGuiMode.stats, false);
    this.setGUI(eGuiMode.merchant, false);
    this.setGUI(eGuiMode.cheat, false);
    this.setGUI(eGuiMode.stash, false);
    this.remote.itemInfoControl.toggleInfo(false);
  }

  /// <summary>
  /// Queues floating damage text when showDamageNumbers is on. The world position is converted to
  /// screen space and y is flipped, because screen points start at the bottom left while GUI
  /// drawing starts at the top left. The label is a fixed miss text, a fixed block text, or the
  /// damage value coloured by damage type.
  /// </summary>
  public void InitDamageMessage(Vector3 pos, DamageClass damage, bool crit = false, bool missed = false, bool blocked = false)
  {
    if (this.gameSettings.showDamageNumbers)
    {
      strDamageMessage damageMessage = default(strDamageMessage);
      damageMessage.pos = this.gameCamera.WorldToScreenPoint(pos);
      damageMessage.pos.y = Screen.height - damageMessage.pos.y;
      // The jitter moves x up to 0.2 box sides left and y from 1.2 up to 0.8 down; with a boxSide
      // of 20 that is 0 to 4 pixels left and -24 to +16 pixels vertically.
      damageMessage.pos.x = damageMessage.pos.x + UnityEngine.Random.Range(-0.2f, 0f) * this.boxSide;
      damageMessage.pos.y = damageMessage.pos.y + UnityEngine.Random.Range(-1.2f, 0.8f) * this.boxSide;
      damageMessage.scale = 1f;
      if (missed)
      {
        damageMessage.damage = "闪避";
        damageMessage.color = this.colorMiss;
      }
      else
      {
        if (blocked)
        {
          damageMessage.damage = "格挡";
          damageMessage.color = this.colorBlock;
        }
        else
        {
          // The cast truncates toward zero, so 12.9 shows as "12".
          damageMessage.damage = ((int)damage.scale).ToString();
          damageMessage.scale = 0.8f;
          if (crit)
          {
            damageMessage.scale = 1.6f;
          }
          damageMessage.color = this.colorDamageType[(int)damage.type];
        }
      }
      damageMessage.progress = 0f;
      // Width is one box side per character, and x shifts left by half of it to centre the text:
      // "125" with a boxSide of 20 is 60 wide and moves 30 left.
      damageMessage.width = damageMessage.damage.Length * this.boxSide;
      damageMessage.pos.x = damageMessage.pos.x - damageMessage.width / 2f;
      damageMessage.scale = 0.8f;
      this.damageList.Add(damageMessage);
    }
  }

  /// <summary>
  /// Uses the same y flip as the damage text and lifts the point half a box side before storing it.
  /// </summary>
  public void AddArenaMultiplierPos(Vector3 pos)
  {
    Vector2 screenPos = this.gameCamera.WorldToScreenPoint(pos);
    screenPos.y = Screen.height - screenPos.y - 0.5f * this.boxSide;
    this.arenaMultiplierPos.Add(screenPos);
  }

  /// <summary>
  /// Applies the current dungeon's torch height (local y only), torch range and intensity, and
  /// ambient intensity, so dungeon must already be set.
  /// </summary>
  private void AdjustDynamicLight()
  {
    this.torchLight.transform.localPosition = new Vector3(this.torchLight.transform.localPosition.x, this.dungeon.torchLightHeight, this.torchLight.transform.localPosition.z);
    this.torchLight.range = this.dungeon.torchLightRange;
    this.torchLight.intensity = this.dungeon.torchLightIntensity;
    this.ambientLight.intensity = this.dungeon.ambientLightIntensity;
  }
}
