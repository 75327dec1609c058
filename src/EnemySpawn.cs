/*
 * Plain data holder describing one enemy to be spawned, such as its monster class, level, life,
 * grid position and quality; it has no behaviour.
 */
using UnityEngine;

//*****************************
//ENEMY: SPAWN
//*****************************
public class EnemySpawn 
{
	public string nameID;
	public MonsterClass monClass;
	public int lvl;
	public float life;
	public Vector2Int pos;
	public eEnemyQualityType quality;
	public int uniqueIndex;
	public bool isEntity;
	public string entityID;
	public eAuraType auraType;
}
