/// <summary>
/// Builds an ENID combo from one of five fixed move sequences in enid_combo_moves, using type as a
/// zero-based index. It adds one Move per entry, then passes flip to the base AdjustMoves. A type
/// outside 0–4 throws IndexOutOfRangeException before any move is added.
/// </summary>
public class EnidCombo : Combo
{
	public EnidCombo(int type, bool flip)
	{
		this.type = type;
		foreach (int num in EnidCombo.enid_combo_moves[type])
		{
			this.moves.Add(new Move(num));
		}
		base.AdjustMoves(flip, false);
	}

	public static int[][] enid_combo_moves = new int[][]
	{
		new int[]
		{
			Combo.LEFT,
			Combo.DOWN,
			Combo.RIGHT,
			Combo.TAP
		},
		new int[]
		{
			Combo.DOWN,
			Combo.RIGHT,
			Combo.DOWN,
			Combo.LEFT,
			Combo.TAP
		},
		new int[]
		{
			Combo.LEFT,
			Combo.RIGHT,
			Combo.DOWN,
			Combo.LEFT,
			Combo.UP,
			Combo.TAP
		},
		new int[]
		{
			Combo.DOWN,
			Combo.LEFT,
			Combo.UP,
			Combo.TAP
		},
		new int[]
		{
			Combo.LEFT,
			Combo.RIGHT,
			Combo.LEFT,
			Combo.RIGHT,
			Combo.TAP
		}
	};
}
