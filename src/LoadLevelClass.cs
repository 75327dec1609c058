using UnityEngine;

/// <summary>
/// Shared state passed between the loading steps of a level.
/// </summary>
[System.Serializable]
public class LoadLevelClass
{
    // if true Launcher.LoadingScreen will disable input blocker until stage is 'completed'
    public bool inProgress;

    // if true Launcher.LoadingScreen will disable input blocker until 2nd part was 'completed'
    public bool tierUpRunning;
    public eLoadLevelStage stage;

    public LevelClass levelToLoad;
    public eSpawnType spawnTypeToLoad;
    /// <summary>
    /// Set when restoring a saved dungeon in place of generating a new one.
    /// </summary>
    public DungeonSave savedDungeon;

    public Vector2Int mapRange;

    public bool newGameStart;

    public bool dungeonIsReadyToPlay;
    public int sectorIndex;

    // spawn monster while loading-screen is unloaded
    public int enemyCount;
    public int enemyIndex;
    public float progress;
    // loading bar drawn by the loading screen; Game_Control.asyncLoad sets its size
    public Rect bar;

    public float respawnStartTime;

    // true: load Hell - false: load Dungeon Tier
    public bool goToHell;

    // info to save current stage when player travels with Hellgate to Hell
    public int dungeonStageToSave;
}
