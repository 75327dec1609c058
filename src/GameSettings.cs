using System;
using UnityEngine;

/// <summary>
/// The player's preferences and shop state, saved to file and to the cloud. startManager fills a
/// new one in CreateDefaultGameSettings and resizes the arrays in CheckGameSettings.
/// </summary>
[Serializable]
public class GameSettings
{
    public string version;
    public bool alreadyPlayed;
    public string lastGamePlayed;
    public string gameToPlay;
    public DateTime lastTimePlayed;
    public SystemLanguage selectedLanguage;

    // Game mode
    public eArcadeMode arcadeMode;
    public bool continueArcadeSession;
    public eGameDifficulty difficultyLimit;
    public eGameDifficulty difficultyToPlay;

    // Shop
    /// <summary>
    /// One flag per eProductID.
    /// </summary>
    public bool[] pidPurchased;
    public GUI_shop.SpEarned spEarned;
    /// <summary>
    /// One time per eShowAdType: index 0 times free soulpoints, index 1 free treasure.
    /// </summary>
    public DateTime[] showAdLastTime;
    public int freeSoulpointsIndex;
    public int freeTreasureIndex;

    // Audio, one entry per eAudioMixerType
    public float[] audioVolume;
    public float[] audioVolumeSave;
    public bool[] audioMute;

    // Game
    public bool showMinimap;
    public float minimapValue;
    public bool autofight;
    public float autofightValue;
    public bool autoheal;
    public float autohealValue;
    public bool autoOpenChests;
    public bool autoOpenShrines;
    public bool showDamageNumbers;
    public bool showTargetVisualisation;
    public bool showHints;
    public bool adjustStatsForItems;
    public bool autoSignIn;

    // Video
    public int graphicsQuality;
    public bool showFogMesh;
    public bool showWeatherParticles;
    public bool showFps;
    public bool renderShadows;
    public bool lightQualityHigh;
    public bool showFloorLoot;
}
