/*
 * Maps a character id and a pose name to a list of sprite frame indices and passes them to
 * Do.SetSpriteAnimation, setting the character's bounce.y_mult along the way. Pose is the entry
 * point: it drops null characters and the "none" pose, then branches first on character id and
 * then on the pose string. For DW and RDW, move, final and combo poses go through lookups in the
 * static moves and final_moves lists, or on to PoseFinalCombo and PoseCombo. The static
 * constructor fills those lists and the two DW frame offsets before any method reads them.
 */
using System;
using System.Collections.Generic;

public class AnimationData
{
	/// <summary>
	/// Shows one held frame for a combo count. DW and RDW use combo plus DW_combo_frame, so combo 3
	/// gives frame 25. ENID uses 6 plus combo capped at 10, so combo 2 gives 8 and any combo of 4
	/// or more gives 10. Other ids get no animation call but still have bounce y_mult zeroed,
	/// because that happens before the id check.
	/// </summary>
	public static void PoseCombo(SpriteChar c, int combo)
	{
		c.bounce.y_mult = 0f;
		if (c.character.id == "DW" || c.character.id == "RDW")
		{
			List<int> new_frames = new List<int>();
			new_frames.Add(combo + AnimationData.DW_combo_frame);
			Do.SetSpriteAnimation(c.gameObject, new_frames, 6f, true, false);
		}
		else if (c.character.id == "ENID")
		{
			List<int> new_frames = new List<int>();
			new_frames.Add(Math.Min(6 + combo, 10));
			Do.SetSpriteAnimation(c.gameObject, new_frames, 8f, false, false);
		}
	}

	/// <summary>
	/// Only DW and RDW react. The 13–16 list is split into two calls: the first covers frames 13,
	/// 14 and 15, and the second covers 15 and 16 with the last argument true.
	/// </summary>
	public static void PoseFinalCombo(SpriteChar c)
	{
		if (c.character.id == "DW" || c.character.id == "RDW")
		{
			c.bounce.y_mult = SpriteChar.bounce_mult;
			List<int> new_frames = new List<int>();
			new_frames.Add(13);
			new_frames.Add(14);
			new_frames.Add(15);
			new_frames.Add(16);
			Do.SetSpriteAnimation(c.gameObject, new_frames.GetRange(0, new_frames.Count - 1), 8f, false, false);
			Do.SetSpriteAnimation(c.gameObject, new_frames.GetRange(new_frames.Count - 2, 2), 3f, true, true);
		}
	}

