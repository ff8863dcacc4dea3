using System.Collections.Generic;
using UnityEngine;

public static class ActionComboCreator
{
	// Every combo ends on place `start` so that a round's combos follow on from each other; a free move
	// never opens one (Neo Riot City's first jump must reach the sign across).
	public static Combo GetActionCombo(int r, List<int> forward, List<int> back, List<int> free, int places, int start, int free_run)
	{
		int length = 3 + r;

		// side moves come in pairs, each step away stepped back; enough of them to keep the free runs short
		int min_pairs = Mathf.Max(1, (length + 2 * free_run + 1) / (2 * free_run + 2));
		int side_moves = 2 * Random.Range(min_pairs, length / 2 + 1);

		int[] free_after = new int[side_moves];
		for (int f = side_moves; f < length; f++)
		{
			int slot = Random.Range(0, side_moves);
			while (free_after[slot] >= free_run)
				slot = (slot + 1) % side_moves;
			free_after[slot]++;
		}

		Combo combo = new Combo() { type = Combo.CUSTOM };
		int place = start;
		for (int s = 0; s < side_moves; s++)
		{
			int left = side_moves - s - 1;
			bool up_ok = place + 1 < places && Mathf.Abs(place + 1 - start) <= left;
			bool down_ok = place - 1 >= 0 && Mathf.Abs(place - 1 - start) <= left;
			if (up_ok && (!down_ok || Random.Range(0, 2) == 0))
			{
				combo.moves.Add(new Move(forward[Random.Range(0, forward.Count)]));
				place++;
			}
			else
			{
				combo.moves.Add(new Move(back[Random.Range(0, back.Count)]));
				place--;
			}
			for (int f = 0; f < free_after[s]; f++)
			{
				Move move = new Move(free[Random.Range(0, free.Count)]);
				if (move.type == Move.BOMB)
					move.mods.Add(Move.Mod.Bomb);
				combo.moves.Add(move);
			}
		}
		return combo;
	}
}
