public class StandardCombo : Combo
{
	// mods come as "(1b,3d)" from Data/Levels and as "1b,3d," from LevelData.MakeMods
	public StandardCombo(int type, string mods, bool special, bool flipped, bool copy)
	{
		this.type = type;
		this.special = special;
		foreach (int num in StandardCombo.combo_moves[type])
		{
			this.moves.Add(new Move(num));
		}
		foreach (string mod in mods.Trim('(', ')').Split(','))
		{
			if (mod.Length == 0)
				continue;
			string code = mod.TrimStart("0123456789".ToCharArray());
			this.moves[int.Parse(mod.Substring(0, mod.Length - code.Length))].mods.Add((Move.Mod)System.Array.IndexOf(Combo.mod_combos, code));
		}
		base.AdjustMoves(flipped, copy);
	}

	public static int[][] combo_moves = new int[][]
	{
		new int[] { Combo.RIGHT, Combo.LEFT, Combo.TAP },
		new int[] { Combo.UP, Combo.DOWN, Combo.TAP },
		new int[] { Combo.RIGHT, Combo.UP, Combo.LEFT, Combo.TAP },
		new int[] { Combo.DOWN, Combo.RIGHT, Combo.UP, Combo.TAP },
		new int[] { Combo.LEFT, Combo.LEFT, Combo.UP, Combo.RIGHT, Combo.TAP },
		new int[] { Combo.UP, Combo.RIGHT, Combo.DOWN, Combo.LEFT, Combo.TAP },
		new int[] { Combo.DOWN, Combo.DOWN, Combo.UP, Combo.LEFT, Combo.TAP },
		new int[] { Combo.RIGHT, Combo.LEFT, Combo.RIGHT, Combo.UP, Combo.UP, Combo.TAP },
		new int[] { Combo.LEFT, Combo.DOWN, Combo.RIGHT, Combo.UP, Combo.LEFT, Combo.TAP }
	};
}
