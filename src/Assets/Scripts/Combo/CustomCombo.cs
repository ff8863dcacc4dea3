public class CustomCombo : Combo
{
	// Other tokens are skipped: "=" opens the line in Data/Levels, and Split leaves "" and "\r".
	static string glyphs = "o><v^x";

	public CustomCombo(string[] tokens)
	{
		this.type = Combo.CUSTOM;
		foreach (string token in tokens)
		{
			string glyph = token.Trim();
			if (glyph.Length == 0 || glyphs.IndexOf(glyph[0]) < 0)
				continue;
			Move move = new Move(glyphs.IndexOf(glyph[0]));
			if (move.type == Move.BOMB)
				move.mods.Add(Move.Mod.Bomb);
			if (glyph.Length == 2)
				move.mods.Add(Move.Mod.Double);
			if (glyph.Length == 3)
				move.mods.Add(Move.Mod.Triple);
			this.moves.Add(move);
		}
	}
}
