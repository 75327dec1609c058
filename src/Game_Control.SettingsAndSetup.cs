/*
 * Keeps the shared play and GUI state of the game controller in step with settings, level data and
 * screen size. InitGUI sets boxSide, one eighth of the screen height, and every rectangle here,
 * including those built by InitOnScreenMessage, is measured in that unit, so it must run before
 * any message is laid out. InitOnScreenMessage fills the single shared message object and starts
 * its fade-in. UpdateDungeonTier and UpdateArena copy the selected tier or arena entry into
 * entries of gameLevel, which InitializeLevel_arena replaces with a one-element array for arena
 * play. The remaining methods push settings onto lights, particles, fog, audio sources and player
 * AI.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

public partial class Game_Control : MonoBehaviour
{
	public void ResetOnDeathOrLeave()
	{
		// Puts enemies and the player AI to sleep and clears the dungeon-ready flag, so gameplay
		// stops before the player's effects, target, power-up, CoT list and force shield are
		// reset.
		allEnemiesSleep = true;
		remote.spawnControl.SetEnemiesSleep ();
		ambientLoopSpeaker.Stop ();
		LevelLoadingEvent.dungeonIsReadyToPlay = false;
		remote.tileEffectControl.CleanUp ();
		remote.playerControl.DoT.Clear ();
		remote.playerControl.AI.sleep = true;
		remote.playerControl.ClearTarget ();
		remote.playerControl.EndPowerUp ();
		remote.playerControl.ClearCoT ();
		remote.playerControl.DisableForceShield (false);
	}
	private void InitGUI()
	{
		// Screen.height is an int, so this is integer division: 1080 gives 135, and 1084 also
		// gives 135.
		boxSide = Screen.height / 8;
		// The bar is 10 boxes wide and centred, and the fill is 7 boxes wide, also centred. At
		// 1920x1080 with boxSide 135 the bar starts at x = 960 - 675 = 285 and y = 877.5.
		rectLoadingBar = new Rect(Screen.width / 2 - 5f * boxSide, 6.5f * boxSide, 10f * boxSide, 0.5f * boxSide);
		rectLoadingBarFill = new Rect(Screen.width / 2 - 3.5f * boxSide, 6.6f * boxSide, 7f * boxSide, 0.28f * boxSide);
		rectMinimapName = new Rect(posMinimapName.xMin * boxSide, posMinimapName.yMin * boxSide, posMinimapName.width * boxSide, posMinimapName.height * boxSide);

		// For these rectangles xMin is an offset back from the right screen edge, not a left
		// position. Width and height are zero, so only the anchor point is set.
		rectArcadeScore = new Rect(Screen.width - posArcadeScore.xMin * boxSide, posArcadeScore.yMin * boxSide, 0f, 0f);
		rectArcadeScoreMulti = new Rect(Screen.width - posArcadeScoreMulti.xMin * boxSide, posArcadeScoreMulti.yMin * boxSide, 0f, 0f);
		rectArcadeText = new Rect(Screen.width - posArcadeText.xMin * boxSide, posArcadeText.yMin * boxSide, 0f, 0f);
		rectArcadeInfo = new Rect(Screen.width - posDungeonClearedText.xMin * boxSide, posDungeonClearedText.yMin * boxSide, 0f, 0f);

		rectFPS = new Rect(Screen.width, 0f, 0f, 0f);
		// The FPS background is half a box wide and sits flush against the right edge.
		rectFPSbg = new Rect(Screen.width - 0.5f * boxSide, 0f, 0.5f * boxSide, 0.3f * boxSide);

		// Each tutorial panel is anchored horizontally by its orientation: 1 uses the screen
		// centre, 2 the right edge, and any other value the left edge (x = 0). Its pos rectangles
		// are given in box units.
		for (int i = 0; i < tutorial.Length; i++)
		{
			float x = 0f;
			if (tutorial[i].orientation == 1)
			{
				x = Screen.width / 2;
			}
			else if (tutorial[i].orientation == 2)
			{
				x = Screen.width;
			}
			tutorial[i].rectTexture = new Rect(x + tutorial[i].posTexture.xMin * boxSide, tutorial[i].posTexture.yMin * boxSide, tutorial[i].posTexture.width * boxSide, tutorial[i].posTexture.height * boxSide);
			tutorial[i].rectText = new Rect(x + tutorial[i].posText.xMin * boxSide, tutorial[i].posText.yMin * boxSide, tutorial[i].posText.width * boxSide, tutorial[i].posText.height * boxSide);
			// The OK button is one box wide, starts one box left of the text and 0.14 box above
			// it. Cancel sits 2 boxes right of the text start, and the text box spans 4 boxes from
			// the OK button's left edge.
			tutorial[i].rectOK = new Rect(x + tutorial[i].posText.xMin * boxSide - boxSide, tutorial[i].posText.yMin * boxSide - 0.14f * boxSide, boxSide, boxSide);
			tutorial[i].rectCancel = new Rect(x + tutorial[i].posText.xMin * boxSide + 2 * boxSide, tutorial[i].posText.yMin * boxSide - 0.14f * boxSide, boxSide, boxSide);
			tutorial[i].rectTextBox = new Rect(x + tutorial[i].posText.xMin * boxSide - boxSide, tutorial[i].posText.yMin * boxSide - 0.14f * boxSide, 4 * boxSide, boxSide);
		}
	}

	/// <summary>
	/// Lays out the shared message for the given type, sets its texts, flags and button rectangles,
	/// then starts the fade-in. Types that read newMessageTxt need a non-null list with enough
	/// entries: center, arenaWaveStart, dungeonCleared and creaturesLeft need one, and
	/// arenaMessage2L needs two. The caller's list is changed in place.
	/// </summary>
	public void InitOnScreenMessage(eMessageType newMessageType, List<string> newMessageTxt = null, eMessagePos msgPos = eMessagePos.up, float newDuration = 2f, int value1 = 0, int value2 = 0)
	{
		message.type = newMessageType;
		message.pos = msgPos;

		// A single entry holding line breaks is split into one entry per line. ["A\nB\nC"] adds
		// "A" and keeps "B\nC", then adds "B" and keeps "C"; after the loop "C" is appended and
		// the original slot removed, giving ["A","B","C"]. A newline at index 0 is not treated as
		// a break, because the test is > 0.
		if (newMessageTxt != null && newMessageTxt.Count == 1 && newMessageTxt[0].IndexOf("\n") > 0)
		{
			do
			{
				newMessageTxt.Add(newMessageTxt[0].Substring(0, newMessageTxt[0].IndexOf("\n")));
				newMessageTxt[0] = newMessageTxt[0].Substring(newMessageTxt[0].IndexOf("\n") + 1);
			}
			while (newMessageTxt[0].IndexOf("\n") > 0);
			newMessageTxt.Add(newMessageTxt[0]);
			newMessageTxt.RemoveAt(0);
		}

		switch (message.type)
		{
		case eMessageType.center:
			message.stayTimer = true;

			float y = 2 * boxSide;
			if (message.pos == eMessagePos.center)
			{
				y = 3f * boxSide;
			}
			else if (message.pos == eMessagePos.down)
			{
				y = 5.5f * boxSide;
			}

			// Count is read before the first line is removed, and the division is integer. One or
			// two lines give a one-box-high panel; three lines give 1 + 1 = 2 boxes.
			float height = (1 + newMessageTxt.Count / 2) * boxSide;
			message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, y - height / 2f, 8f * boxSide, height);
			message.rectText = new Rect(Screen.width / 2, y - height / 3f, 0f, 0f);

			// Joins the lines back into one string separated by "\n". The first entry is removed
			// from the caller's list along the way.
			message.text = newMessageTxt[0];
			newMessageTxt.RemoveAt(0);
			if (newMessageTxt.Count > 0)
			{
				foreach (string textLine in newMessageTxt)
				{
					message.text += "\n" + textLine;
				}
			}
			break;
		case eMessageType.arenaWaveStart:
			message.stayTimer = true;

			message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 1.2f * boxSide, 8f * boxSide, 1.5f * boxSide);
			message.rectText = new Rect(Screen.width / 2, 2f * boxSide - 2f * boxSide / 3f, 0f, 0f);

			message.text = newMessageTxt[0];
			break;
		case eMessageType.arenaMessage2L:
			message.stayTimer = true;

			message.rectTexture = new Rect(Screen.width / 2 - 6f * boxSide, 2.15f * boxSide, 12f * boxSide, 1.7f * boxSide);
			message.rectHeader = new Rect(Screen.width / 2, 2.3f * boxSide, 0f, 0f);
			message.rectText = new Rect(Screen.width / 2, 3f * boxSide, 0f, 0f);

			// This two-line layout takes the header from the first entry and the body from the
			// second.
			message.header = newMessageTxt[0];
			message.text = newMessageTxt[1];
			break;

		// Arena outcome messages have stayTimer off and set arenaRequestActive, not requestActive.
		// The "##,#" format groups digits with the current culture's separator, so 12345 shows as
		// 12,345.
		case eMessageType.arenaStageFinished:
			message.stayTimer = false;
			if (arenaControl.gotHiscore)
			{
				message.header = string.Format("{0}: {1:##,#}", keyword.msg_arenaHighScore, arenaControl.score);
			}
			else
			{
				message.header = string.Format("{0}: {1:##,#}", keyword.msg_arenaStageCleared, arenaControl.score);
			}
			message.text = keyword.msg_arenaContinue;
			message.rectTexture = new Rect(Screen.width / 2 - 6f * boxSide, 2.15f * boxSide, 12f * boxSide, 1.7f * boxSide);
			message.rectHeader = new Rect(Screen.width / 2, 2.3f * boxSide, 0f, 0f);
			message.rectText = new Rect(Screen.width / 2, 3f * boxSide, 0f, 0f);

			message.rectButtonLeft = new Rect(Screen.width / 2 - 2.5f * boxSide, 4.36f * boxSide, 2f * boxSide, boxSide);
			message.rectButtonRight = new Rect(Screen.width / 2 + 0.5f * boxSide, 4.36f * boxSide, 2f * boxSide, boxSide);

			message.arenaRequestActive = true;

			// Stage-cleared and arena-finished hide the arena HUD. The death case below calls
			// ShowHUD(false) instead.
			HideArenaHUD (true);

			break;
		case eMessageType.arenaDead:
			// A new high score replaces the plain score label in the header; the score value is
			// the same either way.
			if (arenaControl.gotHiscore)
			{
				message.header = string.Format("{0}: {1:##,#}", keyword.msg_arenaHighScore, arenaControl.score);
			}
			else
			{
				message.header = string.Format("{0}: {1:##,#}", keyword.msg_score, arenaControl.score);
			}
			message.text = keyword.msg_youDied;
			message.stayTimer = false;
			message.rectHeader = new Rect(Screen.width / 2, 3.66f * boxSide, 0f, 0f);
			message.rectText = new Rect(Screen.width / 2, 4.3f * boxSide, 0f, 0f);
			message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 2.28f * boxSide, 8f * boxSide, 3.8f * boxSide);
			message.rectButtonCenter = new Rect(Screen.width / 2 - 1f * boxSide, 5.36f * boxSide, 2f * boxSide, boxSide);
			message.arenaRequestActive = true;

			ShowHUD (false);
			break;
		case eMessageType.arenaFinished:
			if (arenaControl.gotHiscore)
			{
				message.header = string.Format("{0}: {1:##,#}", keyword.msg_arenaHighScore, arenaControl.score);
			}
			else
			{
				message.header = string.Format("{0}: {1:##,#}", keyword.msg_arenaCompleted, arenaControl.score);
			}
			message.stayTimer = false;
			message.rectTexture = new Rect(Screen.width / 2 - 6f * boxSide, 2.15f * boxSide, 12f * boxSide, 1.7f * boxSide);
			message.rectHeader = new Rect(Screen.width / 2, 3f * boxSide, 0f, 0f);
			message.rectButtonCenter = new Rect(Screen.width / 2 - 1f * boxSide, 4.36f * boxSide, 2f * boxSide, boxSide);
			message.arenaRequestActive = true;

			HideArenaHUD (true);
			break;
		case eMessageType.dungeonCleared:
			message.stayTimer = true;
			message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 3f * boxSide, 8f * boxSide, 2f * boxSide);
			message.rectText = new Rect(Screen.width / 2, 3f * boxSide, 0f, 0f);
			message.text = string.Format(keyword.msg_dungeonCleared, newMessageTxt[0]);
			break;
		case eMessageType.creaturesLeft:
			message.stayTimer = true;
			message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 3f * boxSide, 8f * boxSide, 2f * boxSide);
			message.rectText = new Rect(Screen.width / 2, 3f * boxSide, 0f, 0f);
			message.text = string.Format(keyword.msg_creaturesLeft, newMessageTxt[0]);
			break;
		case eMessageType.lowMemWarning:
			message.stayTimer = true;
			message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 3f * boxSide, 8f * boxSide, 2f * boxSide);
			message.rectText = new Rect(Screen.width / 2, 3f * boxSide, 0f, 0f);
			message.text = keyword.msg_lowMemWarning;
			break;
		// This case sets only rectangles. No text is assigned here, so the message text keeps
		// whatever it already held.
		case eMessageType.lvlUp:
			message.stayTimer = true;
			message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 3.14f * boxSide, 8f * boxSide, 4f * boxSide);
			message.rectText = new Rect(Screen.width / 2, 4.48f * boxSide, 0f, 0f);
			break;
		// The dungeon prompts that follow all share one layout, with left and right buttons 5.36
		// boxes down. They set requestActive and turn stayTimer off.
		case eMessageType.enterStage:
			message.stayTimer = false;
			message.text = keyword.msg_enterLevel;
			// The header names the next stage (stageIndex + 1) of the current difficulty's
			// dungeon; repeatLastStage below uses stageIndex itself.
			message.header = gameLevel[arcade.dungeonIndexOnDifficulty[(int)arcade.difficulty]].tier.tierList[arcade.stageIndex + 1].nameID + " ?";
			message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 3.5f * boxSide, 8f * boxSide, 1.35f * boxSide);
			message.rectText = new Rect(Screen.width / 2, 3.66f * boxSide, 0f, 0f);
			message.rectHeader = new Rect(Screen.width / 2, 4f * boxSide, 0f, 0f);

			message.rectButtonLeft = new Rect(Screen.width / 2 - 2.5f * boxSide, 5.36f * boxSide, 2f * boxSide, boxSide);
			message.rectButtonRight = new Rect(Screen.width / 2 + 0.5f * boxSide, 5.36f * boxSide, 2f * boxSide, boxSide);

			message.requestActive = true;
			break;
		case eMessageType.repeatLastStage:
			message.stayTimer = false;
			message.text = keyword.msg_repeatLevel;
			message.header = gameLevel[arcade.dungeonIndexOnDifficulty[(int)arcade.difficulty]].tier.tierList[arcade.stageIndex].nameID + " ?";
			message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 3.5f * boxSide, 8f * boxSide, 1.35f * boxSide);
			message.rectText = new Rect(Screen.width / 2, 3.66f * boxSide, 0f, 0f);
			message.rectHeader = new Rect(Screen.width / 2, 4f * boxSide, 0f, 0f);

			message.rectButtonLeft = new Rect(Screen.width / 2 - 2.5f * boxSide, 5.36f * boxSide, 2f * boxSide, boxSide);
			message.rectButtonRight = new Rect(Screen.width / 2 + 0.5f * boxSide, 5.36f * boxSide, 2f * boxSide, boxSide);

			message.requestActive = true;
			break;
		case eMessageType.finishStage:
			message.stayTimer = false;
			message.text = keyword.msg_dontForgetLoot + " " + keyword.msg_finishLevel;
			message.header = dungeon.nameID + " ?";
			message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 3.5f * boxSide, 8f * boxSide, 1.35f * boxSide);
			message.rectText = new Rect(Screen.width / 2, 3.66f * boxSide, 0f, 0f);
			message.rectHeader = new Rect(Screen.width / 2, 4f * boxSide, 0f, 0f);

			message.rectButtonLeft = new Rect(Screen.width / 2 - 2.5f * boxSide, 5.36f * boxSide, 2f * boxSide, boxSide);
			message.rectButtonRight = new Rect(Screen.width / 2 + 0.5f * boxSide, 5.36f * boxSide, 2f * boxSide, boxSide);

			message.requestActive = true;
			break;
		case eMessageType.upgradeDifficulty:
			message.stayTimer = false;

			message.header = keyword.msg_enterNextDiff;
			// Only Atrium and Purgatory add a target difficulty name, taken from enumDifficulty[1]
			// and [2]. Any other difficulty leaves the header as the bare msg_enterNextDiff text.
			switch (arcade.difficulty)
			{
			case eGameDifficulty.Atrium:
				message.header += " " + keyword.enumDifficulty[1] + " ?";
				break;
			case eGameDifficulty.Purgatory:
				message.header += " " + keyword.enumDifficulty[2] + " ?";
				break;
			}
			message.text = keyword.msg_cannotComeBack;
			message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 1.5f * boxSide, 8f * boxSide, 3f * boxSide);
			message.rectText = new Rect(Screen.width / 2, 2.5f * boxSide, 0f, 0f);
			message.rectHeader = new Rect(Screen.width / 2, 2f * boxSide, 0f, 0f);

			message.rectButtonLeft = new Rect(Screen.width / 2 - 2.5f * boxSide, 5.36f * boxSide, 2f * boxSide, boxSide);
			message.rectButtonRight = new Rect(Screen.width / 2 + 0.5f * boxSide, 5.36f * boxSide, 2f * boxSide, boxSide);

			message.requestActive = true;
			break;
		case eMessageType.gotoHell:
			message.stayTimer = false;
			message.text = keyword.msg_enterLevel;
			message.header = keyword.msg_sheepLevelName;
			message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 3.5f * boxSide, 8f * boxSide, 1.35f * boxSide);
			message.rectText = new Rect(Screen.width / 2, 3.66f * boxSide, 0f, 0f);
			message.rectHeader = new Rect(Screen.width / 2, 4f * boxSide, 0f, 0f);

			message.rectButtonLeft = new Rect(Screen.width / 2 - 2.5f * boxSide, 5.36f * boxSide, 2f * boxSide, boxSide);
			message.rectButtonRight = new Rect(Screen.width / 2 + 0.5f * boxSide, 5.36f * boxSide, 2f * boxSide, boxSide);

			message.requestActive = true;
			break;
		case eMessageType.backToHub:
			message.stayTimer = false;
			message.text = keyword.msg_leaveLevel;
			message.header = keyword.msg_sheepLevelName;
			message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 3.5f * boxSide, 8f * boxSide, 1.35f * boxSide);
			message.rectText = new Rect(Screen.width / 2, 3.66f * boxSide, 0f, 0f);
			message.rectHeader = new Rect(Screen.width / 2, 4f * boxSide, 0f, 0f);

			message.rectButtonLeft = new Rect(Screen.width / 2 - 2.5f * boxSide, 5.36f * boxSide, 2f * boxSide, boxSide);
			message.rectButtonRight = new Rect(Screen.width / 2 + 0.5f * boxSide, 5.36f * boxSide, 2f * boxSide, boxSide);

			message.requestActive = true;
			break;
		case eMessageType.revive:
			message.stayTimer = false;
			message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 2.28f * boxSide, 8f * boxSide, 3.8f * boxSide);
			message.rectButtonCenter = new Rect(Screen.width / 2 - 1f * boxSide, 5.36f * boxSide, 2f * boxSide, boxSide);
			message.requestActive = true;
			message.rectText = new Rect(Screen.width / 2, 4.86f * boxSide, 0f, 0f);
			message.text = string.Empty;
			// Loss text is built only for positive amounts. value1 = 50 and value2 = 0 give
			// msg_youLost followed by msg_lostGold formatted with 50. If both are zero the text
			// stays empty.
			if ((value1 + value2) > 0)
			{
				message.text = keyword.msg_youLost;
				if (value1 > 0)
				{
					message.text += string.Format(keyword.msg_lostGold, value1);
				}
				if (value2 > 0)
				{
					message.text += string.Format(keyword.msg_lostXP, value2);
				}
			}
			break;
		}
		// Runs for every type, including any type not matched above, which keeps the previous
		// rectangles and texts. The fade-in start time is taken from Time.time.
		message.stayDuration = newDuration;
		message.showGUI = true;
		message.state = eMessageState.fadeIn;
		message.startTime = Time.time;
	}

	public void ShowFloorLoot(bool on)
	{
		if (remote.lootControl.floorItems != null)
		{
			foreach (var floorItem in remote.lootControl.floorItems)
			{
				// Toggles only the first Renderer found on the item or its children; any further
				// renderers keep their state.
				floorItem.body.GetComponentInChildren<Renderer>().enabled = on;
			}
		}
	}

	public void EnableParticles (bool on, bool clear = false)
	{
		// With clear set, the cached array is rebuilt by a scene-wide FindObjectsOfType search.
		// Otherwise the array cached by an earlier call is reused, so one call with clear must
		// come first.
		if (clear)
		{
			sectorParticle = FindObjectsOfType<Particle_Control> ();
		}
		foreach (var sector in sectorParticle)
		{
			sector.EnableParticle (on);
		}
	}
	public void EnableFogMesh (bool on, bool clear = false)
	{
		if (clear)
		{
			// Works like EnableParticles: clear rebuilds the cached fog list from the scene,
			// otherwise the previous list is reused.
			sectorFog = FindObjectsOfType<Fog_Control>();
		}
		foreach (var sector in sectorFog)
		{
			sector.EnableFog (on);
		}
		if (on)
		{
			// Turning fog on resets the ambient intensity from the dungeon's value. Turning it off
			// multiplies the current intensity, so each off call compounds: 1.0 becomes 1.5, then
			// 2.25.
			ambientLight.intensity = dungeon.ambientLightIntensity;
			ambientLight.color = ambientColorDark;
		}
		else
		{
			ambientLight.intensity *= 1.5f;
			ambientLight.color = ambientColorLight;
		}
	}
	public void SetShadowQuality (bool on)
	{
		if (on)
		{
			// Quality levels 0 and 1 give no torch shadows, 2 gives hard and 3 and 4 give soft.
			// Any other level leaves the current setting unchanged.
			switch (QualitySettings.GetQualityLevel ())
			{
			case 0:
				torchLight.shadows = LightShadows.None;
				break;
			case 1:
				torchLight.shadows = LightShadows.None;
				break;
			case 2:
				torchLight.shadows = LightShadows.Hard;
				break;
			case 3:
				torchLight.shadows = LightShadows.Soft;
				break;
			case 4:
				torchLight.shadows = LightShadows.Soft;
				break;
			}
		}
		else
		{
			torchLight.shadows = LightShadows.None;
		}
	}
	public void SetLightQualityHigh (bool on)
	{
		if (on)
		{
			// ForcePixel lights each pixel, and ForceVertex lights per vertex; both the torch and
			// the ambient light switch together.
			torchLight.renderMode = LightRenderMode.ForcePixel;
			ambientLight.renderMode = LightRenderMode.ForcePixel;
		}
		else
		{
			torchLight.renderMode = LightRenderMode.ForceVertex;
			ambientLight.renderMode = LightRenderMode.ForceVertex;
		}
	}

	private void ManageParticleFX ()
	{
		// Walks the list from the end so that removing an entry does not shift entries still to be
		// visited.
		for (int i = activeParticleFX.Count - 1; i >= 0; i--)
		{
			// A positive duration means the effect expires after that many seconds from startTime.
			// Zero or less means it is removed only once its particle system reports stopped.
			if (activeParticleFX[i].duration > 0)
			{
				if (Time.time - activeParticleFX[i].startTime > activeParticleFX[i].duration)
				{
					Destroy (activeParticleFX[i].go);
					activeParticleFX.Remove (activeParticleFX[i]);
				}
			}
			else
			{
				if (activeParticleFX[i].particleSystem.isStopped)
				{
					Destroy (activeParticleFX[i].go);
					activeParticleFX.Remove (activeParticleFX[i]);
				}
			}
		}
	}

	public void UpdateGameSettings()
	{
		// The minimap slider maps linearly onto the scale: 0 gives 500, 0.5 gives 300 and 1 gives
		// 100.
		remote.minimapControl.minimapScale = 500f - gameSettings.minimapValue * 400f;
		remote.minimapControl.EnableRenderer(gameSettings.showMinimap);
		if (gameSettings.showMinimap)
		{
			// Only refreshed while shown. The player's x and z are doubled to match the
			// coordinates used by UpdateMinimap.
			remote.minimapControl.UpdateMinimap(new Vector2(remote.playerControl.transform.position.x * 2f, remote.playerControl.transform.position.z * 2f), true);
		}

		// Copies the autofight, autoheal and auto-open options straight onto the player AI,
		// overwriting any values it held.
		remote.playerControl.AI.autoFightModeOn = gameSettings.autofight;
		remote.playerControl.AI.autofightStyle = gameSettings.autofightValue;
		remote.playerControl.AI.autoHealActive = gameSettings.autoheal;
		remote.playerControl.AI.autoHealPercent = gameSettings.autohealValue;
		remote.playerControl.AI.autoOpenChests = gameSettings.autoOpenChests;
		remote.playerControl.AI.autoOpenShrines = gameSettings.autoOpenShrines;
	}
	public void SetupAudioSource(AudioSource newAudioSource, eAudioMixerType mixer, bool mode3D, bool loop = false)
	{
		newAudioSource.playOnAwake = false;
		// Linear rolloff at full volume within 5 units and fading out by 15 units. This only has
		// an effect when spatialBlend makes the source 3D.
		newAudioSource.rolloffMode = AudioRolloffMode.Linear;
		newAudioSource.minDistance = 5f;
		newAudioSource.maxDistance = 15f;
		newAudioSource.loop = loop;

		if (mode3D)
		{
			// spatialBlend 1 is fully 3D and 0 is fully 2D.
			newAudioSource.spatialBlend = 1f;
		}
		else
		{
			newAudioSource.spatialBlend = 0f;
		}

		switch (mixer)
		{
		case eAudioMixerType.Action:
			newAudioSource.outputAudioMixerGroup = mixerGame;
			break;
		case eAudioMixerType.Ambient:
			newAudioSource.outputAudioMixerGroup = mixerAmbient;
			break;
		case eAudioMixerType.UI:
			newAudioSource.outputAudioMixerGroup = mixerUI;
			break;
		case eAudioMixerType.Music:
			newAudioSource.outputAudioMixerGroup = mixerMusic;
			// Music sources always loop, whatever the loop argument was. A mixer value not listed
			// here leaves the output group unchanged.
			newAudioSource.loop = true;
			break;
		}
	}

	private void UpdateDungeonTier()
	{
		// Both the dungeon and its hub are picked per difficulty but read the same stageIndex, so
		// the hub's tier list needs at least as many entries as the dungeon's.
		LevelClass thisLevel = gameLevel[arcade.dungeonIndexOnDifficulty[(int)arcade.difficulty]];
		TierClass thisTier = thisLevel.tier.tierList[arcade.stageIndex];

		LevelClass hubLevel = gameLevel[arcade.hubIndexOnDifficulty[(int)arcade.difficulty]];
		TierClass hubTier = hubLevel.tier.tierList[arcade.stageIndex];

		//DUNGEON
		thisLevel.nameID = thisTier.nameID;
		hubLevel.nameID = hubTier.nameID;
		thisLevel.sectorDir = thisTier.sectorDir;
		thisLevel.setType = thisTier.setType;
		thisLevel.spawnLvl = thisTier.lvl;
		hubLevel.pathToHub = hubTier.pathToHub;
		thisLevel.loadingScreen = thisTier.loadingScreen;
		hubLevel.loadingScreen = hubTier.loadingScreen;

		// Blueprints and enemy groups become new arrays, and entities are converted by
		// ImportEntities. The other fields below are plain assignments.
		thisLevel.blueprints = thisTier.blueprint.ToArray();
		thisLevel.entities = ImportEntities(thisTier.entities);
		thisLevel.maxEnemyCount = thisTier.maxEnemyCount;
		thisLevel.enemyGroup = thisTier.enemyGroup.ToArray();
		thisLevel.championChance = thisTier.championChance;
		thisLevel.championMax = thisTier.championMax;
		thisLevel.championMaxSector = thisTier.championMaxSector;
		thisLevel.rareChance = thisTier.rareChance;
		thisLevel.rareMax = thisTier.rareMax;
		thisLevel.rareMaxSector = thisTier.rareMaxSector;
		thisLevel.maxChestCount = thisTier.maxChestCount;
		thisLevel.maxBreakableCount = thisTier.maxBreakableCount;
		thisLevel.treasureChance = thisTier.treasureChance;

		thisLevel.hellgateChance = thisTier.hellgateChance;
		hubLevel.hellgateChance = hubTier.hellgateChance;
		thisLevel.shrineChance = thisTier.shrineChance;

		//init shrine list
		thisLevel.shrineList.Clear();
		foreach (LevelEditor.strShrine thisShrine in thisTier.shrineList)
		{
			thisLevel.shrineList.Add(thisShrine);
		}

		thisLevel.experienceScale = thisTier.experienceScale;
		thisLevel.gold = thisTier.gold;
		thisLevel.startMessage = thisTier.startMessage;
		thisLevel.endMessage = thisTier.endMessage;

		thisLevel.sfxOnLoaded = thisTier.sfxOnLoaded;
		thisLevel.sfxAmbientMusic = thisTier.sfxAmbientMusic;
		hubLevel.sfxOnLoaded = hubTier.sfxOnLoaded;
		hubLevel.sfxAmbientMusic = hubTier.sfxAmbientMusic;

		thisLevel.ambientLoop = thisTier.ambientLoop;
		hubLevel.ambientLoop = hubTier.ambientLoop;
		thisLevel.ambientClips = thisTier.ambientClips;
		hubLevel.ambientClips = hubTier.ambientClips;
		thisLevel.ambientDelay = thisTier.ambientDelay;
		hubLevel.ambientDelay = hubTier.ambientDelay;
		thisLevel.ambientLightIntensity = thisTier.ambientLightIntensity;
		hubLevel.ambientLightIntensity = hubTier.ambientLightIntensity;
		thisLevel.torchLightIntensity = thisTier.torchLightIntensity;
		hubLevel.torchLightIntensity = hubTier.torchLightIntensity;
		thisLevel.torchLightRange = thisTier.torchLightRange;
		hubLevel.torchLightRange = hubTier.torchLightRange;
		thisLevel.torchLightHeight = thisTier.torchLightHeight;
		hubLevel.torchLightHeight = hubTier.torchLightHeight;
	}
	private void UpdateArena()
	{
		// Arena data always lives in gameLevel[0], as built by InitializeLevel_arena. The arena is
		// chosen by arenaControl.arenaIndex.
		LevelClass thisLevel = gameLevel[0];
		ArenaClass thisArena = thisLevel.arena.arenaList[arenaControl.arenaIndex];

		//Set stagenr in arena
		arenaControl.stage = thisArena.stage;
		// The shrine interval is stored both on arenaControl and on the level.
		arenaControl.shrineInterval = thisArena.shrineRefreshInterval;

		//DUNGEON
		thisLevel.nameID = thisArena.nameID;
		thisLevel.setType = thisArena.setType;
		thisLevel.pathToLevelAsset = thisArena.pathToArena;
		thisLevel.loadingScreen = thisArena.loadingScreenArena;

		thisLevel.shrineInterval = thisArena.shrineRefreshInterval;
		thisLevel.shrineList.Clear();
		foreach (LevelEditor.strShrine thisShrine in thisArena.shrineList)
		{
			thisLevel.shrineList.Add(thisShrine);
		}

		thisLevel.sfxOnLoaded = thisArena.sfxOnLoaded;
		thisLevel.sfxAmbientMusic = thisArena.sfxAmbientMusic;
		thisLevel.ambientLoop = thisArena.ambientLoop;
		thisLevel.ambientClips = thisArena.ambientClips;
		thisLevel.ambientDelay = thisArena.ambientDelay;
		thisLevel.ambientLightIntensity = thisArena.ambientLightIntensity;
		thisLevel.torchLightIntensity = thisArena.torchLightIntensity;
		thisLevel.torchLightRange = thisArena.torchLightRange;
		thisLevel.torchLightHeight = thisArena.torchLightHeight;
	}

	/// <summary>
	/// Converts editor entity records into new runtime LevelClass entries. The list must be
	/// non-null; an empty list returns an empty list.
	/// </summary>
	private List<LevelClass.strEntities> ImportEntities(List<LevelEditor.strEntities> entityList)
	{
		List<LevelClass.strEntities> returnList = new List<LevelClass.strEntities>();

		if (entityList.Count > 0)
		{
			for (int i=0; i< entityList.Count; i++)
			{
				LevelClass.strEntities newEntity = new LevelClass.strEntities ();
				LevelEditor.strEntities oldEntity = entityList[i];

				newEntity.pos = oldEntity.pos;
				newEntity.entity = new EntityClass ();
				newEntity.entity.uniqueID = entityList[i].entity.uniqueID;
				// The editor's name becomes nameID and its lvl becomes spawnLvl. The enemy and
				// trigger references start as null.
				newEntity.entity.nameID = entityList[i].entity.name;
				newEntity.entity.type = entityList[i].entity.type;
				newEntity.entity.monClass = entityList[i].entity.monClass;
				newEntity.entity.enemy = null;
				newEntity.entity.triggerPrefab = entityList[i].entity.triggerPrefab;
				newEntity.entity.trigger = null;

				newEntity.entity.spawnLvl = entityList[i].entity.lvl;
				newEntity.entity.triggerUniqueID = entityList[i].entity.triggerUniqueID;
				newEntity.entity.triggerUniquePrefab = entityList[i].entity.triggerUniquePrefab;
				newEntity.entity.questLinked = entityList[i].entity.questLinked;

				returnList.Add(newEntity);
			}
		}
		return returnList;
	}

	private void InitializeLevel_arena(eGameDifficulty difficulty)
	{
        Debug.Log("Difficulty: "+difficulty);
		// Loads the LevelEditor asset named after the difficulty, so Atrium loads "Game/Levels
		// Arena/Atrium" from Resources.
		LevelEditor arenaLevelLoad = Resources.Load<LevelEditor>("Game/Levels Arena/" + difficulty.ToString());

		// Replaces the whole level array with a single arena entry, so dungeon indices into
		// gameLevel no longer apply afterwards.
		gameLevel = new LevelClass[1];

		gameLevel[0] = new LevelClass();
		gameLevel[0].setType = arenaLevelLoad.setType;
		gameLevel[0].type = eLevelType.arena;

		if (arenaLevelLoad.arena != null)
		{
			gameLevel[0].arena = arenaLevelLoad.arena;
		}
		else
		{
			// Only logs; gameLevel[0].arena is left unassigned, and UpdateArena reads
			// arena.arenaList.
			Debug.LogError("Arena Dungeon has no Arena.asset");
		}
		// Starts with empty entity and shrine lists, so UpdateArena's Clear has a list to work on.
		gameLevel[0].entities = new List<LevelClass.strEntities>();
		gameLevel[0].shrineList = new List<LevelEditor.strShrine>();
	}
}
