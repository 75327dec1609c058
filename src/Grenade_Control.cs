/*
 * Pools, flies and resolves thrown projectiles, one pool for each grenade type. launchGrenade
 * takes the first inactive grenade from that type's stack, creating one if the stack is empty. It
 * fills in the flight and effect values and moves the grenade to the active list. Update moves
 * each active grenade along a straight ground path and applies its landing effects: sound,
 * particles, damage, stun, tile effects or bait, and child grenades. ReturnFromGrenadeList then
 * hides the grenade and pushes it back onto its stack. Initialize must run before any launch, and
 * CleanUp empties both collections and rebuilds the container object.
 */
using System.Collections.Generic;
using UnityEngine;

public enum eGrenadeType { stone, magic, fire, fireball, fireball_small, blizzard, poison, bait, spit };

public class Grenade_Control : MonoBehaviour
{
	public GameObject[] grenadeBody;
	public GameObject[] particleFX;
	public GameObject[] particleExplodeFX;
	public AudioClip[] sfx;
	/// <summary>
	/// The length of this array sizes every per-type array, and those arrays are indexed by
	/// (int)eGrenadeType.
	/// </summary>
	static readonly string[] eGrenadeTypeNames = System.Enum.GetNames(typeof(eGrenadeType)); // Names of strings within the enum list.
	float[] grenadeSpeed;
	List<GrenadeClass> grenadeList = new List<GrenadeClass>();
	/// <summary>
	/// Inactive pooled grenades, one list per type; a launch always takes element 0.
	/// </summary>
	List<GrenadeClass>[] grenadeStack;
	TileEffect_Control tileEffectControl;
	Dungeon_Control dungeonControl;
	Spawn_Control spawnControl;
	[HideInInspector] public Player_Control playerControl;
	AudioSource thisAudio;
	GameObject grenadesGO;
	Vector2Int grenadePos;
	/// <summary>
	/// elevation and distanceNorm are scratch values for each grenade in Update; elevationMulti
	/// scales vertical speed and speedMulti scales launch speed by distance.
	/// </summary>
	float elevation, elevationMulti, speedMulti, distanceNorm;

	/// <summary>
	/// Every pooled body is parented to grenadesGO, so destroying it removes all bodies, including
	/// those in flight; a new container is made so later pool growth still has a parent.
	/// </summary>
	public void CleanUp()
    {
		for (var all = 0; all < grenadeStack.Length; all++)
		{
			grenadeStack[all].Clear();
		}
		grenadeList.Clear();
		DestroyImmediate(grenadesGO);
		grenadesGO = new GameObject("Grenades");
	}

	public void Initialize()
	{
		grenadesGO = new GameObject("Grenades");
		thisAudio = gameObject.AddComponent<AudioSource>();
		thisAudio.outputAudioMixerGroup = InstanceFinder.Find<Game_Control>().mixerGame;
		tileEffectControl = InstanceFinder.Find<TileEffect_Control>();
		dungeonControl = InstanceFinder.Find<Dungeon_Control>();

		spawnControl = InstanceFinder.Find<Spawn_Control>();
		grenadeStack = new List<GrenadeClass>[eGrenadeTypeNames.Length];
		grenadeSpeed = new float[eGrenadeTypeNames.Length];
		for (var i = 0; i < eGrenadeTypeNames.Length; i++)
		{
			grenadeStack[i] = new List<GrenadeClass>();
			grenadeSpeed[i] = 12;
		}
		elevationMulti = 18;
		speedMulti = 0.14f;
	}

