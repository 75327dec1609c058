/*
 * Runs arena mode as a state machine in arenaControl.controlStage that advances only on repeated
 * calls, since each stage compares Time.time against stored start times. A stage run goes start,
 * waveDelay, wavePrepare, waveStart (builds the spawn queue), waveSpawn (drains it) and wavePlay
 * (waits for kills), then loops back to waveDelay for the next wave or ends in stageDelay and
 * idle. Random action events, score with its multiplier and high-score flag, and the on-screen
 * messages all hang off that cycle. Separately, Unity log output is routed into the
 * messagePrompter list, which folds repeats into a counter and is drawn bottom-up on the GUI.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using System;

public partial class Game_Control : MonoBehaviour
{
    /// <summary>
    /// Each case does at most one step and returns, so a transition set here takes effect on the
    /// next call; start must be reached by setting controlStage from elsewhere.
    /// </summary>
    private void ManageArenaControl()
    {
        switch (arenaControl.controlStage)
        {
            case eArenaControlStage.idle:
                break;

            case eArenaControlStage.start:
                // Resets the run counters and gives the spawn queue a fresh list, which later
                // stages only Clear and refill.
                arenaControl.totalStartTime = Time.time;
                arenaControl.waveStartTime = Time.time;
                arenaControl.waveIndex = 0;
                arenaControl.totalEnemyCount = 0;
                arenaControl.spawnList = new List<ArenaControl.strArenaSpawn>();
                arenaControl.controlStage = eArenaControlStage.waveDelay;
                break;

            case eArenaControlStage.waveDelay:
                // Fixed five-second pause before every wave, measured from waveStartTime, which
                // wavePlay also sets when a wave is cleared.
                if (Time.time - arenaControl.waveStartTime > 5)
                {
                    arenaControl.scoreMultiplier = 1;
                    arenaControl.waveStartTime = Time.time;
                    arenaMessage.Clear();
                    arenaMessage.Add(keyword.msg_arenaWaveStart);
                    // The message lasts one second less than the prepare phase, so it is gone
                    // before the wave starts spawning.
                    InitOnScreenMessage(eMessageType.arenaWaveStart, arenaMessage, eMessagePos.up, arenaControl.wavePrepareDuration - 1);
                    arenaControl.controlStage = eArenaControlStage.wavePrepare;
                }
                break;

            case eArenaControlStage.wavePrepare:
                if (Time.time - arenaControl.waveStartTime > arenaControl.wavePrepareDuration)
                {
                    // The score multiplier goes back to 1 at both the delay and prepare steps, so
                    // a combo never carries over into a new wave.
                    arenaControl.scoreMultiplier = 1;
                    message.showGUI = false;

                    // Check if this is the final wave and if so, spawn enemy boss.
                    if (arenaControl.waveIndex == (arenaControl.stage[arenaControl.stageIndex].wave.Count - 1))
                    {
                        // The boss flag is raised only for the last wave index of the current
                        // stage and is consumed once in waveStart.
                        arenaControl.bossSpawn = true;
                    }
                    arenaControl.controlStage = eArenaControlStage.waveStart;
                }
                break;

            case eArenaControlStage.waveStart:
                // start alerm event
                arenaControl.eventStartTime = Time.time - arenaControl.eventInterval;// Trick to instant start an action event.
                arenaControl.spawnLvl = arenaControl.stage[arenaControl.stageIndex].spawnLvl;
                arenaControl.spawnList.Clear();
                arenaControl.totalWeight = 0;
                arenaControl.currentWave = arenaControl.stage[arenaControl.stageIndex].wave[arenaControl.waveIndex];
                // First pass sums the weights so each population's share can be taken as weight /
                // totalWeight below.
                foreach (ArenaClass.strArenaStage.strWave.strPopulation pop in arenaControl.currentWave.enemySpawn)
                {
                    arenaControl.totalWeight += pop.weight;
                }
                foreach (ArenaClass.strArenaStage.strWave.strPopulation pop in arenaControl.currentWave.enemySpawn)
                {
                    // Check if this is the final wave and if so, spawn enemy boss.
                    if (arenaControl.bossSpawn)
                    {
                        // Cleared on the first population, so the boss is added once and always
                        // sits at index 0 of the queue, ahead of regular entries.
                        arenaControl.bossSpawn = false;
                        ArenaControl.strArenaSpawn newArenaSpawn = new ArenaControl.strArenaSpawn();
                        newArenaSpawn.monClass = arenaControl.stage[arenaControl.stageIndex].endBoss.monsterClass;
                        newArenaSpawn.spawnLvl = arenaControl.spawnLvl + arenaControl.stage[arenaControl.stageIndex].endBoss.levelAdd;
                        newArenaSpawn.spawnPos = arenaControl.stage[arenaControl.stageIndex].endBoss.spawnPos;
                        newArenaSpawn.quality = newArenaSpawn.monClass.quality;
                        newArenaSpawn.specialName = arenaControl.stage[arenaControl.stageIndex].endBoss.specialName;
                        arenaControl.spawnList.Add(newArenaSpawn);
                    }

                    // Each population gets floor(weight / totalWeight * maxEnemyCount) entries;
                    // weights 3 and 1 with maxEnemyCount 10 give 7 and 2, and the shortfall is
                    // topped up below.
                    for (int i = 0; i < (int)(((float)pop.weight / arenaControl.totalWeight) * arenaControl.currentWave.maxEnemyCount); i++)
                    {
                        // Assign base values
                        ArenaControl.strArenaSpawn newArenaSpawn = new ArenaControl.strArenaSpawn();
                        newArenaSpawn.monClass = pop.monsterClass;
                        newArenaSpawn.spawnLvl = arenaControl.spawnLvl + pop.levelAdd;
                        // Entries start as unique and only classes that are not unique are
                        // rerolled, so a unique monster class always queues as unique.
                        newArenaSpawn.quality = eEnemyQualityType.unique;

                        // change quality to rare based on current wave settings
                        if (pop.monsterClass.quality != eEnemyQualityType.unique)
                        {
                            newArenaSpawn.quality = eEnemyQualityType.normal;
                            // rareChance and championChance are percentages; champion is rolled
                            // only when rare failed, so rare takes priority.
                            if ((UnityEngine.Random.value * 100) < arenaControl.currentWave.rareChance)
                            {
                                newArenaSpawn.quality = eEnemyQualityType.rare;
                            }
                            if ((newArenaSpawn.quality != eEnemyQualityType.rare) && (UnityEngine.Random.value * 100) < arenaControl.currentWave.championChance)
                            {
                                newArenaSpawn.quality = eEnemyQualityType.champion;
                            }
                        }
                        arenaControl.spawnList.Add(newArenaSpawn);
                    }
                }

                // if spawn list is smaller than wave 'max enemy count' add random enemies
                if (arenaControl.spawnList.Count < arenaControl.currentWave.maxEnemyCount)
                {
                    // Fillers copy class and level from the first queued entry, which is the boss
                    // on a final wave, get a random position from enum values 0 to 4 and normal
                    // quality.
                    int dif = arenaControl.currentWave.maxEnemyCount - arenaControl.spawnList.Count;
                    for (int i = 0; i < dif; i++)
                    {
                        ArenaControl.strArenaSpawn newArenaSpawn = new ArenaControl.strArenaSpawn();
                        newArenaSpawn.monClass = arenaControl.spawnList[0].monClass;
                        newArenaSpawn.spawnPos = (eArenaSpawnPos)UnityEngine.Random.Range(0, 5);
                        newArenaSpawn.spawnLvl = arenaControl.spawnList[0].spawnLvl;
                        newArenaSpawn.quality = eEnemyQualityType.normal;
                        arenaControl.spawnList.Add(newArenaSpawn);
                    }
                }
                // if spawn list is greater remove the surplus enemies from the end
                else if (arenaControl.spawnList.Count > arenaControl.currentWave.maxEnemyCount)
                {
                    // Trimming from the end removes regular entries first; the boss at index 0 is
                    // kept as long as maxEnemyCount is at least 1.
                    int dif = arenaControl.spawnList.Count - arenaControl.currentWave.maxEnemyCount;
                    for (int i = 0; i < dif; i++)
                    {
                        arenaControl.spawnList.RemoveAt(arenaControl.spawnList.Count - 1);
                    }
                }
                // Start wave
                arenaControl.stressFactor = 1;
                // enemiesToKill counts only enemies actually spawned, and wavePlay waits for it to
                // reach zero.
                arenaControl.enemiesToKill = 0;
                arenaControl.enemiesKilled = 0;
                arenaControl.wavePlayStartTime = Time.time;
                // Target time for the time bonus; a spawnInterval of 2 s, spawnIntervalMulti 1.5
                // and 10 enemies give 30 s.
                arenaControl.wavePlayGoalTime = arenaControl.currentWave.spawnInterval * arenaControl.spawnIntervalMulti * arenaControl.currentWave.maxEnemyCount;
                arenaControl.controlStage = eArenaControlStage.waveSpawn;
                break;

            case eArenaControlStage.waveSpawn:
                // Create events
                arenaControl.currentPlayTime = Time.time - arenaControl.wavePlayStartTime;
                // Runs while spawning too, so events can begin before the queue is empty, with
                // spawnUpgrade events allowed here.
                ManageActionEvent();

                // Generate Spawns
                if (arenaControl.spawnList.Count > 0)
                {
                    // stressFactor stretches the spawn interval, so a value of 3 spawns three
                    // times slower than the wave's base rate.
                    if (Time.time - arenaControl.lastSpawnTime > arenaControl.currentWave.spawnInterval * arenaControl.stressFactor)
                    {
                        // Set before any attempt, so a tick that ends early below still waits a
                        // full interval before the next try.
                        arenaControl.lastSpawnTime = Time.time;

                        // adapt stress factor
                        if (remote.spawnControl.enemies[1].Count > 6 && Time.time - arenaControl.lastKillTime > 2)
                        {
                            // Only with more than six live enemies and no kill for 2 s does the
                            // kill rate matter: below 0.5 kills per second the factor doubles,
                            // below 1 it rises by half, otherwise it halves; in every other case
                            // it halves, and the clamp keeps it between 1 and 3.
                            if (arenaControl.enemiesKilled / arenaControl.currentPlayTime < 0.5f)
                            {
                                arenaControl.stressFactor *= 2;
                            }
                            else if (arenaControl.enemiesKilled / arenaControl.currentPlayTime < 1f)
                            {
                                arenaControl.stressFactor *= 1.5f;
                            }
                            else arenaControl.stressFactor *= 0.5f;
                        }
                        else arenaControl.stressFactor *= 0.5f;
                        arenaControl.stressFactor = Mathf.Clamp(arenaControl.stressFactor, 1, 3);

                        // Without randomSpawnOrder the queue is served in order, so the boss at
                        // index 0 comes first unless it is held back as unique.
                        int spawnID = 0;
                        // check if random spawn order flag is set
                        if (arenaControl.currentWave.randomSpawnOrder)
                        {
                            spawnID = UnityEngine.Random.Range(0, arenaControl.spawnList.Count);
                        }

                        // hold back unique enemies until half of the wave has been spawned
                        if (arenaControl.spawnList[spawnID].quality == eEnemyQualityType.unique)
                        {
                            // A unique entry at the chosen index is held back while more than
                            // half the wave is still queued. With random order the tick ends;
                            // without it the first entry that is not unique spawns instead.
                            // maxEnemyCount / 2 is integer division, so 7 gives 3.
                            if (arenaControl.spawnList.Count > (arenaControl.currentWave.maxEnemyCount / 2))
                            {
                                // This break leaves the switch, so nothing spawns on this tick and
                                // the unique entry stays queued.
                                if (arenaControl.currentWave.randomSpawnOrder) break;
                                spawnID = arenaControl.spawnList.FindIndex(spawn => spawn.quality != eEnemyQualityType.unique);
                                if (spawnID < 0) break;
                            }
                        }

                        // Spawn Position
                        int randomIndex = UnityEngine.Random.Range(0, 5);
                        Vector2Int playerTile = remote.playerControl.movement.tile;
                        switch (arenaControl.spawnList[spawnID].spawnPos)
                        {
                            // Picks the spawn point with the smallest distance to the player's
                            // tile; on ties the lower index wins because the comparison is strict.
                            case eArenaSpawnPos.near2Player:
                                randomIndex = 0;
                                for (int i = 1; i < arenaControl.spawnPoint.Length; i++)
                                {
                                    if (Vector2Int.Distance(playerTile, arenaControl.spawnPoint[i]) < Vector2Int.Distance(playerTile, arenaControl.spawnPoint[randomIndex]))
                                    {
                                        randomIndex = i;
                                    }
                                }
                                break;
                            // Same scan for the largest distance, again keeping the lower index on
                            // ties.
                            case eArenaSpawnPos.far2Player:
                                randomIndex = 0;
                                for (int i = 1; i < arenaControl.spawnPoint.Length; i++)
                                {
                                    if (Vector2Int.Distance(playerTile, arenaControl.spawnPoint[i]) > Vector2Int.Distance(playerTile, arenaControl.spawnPoint[randomIndex]))
                                    {
                                        randomIndex = i;
                                    }
                                }
                                break;
                            // The door cases map to fixed spawnPoint indices 0 to 4.
                            case eArenaSpawnPos.door1:
                                randomIndex = 0;
                                break;
                            case eArenaSpawnPos.door2:
                                randomIndex = 1;
                                break;
                            case eArenaSpawnPos.door3:
                                randomIndex = 2;
                                break;
                            case eArenaSpawnPos.door4:
                                randomIndex = 3;
                                break;
                            case eArenaSpawnPos.door5:
                                randomIndex = 4;
                                break;
                        }

                        Vector2Int spawnPos = arenaControl.spawnPoint[randomIndex];
                        // When the chosen point is not a valid spawn, GetEmptyTile is asked for
                        // another tile near it with the argument 5; if that also fails the tick
                        // ends and the entry stays queued.
                        if (!remote.dungeonControl.TileIsValidSpawn(spawnPos))
                        {
                            spawnPos = remote.dungeonControl.GetEmptyTile(spawnPos, 5);
                            if (!remote.dungeonControl.TileIsValidSpawn(spawnPos))
                            {
                                break;
                            }
                        }

                        // The entry is removed from the queue only when SpawnArenaEnemy reports
                        // success, so a failed spawn is retried at the next interval.
                        if (remote.spawnControl.SpawnArenaEnemy(arenaControl.spawnList[spawnID].monClass, spawnPos, arenaControl.spawnList[spawnID].spawnLvl, arenaControl.spawnList[spawnID].quality, arenaControl.spawnList[spawnID].specialName))
                        {
                            arenaControl.enemiesToKill++;
                            arenaControl.spawnList.RemoveAt(spawnID);
                        }
                    }
                }
                else
                {
                    // Reached only once the whole queue has been spawned.
                    arenaControl.controlStage = eArenaControlStage.wavePlay;
                }
                break;

            case eArenaControlStage.wavePlay:
                // Events continue while the player clears the remaining enemies, but the second
                // argument excludes spawnUpgrade events.
                arenaControl.currentPlayTime = Time.time - arenaControl.wavePlayStartTime;

                // Create events
                ManageActionEvent(false, true);

                // Once every spawned enemy is counted down, running events are stopped before
                // scoring and messages.
                if (arenaControl.enemiesToKill <= 0)
                {
                    // End action events
                    ManageActionEvent(true);

                    // Calc timebonus
                    int timeBonus = 0;
                    if (arenaControl.currentPlayTime < arenaControl.wavePlayGoalTime)
                    {
                        // The cast applies to the time difference only: goal 30 s, play 22.4 s
                        // gives 7, times a timeBonus of 10 and stageIndex 1 (factor 2) gives 140.
                        timeBonus = (int)(arenaControl.wavePlayGoalTime - arenaControl.currentPlayTime) * arenaControl.timeBonus * (arenaControl.stageIndex + 1);
                        // Added without the multiplier, but it can still set a new high score.
                        AddArenaScore(timeBonus, 0, false);
                        Debug.Log("TimeBonus: playtime: " + arenaControl.currentPlayTime + ", goalTime: " + arenaControl.wavePlayGoalTime + ", bonusTime: " + (int)(arenaControl.wavePlayGoalTime - arenaControl.currentPlayTime) + " x " + arenaControl.timeBonus + " = " + timeBonus);
                    }

                    // Check for next wave or stage
                    if (arenaControl.waveIndex < (arenaControl.stage[arenaControl.stageIndex].wave.Count - 1))
                    {
                        // waveStartTime is reset here so the five-second waveDelay counts from the
                        // moment the wave was cleared.
                        arenaControl.waveIndex++;
                        arenaControl.waveStartTime = Time.time;
                        arenaControl.controlStage = eArenaControlStage.waveDelay;
                        arenaMessage.Clear();
                        arenaMessage.Add(keyword.msg_arenaWaveCleared);
                        SfxPlay(eUIsoundType.user, eUIspeakerType.select, sfxDungeonEvent[0]);
                        if (arenaControl.waveIndex == (arenaControl.stage[arenaControl.stageIndex].wave.Count - 1))
                        {
                            arenaMessage.Add(keyword.msg_arenaWaveFinal);
                        }
                        else
                        {
                            arenaMessage.Add(keyword.msg_arenaWaveNext);
                        }
                        if (timeBonus > 0)
                        {
                            // A time bonus replaces the first line, the wave-cleared text, with
                            // the formatted bonus text.
                            arenaMessage[0] = string.Format(keyword.msg_arenaTimeBonus, timeBonus);
                        }
                        InitOnScreenMessage(eMessageType.arenaMessage2L, arenaMessage, eMessagePos.up, 5);
                    }
                    else
                    {
                        // The stage bonus is 10 percent of the score after the time bonus has been
                        // added, so a score of 5000 gives 500.
                        int bonus = (int)(arenaControl.score * 0.1f);
                        AddArenaScore(bonus, 0, false);
                        arenaMessage.Clear();
                        arenaMessage.Add(keyword.msg_arenaStageCleared + ", " + keyword.msg_bonus + ": " + bonus);
                        // gotHiscore is set by AddArenaScore at any point in the stage and cleared
                        // here once it has been announced.
                        if (arenaControl.gotHiscore)
                        {
                            arenaControl.gotHiscore = false;
                            arenaMessage.Add(keyword.msg_arenaHighScore);
                            SfxPlay(eUIsoundType.levelUp, eUIspeakerType.ambient);
                            particle_hiscore_big.Play();
                        }
                        else
                        {
                            arenaMessage.Add(keyword.msg_wellDone);
                            SfxPlay(eUIsoundType.user, eUIspeakerType.select, sfxDungeonEvent[0]);
                        }
                        if (timeBonus > 0)
                        {
                            // As with waves, the time bonus text takes over the first line and the
                            // stage bonus is appended to it.
                            arenaMessage[0] = string.Format(keyword.msg_arenaTimeBonus, timeBonus) + ", " + keyword.msg_bonus + ": " + bonus;
                        }
                        InitOnScreenMessage(eMessageType.arenaMessage2L, arenaMessage, eMessagePos.up, 5);
                        arenaControl.waveStartTime = Time.time;
                        arenaControl.controlStage = eArenaControlStage.stageDelay;
                    }
                }
                break;

            case eArenaControlStage.stageDelay:
                // After six seconds one of two messages is shown, depending on whether further
                // stages exist; both end in idle and stageIndex is not advanced here.
                if (Time.time - arenaControl.waveStartTime > 6)
                {
                    if (arenaControl.stageIndex < (arenaControl.stage.Count - 1))
                    {
                        InitOnScreenMessage(eMessageType.arenaStageFinished, null, eMessagePos.up, 2);
                        arenaControl.controlStage = eArenaControlStage.idle;
                    }
                    else
                    {
                        InitOnScreenMessage(eMessageType.arenaFinished, null, eMessagePos.up, 2);
                        arenaControl.controlStage = eArenaControlStage.idle;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// With disable set it only stops the current event; otherwise it starts at most one event per
    /// call, and only when none is active, more than 10 s of wave time have passed and the event
    /// interval has elapsed.
    /// </summary>
    private void ManageActionEvent(bool disable = false, bool noSpawn = false)
    {
        if (disable)
        {
            remote.eventControl.StopEvent();
        }
        else
        {
            if (remote.eventControl.activeEvent.type == eActionEventType.none && arenaControl.currentPlayTime > 10 && Time.time - arenaControl.eventStartTime > arenaControl.eventInterval)
            {
                // Trigger Event
                eActionEventType randomEvent = eActionEventType.none;
                do
                {
                    // Random.Range with int bounds excludes the upper limit, so values from 0 up
                    // to the enum count minus two are drawn and the last enum member is never
                    // picked.
                    randomEvent = (eActionEventType)UnityEngine.Random.Range(0, System.Enum.GetNames(typeof(eActionEventType)).Length - 1);
                    if (noSpawn && randomEvent == eActionEventType.spawnUpgrade)
                    {
                        // With noSpawn a spawnUpgrade draw becomes none, which makes the loop draw
                        // again.
                        randomEvent = eActionEventType.none;
                    }
                }
                while (randomEvent == eActionEventType.none);

                remote.eventControl.StartEvent(randomEvent, 1);
                // Restarting the interval timer here spaces events by eventInterval from each
                // start.
                arenaControl.eventStartTime = Time.time;
                SfxPlay(eUIsoundType.user, eUIspeakerType.skillBoost, skillBoost.clip[3]);
            }
        }
    }
    /// <summary>
    /// The multiplier argument is added to scoreMultiplier even when useMultiplier is false, so it
    /// carries into later multiplied scores.
    /// </summary>
    public void AddArenaScore(int newScore, int multiplier = 0, bool useMultiplier = true)
    {
        arenaControl.scoreMultiplier += multiplier;

        if (useMultiplier)
        {
            // Multiplied points use the running multiplier after this call's increment; a
            // multiplier of 3 turns 50 points into 150.
            arenaControl.score += (newScore * arenaControl.scoreMultiplier);

            if (multiplier > 0)
            {
                particle_multiplier.Play();
            }
        }
        else
        {
            arenaControl.score += newScore;
        }

        if (arenaControl.score > arenaControl.data_highScore)
        {
            // Records the stage index together with the score, and raises the flag the
            // stage-cleared message reads.
            arenaControl.data_highScore = arenaControl.score;
            arenaControl.data_highStage = arenaControl.stageIndex;
            arenaControl.gotHiscore = true;
        }
    }
    private void CaptureDebugLog()
    {
        // Each call adds another handler, and each handler adds every log message to the prompter
        // again.
        Application.logMessageReceived += LogMessageReceived;
    }
    private void LogMessageReceived(string condition, string stackTrace, LogType type)
    {
        // Log type and text form the first prompt line, and exceptions are shown in the warning
        // color.
        AddMessagePrompt(type.ToString() + ": " + condition, (type == LogType.Exception));
        // Every non-empty stack-trace line becomes its own prompt line, split on both line-break
        // characters.
        var stackLines = stackTrace.Split(new string[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var stackLine in stackLines)
        {
            AddMessagePrompt(stackLine, (type == LogType.Exception));
        }
    }
    /// <summary>
    /// Empty text is ignored; warning text is wrapped in a rich-text color tag before the duplicate
    /// check, so it only matches earlier warnings.
    /// </summary>
    public void AddMessagePrompt(string newText, bool warning=false)
    {
        if(string.IsNullOrEmpty(newText))
        {
            return;
        }
        if (warning)
        {
            newText = "<color=#cc3300>" + newText + "</color>";
        }

        // check for duplicate text
        int duplicate = -1;
        // Stored entries may end in a section sign plus a repeat count, which is cut off before
        // comparing; a section sign at position 0 is not treated as a counter.
        for (int i = 0; i < messagePrompter.Count; i++)
        {
            string text = messagePrompter[i];
            if (text.IndexOf("§") > 0)
            {
                text = text.Substring(0, text.IndexOf("§"));
            }
            if (text == newText)
            {
                duplicate = i;
                break;
            }
        }

        if (duplicate >= 0)
        {
            // A first repeat turns "Hello" into "Hello§1" and then bumps it to "Hello§2", so the
            // number is the total times the text arrived; the counter is shown as-is.
            string text = messagePrompter[duplicate];
            // check for multi-text-flag
            if (text.IndexOf("§") <= 0)
            {
                // add flag
                text = text + "§1";
            }
            // update flag
            text = text.Substring(0, text.IndexOf("§") + 1) + (int.Parse(text.Substring(text.IndexOf("§") + 1)) + 1).ToString();
            // store
            messagePrompter[duplicate] = text;
        }
        else
        {
            messagePrompter.Add(newText);
        }

        // Any new or repeated message restarts the ten-second timer that holds off removal.
        messagePrompterLastStartTime = Time.time;
    }
    public void MessagePrompter()
    {
        if (messagePrompter.Count > 0)
        {
            // Intended to run during GUI drawing, since it uses GUI.Label and GUI.skin.
            GUI.color = Color.cyan;
            GUI.skin.customStyles[6].fontSize = (int)(0.2f * boxSide);
            for (int i = 0; i < messagePrompter.Count; i++)
            {
                // Lines are stacked upward from the bottom edge, each 0.2 × boxSide tall, with the
                // newest entry lowest.
                GUI.Label(new Rect(0, Screen.height - messagePrompter.Count * 0.2f * boxSide + i * 0.2f * boxSide, 0, 0), "> " + messagePrompter[i], "bold_left");
            }
            if (Time.time - messagePrompterLastStartTime > 10)
            {
                // The timer is not reset here, so once ten idle seconds pass the oldest line is
                // dropped on every call until the list is empty or a new message arrives.
                messagePrompter.RemoveAt(0);
            }
        }
    }
    public void AddGoldToPlayer(int gold)
    {
        // Gold already at or above the cap is left unchanged even for negative amounts; otherwise
        // the sum is clamped between 0 and maxGold.
        if (remote.inventoryControl.gold < remote.inventoryControl.maxGold)
        {
            remote.inventoryControl.gold = Mathf.Clamp(remote.inventoryControl.gold + gold, 0, remote.inventoryControl.maxGold);
        }
    }

}
