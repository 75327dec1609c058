/*
 * Serializable record of one damage-over-time effect and its timing.
 */
using System;

[Serializable]
public class DoTClass
{
	public eDamageType type;

	public float damage;

	public float duration;

	public float startTime;

	public float infectOther;

	public float stunChance;
}
