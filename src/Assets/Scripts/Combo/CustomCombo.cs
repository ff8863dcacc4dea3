public class CustomCombo : Combo
{
	// One token per move, the glyphs in Move's order: o tap, > right, < left, v down, ^ up, x bomb.
	// A glyph written twice or three times is a double or triple move ("^^" climbs twice).
	// Other tokens are skipped: "=" opens a line of Data/Levels holding one custom combo
	// ("= > ^ <"), and Split leaves "" and "\r".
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
