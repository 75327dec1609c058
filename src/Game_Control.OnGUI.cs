/*
 * Draws the game's immediate-mode overlay each GUI pass and turns button clicks into game-state
 * changes. A broken-player-data screen or the loading screen, when active, replaces everything
 * else and ends the pass early. Once the dungeon is ready, the arena score panel, minimap name,
 * FPS counter, tutorial hints, floating damage numbers, the enemy debug list and one on-screen
 * message box are layered in that order. The message box runs a fade-in, stay, fade-out timer held
 * in the shared message object, and its buttons save progress, set the LevelLoadingEvent fields
 * and start a dungeon or scene load. A developer command console can be drawn over the dungeon
 * view.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public partial class Game_Control : MonoBehaviour {

	/// <summary>
	/// Unity may call this several times per frame, once per GUI event (layout, repaint, mouse,
	/// keyboard). Time-driven updates below are therefore limited to the repaint event, while
	/// buttons run on every event so clicks register.
	/// </summary>
	void OnGUI() {
		//-----Skin------------
        GUI.skin = guiSkinIblis;

		// Depth 0 sets where this overlay sits relative to other OnGUI scripts; lower depth is
		// drawn on top.
		GUI.depth = 0;

		//-------- player data broken ---------
		if (playerDataBroken) {
			// Color is reset to white first so the full-screen texture is not tinted by whatever
			// color the previous pass left set.
			GUI.color = Color.white;
			GUI.DrawTexture (new Rect (0,0,Screen.width,Screen.height), loadingScreen, ScaleMode.StretchToFill);
			GUI.color = Color.red;
			// Font sizes are set through a style's index in customStyles, while labels pick the
			// style by name. Index 7 is paired with "bold_center" throughout, so the indices and
			// names must keep pointing at the same styles in guiSkinIblis.
			GUI.skin.customStyles [7].fontSize = (int)(0.4f * boxSide);
			// A zero-size rect at the screen centre, combined with a centred style, places the
			// text around the midpoint.
			GUI.Label (new Rect (Screen.width / 2, Screen.height / 2, 0,0), "ERROR READING PLAYERDATA\n\nLoading Start Menue", "bold_center");
			// Returning here means nothing else (HUD, messages, console) is drawn or clickable
			// while the error screen shows.
			return;
		}

		// Gray remains the active tint for any later draw that does not set its own color.
		GUI.color = Color.gray;
		GUI.skin.customStyles [5].fontSize = (int)(0.2f * boxSide);

		//--------level loading ------------
		if (showLoadingScreen) {
			// The loading screen also returns early, so no HUD or message buttons can be pressed
			// during a load.
			GUI.color = Color.white;
			GUI.DrawTexture (new Rect (0,0,Screen.width,Screen.height), loadingScreen, ScaleMode.StretchToFill);

			GUI.color = Color.white;
			// The bar is layered as background, then fill, then frame, so the frame is drawn over
			// the edge of the fill.
			GUI.DrawTexture (rectLoadingBar, texLoadingBarBG,ScaleMode.StretchToFill,true);
			// Only the fill width is scaled. For example, a 400 px fill rect with loadingBarScale
			// 0.25 is drawn 100 px wide from its left edge.
			GUI.DrawTexture (new Rect(rectLoadingBarFill.xMin,rectLoadingBarFill.yMin,rectLoadingBarFill.width * loadingBarScale,rectLoadingBarFill.height), texLoadingBarFill,ScaleMode.StretchToFill,true);
			GUI.DrawTexture (rectLoadingBar, texLoadingBarFrame,ScaleMode.StretchToFill,true);

			return;
		}

		//-------------- dungeonInfo -----------
		if (LevelLoadingEvent.dungeonIsReadyToPlay) {
			// The info HUD and message boxes are skipped while guiInfo[0] is off or the shop GUI
			// is open. The developer console further down is not affected by this check.
			if (guiInfo[0].on && !remote.shopControl.guiActive) {
				// Restricting drawing to repaint keeps the per-frame clearing of
				// arenaMultiplierPos (below) to once per frame.
				if (Event.current.type == EventType.repaint) {
					if(gameSettings.arcadeMode == eArcadeMode.arena) {

						// The arena panel is drawn only in arena mode: a score caption, an
						// optional multiplier, stage and wave info, and the score itself.
						GUI.color = colorArcadeText;
						GUI.skin.customStyles [8].fontSize = (int)(boxSide * fontSizeArcadeText);
						GUI.Label (rectArcadeText,keyword.msg_score, "bold_right");

						GUI.skin.customStyles [6].fontSize = (int)(boxSide * fontSizeArcadeText);
						// The multiplier is shown only when above 1, so a plain x1 is never
						// displayed.
						if(arenaControl.scoreMultiplier > 1) {
							GUI.color = colorMinimapName;
							GUI.Label (rectArcadeScoreMulti, string.Format("x{0}",arenaControl.scoreMultiplier), "bold_left");
						}

						GUI.color = colorArcadeText;
						if(arenaControl.controlStage == eArenaControlStage.waveSpawn || arenaControl.controlStage == eArenaControlStage.wavePlay) {
							// The time bonus is the time left before the wave's goal time. For
							// example, goal 120 s with 112.5 s played gives 7.5 s.
							float playTimeBonus = arenaControl.wavePlayGoalTime - arenaControl.currentPlayTime;
							if(playTimeBonus >= 0) {
								// Under 10 seconds of bonus left, the text turns orange. Its
								// alpha, (sin(t·6)+3)/4, pulses between 0.5 and 1.
								if(playTimeBonus < 10) {
									GUI.color = new Color(1f,0.5f,0f,(Mathf.Sin(Time.time * 6) + 3) / 4);
								}
								// Only the Minutes and Seconds parts are printed, so 75.4 s shows
								// as "01:15". Any hours part would be dropped.
								TimeSpan timeBonus = TimeSpan.FromSeconds(playTimeBonus);
								// stageIndex and waveIndex are zero-based and are shown one-based.
								GUI.Label (rectArcadeInfo, string.Format("stage:{0:0} wave:{1:0} time:{2:D2}:{3:D2}",arenaControl.stageIndex + 1,arenaControl.waveIndex + 1, timeBonus.Minutes, timeBonus.Seconds), "bold_left");
							}else{
								// Once the goal time has passed (negative bonus), the timer is
								// replaced by the "no timeBonus" text.
								GUI.Label (rectArcadeInfo, string.Format("stage:{0:0} wave:{1:0} no timeBonus",arenaControl.stageIndex + 1,arenaControl.waveIndex + 1, arenaControl.stressFactor), "bold_left");
							}
						}else {
							GUI.Label (rectArcadeInfo, string.Format("stage:{0:0} wave:{1:0}",arenaControl.stageIndex + 1,arenaControl.waveIndex + 1), "bold_left");
						}
						// A new high score makes the score pulse yellow, with alpha between 0.5
						// and 1, using the same sine formula as the timer.
						if(arenaControl.gotHiscore) {
							GUI.color = new Color(1f,1f,0.1f,(Mathf.Sin(Time.time * 6) + 3) / 4);
						}else {
							GUI.color = colorArcadeScore;
						}
						GUI.skin.customStyles [8].fontSize = (int)(boxSide * fontSizeArcadeScore);
						// The "##,#" pattern inserts group separators, so 1234567 shows as
						// "1,234,567" (the separator depends on the culture). A score of 0
						// produces an empty string.
						GUI.Label (rectArcadeScore, string.Format("{0:##,#}",arenaControl.score), "bold_right");

						// Each queued screen position shows the next multiplier value
						// (scoreMultiplier + 1) as a popup.
						if(arenaMultiplierPos.Count > 0) {
							for(int d = arenaMultiplierPos.Count - 1 ; d >= 0 ; d--) {
								GUI.color = colorMinimapName;
								GUI.skin.customStyles [7].fontSize = (int)(boxSide * fontSizeArcadeText);
								GUI.Label (new Rect(arenaMultiplierPos[d].x, arenaMultiplierPos[d].y, 0,0), string.Format("x{0:0}",arenaControl.scoreMultiplier + 1), "bold_center");
							}
							// The positions are cleared after one repaint, so each popup lasts a
							// single frame unless code elsewhere queues it again.
							arenaMultiplierPos.Clear();
						}

					}

					// The minimap title combines the dungeon name with the difficulty label looked
					// up by enum index. keyword.enumDifficulty must therefore have an entry for
					// every difficulty value.
					GUI.skin.customStyles [7].fontSize = (int)(boxSide * fontSizeMinimap);
					GUI.color = colorMinimapName;
					// Each occurrence of "Stage" in the stored name is replaced with the fixed
					// replacement text. Because the replacement does not contain "Stage",
					// repeating this every frame changes the name only the first time.
					dungeon.nameID = dungeon.nameID.Replace("Stage", "关卡");
					GUI.Label (rectMinimapName, string.Format("{0} ({1})",dungeon.nameID,keyword.enumDifficulty[(int)arcade.difficulty]), "bold_center");

					//------------ frames per second ------------
					if(gameSettings.showFps) {
						// The FPS readout draws a black backing texture first, then right-aligned
						// text showing lastFpsCount with no decimals.
						GUI.color = Color.white;
						GUI.DrawTexture (rectFPSbg, black);
						GUI.skin.customStyles [5].fontSize = (int)(boxSide * 0.24f);
						GUI.Label (rectFPS, string.Format("{0:0}",lastFpsCount), "normal_right");
					}
				}

				//----------------- hints ---------------------------
				if(gameSettings.showHints && (dungeon.type != eLevelType.hub)) {
					// Each tutorial entry moves through a small state machine: started, then
					// active once its delay has passed, then done once OK is pressed. Entries that
					// are done are skipped. This block runs on every GUI event, not only repaint,
					// so the OK button receives clicks.
					for(int h = 0 ; h < tutorial.Length ; h++) {
						if(!tutorial[h].done) {
							if(tutorial[h].started) {
								// A started hint becomes active once its delay has elapsed since
								// timeStarted. While it is active, hintsLockScreenTouch is raised.
								if(Time.time - tutorial[h].timeStarted > tutorial[h].delay) {
									tutorial[h].started = false;
									tutorial[h].active = true;
									hintsLockScreenTouch = true;
								}
							}else if(tutorial[h].active) {
								GUI.color = Color.white;
								GUI.DrawTexture (tutorial[h].rectTextBox,texTutorialBG);

								GUI.skin.customStyles [6].fontSize = (int)(boxSide * 0.26f);
								GUI.Label(tutorial[h].rectText,tutorial[h].text,"bold_left");

								// This alpha, (sin(t·6)+2)/3, pulses the hint picture's brightness
								// between one third and full.
								float alpha = (Mathf.Sin(Time.time * 6) + 2) / 3;
								GUI.color = new Color(alpha,alpha,alpha,1f);
								GUI.DrawTexture (tutorial[h].rectTexture,tutorial[h].texture);

								// Pressing OK closes the hint and releases the touch lock and
								// hintsActive, then may chain to a follow-up hint.
								if(GUI.Button(tutorial[h].rectOK, texOkButton, "button")) {
									tutorial[h].done = true;
									tutorial[h].active = false;
									hintsLockScreenTouch = false;
									hintsActive = false;
									// The chain order is: 2 leads to 0, 0 to 1, 1 to 6, and 6 to
									// 8. Any other hint ends without a follow-up.
									switch(h) {												// if clicked OK check for next hint to display
									case 0:		InitTutorialHint(1);	break;				// first move -> info dungeon
									case 1:		InitTutorialHint(6);	break;				// first attack -> HUD
									case 2: 	InitTutorialHint(0);	break;				// info dungeon -> first move
									case 6:		InitTutorialHint(8);	break;				// Info HUD -> dock
									default:	break;
									}
								}
								
								GUI.color = Color.white;
							}else {
								// An idle hint that is flagged random starts itself, but only
								// while no other hint is active.
								if(!hintsActive) {
									if(tutorial[h].random) {
										InitTutorialHint(h);								// just random
									}
								}
							}
						}
					}
				}

				//----------------HUD --------------------
				if(dungeon.type != eLevelType.hub) {
				// The floating damage numbers and the enemy debug list are drawn only outside the
				// hub and only on repaint. This matters because their progress advances by
				// Time.deltaTime and must do so once per frame.
				if(Event.current.type == EventType.repaint) {

					//------------ damage messages ---------------------
					if(damageList.Count > 0) {
						// The list is walked backwards so that RemoveAt does not shift entries
						// that have not been visited yet.
						for(int d = damageList.Count - 1 ; d >= 0 ; d--) {
							// An entry is removed once progress passes 1. Since progress grows by
							// deltaTime, each number lives about one second.
							if(damageList[d].progress > 1) {
								damageList.RemoveAt(d);
							}else {
								// Progress is changed on a copy, and the copy is written back at
								// the end of the else branch.
								strDamageMessage temp = damageList[d];
								temp.progress += Time.deltaTime;
								// As progress goes from 0 to 1, the number fades out, grows up to
								// double size and rises by half a box side. For example, at
								// progress 0.5 it is at 50% alpha, 1.5× size and boxSide/4 higher.
								GUI.color = damageList[d].color * new Color(1,1,1,1 - temp.progress);
								GUI.skin.customStyles [7].fontSize = (int)(boxSide * editFontSizeDamage * (1 + temp.progress) * damageList[d].scale);
								GUI.Label (new Rect(damageList[d].pos.x, damageList[d].pos.y - ((temp.progress * boxSide) / 2f),0,0), damageList[d].damage, "bold_center");
								damageList[d] = temp;
							}
						}
						GUI.color = Color.white;
					}

					//----------- enemyList --------------------
					if(showEnemyList) {
						// This is a debug readout of the three spawnControl enemy lists:
						// enemies[0] shows only a count, enemies[1] lists each entry, and
						// enemies[2] shows a count.
						GUI.skin.customStyles [3].fontSize = (int)(boxSide * 0.24f);
						GUI.color = Color.cyan;
						GUI.Label (new Rect(0, 3.0f * boxSide,0,0), "isActive: " + remote.spawnControl.enemies[0].Count, "normal_left");
						GUI.skin.customStyles [3].fontSize = (int)(boxSide * 0.24f);
						GUI.color = Color.white;
						// The label text uses rich-text color tags. Each entry in enemies[1]
						// appends either "null", its distance to the player truncated to an int,
						// or "dead".
						String enmInfo = "<color=#2EFE2E>targetable</color>(" + remote.spawnControl.enemies[1].Count.ToString() + ")";
						foreach(Enemy_Control enm in remote.spawnControl.enemies[1]) {
							enmInfo += ", ";
							if(enm == null) enmInfo += "<b><color=#FF00FF>null</color></b>";
							else if(enm.AI.isAlive) enmInfo += "<b><color=#2EFE2E>" + ((int)enm.distanceToPlayer).ToString() + "</color></b>";
							else enmInfo += "<color=#FF0000>dead</color>";
						}
						GUI.Label (new Rect(0, 3.3f * boxSide,0,0), enmInfo, "normal_left");
						GUI.skin.customStyles [3].fontSize = (int)(boxSide * 0.24f);
						GUI.color = Color.yellow;
						GUI.Label (new Rect(0, 3.6f * boxSide,0,0), "in fight: " + remote.spawnControl.enemies[2].Count, "normal_left");
					}
				}
				}

					//----------------- message ------------------
					if(message.showGUI){
						// The message timer advances only on repaint, so the fades run once per
						// frame. The buttons below run on every event.
						if(Event.current.type == EventType.repaint){
							// deltaTime measures time since the current phase began. Each phase
							// change resets startTime.
							message.deltaTime = Time.time - message.startTime;
							switch(message.state){
							case eMessageState.fadeIn:
								// During fade-in, alpha rises linearly. For example, with
								// fadeInDuration 0.5 s and 0.25 s elapsed, alpha is 0.5.
								if(message.deltaTime > message.fadeInDuration){
									message.startTime = Time.time;
									message.state = eMessageState.stay;
									message.alphaCol = new Color(1,1,1,1f);
								}else{
									message.alphaCol = new Color(1,1,1,(message.deltaTime / message.fadeInDuration));
								}
								break;
							case eMessageState.stay:
								// Without stayTimer, the message stays until one of its buttons
								// changes the state.
								if(message.stayTimer){
									if(message.deltaTime > message.stayDuration){
										message.startTime = Time.time;
										message.state = eMessageState.fadeOut;
									}
								}
								break;
							case eMessageState.fadeOut:
								// When fade-out finishes, showGUI is turned off, which hides the
								// message on the next pass.
								if(message.deltaTime > message.fadeOutDuration){
									message.showGUI = false;
								}else{
									message.alphaCol = new Color(1,1,1,1 - (message.deltaTime / message.fadeOutDuration));
								}
								break;
							}
						}

						// The header gets the same "Stage" replacement as the minimap name.
						message.header = message.header.Replace("Stage", "关卡");
						
						// Each message type picks its textures, styles and buttons. Types with no
						// buttons draw only on repaint. Buttons appear only in the stay phase, so
						// nothing is clickable during a fade.
						switch(message.type){
						case eMessageType.center:								//------- player Info -------
							// The center message is purely informative: a background plus one line
							// of text in colorInfo.
							if(Event.current.type == EventType.repaint){
								GUI.color = Color.white * message.alphaCol;
								GUI.DrawTexture (message.rectTexture, message.texMsgStandard,ScaleMode.StretchToFill,true);
								
								GUI.color = message.colorInfo * message.alphaCol;  
								GUI.skin.customStyles [1].fontSize = (int)(boxSide * message.fontSizeText);
								GUI.Label (message.rectText,message.text , "header_center");
							} 
							break;
						case eMessageType.enterStage:						//----------- stageFinished ----------
							// In the button-bearing types, colors are multiplied by alphaCol so
							// the box fades along with the timer, and are reset to white before
							// the buttons are drawn.
							GUI.color = Color.white * message.alphaCol;
							GUI.DrawTexture (message.rectTexture, message.texMsgStandard,ScaleMode.StretchToFill,true);
							GUI.color = message.colorText * message.alphaCol;  
							GUI.skin.customStyles [4].fontSize = (int)(boxSide * message.fontSizeText);
							GUI.Label (message.rectText,message.text , "normal_center");
							GUI.color = message.colorHeader * message.alphaCol;
							GUI.skin.customStyles [1].fontSize = (int)(boxSide * message.fontSizeHeader);
							GUI.Label (message.rectHeader,message.header , "header_center");
							// Continue moves to the next standard stage and cleans the current
							// dungeon. Cancel fades the box out and drops the request.
							if(message.state == eMessageState.stay){
								GUI.color = Color.white;
								if(GUI.Button(message.rectButtonLeft, message.texBtContinue, "button")){ //----- left button (continue)--------
									message.showGUI = false;
									message.requestActive = false;
									remote.gameSettingsControl.SaveArcadeGame(playerName);
									remote.gameSettingsControl.SavePlayerPinUp();
									// The destination stage is recorded in LevelLoadingEvent so
									// the loader knows which stage to save.
									arcade.stageIndex++;
									LevelLoadingEvent.dungeonStageToSave = arcade.stageIndex;
									LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerEntry;
									LevelLoadingEvent.stage = eLoadLevelStage.clean_dungeon;
									SfxPlay (eUIsoundType.user, eUIspeakerType.select, sfxDungeonEvent[2]);
									// An addStageOnDeath of -1 makes a death in the newly entered
									// stage drop arcade.stageIndex back by one in the revive
									// branch. For example, entering stage 3 from 2 and then dying
									// sets the stage back to 2.
									addStageOnDeath = -1;
									InitLoadDungeon(eLevelType.standard);
								}
								// Cancel only starts the fade-out; showGUI stays on until the fade
								// ends.
								if(GUI.Button(message.rectButtonRight, message.texBtCancel, "button")){ //----- right button () --------------
									message.startTime = Time.time;
									message.state = eMessageState.fadeOut;
									message.requestActive = false;
								}
							}
							break;
						case eMessageType.finishStage:								//------------- finish stage ----------
							GUI.color = Color.white * message.alphaCol;
							GUI.DrawTexture (message.rectTexture, message.texMsgStandard,ScaleMode.StretchToFill,true);
							GUI.color = message.colorText * message.alphaCol;
							GUI.skin.customStyles [4].fontSize = (int)(boxSide * message.fontSizeText);
							GUI.Label (message.rectText,message.text , "normal_center");
							GUI.color = message.colorHeader * message.alphaCol;  
							GUI.skin.customStyles [1].fontSize = (int)(boxSide * message.fontSizeHeader);
							GUI.Label (message.rectHeader,message.header , "header_center");
							if(message.state == eMessageState.stay){
								GUI.color = Color.white;
								if(GUI.Button(message.rectButtonLeft, message.texBtContinue, "button")){ //----- left button (next stage)--------
									// At most one saved dungeon is removed, either the one for
									// this stage type and index or the first one with a lower
									// stage index. The break stops the loop right after removing
									// it.
									if((remote.dungeonControl.dungeonSaveList.Count > 0) && (remote.playerControl != null)) {
										for(int d = 0 ; d < remote.dungeonControl.dungeonSaveList.Count ; d++) {
											if(remote.dungeonControl.dungeonSaveList[d].stageType == dungeon.type && remote.dungeonControl.dungeonSaveList[d].stageIndex == arcade.stageIndex) {
												remote.dungeonControl.dungeonSaveList.RemoveAt(d);
												Debug.Log("saved dungeon deleted after finishing it");
												break;
											}else if(remote.dungeonControl.dungeonSaveList[d].stageIndex < arcade.stageIndex) {
												remote.dungeonControl.dungeonSaveList.RemoveAt(d);
												Debug.Log("saved previous dungeon deleted after finishing next");
												break;
											}
										}
									}
									message.showGUI = false;
									message.requestActive = false;
									// Play time is added to the stage stats only on the first
									// clear. The amount is the time since the stage's startTime.
									if(!stats[arcade.stageIndex].cleared) {
										Debug.Log("playtime + " + (Time.time - stats[arcade.stageIndex].startTime));
										ADHelper.Instance.CloseBanner();
										stats[arcade.stageIndex].playtime += (Time.time - stats[arcade.stageIndex].startTime);
									}
									SfxPlay (eUIsoundType.user, eUIspeakerType.select, sfxDungeonEvent[1]);
									// The dungeon is reset before the arcade game and pin-up are
									// saved, and the tier-up reward starts last.
									ResetOnDeathOrLeave();	// destroys also playerShots
									remote.gameSettingsControl.SaveArcadeGame(playerName);
									remote.gameSettingsControl.SavePlayerPinUp();
									remote.rewardControl.InitTierup();
								}
								if(GUI.Button(message.rectButtonRight, message.texBtCancel, "button")){ //----- right button () --------------
									message.requestActive = false;
									message.startTime = Time.time;
									message.state = eMessageState.fadeOut;
								}
							}
							break;
						case eMessageType.revive:						//----------- player Dead -------
							GUI.color = Color.white * message.alphaCol;
							GUI.DrawTexture (message.rectTexture, message.texDead,ScaleMode.StretchToFill,true);
							// The death box shows the texDead background and the "you died" text,
							// plus an optional detail line when message.text is set.
							GUI.skin.customStyles [1].fontSize = (int)(boxSide * (message.fontSizeRank * 1.2f));
							GUI.Label (new Rect(Screen.width / 2, message.rectTexture.yMin + (boxSide * 1.5f), 0, 0),keyword.msg_youDied, "header_center");

							if(!string.IsNullOrEmpty(message.text)) {
								GUI.color = Color.white * message.alphaCol;
								GUI.skin.customStyles [7].fontSize = (int)(boxSide * message.fontSizeText);
								GUI.Label (message.rectText,message.text , "bold_center");
							}

							if(message.state == eMessageState.stay){
								GUI.color = Color.white;
								// At stage 0 on Atrium there is no revive. The only button ends
								// the game through gameSettingsControl.EndGame.
								if(arcade.stageIndex == 0 && arcade.difficulty == eGameDifficulty.Atrium){				//	do not revive : give up !
									if(GUI.Button(message.rectButtonCenter, message.texBtContinue, "button")){ //----- left button (return to hub)--------
										message.showGUI = false;
										message.requestActive = false;
										remote.gameSettingsControl.EndGame();
									}
								}else {
									// Revive sends an analytics event (with the stage 1-based),
									// resets the dungeon, and then returns the player to the hub
									// depending on the dungeon type.
									if(GUI.Button(message.rectButtonCenter, message.texBtRevive, "button")){ //----- left button (return to hub)--------
										message.showGUI = false;
										message.requestActive = false;

										Analytics.CustomEvent("playerDied", new Dictionary<string, object>
										                      {
										                      	{ "difficulty", arcade.difficulty},
										                      	{ "stage", (arcade.stageIndex+1)},
										                      	{ "dungeonType", dungeon.type},
										                      	{ "level", remote.playerControl.lvl},
										                      	{ "levelCap", remote.shopControl.shopInfo.levelCap}
										                      });

										SfxPlay (eUIsoundType.user, eUIspeakerType.select, sfxDungeonEvent[1]);
										ResetOnDeathOrLeave();	// destroys also playerShots
										
										if(dungeon.type == eLevelType.standard){
											// The dungeon to save is the stage where the player
											// died. arcade.stageIndex is adjusted afterwards by
											// addStageOnDeath (-1 after entering through the
											// enterStage message, 0 after a replay or difficulty
											// change).
											LevelLoadingEvent.dungeonStageToSave = arcade.stageIndex;
											arcade.stageIndex += addStageOnDeath;
											remote.gameSettingsControl.SaveArcadeGame(playerName);
											LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerEntry;
											LevelLoadingEvent.stage = eLoadLevelStage.save_dungeon;
											InitLoadDungeon(eLevelType.hub);
										}else if(dungeon.type == eLevelType.hell) {
											LevelLoadingEvent.dungeonStageToSave = arcade.stageIndex;
											remote.gameSettingsControl.SaveArcadeGame(playerName);
											LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerHellgate;
											LevelLoadingEvent.stage = eLoadLevelStage.save_dungeon;
											InitLoadDungeon(eLevelType.hub);
										}else {
											Debug.Log("Player died in Hub");
										}
									}
								}
							}
							break;
						case eMessageType.lvlUp: // -------- lvlUp
							// The level-up banner has no buttons. It stacks three textures with
							// the level-up text and the player's current level.
							if(Event.current.type == EventType.repaint){
								GUI.color = Color.white * message.alphaCol;
								GUI.DrawTexture (message.rectTexture, message.texLvlUpBG,ScaleMode.StretchToFill,true);
								GUI.DrawTexture (message.rectTexture, message.texLvlUpText,ScaleMode.StretchToFill,true);
								GUI.skin.customStyles [1].fontSize = (int)(boxSide * (message.fontSizeRank * 1.2f));
								GUI.Label (new Rect(Screen.width / 2, message.rectTexture.yMin + (boxSide * 2f), 0, 0),keyword.msg_levelUp, "header_center");
								GUI.DrawTexture (message.rectTexture, message.texLvlUpRank,ScaleMode.StretchToFill,true);
								GUI.color = message.colorHeader * message.alphaCol;  
								GUI.skin.customStyles [1].fontSize = (int)(boxSide * message.fontSizeRank);
								GUI.Label (message.rectText,string.Format("{0:0}",remote.playerControl.lvl.ToString()) , "header_center");
							} 
							break;
						case eMessageType.backToHub:					//--------- backToHub --------
							GUI.color = Color.white * message.alphaCol;
							GUI.DrawTexture (message.rectTexture, message.texMsgStandard,ScaleMode.StretchToFill,true);
							GUI.color = message.colorText * message.alphaCol;  
							GUI.skin.customStyles [4].fontSize = (int)(boxSide * message.fontSizeText);
							GUI.Label (message.rectText,message.text , "normal_center");
							GUI.color = message.colorHeader * message.alphaCol;
							GUI.skin.customStyles [1].fontSize = (int)(boxSide * message.fontSizeHeader);
							GUI.Label (message.rectHeader,message.header , "header_center");
							if(message.state == eMessageState.stay){
								GUI.color = Color.white;
								// Quitting resets the dungeon and saves, then loads the hub with a
								// hell-gate spawn while keeping the current dungeon saved.
								if(GUI.Button(message.rectButtonLeft, message.texBtContinue, "button")){ //----- left button (quit this dungeon)--------
									message.showGUI = false;
									message.requestActive = false;
									ResetOnDeathOrLeave();	// destroys also playerShots
									remote.gameSettingsControl.SaveArcadeGame(playerName);
									remote.gameSettingsControl.SavePlayerPinUp();
									LevelLoadingEvent.dungeonStageToSave = arcade.stageIndex;
									LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerHellgate;
									LevelLoadingEvent.stage = eLoadLevelStage.save_dungeon;
									SfxPlay (eUIsoundType.user, eUIspeakerType.select, sfxDungeonEvent[2]);
									InitLoadDungeon(eLevelType.hub);
								}
								if(GUI.Button(message.rectButtonRight, message.texBtCancel, "button")){ //----- right button () --------------
									message.requestActive = false;
									message.startTime = Time.time;
									message.state = eMessageState.fadeOut;
								}
							}
							break;
						// Going to hell saves progress and keeps the current dungeon saved
						// (save_dungeon) before loading the hell level with an entry spawn.
						case eMessageType.gotoHell:					//--------- goto hell --------
							GUI.color = Color.white * message.alphaCol;
							GUI.DrawTexture (message.rectTexture, message.texMsgStandard,ScaleMode.StretchToFill,true);
							GUI.color = message.colorText * message.alphaCol;  
							GUI.skin.customStyles [4].fontSize = (int)(boxSide * message.fontSizeText);
							GUI.Label (message.rectText,message.text , "normal_center");
							GUI.color = message.colorHeader * message.alphaCol;
							GUI.skin.customStyles [1].fontSize = (int)(boxSide * message.fontSizeHeader);
							GUI.Label (message.rectHeader,message.header , "header_center");
							if(message.state == eMessageState.stay){
								GUI.color = Color.white;
								if(GUI.Button(message.rectButtonLeft, message.texBtContinue, "button")){ //----- left button (go to hell)--------
									message.showGUI = false;
									message.requestActive = false;
									remote.gameSettingsControl.SaveArcadeGame(playerName);
									remote.gameSettingsControl.SavePlayerPinUp();
									LevelLoadingEvent.dungeonStageToSave = arcade.stageIndex;
									LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerEntry;
									LevelLoadingEvent.stage = eLoadLevelStage.save_dungeon;
									SfxPlay (eUIsoundType.user, eUIspeakerType.select, sfxDungeonEvent[2]);
									InitLoadDungeon(eLevelType.hell);
								}
								if(GUI.Button(message.rectButtonRight, message.texBtCancel, "button")){ //----- right button () --------------
									message.requestActive = false;
									message.startTime = Time.time;
									message.state = eMessageState.fadeOut;
								}
							}
							break;
						// Replay reloads the current stage. It logs the stage zero-based in the
						// analytics event.
						case eMessageType.repeatLastStage:					//--------- replay Stage --------
							GUI.color = Color.white * message.alphaCol;
							GUI.DrawTexture (message.rectTexture, message.texMsgStandard,ScaleMode.StretchToFill,true);
							GUI.color = message.colorText * message.alphaCol;  
							GUI.skin.customStyles [4].fontSize = (int)(boxSide * message.fontSizeText);
							GUI.Label (message.rectText,message.text , "normal_center");
							GUI.color = message.colorHeader * message.alphaCol;
							GUI.skin.customStyles [1].fontSize = (int)(boxSide * message.fontSizeHeader);
							GUI.Label (message.rectHeader,message.header , "header_center");
							if(message.state == eMessageState.stay){
								GUI.color = Color.white;
								if(GUI.Button(message.rectButtonLeft, message.texBtContinue, "button")){ //----- left button (replay stage)--------
									Analytics.CustomEvent("stageReplay", new Dictionary<string, object>
									                      {
									                      	{ "difficulty", arcade.difficulty},
									                      	{ "stage", arcade.stageIndex},
									                      	{ "dungeonType", dungeon.type},
									                      	{ "level", remote.playerControl.lvl},
															{ "levelCap", remote.shopControl.shopInfo.levelCap}
									                      });

									message.showGUI = false;
									message.requestActive = false;
									remote.gameSettingsControl.SaveArcadeGame(playerName);
									remote.gameSettingsControl.SavePlayerPinUp();
									LevelLoadingEvent.dungeonStageToSave = arcade.stageIndex;
									LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerEntry;
									LevelLoadingEvent.stage = eLoadLevelStage.clean_dungeon;
									// At or beyond maxStage the dungeon is kept saved rather than
									// cleaned.
									if(arcade.stageIndex >= arcade.maxStage) {
										LevelLoadingEvent.stage = eLoadLevelStage.save_dungeon;
									}
									SfxPlay (eUIsoundType.user, eUIspeakerType.select, sfxDungeonEvent[2]);
									// An addStageOnDeath of 0 keeps the stage index unchanged on a
									// later death.
									addStageOnDeath = 0;
									InitLoadDungeon(eLevelType.standard);
								}
								if(GUI.Button(message.rectButtonRight, message.texBtCancel, "button")){ //----- right button () --------------
									message.startTime = Time.time;
									message.state = eMessageState.fadeOut;
									message.requestActive = false;
								}
							}
							break;
						// Accepting raises the difficulty one step, Atrium to Purgatory to
						// Inferno; Inferno stays Inferno. Progress is then reset to stage 0.
						case eMessageType.upgradeDifficulty:		// ------------- change Difficulty ------
							GUI.color = Color.white * message.alphaCol;
							GUI.DrawTexture (message.rectTexture, message.texMsgStandard,ScaleMode.StretchToFill,true);
							GUI.color = message.colorText * message.alphaCol;  
							GUI.skin.customStyles [4].fontSize = (int)(boxSide * message.fontSizeText);
							GUI.Label (message.rectText,message.text, "normal_center");
							GUI.color = message.colorHeader * message.alphaCol;
							GUI.skin.customStyles [1].fontSize = (int)(boxSide * message.fontSizeHeader);
							GUI.Label (message.rectHeader,message.header, "header_center");
							if(message.state == eMessageState.stay){
								GUI.color = Color.white;
								if(GUI.Button(message.rectButtonLeft, message.texBtContinue, "button")){ //----- left button (accept)--------
									message.showGUI = false;
									message.requestActive = false;
									arcade.stageIndex = 0;

									switch(arcade.difficulty) {
									case eGameDifficulty.Atrium:
										arcade.difficulty = eGameDifficulty.Purgatory;
										break;
									case eGameDifficulty.Purgatory:
										arcade.difficulty = eGameDifficulty.Inferno;
										break;
									default:
										break;
									}
									// All saved dungeons and per-stage flags are wiped. The loop
									// indexes bossKilled with stageCleared's length, so bossKilled
									// must be at least that long.
									remote.dungeonControl.dungeonSaveList.Clear();
									arcade.sgOpen = false;
									for(int s = 0 ; s < arcade.stageCleared.Length ; s++) {
										arcade.stageCleared[s] = false;
										arcade.bossKilled[s] = false;
									}
									// The arena high-score and saved-run data are zeroed before
									// the save, so the new difficulty starts with no arena record.
									arenaControl.data_highScore = 0;
									arenaControl.data_highStage = 0;
									arenaControl.data_savedScore = 0;
									arenaControl.data_savedStage = 0;
									remote.gameSettingsControl.SaveArcadeGame(playerName);
									remote.gameSettingsControl.SavePlayerPinUp();
									LevelLoadingEvent.dungeonStageToSave = arcade.stageIndex;
									LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerEntry;
									LevelLoadingEvent.stage = eLoadLevelStage.clean_dungeon;
									SfxPlay (eUIsoundType.user, eUIspeakerType.select, sfxDungeonEvent[2]);
									addStageOnDeath = 0;
									InitLoadDungeon(eLevelType.standard);
								}
								if(GUI.Button(message.rectButtonRight, message.texBtCancel, "button")){ //----- right button () --------------
									message.startTime = Time.time;
									message.state = eMessageState.fadeOut;
									message.requestActive = false;
								}
							}
							break;

						case eMessageType.arenaWaveStart:							//----- arena wave info --------
							if(Event.current.type == EventType.repaint){
								GUI.color = Color.white * message.alphaCol;
								GUI.DrawTexture (message.rectTexture, message.texMsgStandard,ScaleMode.StretchToFill,true);
								GUI.color = message.colorInfo * message.alphaCol;  
								GUI.skin.customStyles [1].fontSize = (int)(boxSide * message.fontSizeText * 1.2f );
								// The countdown is the time left to prepare the wave, truncated
								// toward zero. For example, 5 s preparation with 1.7 s gone shows
								// 3.
								GUI.Label (message.rectText,message.text + "\n" + ((int)(arenaControl.wavePrepareDuration - (Time.time - arenaControl.waveStartTime))),"header_center");
							} 
							break;
						case eMessageType.arenaStageFinished:			//--------------- arena stage finished --------------
							GUI.color = Color.white * message.alphaCol;
							GUI.DrawTexture (message.rectTexture, message.texMsgStandard,ScaleMode.StretchToFill,true);
							GUI.color = message.colorHeader * message.alphaCol;  
							GUI.skin.customStyles [1].fontSize = (int)(boxSide * message.fontSizeHeader);
							GUI.Label (message.rectHeader,message.header,"header_center");
							GUI.color = message.colorText * message.alphaCol;  
							GUI.skin.customStyles [4].fontSize = (int)(boxSide * message.fontSizeText);
							GUI.Label (message.rectText,message.text,"normal_center");
							if(message.state == eMessageState.stay){

								GUI.color = Color.white;
								// Continue advances the arena to the next stage at wave 0. It
								// queues a first-wave message lasting one second less than the
								// prepare time, then restarts the prepare timer.
								if(GUI.Button(message.rectButtonLeft, message.texBtContinue, "button")){ //----- left button (next stage)--------
									message.showGUI = false;
									// Arena messages clear arenaRequestActive rather than
									// requestActive.
									message.arenaRequestActive = false;
									HideArenaHUD(false);
									SaveGame();
									
									arenaControl.stageIndex++;
									arenaControl.waveIndex = 0;
									arenaMessage.Clear();
									arenaMessage.Add (keyword.msg_arenaFirstWave);
									InitOnScreenMessage(eMessageType.arenaWaveStart,arenaMessage,eMessagePos.up,arenaControl.wavePrepareDuration - 1,0,0);
									arenaControl.waveStartTime = Time.time;
									arenaControl.controlStage = eArenaControlStage.wavePrepare;
								}
								// Cancel ends the arena run: it records the game settings, stores
								// the run's score, and loads the "startGame" scene asynchronously
								// while this box fades out.
								if(GUI.Button(message.rectButtonRight, message.texBtCancel, "button")){ //----- right button () --------------
									
									message.startTime = Time.time;
									message.state = eMessageState.fadeOut;
									gameSettings.lastGamePlayed = gameSettings.gameToPlay;
									gameSettings.alreadyPlayed = true;
									gameSettings.lastTimePlayed = System.DateTime.Now;
									FileIO.SaveGameSettings(gameSettings,true);
									
									// The saved stage is the next stage's index (stageIndex + 1),
									// stored together with the current score.
									arenaControl.data_savedStage = arenaControl.stageIndex + 1;
									arenaControl.data_savedScore = arenaControl.score;
									SaveGame();
									StartCoroutine(asyncLoad("startGame"));
								}
							} 
							break;
						// Arena death saves settings and game data, then returns to the
						// "startGame" scene. Unlike a stage cancel, it leaves the saved arena
						// stage and score as they are.
						case eMessageType.arenaDead:						// --------- arena player dead --------
							GUI.color = Color.white * message.alphaCol;
							GUI.DrawTexture (message.rectTexture, message.texDead,ScaleMode.StretchToFill,true);
							GUI.color = message.colorHeader * message.alphaCol;  
							GUI.skin.customStyles [1].fontSize = (int)(boxSide * message.fontSizeHeader);
							GUI.Label (message.rectHeader,message.header,"header_center");
							GUI.color = message.colorText * message.alphaCol;  
							GUI.skin.customStyles [4].fontSize = (int)(boxSide * message.fontSizeText);
							GUI.Label (message.rectText,message.text,"normal_center");
							if(message.state == eMessageState.stay){
								GUI.color = Color.white;
								if(GUI.Button(message.rectButtonCenter, message.texBtContinue, "button")){ //----- left button (continue)--------
									message.showGUI = false;
									message.requestActive = false;
									
									gameSettings.lastGamePlayed = gameSettings.gameToPlay;
									gameSettings.alreadyPlayed = true;
									gameSettings.lastTimePlayed = System.DateTime.Now;
									FileIO.SaveGameSettings(gameSettings,true);

									Debug.Log("save HighScore: " + arenaControl.data_highScore);
									SaveGame();
									StartCoroutine(asyncLoad("startGame"));
								}
							}
							break;
						// Finishing the arena reuses the level-up textures and zeroes the saved
						// arena stage and score before returning to "startGame".
						case eMessageType.arenaFinished:					// --------- arena finished --------
							GUI.color = Color.white * message.alphaCol;
							GUI.DrawTexture (message.rectTexture, message.texLvlUpBG,ScaleMode.StretchToFill,true);
							GUI.DrawTexture (message.rectTexture, message.texLvlUpText,ScaleMode.StretchToFill,true);

							GUI.color = message.colorHeader * message.alphaCol;  
							GUI.skin.customStyles [1].fontSize = (int)(boxSide * message.fontSizeHeader);
							GUI.Label (message.rectHeader,message.header,"header_center");

							if(message.state == eMessageState.stay){
								GUI.color = Color.white;
								if(GUI.Button(message.rectButtonCenter, message.texBtContinue, "button")){ //----- left button (finish)--------
									message.showGUI = false;
									message.arenaRequestActive = false;
									HideArenaHUD(false);
									
									gameSettings.lastGamePlayed = gameSettings.gameToPlay;
									gameSettings.alreadyPlayed = true;
									gameSettings.lastTimePlayed = System.DateTime.Now;
									FileIO.SaveGameSettings(gameSettings,true);
									
									arenaControl.data_savedStage = 0;
									arenaControl.data_savedScore = 0;
									SaveGame();
									StartCoroutine(asyncLoad("startGame"));
								}
							}
							break;
						// The two-line arena message is informational only, so it is drawn on
						// repaint with no buttons.
						case eMessageType.arenaMessage2L:
							if(Event.current.type == EventType.repaint){
								GUI.color = Color.white * message.alphaCol;
								GUI.DrawTexture (message.rectTexture, message.texMsgStandard,ScaleMode.StretchToFill,true);
								GUI.color = message.colorHeader * message.alphaCol;  
								GUI.skin.customStyles [1].fontSize = (int)(boxSide * message.fontSizeHeader);
								GUI.Label (message.rectHeader,message.header,"header_center");
								GUI.color = message.colorText * message.alphaCol;  
								GUI.skin.customStyles [4].fontSize = (int)(boxSide * message.fontSizeText);
								GUI.Label (message.rectText,message.text,"normal_center");
							}
							break;
						default:
							break;
						}
					}
			}

        //  developer command console
        if (guiCheatActive) {
            // The developer console is drawn as a command line across the top sixteenth of the
            // screen, with a dimmed help text area below it. It is shown only while the dungeon is
            // ready.
            GUI.color = Color.white;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height / 16), texCheatLine, ScaleMode.StretchToFill);
            GUI.color = new Color(0, 0, 0, 0.75f);
            GUI.DrawTexture(new Rect(0, Screen.height / 16, Screen.width, Screen.height - (Screen.height / 16)), texCheatHelp, ScaleMode.StretchToFill);
            GUI.color = Color.white;
            GUI.skin.customStyles[6].fontSize = (int)(boxSide / 5.2f);
            GUI.TextArea(new Rect(0, Screen.height / 16, Screen.width, Screen.height - (Screen.height / 16)), cheatHelpText, "bold_left");

            // If no control has keyboard focus, focus goes to the command field, named "cheatText"
            // by SetNextControlName below.
            if (GUI.GetNameOfFocusedControl() == string.Empty)									//focus on TextField
                GUI.FocusControl("cheatText");

            Event _ev = Event.current;
            // Return or the <ENTER> button runs the command. The command is first kept in
            // lastCommand so that the Up arrow can restore it.
            if (_ev.keyCode == KeyCode.Return || GUI.Button(new Rect(Screen.width - boxSide * 4, 0, boxSide * 2, 0.5f * boxSide), "<ENTER>"))
            {
				lastCommand = command;
                // A successful command closes the console. A failed one replaces the input with an
                // error text and keeps focus on the field.
                if (ExecCheat(command))
                {
                    setGUI(eGuiMode.cheat, false);
                }
                else
                {
                    command = "Syntax Mismatch !";
					GUI.FocusControl("cheatText");
                }
            }
			else if(_ev.keyCode == KeyCode.UpArrow)
			{
				// The Up arrow recalls the last entered command, including one that failed.
				command = lastCommand;
			}
            else if (_ev.keyCode == KeyCode.Escape || GUI.Button(new Rect(Screen.width - boxSide * 2, 0, boxSide * 2, 0.5f * boxSide), "<ESCAPE>"))
            {
                setGUI(eGuiMode.cheat, false);
            }
            // The text field is drawn last so it sits on top of the help area and the buttons.
            GUI.color = new Color(1, 1, 1);
            GUI.skin.customStyles[6].fontSize = (int)(boxSide / 3f);
            // The control name must be set just before the TextField call for
            // FocusControl("cheatText") to find it.
            GUI.SetNextControlName("cheatText");
            // The field returns the edited text each pass, so its result must be stored back into
            // command for typing to persist.
            command = GUI.TextField(new Rect(0, 0, Screen.width, Screen.height / 16), command, "bold_left");
        }
		}
	}
}