	void Update()
	{
		if (grenadeList.Count > 0)
		{
			// Forward launched grenades
			for (var i = grenadeList.Count - 1; i >= 0; i--)
			{
				GrenadeClass grenade = grenadeList[i];
				// This is the fraction of ground distance covered. If start and target share x and
				// z, this is 0/0, which gives NaN; the NaN check below then returns the grenade
				// unused.
				distanceNorm = 1f - Vector2.Distance(new Vector2(grenade.body.transform.position.x, grenade.body.transform.position.z), grenade.endPos) / grenade.distanceFull;
				// elevation is a vertical speed, not a height. At 0 progress it is sin(2.5)*18 ≈
				// +10.8, it crosses zero near 40% progress, and at the target it is about -14.7.
				elevation = Mathf.Sin(distanceNorm * 1.6f + 2.5f) * elevationMulti;
				Vector3 newPos = new Vector3(grenade.body.transform.position.x + grenade.step.x * grenade.speed * Time.deltaTime, grenade.body.transform.position.y + elevation * Time.deltaTime, grenade.body.transform.position.z + grenade.step.y * grenade.speed * Time.deltaTime);
				if (float.IsNaN(newPos.y))
				{
					ReturnFromGrenadeList(grenade);
				}
				else
				{
					grenade.body.transform.position = newPos;
					// A grenade lands only while falling and once it is below the target's height,
					// so it can travel past the target point until then.
					if (elevation < 0 && grenade.endHeight > grenade.body.transform.position.y)
					{
						Vector2Int tile = Dungeon_Control.Pos2Tile(grenade.body.transform.position);
						float hurt = grenade.explosion;
						// Flight particles appear at impact only for grenades that do not explode;
						// exploding grenades use particleExplodeFX instead. Both effects are
						// destroyed after one second.
						if (hurt <= 0 && particleFX[(int)grenade.type] != null)
							Destroy(Instantiate(particleFX[(int)grenade.type], grenade.body.transform.position, Quaternion.identity), 1);
						// A single AudioSource is shared, so a new landing cuts off the previous
						// sound.
						thisAudio.clip = sfx[(int)grenade.type];
						thisAudio.Play();
						if (hurt > 0)
						{
							Vector3 explosionPos = grenade.body.transform.position;
							if (particleExplodeFX[(int)grenade.type] != null)
								Destroy(Instantiate(particleExplodeFX[(int)grenade.type], explosionPos, Quaternion.identity), 1);
							// Hits use 3D distance strictly below the integer range, so a range of
							// 0 hits no enemy.
							List<Enemy_Control> e = new List<Enemy_Control>();
							for (var i2 = 0; i2 < spawnControl.enemies[(int)eSpawnType.enemy].Count; i2++)
							{
								if (Vector3.Distance(spawnControl.enemies[(int)eSpawnType.enemy][i2].transform.position, explosionPos) < grenade.range)
								{
									e.Add(spawnControl.enemies[(int)eSpawnType.enemy][i2]);
								}
							}
							if (e.Count > 0)
							{
								List<DamageClass> damage = new List<DamageClass>();
								// Blizzard is set to ice for its tile effects, but its explosion
								// deals lightning damage.
								if(grenade.type == eGrenadeType.blizzard)
									damage.Add(new DamageClass(eDamageType.lightning, hurt));
								else
									damage.Add(new DamageClass(grenade.damageType, hurt));
								foreach (Enemy_Control enemy in e)
								{
									enemy.GetDamage(damage);
									// Each enemy rolls its own stun chance and is stunned for 3
									// seconds.
									if (Random.value < grenade.explosionStunChance)
										enemy.ForceState(eEnemyState.stunned, 3f);
								}
							}
						}
						if (grenade.duration > 0)
						{
							if (grenade.type == eGrenadeType.bait)
							{
								dungeonControl.addBait(tile, grenade.life, grenade.duration, grenade.range, grenade.damage);
							}
							else
							{
								// The code scans a square and keeps tiles with dx²+dy² < range².
								// Range 1 keeps only the centre tile. Range 2 keeps the 3×3 block,
								// because (±2,0) gives 4, which is not below 4.
								for (var i2 = tile.x - grenade.range; i2 <= tile.x + grenade.range; i2++)
								{
									for (var j2 = tile.y - grenade.range; j2 <= tile.y + grenade.range; j2++)
									{
										bool inrange = (j2 - tile.y) * (j2 - tile.y) + (i2 - tile.x) * (i2 - tile.x) < grenade.range * grenade.range;
										bool visible = false;
										if (inrange && dungeonControl.TileIsEmpty(new Vector2Int(i2, j2)))
										{
											visible = true;
											// For poison with range 2 and visibleRange 1, the
											// value is 0.6*2 = 1.2, which Random.value never
											// reaches, so every tile is hidden.
											if (Random.value < grenade.invisibleChance * (grenade.range / grenade.visibleRange))
											{
												visible = false;
											}
											else if (i2 == tile.x && j2 == tile.y)
											{
												visible = false;
											}
											// grenadeList[i] is still the current grenade here,
											// because nothing has been added to or removed from
											// the list yet in this pass.
											tileEffectControl.AddTileEffect(new Vector2Int(i2, j2), grenade.damageType, grenade.damage, grenade.duration, visible, grenadeList[i].fromEnemy);
										}
									}
								}
							}
						}
						if (grenade.newGrenades > 0)
						{
							float r = grenade.newGrenadesRange;
							int iGren = grenade.newGrenades;
							Vector3 start = grenade.body.transform.position;
							Vector3 v = Vector3.zero;
							eGrenadeType type = grenade.type;
							if (type == eGrenadeType.fireball)
								type = eGrenadeType.fireball_small;   // Smaller explosion for the spiked grenades
							for (var g = 0; g < iGren; g++)
							{
								// 360 / iGren is integer division. With 4 children the angles are
								// 90, 180, 270 and 360; with 7 they are 51 degrees apart, ending
								// at 357.
								v.x = Mathf.Cos((360 / iGren * (g + 1)) * Mathf.Deg2Rad);
								v.z = Mathf.Sin((360 / iGren * (g + 1)) * Mathf.Deg2Rad);
								// Each child aims 0.8 to 1.2 times r out from the landing point,
								// snapped through GetGrenadeTarget, so playerControl must be
								// assigned first. Children have no children of their own, so the
								// spawning stops after one level.
								launchGrenade(start, Dungeon_Control.Tile2Pos(playerControl.GetGrenadeTarget(start + v * r * Random.Range(0.8f, 1.2f), start, 6)), Quaternion.LookRotation(v, Vector3.up), type, grenade.newGrenadesDamage, grenade.newGrenadesDuration, r, false, 0, grenade.newGrenadesExplosion);
							}
						}

						// Return grenade to list end
						ReturnFromGrenadeList(grenade);
					}
				}
			}
		}
	}

