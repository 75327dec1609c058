/*
 * An immutable description of one damage hit: its type, scale, duration, infection value and stun
 * chance. It has a copy constructor and a constructor that fills in defaults based on the type.
 */
using System;

[Serializable]
public class DamageClass
{
	public DamageClass(DamageClass other)
	{
		this.type = other.type;
		this.scale = other.scale;
		this.duration = other.duration;
		this.infectOther = other.infectOther;
		this.stunChance = other.stunChance;
	}

	public DamageClass(eDamageType type, float scale, float duration = 0f, float infectOther = 0f, float stunChance = 0f)
	{
		this.type = type;
		this.scale = scale;
		this.duration = duration;
		this.infectOther = infectOther;
		// A zero duration takes a per-type default: poison 6, bleeding 10, ice and lightning 3;
		// other types stay at 0.
		if (duration == 0f)
		{
			switch (type)
			{
			case eDamageType.poison:
				this.duration = 6f;
				break;
			case eDamageType.bleeding:
				this.duration = 10f;
				break;
			case eDamageType.ice:
			case eDamageType.lightning:
				this.duration = 3f;
				break;
			}
		}
		// Lightning damage given a zero stun chance gets 2 instead.
		if (stunChance == 0f && type == eDamageType.lightning)
		{
			stunChance = 2f;
		}
		this.stunChance = stunChance;
	}

	public readonly eDamageType type;

	public readonly float scale;

	public readonly float duration;

	public readonly float infectOther;

	public readonly float stunChance;
}
