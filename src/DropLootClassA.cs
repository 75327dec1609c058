/*
 * Serializable entry pairing a TreasureClass with a level and a count.
 */
using System;

[Serializable]
public class DropLootClassA
{
	public TreasureClass TC;

	public int lvl;

	public int count;
}
