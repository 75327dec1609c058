/*
 * Serializable record of one component type with two integer values.
 */
using System;

[Serializable]
public class ComponentClass
{
	public eCompType type;

	public int value;

	public int value2;
}
