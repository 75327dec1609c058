/// <summary>
/// One enemy group of a level's population.
/// </summary>
[System.Serializable]
public struct structPopulation
{
    public MonsterClass monsterClass;
    /// <summary>
    /// Relative weight against the other groups; Dungeon_Control turns it into percent.
    /// </summary>
    public int weight;
    public float percent;
    public eSpawnDistance2Goal distanceToGoal;
    /// <summary>
    /// Levels added at most; the nearer the sector lies to the goal (lower G), the more are added.
    /// </summary>
    public int maxEnemyLevelAdd;
}