	/// <summary>
	/// Unrecognised poses make no call for DW, RDW, KO, RAD and ENID, while BOSS and the final
	/// fallback branch turn them into an idle-style loop.
	/// </summary>
	public static void Pose(SpriteChar c, string pose)
	{
		if (c == null)
		{
			return;
		}
		if (pose == "none")
		{
			return;
		}
		if (c.character.id == "DW" || c.character.id == "RDW")
		{
			if (pose == "idle")
			{
				// For DW and RDW, bounce y_mult is restored for idle, fail and the final combo and
				// zeroed for game-over, moves and combos, so it carries over between poses until
				// one of these branches sets it again.
				c.bounce.y_mult = SpriteChar.bounce_mult;
				List<int> new_frames = new List<int>();
				new_frames.Add(0);
				new_frames.Add(1);
				new_frames.Add(2);
				new_frames.Add(1);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 6f, true, false);
			}
			else if (pose == "fail")
			{
				c.bounce.y_mult = SpriteChar.bounce_mult;
				List<int> new_frames = new List<int>();
				new_frames.Add(17);
				new_frames.Add(18);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 8f, false, false);
				new_frames = new List<int>();
				new_frames.Add(19);
				new_frames.Add(18);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, true, true);
			}
			else if (pose == "game-over")
			{
				c.bounce.y_mult = 0f;
				List<int> new_frames = new List<int>();
				new_frames.Add(20);
				new_frames.Add(21);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, false, false);
			}
			else if (AnimationData.moves.Contains(pose))
			{
				int move = AnimationData.moves.IndexOf(pose);
				c.bounce.y_mult = 0f;
				List<int> new_frames = new List<int>();
				new_frames.Add(move * 2 + AnimationData.DW_move_frame);
				new_frames.Add(move * 2 + AnimationData.DW_move_frame + 1);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 16f, false, false);
			}
			else if (AnimationData.final_moves.Contains(pose))
			{
				AnimationData.PoseFinalCombo(c);
			}
			else if (pose.Length > 5 && pose.Substring(0, 5) == "combo")
			{
				int num = int.Parse(pose.Substring(5));
				AnimationData.PoseCombo(c, num);
			}
		}
		else if (c.character.id == "KO")
		{
			if (pose == "idle")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(0);
				new_frames.Add(1);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, true, false);
			}
			else if (pose == "fail" || pose == "game-over")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(2);
				new_frames.Add(3);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, true, false);
			}
			else if (pose == "win")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(4);
				new_frames.Add(5);
				new_frames.Add(6);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 8f, false, false);
				new_frames = new List<int>();
				new_frames.Add(7);
				new_frames.Add(6);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, true, true);
			}
		}
		else if (c.character.id == "RAD")
		{
			if (pose == "idle")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(0);
				new_frames.Add(1);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, true, false);
			}
			else if (pose == "fail" || pose == "game-over")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(2);
				new_frames.Add(3);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 6f, false, false);
			}
			else if (pose == "win")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(4);
				new_frames.Add(5);
				new_frames.Add(6);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 8f, false, false);
				new_frames = new List<int>();
				new_frames.Add(7);
				new_frames.Add(6);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, true, true);
			}
		}
		else if (c.character.id == "ENID")
		{
			// The directional and tap poses each show one still frame; left, right and down reuse
			// frames 0, 2 and 3 from idle and win. A combo pose string matches no branch here,
			// since ENID combo frames come from PoseCombo.
			if (pose == "idle")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(0);
				new_frames.Add(1);
				new_frames.Add(2);
				new_frames.Add(1);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 6f, true, false);
			}
			else if (pose == "win")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(3);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, false, false);
			}
			else if (pose == "fail" || pose == "game-over")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(5);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, false, false);
			}
			else if (pose == "tap")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(6);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, false, false);
			}
			else if (pose == "left")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(0);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, false, false);
			}
			else if (pose == "right")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(2);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, false, false);
			}
			else if (pose == "down")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(3);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, false, false);
			}
			else if (pose == "up")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(4);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, false, false);
			}
		}
		else if (c.character.id == "CRAD")
		{
			// CRAD ignores the pose name, so every pose other than "none" gets the same 10–11
			// loop.
			List<int> new_frames = new List<int>();
			new_frames.Add(10);
			new_frames.Add(11);
			Do.SetSpriteAnimation(c.gameObject, new_frames, 4f, true, false);
		}
		else if (c.character.id == "BOSS")
		{
			if (pose == "fail")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(3);
				new_frames.Add(4);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, true, false);
			}
			else if (pose == "win")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(2);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 8f, false, false);
			}
			else
			{
				// Any pose other than fail and win, including unknown names, lands here.
				List<int> new_frames = new List<int>();
				new_frames.Add(0);
				new_frames.Add(1);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, true, false);
			}
		}
		else
		{
			// This check comes before the general fail case so that SHA and DAR get the two-frame
			// 3–4 loop, while other ids in this branch get the single frame 3.
			if ((c.character.id == "SHA" || c.character.id == "DAR") && pose == "fail")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(3);
				new_frames.Add(4);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, true, false);
			}
			else if (pose == "idle")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(0);
				new_frames.Add(1);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, true, false);
			}
			else if (pose == "fail")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(3);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 8f, false, false);
			}
			else if (pose == "win")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(2);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 8f, false, false);
			}
			else if (pose == "darrell-missile")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(5);
				new_frames.Add(6);
				new_frames.Add(7);
				new_frames.Add(8);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 8f, false, false);
				new_frames = new List<int>();
				new_frames.Add(0);
				new_frames.Add(1);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, true, true);
			}
			else if (pose == "shannon-attack")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(5);
				new_frames.Add(6);
				new_frames.Add(7);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 6f, false, false);
			}
			else if (pose == "box-button")
			{
				List<int> new_frames = new List<int>();
				new_frames.Add(5);
				new_frames.Add(6);
				new_frames.Add(7);
				new_frames.Add(8);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 6f, false, false);
				new_frames = new List<int>();
				new_frames.Add(0);
				new_frames.Add(1);
				Do.SetSpriteAnimation(c.gameObject, new_frames, 3f, true, true);
			}
			else
			{
				// Unknown poses fall back to idle through one recursive call. "idle" matches its
				// branch above, so the recursion stops after one level.
				AnimationData.Pose(c, "idle");
			}
		}
	}

	/// <summary>
	/// Runs once before any static member is first used, so Pose and PoseCombo can read moves,
	/// final_moves and the frame offsets as soon as they are called.
	/// </summary>
	static AnimationData()
	{
		List<string> list = new List<string>();
		list.Add("KO");
		list.Add("ENID");
		list.Add("RAD");
		list.Add("CRAD");
		AnimationData.supports = list;
		list = new List<string>();
		list.Add("tap");
		list.Add("right");
		list.Add("left");
		list.Add("down");
		list.Add("up");
		AnimationData.moves = list;
		list = new List<string>();
		list.Add("final1");
		AnimationData.final_moves = list;
		// The DW and RDW frame layout as used in this class is idle 0–2, moves 3–12, final combo
		// 13–16, fail 17–19, game-over 20–21, and combo frames from 22 up.
		AnimationData.DW_move_frame = 3;
		AnimationData.DW_combo_frame = 22;
	}

	public static List<string> supports;

	public static List<string> moves;

	/// <summary>
	/// Any pose named here sends DW and RDW to PoseFinalCombo; "final1" is the one entry.
	/// </summary>
	public static List<string> final_moves;

	public static int DW_move_frame;

	public static int DW_combo_frame;
}