	public void launchGrenade(Vector3 startPos, Vector3 endPos, Quaternion rotation, eGrenadeType type, float damage, float duration, float range = 0, bool fromEnemy = true, float life = 0, float explosion = 0, int newGrenades = 0, float newGrenadesRange = 0, float newGrenadesDamage = 0, float newGrenadesDuration = 0, float newGrenadesExplosion = 0, float explosionStunChance = 0)
	{
		// No grenade is launched when the target height is below -50.
		if (Dungeon_Control.GetHeight(endPos) < -50)
			return;

		// The pool grows by one grenade only when it is empty.
		if (grenadeStack[(int)type].Count == 0)
			EnlargeGrenadeStack(type);

		grenadeStack[(int)type][0].fromEnemy = fromEnemy;
		grenadeStack[(int)type][0].type = type;
		switch (type)
		{
			case eGrenadeType.spit:
			case eGrenadeType.poison:
				grenadeStack[(int)type][0].damageType = eDamageType.poison;
				grenadeStack[(int)type][0].invisibleChance = 0.6f;
				grenadeStack[(int)type][0].visibleRange = 1;
				break;
			case eGrenadeType.fire:
			case eGrenadeType.fireball:
			case eGrenadeType.fireball_small:
				grenadeStack[(int)type][0].damageType = eDamageType.fire;
				grenadeStack[(int)type][0].invisibleChance = 0.6f;
				grenadeStack[(int)type][0].visibleRange = 1;
				break;
			case eGrenadeType.magic:
				grenadeStack[(int)type][0].damageType = eDamageType.magic;
				grenadeStack[(int)type][0].invisibleChance = 0.6f;
				grenadeStack[(int)type][0].visibleRange = 1;
				break;
			case eGrenadeType.blizzard: // Lightning does the damage
				grenadeStack[(int)type][0].damageType = eDamageType.ice;
				grenadeStack[(int)type][0].invisibleChance = 0.2f;
				grenadeStack[(int)type][0].visibleRange = 4;
				break;
			default:
				grenadeStack[(int)type][0].damageType = eDamageType.physic;
				grenadeStack[(int)type][0].invisibleChance = 0.5f;
				grenadeStack[(int)type][0].visibleRange = 1;
				break;
		}

		grenadeStack[(int)type][0].endPos = new Vector2(endPos.x, endPos.z);
		grenadeStack[(int)type][0].distanceFull = Vector2.Distance(new Vector2(startPos.x, startPos.z), new Vector2(endPos.x, endPos.z));
		grenadeStack[(int)type][0].step = GetStep(startPos, endPos);
		// Speed grows with distance, 12 × distance × 0.14. A 10-unit throw moves at 16.8, so every
		// throw covers its ground distance in about 0.6 seconds.
		grenadeStack[(int)type][0].speed = grenadeSpeed[(int)type] * ((grenadeStack[(int)type][0].distanceFull * speedMulti));
		grenadeStack[(int)type][0].endHeight = Dungeon_Control.GetHeight(endPos);

		grenadeStack[(int)type][0].damage = damage;
		grenadeStack[(int)type][0].explosion = explosion;
		grenadeStack[(int)type][0].explosionStunChance = explosionStunChance;

		grenadeStack[(int)type][0].newGrenades = newGrenades;
		grenadeStack[(int)type][0].newGrenadesRange = newGrenadesRange;
		grenadeStack[(int)type][0].newGrenadesDamage = newGrenadesDamage;
		grenadeStack[(int)type][0].newGrenadesDuration = newGrenadesDuration;
		grenadeStack[(int)type][0].newGrenadesExplosion = newGrenadesExplosion;

		grenadeStack[(int)type][0].life = life;
		grenadeStack[(int)type][0].duration = duration;
		// The range is truncated, so 2.7 becomes 2 for both the enemy and tile radii.
		grenadeStack[(int)type][0].range = (int)range;

		grenadeStack[(int)type][0].body.SetActive(true);
		grenadeStack[(int)type][0].body.transform.position = new Vector3(startPos.x, startPos.y + 0.8f, startPos.z);
		grenadeStack[(int)type][0].body.transform.rotation = rotation;
		if (grenadeStack[(int)type][0].body.GetComponent<AudioSource>() != null)
			grenadeStack[(int)type][0].body.GetComponent<AudioSource>().Play();
		Animation grenadeAnim = grenadeStack[(int)type][0].body.GetComponent<Animation>();
		if (grenadeAnim != null)
		{
			// The code resets the animation speeds before replaying the default clip on a reused
			// body.
			foreach (AnimationState state in grenadeAnim)
				state.speed = 1f;
			grenadeAnim.Play(grenadeAnim.clip.name);
		}
		// The grenade is added to the active list first, then removed from the head of its stack.
		grenadeList.Add(grenadeStack[(int)type][0]);
		grenadeStack[(int)type].RemoveAt(0);
	}

