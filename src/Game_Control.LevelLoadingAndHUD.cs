/*
 * Loads a level as a staged state machine: each call to ManageLevelLoadingEvent runs one stage of
 * LevelLoadingEvent, then sets the next stage and a progress value, so loading is spread over many
 * successive calls. The stages save the current dungeon and clean the scene. They then either load
 * a saved dungeon or generate sectors, placeholders, trigger actions, tiles, spawns and the
 * minimap. After that they place portals, spawn or respawn the player, spawn enemies sector by
 * sector, set up PVS, the player, NPCs and sound, and finally wait before marking the level ready.
 * Stages share the dungeon, arcade and stats fields and the controllers reached through remote.
 * The HUD helpers hide panels by moving their transforms away rather than deactivating them.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public partial class Game_Control : MonoBehaviour
{

private void ManageLevelLoadingEvent()   
{
  // The bar is set from progress before the switch changes it, so it shows the value written by
  // the previous call, one stage behind.
  loadingBarScale = LevelLoadingEvent.progress;

  switch(LevelLoadingEvent.stage)
  {
    case eLoadLevelStage.save_dungeon:

      // A save is written only when a player already exists and dungeonStageToSave is above zero;
      // on the first load there is nothing to save.
      if (remote.playerControl != null && LevelLoadingEvent.dungeonStageToSave > 0)
      {
        remote.dungeonControl.SaveDungeon();
      }
      
      LevelLoadingEvent.stage = eLoadLevelStage.clean_dungeon;
      LevelLoadingEvent.progress = 0.1f;
      break;

    case eLoadLevelStage.clean_dungeon:

      // Temporary objects are cleaned up before the level itself, and both happen before the new
      // level data is assigned in init_dungeon.
      CleanUpTempObjects();
      CleanLevel();
                       
      LevelLoadingEvent.stage = eLoadLevelStage.init_dungeon; 
      LevelLoadingEvent.progress = 0.12f;
      break;

    case eLoadLevelStage.init_dungeon:
      
      var savedDungeonID = -1;

      // Later stages read dungeon.type to choose their branch, so it must be assigned here before
      // any of them run.
      dungeon = LevelLoadingEvent.levelToLoad; 

      // Check Savelist      
      if (remote.dungeonControl.dungeonSaveList.Count > 0 && arcade.stageIndex > 0 && remote.playerControl != null)
      {
                 // The loop does not break, so the last matching entry wins: if entries 1 and 3
                 // both match type and stage index, savedDungeonID ends as 3.
                 for (int j = 0; j < remote.dungeonControl.dungeonSaveList.Count; j++)
                 {
                   if (remote.dungeonControl.dungeonSaveList[j].stageType == dungeon.type
                   &&  remote.dungeonControl.dungeonSaveList[j].stageIndex == arcade.stageIndex)
                   {
                     savedDungeonID = j;
                   }
                 }                   
      }
      
      // stats[stageIndex].loaded records whether this stage came from a save or was generated.
      if(savedDungeonID < 0) 
      { stats[arcade.stageIndex].loaded = false;
        LevelLoadingEvent.stage = eLoadLevelStage.create_sectors;
      }
      else
      { stats[arcade.stageIndex].loaded = true;
        // The matching save is kept on the event so that the load_dungeon stage on the next call
        // can use it.
        LevelLoadingEvent.savedDungeon = remote.dungeonControl.dungeonSaveList[savedDungeonID];
        LevelLoadingEvent.stage = eLoadLevelStage.load_dungeon;
      }

      LevelLoadingEvent.progress = 0.13f;
      break;

    case eLoadLevelStage.load_dungeon:

        remote.dungeonControl.LoadDungeon(LevelLoadingEvent.savedDungeon);
        // A loaded dungeon goes straight to set_portals and skips sector, placeholder, trigger,
        // tile, spawn and minimap creation.
        LevelLoadingEvent.stage  = eLoadLevelStage.set_portals;
        LevelLoadingEvent.progress = 0.4f;
      break;        

    case eLoadLevelStage.create_sectors:
        
        // Hubs, arenas and regular levels each use their own sector builder; the arena builder
        // also receives arenaControl.mode.
        if (dungeon.type == eLevelType.hub)
        {
          remote.dungeonControl.CreateSectorHub();
        }
        else
        if (dungeon.type == eLevelType.arena)
        {
          remote.dungeonControl.CreateArena(arenaControl.mode);
        }
        else
        {
          remote.dungeonControl.CreateSectors();
        }

        LevelLoadingEvent.stage  = eLoadLevelStage.create_placeholder;
        LevelLoadingEvent.progress = 0.25f;
      break;

    case eLoadLevelStage.create_placeholder:

        remote.dungeonControl.EditPlaceholder();

        LevelLoadingEvent.stage  = eLoadLevelStage.create_triggerActions;
        LevelLoadingEvent.progress = 0.3f;
      break;

    case eLoadLevelStage.create_triggerActions:

        remote.dungeonControl.CreateTriggerActions();

        LevelLoadingEvent.stage  = eLoadLevelStage.create_nodes;
        LevelLoadingEvent.progress = 0.32f;
      break;

    case eLoadLevelStage.create_nodes:
      
        // The tiles built here supply the mapRange and activeTileMap that create_minimap later
        // reads.
        remote.dungeonControl.CreateTiles();
        
        // Hubs and arenas skip create_spawns and go straight to the minimap; every other level
        // type creates enemy spawns first.
        if(dungeon.type == eLevelType.hub)
        { LevelLoadingEvent.stage  = eLoadLevelStage.create_minimap; }
        else
        if(dungeon.type == eLevelType.arena)
        { LevelLoadingEvent.stage  = eLoadLevelStage.create_minimap; }
        else
        { LevelLoadingEvent.stage  = eLoadLevelStage.create_spawns; }


        LevelLoadingEvent.progress = 0.35f;
      break;  

    case eLoadLevelStage.create_spawns:
        // For levels other than hubs, the spawn points are created and loading then continues with
        // the minimap.
        remote.dungeonControl.CreateEnemySpawnNormal();

        if(dungeon.type != eLevelType.hub)
        {
            LevelLoadingEvent.stage  = eLoadLevelStage.create_minimap;
        }
        else
        {
            LevelLoadingEvent.stage  = eLoadLevelStage.set_portals;
            LevelLoadingEvent.progress = 0.44f;
        }

        LevelLoadingEvent.progress = 0.39f;
        break;

    case eLoadLevelStage.create_minimap:
      // The minimap is built from the range and tile map that CreateTiles produced.
      remote.minimapControl.CreateMinimap(remote.dungeonControl.mapRange, remote.dungeonControl.activeTileMap);
      LevelLoadingEvent.stage  = eLoadLevelStage.set_portals;
      LevelLoadingEvent.progress = 0.44f;
      break;

    case eLoadLevelStage.set_portals:
     
      remote.dungeonControl.SetPortals();

      LevelLoadingEvent.stage  = eLoadLevelStage.spawn_player;
      LevelLoadingEvent.progress = 0.44f;
        break;

    case eLoadLevelStage.spawn_player:
      
        // A null player means this is the first load of the session. newGameStart then enables the
        // extra setup in setup_player and finishing.
        if(remote.playerControl == null) 
        { LevelLoadingEvent.newGameStart = true;
          remote.playerControl = remote.spawnControl.SpawnPlayer(1, LevelLoadingEvent.spawnTypeToLoad);
        }
        else
        {remote.spawnControl.RespawnPlayer(LevelLoadingEvent.spawnTypeToLoad);
        }

        // Every controller listed here is given the current player instance; a controller left out
        // of this list keeps whatever reference it had before.
        remote.skillButtonControl.playerControl    = remote.playerControl;
        remote.cameraControl.playerControl    = remote.playerControl;
        remote.missileControl.playerControl   = remote.playerControl;
        remote.tileEffectControl.playerControl = remote.playerControl;
        remote.inputControl.playerControl     = remote.playerControl;
        remote.inventoryControl.playerControl   = remote.playerControl;
        remote.craftingControl.playerControl  = remote.playerControl;
        remote.statControl.playerControl      = remote.playerControl;
        remote.merchantControl.playerControl  = remote.playerControl;
        remote.stashControl.playerControl     = remote.playerControl;
        remote.tradeControl.playerControl     = remote.playerControl;
        remote.skillControl.remote.playerControl = remote.playerControl;
        remote.grenadeControl.playerControl   = remote.playerControl;
        remote.targetInfoControl.playerControl = remote.playerControl;
        remote.eventControl.playerControl = remote.playerControl;

        LevelLoadingEvent.stage  = eLoadLevelStage.setup_camera;
        LevelLoadingEvent.progress = 0.45f;
        break;

    case eLoadLevelStage.setup_camera:

        // Fog and weather particles are reapplied from the saved settings for the new level.
        EnableFogMesh(gameSettings.showFogMesh, true);         
        EnableParticles(gameSettings.showWeatherParticles, true);

        // Only regular levels spawn enemies. Hubs and arenas jump to setup_PVS at progress 0.86,
        // the same point create_enemies reaches when it finishes.
        if(dungeon.type != eLevelType.hub && dungeon.type != eLevelType.arena)
        { LevelLoadingEvent.stage  = eLoadLevelStage.create_enemies;       LevelLoadingEvent.progress = 0.46f;
          LevelLoadingEvent.sectorIndex = 0;
          LevelLoadingEvent.enemyIndex = 0;
          LevelLoadingEvent.enemyCount = remote.dungeonControl.enemyCount;
        }   
        else
        {
          LevelLoadingEvent.stage  = eLoadLevelStage.setup_PVS;            LevelLoadingEvent.progress = 0.86f; 
          LevelLoadingEvent.enemyIndex = 0;        
        }      
      break;

    case eLoadLevelStage.create_enemies:

      // One sector is handled per call. Once sectorIndex equals the number of active sectors, the
      // stage moves on to PVS setup.
      if(LevelLoadingEvent.sectorIndex == remote.dungeonControl.activeSectors.Length)
      {
        LevelLoadingEvent.stage  = eLoadLevelStage.setup_PVS;            
        LevelLoadingEvent.progress = 0.86f; 
        LevelLoadingEvent.enemyIndex = 0;
        Debug.Log("start SetUp PVS");
      }
      else
      {
        // Null sectors are stepped over without spawning or updating progress.
        if(remote.dungeonControl.activeSectors[LevelLoadingEvent.sectorIndex] != null)
        {
          remote.spawnControl.SpawnEnemySector(LevelLoadingEvent.sectorIndex);
          // Progress runs from 0.46 up toward 0.86 by sector share. For example, sector 5 of 10
          // gives 0.46 + 0.40 * 0.5 = 0.66.
          LevelLoadingEvent.progress = 0.46f + 0.40f * ((float)LevelLoadingEvent.sectorIndex / (float)remote.dungeonControl.activeSectors.Length);
        }

        LevelLoadingEvent.sectorIndex++;
      }

      break;

    case eLoadLevelStage.setup_PVS:

      SetupPVS();
      LevelLoadingEvent.stage = eLoadLevelStage.setup_player;
      LevelLoadingEvent.progress = 0.9f;
      break;

    case eLoadLevelStage.setup_player:

      // Player and stash data are loaded only on a new game start; a respawn or level change keeps
      // the player already in memory.
      if(LevelLoadingEvent.newGameStart)
      { if(gameSettings.continueArcadeSession && arcade.deflowered)
        { Debug.Log("Load Player ...");
          // If the arcade player fails to load, the code switches to the "startGame" scene, sets
          // playerDataBroken and returns without advancing the stage.
          if(remote.gameSettingsControl.LoadArcadeGame(playerName)== false)
          { Debug.Log("... not loaded. Playerdata broken! Restart");
            
            UnityEngine.SceneManagement.SceneManager.LoadScene("startGame");
            playerDataBroken = true;
            return;
          }
          else
          { Debug.Log("... loaded."); 
            
            // A player loaded from save always starts the level at full life.
            remote.playerControl.life = remote.playerControl.lifeMax;
          }
        }
        else
        { Debug.Log("Setup default Player ...");
          SetUpDefaultPlayer();
          // A default player gets arcade.startGold as starting gold.
          remote.inventoryControl.gold = arcade.startGold;         
        }

        Debug.Log("Load Stash ...");
       // When no stash can be loaded, an empty one is saved so that later loads find a file.
       if (remote.gameSettingsControl.LoadStash() == false) 
       { Debug.Log("... not loaded (save empty)"); 
         remote.gameSettingsControl.SaveStash();    
       }         
       else 
       { Debug.Log("... loaded)"); }


      }

      // Wild blow state, mesh and sound are reset on every load so that an effect from the
      // previous level does not carry over.
      remote.playerControl.wildblow.active = false;
      remote.playerControl.wildblow.init = false;
      remote.playerControl.meshWildBlow.SetActive(false);
      remote.playerControl.SfxStop(ePlayerSoundType.wildBlow);

      if(dungeon.type == eLevelType.hub)
      {
        // In the hub, the animator gets attack mode 5, all equipment is holstered and the lifebar
        // is set to opaque red.
        remote.playerControl.animator.SetFloat("attackMode", 5);
        remote.playerControl.HolsterAllEquip();
        remote.playerControl.lifebarColor = new Color(1,0,0,1);
      }
      else
      {
        // The attack mode is chosen from equipment only when it is auto or none, so an explicit
        // choice is kept. A weapon in slot 1 means melee, otherwise a weapon in slot 2 means
        // ranged, otherwise fist.
        if(remote.playerControl.AI.attackMode == eAttackMode.auto || remote.playerControl.AI.attackMode == eAttackMode.none)
        {
          if(remote.playerControl.attEquip[1].weapon)
          { remote.playerControl.AI.attackMode = eAttackMode.melee; }
          else
          if(remote.playerControl.attEquip[2].weapon)
          { remote.playerControl.AI.attackMode = eAttackMode.ranged; }
          else
          { remote.playerControl.AI.attackMode = eAttackMode.fist; }
        }      
        remote.playerControl.SetAnimStats();
      }

        // The walk animation speed is the movement speed divided by 4; a speed of 8 gives 2.
        remote.playerControl.animator.SetFloat("walkSpeed", remote.playerControl.movement.speed/4);
        remote.playerControl.animator.SetFloat("idleWalkFactor", 0f);
      
      // After a death respawn, life is restored, the dead flag is cleared, the respawn animation
      // and particles are played, and respawnStartTime is stored. The finishing stage waits on
      // that time.
      if(remote.playerControl.AI.spawnAfterDeath == true)
      { remote.playerControl.life = remote.playerControl.lifeMax;
        remote.playerControl.AI.dead = false;
        remote.playerControl.AI.spawnAfterDeath = false;
        remote.playerControl.animator.SetTrigger("respawn");
        StartParticleFX(remote.playerControl.transform.position, eParticleFX.respawn, 0);
        LevelLoadingEvent.respawnStartTime = Time.time;
      }

        LevelLoadingEvent.stage  = eLoadLevelStage.init_NPCs;
        LevelLoadingEvent.progress = 0.94f;
      break;

      case eLoadLevelStage.init_NPCs:

      // The scene is searched for every NPC, and each is initialized only now that the level
      // geometry and player exist.
      NPC[] npcs = UnityEngine.Object.FindObjectsOfType<NPC>();
            foreach (var npc in npcs)
            {
                npc.Initialize();
            }
        // Quests tied to this dungeon are updated once the NPCs are ready.
        remote.questControl.UpdateDungeonLinkedQuests(dungeon);

        LevelLoadingEvent.stage  = eLoadLevelStage.init_sound;
        LevelLoadingEvent.progress = 0.99f;
      break;


    case eLoadLevelStage.init_sound:

        // music
        initStopEventMusic();
 
        // ambientLoop
        if(dungeon.ambientLoop != null)
        { ambientLoopSpeaker.clip = dungeon.ambientLoop; 
          ambientLoopSpeaker.Play();
        }
        
        // ambientClip
        ambientClips  = dungeon.ambientClips;
        ambientDelay  = dungeon.ambientDelay;
        ambientLastTime = Time.time;

        // On touch screens, ambient light is raised by 1.5 times the dungeon value; 0.8 becomes
        // 1.2.
        if(isTouchScreen)
        { ambientLight.intensity = dungeon.ambientLightIntensity * 1.5f;
        }

        if(LevelLoadingEvent.levelToLoad.sfxAmbientMusic != null)
        { SfxPlay(eUIsoundType.user, eUIspeakerType.music, LevelLoadingEvent.levelToLoad.sfxAmbientMusic); }

        
        // Check if any Placeholder are left in the Level ...
        Placeholder[] placeholders = UnityEngine.Object.FindObjectsOfType<Placeholder>();

        // Any Placeholder still present is logged and removed with DestroyImmediate, so it is gone
        // before play starts rather than at the end of the frame.
        if(placeholders.Length > 0)
        {
          Debug.Log("there are still " + placeholders.Length + " Placeholders left in the Level:");
          for (int ph = 0; ph < placeholders.Length; ph++)
          {
            Debug.Log("destroyed :" + placeholders[ph].name);

            UnityEngine.Object.DestroyImmediate(placeholders[ph].gameObject);
          }

        }


        // The camera is snapped to the player before the loading screen is hidden.
        InstanceFinder.Find<CameraMovement>().transform.position = remote.playerControl.transform.position;

        // The loading screen is hidden here, while the finishing stage may still be waiting.
        showLoadingScreen = false;               

        AdjustDynamicLight();
        SetShadowQuality(gameSettings.renderShadows);
        SetLightQualityHigh(gameSettings.lightQualityHigh);
        LevelLoadingEvent.stage  = eLoadLevelStage.finishing;
      break;


    case eLoadLevelStage.finishing:

      // The finishing stage repeats on each call until more than 1.5 seconds have passed since
      // respawnStartTime, which gives the respawn animation time to play before control returns.
      if(Time.time - LevelLoadingEvent.respawnStartTime > 1.5f)
      {  
        hintsLockScreenTouch = false;
        hintsActive = false;
                
          // From here on, loading is no longer in progress and the dungeon counts as ready to
          // play.
          LevelLoadingEvent.inProgress = false;
          LevelLoadingEvent.dungeonIsReadyToPlay = true;
          // Every type except arena resets the cleared flag. Only regular levels and hell record a
          // start time and use the stage's average play time as the expected duration.
          if(dungeon.type != eLevelType.arena)
          {
            stats[arcade.stageIndex].cleared = false;
          }
          if(dungeon.type != eLevelType.hub)
          {   
            if(dungeon.type != eLevelType.arena)
            {
              stats[arcade.stageIndex].startTime = Time.time;

              arcade.timeStart = Time.time;
              arcade.timeDurationDungeon = stats[arcade.stageIndex].averagePlayTime;
            }
             SfxPlay(eUIsoundType.user, eUIspeakerType.select, sfxDungeonEvent[4]);
          }
            // move HUD-stuff
            if(dungeon.type == eLevelType.hell)
            { portalHUD.transform.localPosition = new Vector3(0.96f,0,0);
            }
            else
            { portalHUD.transform.localPosition = new Vector3(10,0,0);
            }
            
            //show hud
            ShowHUD(true);
          

          // On a new game start, settings are applied, all cooldowns are reset through -1, item
          // lists are collected and tutorial hint 2 is started.
          if(LevelLoadingEvent.newGameStart)
          {
            UpdateGameSettings();
            remote.skillButtonControl.ResetCooldowns(-1);
            
            remote.itemControl.CheckDupeItems();
            remote.itemControl.GetAllUniqueItems();
            remote.itemControl.GetAllSetItems();

            InitTutorialHint(2);
          }

          allEnemiesSleep = false;
      
          List<string> s = new List<string>();

          // In arena mode, the minimap is centred on the player position with x and z doubled.
          // Either a point-reset or an arena-start message is shown, the session is saved, and the
          // arena control stage is set to start.
          if(gameSettings.arcadeMode == eArcadeMode.arena)
          {
            remote.minimapControl.UpdateMinimap(new Vector2(remote.playerControl.transform.position.x*2, remote.playerControl.transform.position.z*2), true);
            remote.minimapControl.EnableRenderer(gameSettings.showMinimap);
            if(gotPointReset)
            {
              gotPointReset = false;
              s.Add(keyword.msg_playerReset00);
              s.Add(keyword.msg_playerReset01);
              s.Add(keyword.msg_playerReset02);
              InitOnScreenMessage(eMessageType.center, s, eMessagePos.up, 16,0,0);
              // After a point reset, skill slots 4, 3 and 2 are filled with entries (0,0), (1,0)
              // and (2,0), and the skill buttons are refreshed.
              remote.skillControl.skillsEquip[4] = new Vector2Int(0, 0);
              remote.skillControl.skillsEquip[3] = new Vector2Int(1, 0);
              remote.skillControl.skillsEquip[2] = new Vector2Int(2, 0);
              remote.skillControl.UpdateSkillButtonControl();
            }
            else
            {
              arenaMessage.Clear();
              arenaMessage.Add(keyword.msg_arenaStart);
              arenaMessage.Add(keyword.msg_arenaFirstWave);
              InitOnScreenMessage(eMessageType.arenaMessage2L, arenaMessage, eMessagePos.up, 4,0,0);
              
            }
            arcade.deflowered = true;
            arenaControl.data_savedScore = 0;
            arenaControl.data_savedStage = 0;
            SaveGame();
            // continueArcadeSession is cleared and the settings are saved right after SaveGame.
            gameSettings.continueArcadeSession = false;
            FileIO.SaveGameSettings(gameSettings, true);
            remote.gameSettingsControl.SavePlayerPinUp();


            arenaControl.controlStage = eArenaControlStage.start;
          }
          else if(gameSettings.arcadeMode == eArcadeMode.rush)
          {
            // In rush mode, dungeon and hell levels enable the minimap and show a level-specific
            // start message at the bottom.
            if(dungeon.type == eLevelType.dungeon || dungeon.type == eLevelType.hell)
            {
              remote.minimapControl.UpdateMinimap(new Vector2(remote.playerControl.transform.position.x*2, remote.playerControl.transform.position.z*2), true);
              remote.minimapControl.EnableRenderer(gameSettings.showMinimap);

              if(dungeon.type == eLevelType.dungeon)
              {
                s.Add(keyword.msg_StageStart);

                InitOnScreenMessage(eMessageType.center, s, eMessagePos.down, 4,0,0);
              }
              else
              if(dungeon.type == eLevelType.hell)
              {
                s.Add(keyword.msg_SheepStart);

                InitOnScreenMessage(eMessageType.center, s, eMessagePos.down, 4,0,0);
              }
            }
            else
            if(dungeon.type == eLevelType.hub)
            {            
              remote.minimapControl.EnableRenderer(false);
              if(gotPointReset)
              {
                gotPointReset = false;
                s.Add(keyword.msg_playerReset00);
                s.Add(keyword.msg_playerReset01);
                s.Add(keyword.msg_playerReset02);
                InitOnScreenMessage(eMessageType.center, s, eMessagePos.up, 16,0,0);
                remote.skillControl.skillsEquip[4] = new Vector2Int(0, 0);
                remote.skillControl.skillsEquip[3] = new Vector2Int(1, 0);
                remote.skillControl.skillsEquip[2] = new Vector2Int(2, 0);
                remote.skillControl.UpdateSkillButtonControl();
              }
              else
              if(arcade.stageIndex == arcade.maxStage)
              {
                InstanceFinder.Find<SwitchObjects>().EnableSwitch(arcade.sgOpen,false);
                              
                s.Add(keyword.msg_masteredDiff00 + " " + keyword.enumDifficulty[(int)(arcade.difficulty)]);

                if(arcade.difficulty == eGameDifficulty.Purgatory)
                {
                  gameSettings.difficultyLimit = eGameDifficulty.Inferno;
                  s.Add(keyword.msg_masteredDiff01 + " " + keyword.enumDifficulty[2]);
                  InitOnScreenMessage(eMessageType.center, s, eMessagePos.down, 8,0,0);
                }
                else
                if(arcade.difficulty == eGameDifficulty.Atrium)
                {
                  gameSettings.difficultyLimit = eGameDifficulty.Purgatory;
                  s.Add(keyword.msg_masteredDiff01 + " " + keyword.enumDifficulty[1]);
                  InitOnScreenMessage(eMessageType.center, s, eMessagePos.down, 8,0,0);
                }
              }
              else
              {
              s.Add(keyword.msg_hubStart00);
              s.Add(keyword.msg_hubStart01);
              s.Add(keyword.msg_hubStart02);
              InitOnScreenMessage(eMessageType.center, s, eMessagePos.down, 3,0,0);

              }
              // Every rush hub arrival saves the game, the stash, the settings and the player
              // pin-up.
              arcade.deflowered = true;
              SaveGame();
              SaveStash();
              gameSettings.continueArcadeSession = false;
              FileIO.SaveGameSettings(gameSettings, true);
              remote.gameSettingsControl.SavePlayerPinUp();

              // Rewards queued for the next hub are dropped at the player's position, and the
              // queue is then cleared so the items drop only once.
              if(remote.rewardControl.itemsToDropInNextHUB.Count > 0)
              {
                foreach (ItemClass item in remote.rewardControl.itemsToDropInNextHUB)
                {
                  remote.lootControl.addToFloor(item, remote.playerControl.transform.position, true);
                }
                remote.rewardControl.itemsToDropInNextHUB.Clear();
              }
            }
          }

	    // Once the level is ready, input is reinitialized, unused assets are unloaded and garbage
	    // collection runs.
	    remote.inputControl.Initialize();
        Resources.UnloadUnusedAssets();
	   	GC.Collect();               
	    InstanceFinder.CollectGarbage();
      }
      break;
    }
}

/// <summary>
/// A hint starts only when hints are enabled and it has not been triggered before. Starting it ends
/// every other triggered hint that is started or active by marking it done, so one hint runs at a
/// time; for example, starting hint 2 closes an active hint 0.
/// </summary>
public void InitTutorialHint(int index)
{
  if(gameSettings.showHints == true 
     && tutorial[index].triggered == false)
  { hintsActive = true;
    tutorial[index].triggered = true;
    tutorial[index].timeStarted = Time.time;
    tutorial[index].started = true;
    
    for (int i = 0; i < tutorial.Length; i++)
    {
      if(i != index && tutorial[i].triggered == true)
      { if(tutorial[i].started == true || tutorial[i].active == true)
        { tutorial[i].started = false;
          tutorial[i].active = false;
          tutorial[i].done = true;
        }
      }
    }
  }  
}

/// <summary>
/// The HUD is hidden by moving it 10 units up out of view, and shown by returning it to the local
/// origin.
/// </summary>
public void ShowHUD(bool isVisible)
{
  if(isVisible)
  {
    HUD.transform.localPosition    = Vector3.zero;
  }
  else
  {
    HUD.transform.localPosition    = new Vector3(0,10,0);
  }
}

/// <summary>
/// Passing true hides both side HUDs by moving them up 10 units. Passing false restores the
/// positions stored in leftHudPos and rightHudPos.
/// </summary>
public void HideArenaHUD(bool active)
{
  if(!active)
  {
    leftHUD.transform.localPosition = leftHudPos;
    rightHUD.transform.localPosition = rightHudPos;
  }
  else
  {
    leftHUD.transform.localPosition    = new Vector3(0,10,0);
    rightHUD.transform.localPosition   = new Vector3(0,10,0);
  }
}

/// <summary>
/// Closes the GUI interfaces, hides the HUD, turns hints off in the settings and clears the enemy
/// info panel by passing null.
/// </summary>
public void HideInterfaces()
{
  Debug.Log("Hide Interfaces");
  CloseGUIInterfaces();
  ShowHUD(false);
  gameSettings.showHints = false;
  InstanceFinder.Find<GUI_target>().InitEnemyInfo(null);
}


}
