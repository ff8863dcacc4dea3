using System.Collections.Generic;

public class Combo
{
	public const int CUSTOM = -1;

	public const int TAP = Move.TAP;
	public const int RIGHT = Move.RIGHT;
	public const int LEFT = Move.LEFT;
	public const int DOWN = Move.DOWN;
	public const int UP = Move.UP;

	public static string[] mod_combos = new string[] { "b", "d", "t", "f" };

	public int type;
	public List<Move> moves = new List<Move>();
	public bool special;
	public bool first;

	protected void AdjustMoves(bool flip, bool copy)
	{
		foreach (Move move in moves)
		{
			if (flip)
				move.mods.Add(Move.Mod.Flip);
			if (copy)
				move.mods.Add(Move.Mod.Missing);
		}
	}
}