	/// <summary>
	/// Returns the unit direction on the XZ plane, or zero when the two points coincide.
	/// </summary>
	Vector2 GetStep(Vector3 a, Vector3 b)
	{
		Vector2 from = new Vector2(a.x, a.z);
		Vector2 to = new Vector2(b.x, b.z);
		return (to - from).normalized;
	}

	/// <summary>
	/// Only called on an empty list, so the new entry is index 0. Its body comes from the type's
	/// prefab, is parented to the container and starts inactive.
	/// </summary>
	void EnlargeGrenadeStack(eGrenadeType type)
	{
		grenadeStack[(int)type].Add(new GrenadeClass());
		grenadeStack[(int)type][0].body = Instantiate(grenadeBody[(int)type]);
		grenadeStack[(int)type][0].type = type;
		grenadeStack[(int)type][0].body.transform.parent = grenadesGO.transform;
		grenadeStack[(int)type][0].body.SetActive(false);
	}

	/// <summary>
	/// The code stops the grenade's looping sound, hides it and appends it to its type's stack. Its
	/// fields stay stale until the next launch overwrites them.
	/// </summary>
	void ReturnFromGrenadeList(GrenadeClass grenade)
	{
		grenadeList.Remove(grenade);
		if (grenade.body.GetComponent<AudioSource>() != null)
			grenade.body.GetComponent<AudioSource>().Stop();
		grenade.body.SetActive(false);
		grenadeStack[(int)grenade.type].Add(grenade);
	}
}
