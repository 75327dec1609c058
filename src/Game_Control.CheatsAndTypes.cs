/*
 * Runs typed developer cheat commands against the live game and declares the nested data types
 * that the rest of Game_Control shares. ExecCheat lowercases a command line and splits it at the
 * first space into a keyword and an argument string. It then works directly on the controllers
 * reached through the remote struct: player, spawn, dungeon, loot, inventory and item controls,
 * plus the arena data. InitCheatData builds the help text from the same monster lists and enum
 * name arrays that the spawn and loot commands parse against, so it needs remote.spawnControl to
 * be set before it runs. The remaining types hold translated message strings, controller
 * references, sound and particle setups, and floating damage text.
 */
using System;
using System.Collections .Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using Random = UnityEngine.Random;

	public partial class Game_Control : MonoBehaviour
	{
		/// <summary>
		/// Returns true for any recognised keyword, even when its argument matches no branch, and
		/// false only for an unknown keyword. Numeric arguments go through int.Parse or
		/// float.Parse, so a malformed number throws out of this method.
		/// </summary>
		private bool ExecCheat(string commandline)
		{
			string key = string.Empty;
			// Lowercasing first lets keywords, monster NameIDs, quality names and on/off switches
			// match however they were typed.
			commandline = commandline.ToLower();
			// The test is > 0 and not >= 0, so a line that starts with a space has no split point
			// and the whole line becomes the key. Example: "spawn baby 5 elite" gives key "spawn"
			// and argument "baby 5 elite".
			if (commandline.IndexOf(" ") > 0)
			{
				key = commandline.Substring(0, commandline.IndexOf(" "));
				commandline = commandline.Substring(commandline.IndexOf(" ") + 1);
			}
			else
			{
				key = commandline;
				commandline = string.Empty;
			}
			switch (key)
			{
				// Reads up to three tokens (type, level, quality), and each missing token takes a
				// default. For example, "spawn" alone gives baby/1/normal, and "spawn orc 7" gives
				// orc/7/normal. Any text after the quality token is ignored.
				case "spawn":
					string monsterTypeName = string.Empty;
					int monsterLevel = 0;
					string quality = string.Empty;
					if (commandline.Length > 0)
					{
						if (commandline.IndexOf(" ") > 0)
						{
							monsterTypeName = commandline.Substring(0, commandline.IndexOf(" "));
							commandline = commandline.Substring(commandline.IndexOf(" ") + 1);
							if (commandline.Length > 0)
							{
								if (commandline.IndexOf(" ") > 0)
								{
									monsterLevel = int.Parse(commandline.Substring(0, commandline.IndexOf(" ")));
									commandline = commandline.Substring(commandline.IndexOf(" ") + 1);
									if (commandline.Length > 0)
									{
										if (commandline.IndexOf(" ") > 0)
										{
											quality = commandline.Substring(0, commandline.IndexOf(" "));
											commandline = commandline.Substring(commandline.IndexOf(" ") + 1); ;
										}
										else
										{
											quality = commandline.Substring(0);
										}
									}
									else
									{
										quality = "normal";
									}
								}
								else
								{
									monsterLevel = int.Parse(commandline.Substring(0));
									quality = "normal";
								}
							}
							else
							{
								monsterLevel = 1;
								quality = "normal";
							}
						}
						else
						{
							monsterTypeName = commandline.Substring(0);
							monsterLevel = 1;
							quality = "normal";
						}
					}
					else
					{
						monsterTypeName = "baby";
						monsterLevel = 1;
						quality = "normal";
					}
					// Only an upper cap is applied, so a zero or negative level passes through
					// unchanged.
					if (monsterLevel > 50)
					{
						monsterLevel = 50;
					}

					//SPAWN_NEW_MONSTER_QUALITY_QUALITY_LEVEL_POS
					Debug.Log("command:" + key + " Monster-Type:" + monsterTypeName + " Level:" + monsterLevel + " Quality:" + quality);

					MonsterClass monClassToSpawn = null;

					//generic list
					foreach (MonsterClass item in this.remote.spawnControl.monClassStandard)
					{
						if (item.NameID.ToLower() == monsterTypeName)
						{
							monClassToSpawn = item;
							break;
						}
					}
					//unique list
					foreach (MonsterClass item in this.remote.spawnControl.monClassUnique)
					{
						if (item.NameID.ToLower() == monsterTypeName)
						{
							monClassToSpawn = item;
							break;
						}
					}

					{
						eEnemyQualityType _quality = eEnemyQualityType.normal;

						// The quality enum is taken from the index of the name in
						// eEnemyQualityTypeNames, so that array must stay in the same order as
						// eEnemyQualityType. An unknown name keeps the normal quality.
						int _qualityIndex = Array.IndexOf(eEnemyQualityTypeNames, quality);
						if (_qualityIndex >= 0)
						{
							_quality = (eEnemyQualityType)_qualityIndex;
						}

						if (monClassToSpawn != null)
						{
							Vector2Int monsterTile;
							monsterTile = new Vector2Int();
							Vector2Int playerTile = Dungeon_Control.Pos2Tile(remote.playerControl.transform.position);
							int tempX;
							int tempY;
							int safe = 0;
							do
							{
								safe++;
								tempX = UnityEngine.Random.Range(6, 10);
								tempY = UnityEngine.Random.Range(6, 10); // wallOffset
								if (UnityEngine.Random.value > 0.5f)
									tempX *= -1;
								if (UnityEngine.Random.value > 0.5f)
									tempY *= -1;
								monsterTile = new Vector2Int(playerTile.x + tempX, playerTile.y + tempY);
							}
							while (!remote.dungeonControl.TileIsValidSpawn(monsterTile) && safe < 100);

							// Nothing is spawned when no class matched the name, but the method
							// still returns true.
							remote.spawnControl.InitSpawnNewEnemy(remote.playerControl.transform.position, monClassToSpawn, monsterLevel, _quality, 3f, 1f);
							SfxPlay(eUIsoundType.respawn, eUIspeakerType.ambient);
						}
					}
					return true;
				case "showenemylist":
					// Only on/1 and off/0 change the flag. Any other argument leaves it as it was.
					switch (commandline)
					{
						case "on":
						case "1":
							showEnemyList = true;
							break;
						case "off":
						case "0":
							showEnemyList = false;
							break;
					}
					break;

				case "gold":
					// The amount is added and the result is clamped to 0..maxGold, so a negative
					// amount subtracts. Example: gold 100 and "gold -250" gives -150, which is
					// clamped to 0.
					remote.inventoryControl.gold = Mathf.Clamp(remote.inventoryControl.gold + int.Parse(commandline), 0, remote.inventoryControl.maxGold);
					SfxPlay(eUIsoundType.tradeSell, eUIspeakerType.ambient);
					break;
				case "setstage":
					// The typed stage is 1-based and stageIndex is 0-based: "setstage 1" stores 0.
					arcade.stageIndex = int.Parse(commandline)-1;
					break;
				case "setdifficulty":
					// Casting an int to an enum accepts any value, including values outside the
					// named members.
					gameSettings.difficultyLimit = (eGameDifficulty)int.Parse(commandline);
					break;
				case "lvlup":
					remote.playerControl.LvlUp(int.Parse(commandline));
					break;
				case "timescale":
					Time.timeScale = float.Parse(commandline);
					break;
				case "skillup":
					int skillPoints = int.Parse(commandline);
					// Adds to the points already available, so a negative number removes points.
					// UpdateStats then recalculates the player.
					remote.playerControl.skillPointsAvaliable += skillPoints;
					remote.playerControl.UpdateStats();
					break;
				case "kill":
					if (commandline == "all")
					{
						// The while loop always takes index 0. It ends only if each Kill call
						// removes that enemy from enemies[1]; the list is re-read on every pass.
						if (remote.spawnControl.enemies[1].Count > 0)
						{
							while (remote.spawnControl.enemies[1].Count > 0)
							{
								remote.spawnControl.enemies[1][0].Kill();
							}
						}
					}
					else if (commandline == "loot")
					{
						remote.lootControl.cleanFloor();
					}
					break;
				case "stats":
					int statV;
					string statKind;
					if (commandline.Length > 0)
					{
						// Expects "kind value" with a single space, for example "stats dex 55"
						// sets dex to 55. Full stat names and their short forms are both accepted,
						// and an unknown kind changes nothing but still triggers UpdateStats.
						statKind = commandline.Substring(0, commandline.IndexOf(" "));
						statV = int.Parse(commandline.Substring(commandline.IndexOf(" ") + 1));
						switch (statKind)
						{
							case "str":
							case "strength":
								remote.playerControl.statPoints.str = statV;
								break;
							case "dex":
							case "dexterity":
								remote.playerControl.statPoints.dex = statV;
								break;
							case "vit":
							case "vitality":
								remote.playerControl.statPoints.vit = statV;
								break;
							case "spi":
							case "spirituality":
								remote.playerControl.statPoints.spi = statV;
								break;
						}
						remote.playerControl.UpdateStats();
					}
					break;
				case "ghost":
					// Walks every non-null active sector and sets or clears the AI blind flag on
					// each of its enemies, whether or not the sector's root is currently shown.
					for (int iSector = 0; iSector < remote.dungeonControl.activeSectors.Length; iSector++)
					{
						if (remote.dungeonControl.activeSectors[iSector] != null)
						{
							if (remote.dungeonControl.activeSectors[iSector].ROOT.activeInHierarchy)
							{
								foreach (Enemy_Control item in remote.dungeonControl.activeSectors[iSector].enemy)
								{
									switch (commandline)
									{
										case "on":
										case "1":
											item.AI.blind = true;
											break;
										case "off":
										case "0":
											item.AI.blind = false;
											break;
									}
								}
							}
							else
							{
								// The inactive root is switched on only for the update and
								// switched back off afterwards, so the sector's visibility is the
								// same once the loop finishes.
								remote.dungeonControl.activeSectors[iSector].ROOT.SetActive(true);
								foreach (Enemy_Control item in remote.dungeonControl.activeSectors[iSector].enemy)
								{
									switch (commandline)
									{
										case "on":
										case "1":
											item.AI.blind = true;
											break;
										case "off":
										case "0":
											item.AI.blind = false;
											break;
									}
								}
								remote.dungeonControl.activeSectors[iSector].ROOT.SetActive(false);
							}
						}
					}
					break;
				case "sleep":
					switch (commandline)
					{
						case "on":
						case "1":
							sleepCheat = true;
							break;
						case "off":
						case "0":
							sleepCheat = false;
							break;
					}
					break;
				case "showcol":
					switch (commandline)
					{
						case "on":
						case "1":
							debugTiles = true;
							break;
						case "off":
						case "0":
							debugTiles = false;
							break;
					}
					break;
				case "resetscore":
					// Clears all four arena score and stage values and persists them at once
					// through SaveGame.
					arenaControl.data_highScore = 0;
					arenaControl.data_highStage = 0;
					arenaControl.data_savedScore = 0;
					arenaControl.data_savedStage = 0;
					SaveGame();
					break;
				case "setsavestage":
					int index = int.Parse(commandline);
					arenaControl.data_highScore = 0;
					arenaControl.data_highStage = 0;
					arenaControl.data_savedScore = 0;
					// As with setstage, the typed number is 1-based: "setsavestage 3" saves stage
					// 2, and the scores are zeroed at the same time.
					arenaControl.data_savedStage = index - 1;
					SaveGame();
					break;
				case "chancetoblock":
				case "ctb":
					int chanceToBlock = int.Parse(commandline);
					// The four stat cheats below share one pattern. The typed integer is written
					// into the player's component for one eCompType through setComp, then
					// UpdateStats recalculates the player.
					remote.playerControl.setComp(remote.playerControl.component, eCompType.blockChance, chanceToBlock, 0);
					remote.playerControl.UpdateStats();
					break;
				case "attackspeed":
				case "ias":
					int attackSpeed = int.Parse(commandline);
					remote.playerControl.setComp(remote.playerControl.component, eCompType.aSpeedTotal, attackSpeed, 0);
					remote.playerControl.UpdateStats();
					break;
				case "walkspeed":
				case "ws":
					int walkSpeed = int.Parse(commandline);
					remote.playerControl.setComp(remote.playerControl.component, eCompType.walkSpeed, walkSpeed, 0);
					remote.playerControl.UpdateStats();
					break;
				case "magicfind":
				case "mf":
					int magicFind = int.Parse(commandline);
					remote.playerControl.setComp(remote.playerControl.component, eCompType.findMagic, magicFind, 0);
					remote.playerControl.UpdateStats();
					break;
				case "dropall":
					List<ItemClass> AllItems = new List<ItemClass>();
					// Generates items for levels 0 to 49. At each level it makes one high-quality
					// item for every item type index except 0, 1, 12 and 13, then adds the melee
					// and ranged extras.
					for (int iLvl = 0; iLvl < 50; iLvl++)
					{
						//generate Item from each Type
						for (int iType = 0; iType < eItemTypeNames.Length; iType++)
						{
							if (iType != 0 && iType != 1 && iType != 12 && iType != 13)
							{
								AllItems.Add(remote.itemControl.GetItem((eItemType)iType, eItemQuality.highQ, iLvl, eWeaponType.bow, true, 0, false, eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked));
							}
						}

						// add specialwpn, first variety
						bool vary = false;

						//add 3 specialwpns from each specialwpn-type
						for (int i = 0; i < 2; i++)
						{
							AllItems.Add(remote.itemControl.GetItem(eItemType.melee, eItemQuality.highQ, iLvl, eWeaponType.axe, vary, 0, false, eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked));
							AllItems.Add(remote.itemControl.GetItem(eItemType.melee, eItemQuality.highQ, iLvl, eWeaponType.mace, vary, 0, false, eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked));
							AllItems.Add(remote.itemControl.GetItem(eItemType.melee, eItemQuality.highQ, iLvl, eWeaponType.sword, vary, 0, false, eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked));
							vary = true;
						}
						AllItems.Add(remote.itemControl.GetItem(eItemType.melee, eItemQuality.highQ, iLvl, eWeaponType.spear, true, 0, false, eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked));
						AllItems.Add(remote.itemControl.GetItem(eItemType.ranged, eItemQuality.highQ, iLvl, eWeaponType.bow, true, 0, false, eSocketType.gem, eSocketGemType.Amber, eSocketRuneType.Fehu, eSocketQuality.cracked));
					}
					// Walking backwards removes the later copies of an item and keeps its first
					// occurrence. Example: copies at 2, 5 and 9 are seen with counts 3 and 2 at 9
					// and 5, which are removed, and with count 1 at 2, which is kept.
					for (int i = AllItems.Count - 1; i >= 0; i--)
					{
						if (remote.itemControl.CountItemInList(AllItems[i], AllItems) > 1)
						{
							AllItems.RemoveAt(i);
						}
					}
					foreach (ItemClass item in AllItems)
					{
						// Each item is marked examined before it is placed on the floor at the
						// player's position.
						item.examined = true;
						remote.lootControl.addToFloor(item, remote.playerControl.transform.position);
					}
					break;
				case "loot":
					string levelIdentifier = string.Empty;
					int levelValue = 0;
					int levelIterations = 0;
					bool drop2CSV = false;
					// Parses up to four tokens: type, level, count and an optional "log". Missing
					// tokens default to standard/1/1/no log. For example, "loot boss 10 5 log"
					// gives level 10, 5 iterations and drop2CSV true.
					if (commandline.Length > 0)
					{
						if (commandline.IndexOf(" ") > 0)
						{
							levelIdentifier = commandline.Substring(0, commandline.IndexOf(" "));
							commandline = commandline.Substring(commandline.IndexOf(" ") + 1);
							if (commandline.Length > 0)
							{
								if (commandline.IndexOf(" ") > 0)
								{
									levelValue = int.Parse(commandline.Substring(0, commandline.IndexOf(" ")));
									commandline = commandline.Substring(commandline.IndexOf(" ") + 1);
									if (commandline.Length > 0)
									{
										if (commandline.IndexOf(" ") > 0)
										{
											levelIterations = int.Parse(commandline.Substring(0, commandline.IndexOf(" ")));
											commandline = commandline.Substring(commandline.IndexOf(" ") + 1);

											// Only the exact fourth token "log" turns on drop2CSV.
											// Any other word leaves it off.
											if (commandline == "log")
											{
												drop2CSV = true;
											}
											else
											{
												drop2CSV = false;
											}
										}
										else
										{
											levelIterations = int.Parse(commandline.Substring(0));
											drop2CSV = false;
										}
									}
									else
									{
										levelIterations = 1;
										drop2CSV = false;
									}
								}
								else
								{
									levelValue = int.Parse(commandline.Substring(0));
									levelIterations = 1;
									drop2CSV = false;
								}
							}
							else
							{
								levelValue = 1;
								levelIterations = 1;
								drop2CSV = false;
							}
						}
						else
						{
							levelIdentifier = commandline.Substring(0);
							levelValue = 1;
							levelIterations = 1;
							drop2CSV = false;
						}
					}
					else
					{
						levelIdentifier = "standard";
						levelValue = 1;
						levelIterations = 1;
						drop2CSV = false;
					}
					// The loot type is matched by enum name while ignoring case, and an unknown
					// name makes Enum.Parse throw.
					eLootType lootType = (eLootType)Enum.Parse(typeof(eLootType), levelIdentifier, true);
					remote.lootControl.LootNow(remote.playerControl.transform.position, lootType, levelValue, levelIterations, drop2CSV);
					break;
				default:
					return false;
			}
			return true;
		}

		//Player aktiviert cheat function
		private void InitCheatData()
		{
			this.lastCommand = string.Empty;
			// The help text uses Unity rich-text color tags, and each entry is separated by a
			// newline.
			this.cheatHelpText = "<color=magenta>setStage</color> <color=lime><Int:Stage</color> - Stages 1-12, needs reload\n";
			this.cheatHelpText += "<color=magenta>lvlUp</color> <color=lime><Int:Increase></color> - Player Level +\n";
			this.cheatHelpText += "<color=magenta>setDifficulty</color> <color=lime><Int:Difficulty></color> - 0:Atrium, 1:Purgatory 2:Inferno .. needs restart!\n";
			this.cheatHelpText += "<color=magenta>ghost</color> <color=lime>on/1(off/0)</color> - Enemies ignore Player\n";
			this.cheatHelpText += "<color=magenta>resetScore</color> - reset all Arena-Scores\n";
			this.cheatHelpText += "<color=magenta>setSaveStage</color> - set Arena-SaveStage\n";
			this.cheatHelpText += "<color=magenta>loot</color> <color=lime><Type></color> <color=cyan><Int:Level></color> <color=orange><Int:Count></color>\n";
			this.cheatHelpText += "<color=lime>Type: ";
			// Every entry, including the last one, is followed by ", ".
			for (int i = 0; i < eLootTypeNames.Length; i++)
			{
				this.cheatHelpText += eLootTypeNames[i] + ", ";
			}
			this.cheatHelpText += "</color>\n";

			this.cheatHelpText += "<color=magenta>spawn</color> <color=lime><Type></color> <color=cyan><Int:Level></color> <color=orange><Quality></color> - spawns Enemy with NameID <color=lime><Type></color>, Level <color=cyan><Integer></color> and Quality <color=orange><eEnemyQualityType></color>\n";
			this.cheatHelpText += "<color=lime>Types: ";
			foreach (MonsterClass item in this.remote.spawnControl.monClassStandard)
			{
				// Names are written lowercased, in the same form that the spawn command compares
				// against.
				this.cheatHelpText += item.NameID.ToLower() + ", ";
			}
			foreach (MonsterClass item in this.remote.spawnControl.monClassUnique)
			{
				this.cheatHelpText += item.NameID.ToLower() + ", ";
			}
			this.cheatHelpText += "</color>\n<color=orange>Quality: ";
			for (int i = 0; i < eEnemyQualityTypeNames.Length; i++)
			{
				this.cheatHelpText += eEnemyQualityTypeNames[i] + ", ";
			}
			this.cheatHelpText += "</color>\n";

			this.cheatHelpText += "<color=magenta>showEnemyList</color> <color=lime>on/1(off/0)</color> - display Enemy-Lists\n";
			this.cheatHelpText += "<color=magenta>gold</color> <color=lime>amount</color> - adds amount to Gold\n";
			this.cheatHelpText += "<color=magenta>timeScale</color> <color=lime><Float></color> - Timescale 1=normal, <1=slow, >1=fast +\n";
			this.cheatHelpText += "<color=magenta>skillUp</color> <color=lime><Integer></color> - add SkillPoints +\n";
			this.cheatHelpText += "<color=magenta>kill</color> <color=lime>range</color> - kills all Enemies in Range\n";
			this.cheatHelpText += "<color=magenta>kill</color> <color=lime>all</color> - kills all active Enemies\n";
			this.cheatHelpText += "<color=magenta>kill</color> <color=lime>loot</color> - destroys all Floorloot\n";
			this.cheatHelpText += "<color=magenta>stats</color> <color=lime>dex/str/vit/spi</color> <color=cyan><Integer></color> - changes Players Dexterity/Strength/Vitality/Spirituality '<color=white>stats dex 55</color>'\n";
			this.cheatHelpText += "<color=magenta>showCol</color> <color=lime>on/1(off/0)</color> - draw Colliders on next Level '<color=white>showcol on</color>\n";
			this.cheatHelpText += "<color=magenta>sleep</color> <color=lime>on/1(off/0)</color> - disable/enable Enemies '<color=white>sleep on</color>'\n";
			this.cheatHelpText += "<color=magenta>ctb/chancetoblock</color> <color=lime><Integer></color> - changes Players BlockChance% '<color=white>ctb 50</color>\n";
			this.cheatHelpText += "<color=magenta>ias/attackspeed</color> <color=lime><Integer></color> - changes Players AttackSpeed% '<color=white>ias 60</color>\n";
			this.cheatHelpText += "<color=magenta>ws/walkspeed</color> <color=lime><Integer></color> - changes Players Infight-Walkspeed% '<color=white>walkspeed 100</color>\n";
			this.cheatHelpText += "<color=magenta>mf/magicfind</color> <color=lime><Integer></color> - changes Chance% to find Magic+ Items '<color=white>mf 300</color>'";
		}

		/// <summary>
		/// Every field initializer calls Localization.Translate when an instance is constructed.
		/// The strings therefore reflect the language active at that moment, and only a new
		/// instance picks up a later change.
		/// </summary>
		private class Key
        {
			/// <summary>
			/// Has no initializer here, so it stays null until it is assigned from outside this
			/// class.
			/// </summary>
			public string[] enumDifficulty;
			public string tutorial_00 = Localization.Translate("tutorial.00");
			public string tutorial_01 = Localization.Translate("tutorial.01");
			public string tutorial_02 = Localization.Translate("tutorial.02");
			public string tutorial_03 = Localization.Translate("tutorial.03");
			public string tutorial_04 = Localization.Translate("tutorial.04");
			public string tutorial_05 = Localization.Translate("tutorial.05");
			public string tutorial_06 = Localization.Translate("tutorial.06");
			public string tutorial_07 = Localization.Translate("tutorial.07");
			public string tutorial_08 = Localization.Translate("tutorial.08");
			public string tutorial_09 = Localization.Translate("tutorial.09");
			public string tutorial_10 = Localization.Translate("tutorial.10");
			public string tutorial_11 = Localization.Translate("tutorial.11");
			public string tutorial_12 = Localization.Translate("tutorial.12");
			public string tutorial_13 = Localization.Translate("tutorial.13");
			public string msg_hubStart00 = Localization.Translate("message.hub.start.00");
			public string msg_hubStart01 = Localization.Translate("message.hub.start.01");
			public string msg_hubStart02 = Localization.Translate("message.hub.start.02");
			public string msg_masteredDiff00 = Localization.Translate("message.masteredDifficulty.00");
			public string msg_masteredDiff01 = Localization.Translate("message.masteredDifficulty.01");
			public string msg_playerReset00 = Localization.Translate("message.playerReset.00");
			public string msg_playerReset01 = Localization.Translate("message.playerReset.01");
			public string msg_playerReset02 = Localization.Translate("message.playerReset.02");
			public string msg_StageStart = Localization.Translate("message.stage.start");
			public string msg_SheepStart = Localization.Translate("message.sheep.start");
			public string msg_lowMemWarning = Localization.Translate("message.lowMemWarning");
			public string msg_creaturesLeft = Localization.Translate("message.creaturesLeft");
			public string msg_dungeonCleared = Localization.Translate("message.dungeonCleared");
			public string msg_enterLevel = Localization.Translate("message.enter.level");
			public string msg_leaveLevel = Localization.Translate("message.leave.level");
			public string msg_repeatLevel = Localization.Translate("message.repeat.level");
			public string msg_finishLevel = Localization.Translate("message.finish.level");
			public string msg_dontForgetLoot = Localization.Translate("message.dontForgetLoot");
			public string msg_enterNextDiff = Localization.Translate("message.enterNextDifficulty");
			public string msg_cannotComeBack = Localization.Translate("message.cannotComeBack");
			public string msg_sheepLevelName = Localization.Translate("message.sheepLevel.name");
			public string msg_youLost = Localization.Translate("message.youLost");
			public string msg_lostGold = Localization.Translate("message.lostGold");
			public string msg_lostXP = Localization.Translate("message.lostExperience");
			public string msg_levelUp = Localization.Translate("message.levelUp");
			public string msg_youDied = Localization.Translate("message.youDied");
			public string msg_score = Localization.Translate("message.score");
			public string msg_arenaCompleted = Localization.Translate("message.arena.completed");
			public string msg_arenaFirstWave = Localization.Translate("message.arena.waveGetReady");
			public string msg_arenaStageCleared = Localization.Translate("message.arena.StageCleared");
			public string msg_arenaContinue = Localization.Translate("message.arena.continue");
			public string msg_arenaWaveStart = Localization.Translate("message.arena.waveStart");
			public string msg_arenaWaveCleared = Localization.Translate("message.arena.waveCleared");
			public string msg_arenaWaveFinal = Localization.Translate("message.arena.waveFinal");
			public string msg_arenaWaveNext = Localization.Translate("message.arena.waveNext");
			public string msg_arenaTimeBonus = Localization.Translate("message.arena.timeBonus");
			public string msg_arenaHighScore = Localization.Translate("message.arena.highScore");
			public string msg_arenaStart = Localization.Translate("message.arena.start");
			public string msg_wellDone = Localization.Translate("message.wellDone");
			public string msg_bonus = Localization.Translate("message.bonus");
		}

		/// <summary>
		/// Marked Serializable so that Unity can serialize the mode and on/off pair, for example as
		/// an inspector field.
		/// </summary>
		[Serializable]
		public struct GUIInfo
		{
			public eGuiMode mode;
			public bool on;
		}

		/// <summary>
		/// A value type holding references to the scene controllers. A copy of the struct shares
		/// the same controller objects but not later reassignments of its fields.
		/// </summary>
		private struct RemoteScript
		{
			public Player_Control playerControl;
			public floorLoot lootControl;
			public trade_control tradeControl;
			public GUI_Inventory inventoryControl;
			public playerStats statControl;
			public GUI_Skilltree skillControl;
			public Dungeon_Control dungeonControl;
			public Spawn_Control spawnControl;
			public Quest_Manager questControl;
			public GUI_GameSettings gameSettingsControl;
			public item_control itemControl;
			public Input_Control inputControl;
			public missileControl missileControl;
			public Grenade_Control grenadeControl;
			public Skillbutton_Control skillButtonControl;
			public CameraMovement cameraControl;
			public GUI_stash stashControl;
			public GUI_merchant merchantControl;
			public TileEffect_Control tileEffectControl;
			public GUI_DungeonReward rewardControl;
			public item_info itemInfoControl;
			public MinimapControl minimapControl;
			public Trigger_Manager triggerControl;
			public GUI_crafting craftingControl;
			public GUI_target targetInfoControl;
			public GUI_shop shopControl;
			public EventControl eventControl;
			public HighScoreControl hiscoreControl;
		}

		/// <summary>
		/// One floating damage text entry: its screen position, its text and the color and scale it
		/// is drawn with, with progress and width stored alongside.
		/// </summary>
		private struct strDamageMessage
		{
			public Vector2 pos;
			public string damage;
			public float progress;
			public float width;
			public Color color;
			public float scale;
		}

		/// <summary>
		/// Groups an optional sound, a GameObject and its ParticleSystem with a duration and a
		/// start time.
		/// </summary>
		[Serializable]
		public struct strParticleFX
		{
			public AudioClip sfx;
			public GameObject go;
			public ParticleSystem particleSystem;
			public float duration;
			public float startTime;
		}

		[Serializable]
		public struct strSoundClip
		{
			public eUIsoundType soundType;
			public eUIspeakerType speakerType;
			public AudioClip[] clip;
		}

		/// <summary>
		/// Pairs a speaker type with the AudioSource that plays it.
		/// </summary>
		private struct structSoundPlayer
		{
			public eUIspeakerType speakerType;
			public AudioSource speaker;
		}
	}
