/*
 * Asset that holds the editable list of arena definitions (ArenaClass).
 */
using static LevelEditor;
using System.Collections.Generic;
using UnityEngine;

public class DungeonArenaEditor : ScriptableObject
{
    public List<ArenaClass> arenaList;
}
