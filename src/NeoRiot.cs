/*
 * Runs the NeoRiot world's scenery: signs, background, building strip, fog, sparks and missile
 * around each level and move. Load builds the scene over several calls and then runs Init to set
 * the starting sign layout. After that, StateInit handles each state change (level setup, moves,
 * dialogue, exit) and StateUpdate runs every frame. NextMove reacts to each judged move by
 * rotating the two three-slot sign arrays, jumping heroes between sides and lowering the
 * background. SetupCombo must run before a combo's moves, because NextSide and NextMove read
 * action_combo and action_move_idx.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

public class NeoRiot : World {
	/// <summary>
	/// Level indices compared against game.level_idx; the seven values 0 to 6 match total_levels.
	/// </summary>
	const int LION = 0;
	const int SN = 1;
	const int CAL = 2;
	const int CLIMB1 = 3;
	const int CB = 4;
	const int FOG = 5;
	const int SHA = 6;

	/// <summary>
	/// Indices into game.heroes and game.opponents.
	/// </summary>
	const int C_DAR = 0;
	const int C_SHA = 1;

	static List<int> level_climbs = new List<int>{CLIMB1, FOG};

	int[] building_sprite_indices = new int[]{1, 2};
	int[] building_top_sprite_indices = new int[]{3, 4};

	static float sign_y = -470;
	static float sign_x = -436;
	/// <summary>
	/// Vertical spacing of signs during action moves: 1080*4/5 = 864, so slots 0, 1 and 2 sit at
	/// -1334, -470 and 394.
	/// </summary>
	static float action_distance = 1080f*4f/5f;

	static bool LEFT = true;
	static bool RIGHT = false;

	/// <summary>
	/// Background target range; bg_step = (840 - (-171))/88 ≈ 11.49, so each step lowers the target
	/// about 11.5 units and 87 steps reach about -159.5.
	/// </summary>
	static float bg_low = 840f;
	static float bg_high = -171f;
	static float bg_step = (bg_low-bg_high)/88f;

	Sprite[] base_sprites;

	SpriteRenderer bg_back;

	NeoRiotBuildings buildings;

	/// <summary>
	/// Three signs per side; Next() rotates which renderer each Offset(0..2) addresses, so the same
	/// three renderers are reused as the climb advances.
	/// </summary>
	RollingArray<SpriteRenderer> left_signs;
	RollingArray<SpriteRenderer> right_signs;

	Combo action_combo;
	/// <summary>
	/// Position within action_combo; it advances only when game.move_change is set, so a repeated
	/// move keeps the same index.
	/// </summary>
	int action_move_idx = 0;
	/// <summary>
	/// Side the heroes stand on during action moves; LEFT is true, and StateInit resets it to true.
	/// </summary>
	bool hero_side = LEFT;

	/// <summary>
	/// Frames used for hero jumps and for the Story level-setup wait; starts at 7 and is raised to
	/// 10 once an action move succeeds, which lengthens later waits too.
	/// </summary>
	int transition_time_total = 7;
	Move next_move;

	/// <summary>
	/// Upward shift applied to every sign on each StartSignFall call; it is 0 until a failed action
	/// move sets it to 100.
	/// </summary>
	float fall_speed = 0f;

	Fog fog;

	/// <summary>
	/// Time.time at level setup, read by UpdateDialogue's shake window.
	/// </summary>
	float level_setup_time = 0f;

	/// <summary>
	/// Time.time of the last successful action move, read by UpdateMoves.
	/// </summary>
	float move_time = 0f;

	Sparks sparks;

	public NeoRiot() {}

	public override int total_levels { get { return 7; } }
	/// <summary>
	/// Action mode covers every Challenge level, but only CLIMB1 and FOG in Story.
	/// </summary>
	public override bool Action(Game.Type game_type, int level) {
		return game_type == Game.Type.Challenge ||
				(game_type == Game.Type.Story && (level == CLIMB1 || level == FOG));
	}

	/// <summary>
	/// In Story, labels show only in level 0, rounds 0 and 1; in Challenge, only in the first combo
	/// of the first round.
	/// </summary>
	public override bool ShowMoveLabels(Game.Type game_type, int level_idx, int round_idx, int combo_idx) {
		if (game_type == Game.Type.Story) {
			return level_idx == 0 && round_idx < 2;
		} else {
			return round_idx < 1 && combo_idx < 1;
		}
	}

	public override int ComboPoseTime(Game.Type game_type, int level_idx, int round_idx) {
		if (game_type == Game.Type.Story) {
			return 20;
		} else {
			return 16;
		}
	}

	/// <summary>
	/// On level SN a character with negative mult() shows "idle" and all others "win"; other levels
	/// use the base reaction.
	/// </summary>
	public override string ComboReaction(SpriteChar c, GameWorld game) {
		if (game.level_idx == SN) {
			if (c.mult() < 0) {
				return "idle";
			} else {
				return "win";
			}
		} else {
			return base.ComboReaction(c, game);
		}
	}

	public override float CameraYMax { get {
		if (Data.follow_up) {return base.CameraYMax + 1000f;}
		return base.CameraYMax;
	} }

	int load_count = 0;
	NeoRiotMissile missile;
	/// <summary>
	/// Loads over successive calls: returns false while work remains and true once load_count
	/// reaches 9, so the caller needs ten calls. Count 0 builds the scene and runs Init, count 1
	/// adds fog and sparks, and counts 3, 5 and 7 each queue one song. The even counts in between
	/// only advance the counter.
	/// </summary>
	public override bool Load(GameWorld game) {
		if (load_count == 0) {
			// Opponents start at their slot, raised by 2592 outside LION, so LevelSetup can slide
			// them down; heroes start at (0, -2592).
			foreach (SpriteChar c in game.chars.entering) {
				if (c.type == SpriteChar.Type.Opponent) {
					if (game.level_idx == LION) {
						Do.SetPosition(c,CharX(c),CharY(c));
					} else {
						Do.SetPosition(c,CharX(c),CharY(c)+2592f);
					}
				} else {
					Do.SetPosition(c,0f,-2592f);
				}
			}
			// With follow_up, the first two opponents are lowered by 300 and 250 and the third is
			// fixed at (0, 1160); LevelSetup applies the same offsets again.
			if (Data.follow_up) {
				Do.SetPosition(game.opponents[0],CharX(game.opponents[0]),CharY(game.opponents[0])-300f);
				Do.SetPosition(game.opponents[1],CharX(game.opponents[1]),CharY(game.opponents[1])-250f);
				Do.SetPosition(game.opponents[2],0f,1160f);
			}
			base_sprites = Do.GetSprites("Backgrounds/BG 1");

			bg_back = Do.CreateSpriteRenderer(base_sprites[0]);
			bg_back.gameObject.name = "BG Back";
			Do.SetBGScale(bg_back.transform);
			Do.SetPosition(bg_back, 0f, bg_low);
			// The background eases toward its target at speed 0.25; LevelSetup and NextMove change
			// only target.y.
			MotionPosTarget.AddTo(bg_back.gameObject, new Vector3(0f, bg_low), 0.25f, true, false, true);
			bg_back.sortingOrder = bg_order - 10;

			buildings = GameObject.Instantiate(Resources.Load("Prefabs/NeoRiotBuildings") as GameObject).GetComponent<NeoRiotBuildings>();
			missile = NeoRiotMissile.New(new Vector3(CharX(1f,0)-150,CharY(0)+450),
										 new Vector3(CharX(-1f,0),CharY(0)+400));
			missile.transform.localScale = new Vector3(1.5f,1.5f);

			if (Data.game_type == Game.Type.Challenge) {
				Do.SetPosition(bg_back, 0f, 500f, false, true);
			} else if (Data.follow_up) {
				Do.SetPosition(bg_back, 0f, 300f, false, true);
			}
			if (Data.follow_up) {
				Fan fan = Do.CreatePrefab<Fan>(null);
				fan.transform.localScale = new Vector3(2,2);
				fan.Slow();
				fan.transform.localPosition = new Vector3(0f,108f);
			}

			// Builds one sign with a random even sprite index (0, 2 or 4), so BreakSign can step
			// it to index+1. x_mult 1 puts it on the left at sign_x and -1 mirrors it right. Slots
			// sit 2592 apart: index 0 at -3062, 1 at -470 and 2 at 2122.
			Func<int, int, SpriteRenderer> create_sign = delegate (int index, int x_mult) {
				SpriteRenderer sign = Do.CreateSpriteRenderer();
				SpriteData.AddTo(sign.gameObject, LoadSprites.Load(LoadSprites.WORLD, "sign_", 6, 0));
				sign.name = "Sign "+(index+1)*x_mult;
				Do.SetSpriteIndex(sign, UnityEngine.Random.Range(0,3)*2);
				sign.gameObject.AddComponent<SpriteAnimation>();

				Do.SetBGScale(sign);
				Do.SetPosition(sign, sign_x*x_mult, sign_y+2592f*(index-1));
				MotionPosTarget.AddTo(sign.gameObject, Do.GetPosition(sign), 0.3f, true, false, false);
				return sign;
			};

			left_signs = new RollingArray<SpriteRenderer>(3);
			right_signs = new RollingArray<SpriteRenderer>(3);
			for (int i = 0; i < 3; i++) {
				left_signs.list[i] = create_sign(i,1);
				right_signs.list[i] = create_sign(i,-1);
			}

			// Init uses the signs, buildings and missile, so it runs after they exist.
			this.Init(game);

		} else if (load_count == 1) {
			// Fog and sparks are created on the next call; LevelSetup and BreakSign use them, so
			// Load must finish before level setup.
			fog = GameObject.Instantiate(Resources.Load("Prefabs/Fog") as GameObject).GetComponent<Fog>();
			Do.SetPosition(fog, 0f, -1500f);
			sparks = new GameObject().AddComponent<Sparks>();
			sparks.enabled = false;

		} else if (load_count == 3) {
			sounds.music.AddSong(new Song("02 NRC A",false,false,0f));
		} else if (load_count == 5) {
			sounds.music.AddSong(new Song("02 NRC B",false,false,0f));
		} else if (load_count == 7) {
			sounds.music.AddSong(new Song("02 NRC Z",false,false,0f));
		} else if (load_count >= 9) {
			return true;
		}

		load_count++;
		return false;
	}

	/// <summary>
	/// Sets the starting sign visibility and targets for the current level.
	/// </summary>
	public override void Init(GameWorld game) {
		if (game.level_idx == LION) {
			Do.SetPosition(right_signs.Offset(1),-sign_x, sign_y+250f,false,true);
		}
		if (game.level_idx == CB) {
			right_signs.Current.enabled = false;
		}
		// On SHA or with follow_up, all six signs are hidden and their targets set to (-1472,
		// -2592) from where they stand; the end of FOG in NextMove does the same shift.
		if (game.level_idx == SHA || Data.follow_up) {
			foreach (SpriteRenderer sign in right_signs.list) {
				sign.enabled = false;
			}
			foreach (SpriteRenderer sign in left_signs.list) {
				sign.enabled = false;
			}
			if (game.mid_world_start || Data.follow_up) {
				buildings.SetRoof();
			}
			if (Data.follow_up) {Do.SetPosition(game.heroes[C_DAR],CharV(game.heroes[C_DAR]));}
			foreach (SpriteRenderer sign in left_signs.list) {
				sign.GetComponent<MotionPosTarget>().target = new Vector3(Do.GetPosition(sign.transform).x-1472f,
																		  Do.GetPosition(sign.transform).y-2592f);
			}
			foreach (SpriteRenderer sign in right_signs.list) {
				sign.GetComponent<MotionPosTarget>().target = new Vector3(Do.GetPosition(sign.transform).x-1472f,
																		  Do.GetPosition(sign.transform).y-2592f);
			}
		}

		// Outside action levels (and SHA), only the middle slot of each side stays enabled.
		if (game.level_idx != SHA && !Action(Data.game_type,game.level_idx)) {
			right_signs.Offset(0).enabled = false;
			right_signs.Offset(2).enabled = false;
			left_signs.Offset(0).enabled = false;
			left_signs.Offset(2).enabled = false;
		}

		if (missile != null) {missile.HideCrossHairs();}
	}

	/// <summary>
	/// Called each frame of the LevelSetUp state; all placement happens on frame 1 and later frames
	/// only wait. It returns true in Challenge from frame 2 and in Story once time exceeds
	/// transition_time_total. On LION and SHA it waits until time exceeds
	/// transition_time_total*1.3, which is frame 10 with the starting value 7.
	/// </summary>
	public bool LevelSetup(GameWorld game) {
		if (game.state.time == 1) {
			// Levels 1 to 5, and every Challenge level, advance signs and buildings; LION and SHA
			// keep the current ones in Story.
			if ((game.level_idx > 0 && game.level_idx < SHA) || Data.game_type == Game.Type.Challenge) {
				left_signs.Next();
				right_signs.Next();

				// Action layout: all three slots start 2592 above their final spot and slide down
				// to sign_y + 864*(i-1). Only left slot 1 and right slot 2 show, matching the
				// layout StateInit snaps to when moves start.
				if (Action(Data.game_type, game.level_idx) || Data.game_type == Game.Type.Challenge) {
					for (int i = 0; i < 3; i++) {
						Do.SetSpriteIndex(left_signs.Offset(i), UnityEngine.Random.Range(0,3)*2);
						Do.SetPosition(left_signs.Offset(i),sign_x, sign_y+action_distance*(i-1)+2592f);
						left_signs.Offset(i).enabled = (i == 1);
						left_signs.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3(sign_x, sign_y+action_distance*(i-1));

						Do.SetSpriteIndex(right_signs.Offset(i), UnityEngine.Random.Range(0,3)*2);
						Do.SetPosition(right_signs.Offset(i),-sign_x, sign_y+action_distance*(i-1)+2592f);
						right_signs.Offset(i).enabled = (i == 2);
						right_signs.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3(-sign_x, sign_y+action_distance*(i-1));
					}
				} else {
					// Non-action layout: slots sit 2592 apart and only the middle pair enters,
					// sliding down from 2592 above; level CB keeps the right one hidden.
					for (int i = 0; i < 3; i++) {
						left_signs.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3(sign_x, sign_y+2592f*(i-1));
						right_signs.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3(-sign_x, sign_y+2592f*(i-1));
					}
					Do.SetPosition(left_signs.Offset(1),sign_x, sign_y+2592f);
					Do.SetSpriteIndex(left_signs.Offset(1), UnityEngine.Random.Range(0,3)*2);
					left_signs.Offset(1).enabled = true;
					left_signs.Offset(2).enabled = false;
					Do.SetPosition(right_signs.Offset(1),-sign_x, sign_y+2592f);
					Do.SetSpriteIndex(right_signs.Offset(1), UnityEngine.Random.Range(0,3)*2);
					right_signs.Offset(1).enabled = !(game.level_idx == CB);
					right_signs.Offset(2).enabled = false;
				}
				buildings.Next(1f);
			}

			// Leaving opponents slide down 2592, while entering ones start 2592 above their slot
			// and slide to CharV at speed 0.3.
			foreach (SpriteChar c in game.chars.leaving) {
				if (c.type == SpriteChar.Type.Opponent) {
					c.pos_target.target.y -= 2592f;
				}
			}
			foreach (SpriteChar c in game.chars.entering) {
				if (!Data.follow_up) {
					Do.SetPosition(c,CharX(c),CharY(c)+2592f);
				}
				if (c.type == SpriteChar.Type.Opponent) {
					c.pos_target.target = CharV(c);
					c.pos_target.speed = 0.3f;
				}
			}

			// Background target per level, in bg_step units below bg_low; for example FOG gives
			// 840 - 28*11.49 ≈ 518.3. Levels with no branch keep the current target.
			if (game.level_idx == SN) {
				bg_back.GetComponent<MotionPosTarget>().target.y = bg_low - bg_step*3f;
			} else if (game.level_idx == CAL) {
				bg_back.GetComponent<MotionPosTarget>().target.y = bg_low - bg_step*6f;
			} else if (game.level_idx == CLIMB1) {
				bg_back.GetComponent<MotionPosTarget>().target.y = bg_low - bg_step*9f;
			} else if (game.level_idx == CB) {
				bg_back.GetComponent<MotionPosTarget>().target.y = bg_low - bg_step*25f;
			} else if (game.level_idx == FOG) {
				bg_back.GetComponent<MotionPosTarget>().target.y = bg_low - bg_step*28f;
			} else if (game.level_idx == SHA) {
				bg_back.GetComponent<MotionPosTarget>().target.y = bg_low - bg_step*87f;
			}

			// Second pass over entering characters. For SN and CAL, the right middle sign target
			// is raised by the same (1 - height)*500 term that CharY adds for opponents.
			for (int i = 0; i < game.chars.entering.Count; i++) {
				SpriteChar c = game.chars.entering[i];
				if (c.type != SpriteChar.Type.Hero) {
					if (game.level_idx == LION) {
						Do.SetPosition(c,CharX(c),CharY(c));
					} else if (game.level_idx == SHA) {
						Do.SetPosition(c,c.mult()*1472f,CharY(c));
						c.jump_to.Reset(new Vector2(c.mult()*1472f,CharY(c)),new Vector2(CharX(c),CharY(c)),15,1000f);
					}

					if (game.level_idx <= CAL && game.level_idx > LION) {
						right_signs.Offset(1).GetComponent<MotionPosTarget>().target += new Vector3(0, (1f - Data.GetHeight(c.character.id))*500f);
					}
				} else {
					// Entering heroes jump up from y -2592 over 20+i*4 frames, where i is the
					// position in the entering list, so they arrive staggered.
					if (!Data.follow_up) {
						Do.SetPosition(c,CharX(c),-2592f);
						c.jump_to.Reset(new Vector2(CharX(c),-2592f),new Vector2(CharX(c),CharY(c)),20+i*4,1300f);
					}
				}
			}

			// Heroes already on screen: on CB they drop from y 1496 to their slot; on other levels
			// below SHA they jump in place unless follow_up is set.
			foreach (SpriteChar c in game.chars.remaining) {
				if (c.type == SpriteChar.Type.Hero) {
					if (game.level_idx == CB) {
						c.jump_to.Reset(new Vector2(CharX(c),1496f),new Vector2(CharX(c),CharY(c)),20+c.field_index*4,1000f);
						AnimationData.Pose(c, "idle");
					} else if (game.level_idx < SHA) {
						if (!Data.follow_up) {
							c.jump_to.Reset(new Vector2(CharX(c),CharY(c)),new Vector2(CharX(c),CharY(c)),20+c.field_index*4,1000f);
						}
						AnimationData.Pose(c, "idle");
					}
				}
			}
			// The rate also sets the spark delay in BreakSign: (int)(60/1.3) = 46 frames, or 40 at
			// 1.5 on LION.
			float break_fps = (game.level_idx > 0) ? 1.3f : 1.5f;
			BreakSign(left_signs.Offset(1), break_fps);
			// On SHA, the sparks that BreakSign just created are removed.
			if (game.level_idx == SHA) {
				GameObject.Destroy(sparks.gameObject);
			}

			sounds.music.max_volume = 0.5f;
			sounds.music.SetVolume();
			// Song choice: A below CLIMB1, B from CLIMB1 up to SHA, Z on SHA; Load queued all
			// three.
			if (game.level_idx < CLIMB1) {
				sounds.music.StartSong("02 NRC A",0.5f);
			}
			if (game.level_idx >= CLIMB1 && game.level_idx < SHA) {
				sounds.music.StartSong("02 NRC B",0.5f);
			}
			if (game.level_idx == SHA) {
				sounds.music.StartSong("02 NRC Z",0.5f);
			}

			level_setup_time = Time.time;

			// Fog per level band: levels below CAL, then CAL up to FOG, then FOG, which starts
			// lower and rises faster; on SHA the fog is sent down to -3000.
			if (game.level_idx < CAL) {
				fog.intensity = 6;
				Do.SetPosition(fog, 0f, -1500f);
				fog.GetComponent<MotionPosTarget>().speed = 3f;
				fog.GetComponent<MotionPosTarget>().target = new Vector3(0f, -450f);
			} else if (game.level_idx < FOG) {
				fog.intensity = 10;
				Do.SetPosition(fog, 0f, -1500f);
				fog.GetComponent<MotionPosTarget>().speed = 3f;
				fog.GetComponent<MotionPosTarget>().target = new Vector3(0f, -350f);
			} else if (game.level_idx == FOG) {
				fog.intensity = 20;
				Do.SetPosition(fog, 0f, -1800f);
				fog.GetComponent<MotionPosTarget>().target = new Vector3(0f,-300f);
				fog.GetComponent<MotionPosTarget>().speed = 6f;
			} else if (game.level_idx == SHA) {
				fog.intensity = 5;
				fog.GetComponent<MotionPosTarget>().target = new Vector3(0f,-3000f);
				fog.GetComponent<MotionPosTarget>().speed = 2f;
			}
			if (Data.follow_up) {
				Do.SetPosition(game.opponents[0],Do.GetPosition(game.opponents[0])+new Vector3(0f,-300f),false,true);
				Do.SetPosition(game.opponents[1],Do.GetPosition(game.opponents[1])+new Vector3(0f,-250f),false,true);
				Do.SetPosition(game.opponents[2],0f,1160f,false,true);
			}
		}
		if (game.level_idx == LION || game.level_idx == SHA) {
			if (game.state.time > transition_time_total *1.3f) {
				return true;
			} else if (game.state.time == 26) {
				camera.SetShake(7f);
			}
			return false;
		} else {
			if (Data.game_type == Game.Type.Story) {
				if (game.state.time > transition_time_total) {
					return true;
				}
			} else if (game.state.time >= 2) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Shakes the camera during the window 0.35 to 0.5 seconds after move_time, which NextMove sets
	/// on each successful action move.
	/// </summary>
	public void UpdateMoves(GameWorld game) {
		if ((Time.time > move_time + 0.35f) && (Time.time < move_time + 0.5f)) {
			camera.SetShake(10f);
		}
	}

	/// <summary>
	/// Runs after each judged move. A failed custom combo move with health left makes the heroes
	/// jump back over transition_time_total*4 frames and sets fall_speed for the sign fall. A
	/// failed bomb move fires the missile. A success advances signs, heroes and background, with
	/// special endings on FOG and CLIMB1.
	/// </summary>
	public override void NextMove(GameWorld game) {
		if (!game.move_success) {
			if (game.combo.type == Combo.CUSTOM && !game.round.tutorial && game.hero_health_idx > 0) {
				foreach (SpriteChar c in game.heroes) {
					c.jump_to.Reset(Do.GetPosition(c.transform), new Vector3(CharX(c),CharY(c)), transition_time_total*4,500);
				}
				fall_speed = 100f;
				left_signs.Current.enabled = true;
				right_signs.Current.enabled = true;
			}
			if (game.move.mods.Contains(Move.Mod.Bomb)) {
				missile.Target();
				sounds.PlaySFX("Explosion", 1.2f, 0.5f);
				if (game.hero_health_idx == 0) {missile.HideCrossHairs();}
			}
		} else {
			if (game.combo.type == Combo.CUSTOM && !game.round.tutorial) {
				move_time = Time.time;

				left_signs.Next();
				right_signs.Next();

				// End of FOG, on the last move of the last combo in round 2: heroes jump in place,
				// the roof is set, signs glide away, music max volume drops to 0 and the fog
				// leaves.
				if (game.level_idx == FOG && game.round_idx == 2 &&
					game.combo_idx == game.round.combos.Count-1 && action_move_idx == action_combo.moves.Count-1) {
					foreach (SpriteChar c in game.heroes) {
						c.jump_to.Reset(new Vector3(CharX(c),CharY(c)), new Vector3(CharX(c),CharY(c)), transition_time_total*2, 1000f);
					}
					buildings.SetRoof();
					foreach (SpriteRenderer sign in left_signs.list) {
						sign.GetComponent<MotionPosTarget>().target = new Vector3(Do.GetPosition(sign.transform).x-1472f,
																				  Do.GetPosition(sign.transform).y-2592f);
					}
					foreach (SpriteRenderer sign in right_signs.list) {
						sign.GetComponent<MotionPosTarget>().target = new Vector3(Do.GetPosition(sign.transform).x-1472f,
																				  Do.GetPosition(sign.transform).y-2592f);
					}
					sounds.music.max_volume = 0f;
					sounds.PlaySFX("Wind");
					fog.intensity = 5;
					fog.GetComponent<MotionPosTarget>().target = new Vector3(0f,-3000f);
					fog.GetComponent<MotionPosTarget>().speed = 2f;
				} else if (game.level_idx == CLIMB1 && game.combo_idx == game.round.combos.Count-1 &&
						   action_move_idx == action_combo.moves.Count-1) {
					foreach (SpriteChar c in game.heroes) {
						c.pos_target.target = new Vector3(CharX(c), 1496f);
					}
					for (int i = 0; i < 3; i++) {
						if (i == 1) {left_signs.Offset(i).enabled = true;}
						left_signs.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3(sign_x,-2592f);
						right_signs.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3(sign_x, sign_y-(i-1)*2592f);
					}
				} else {
					// Normal step: slot 0 is hidden, and slot 2 is placed at sign_y + 2*864 = 1258
					// and shown only on the side NextSide picks. All slots then ease to sign_y +
					// 864*(i-1).
					transition_time_total = 10;
					next_move = game.move;
					int move_idx = action_move_idx+1;
					// A Double move without move_change previews the current move rather than the
					// next one.
					if (next_move.mods.Contains(Move.Mod.Double) && !game.move_change) {
						move_idx = action_move_idx;
					}
					for (int i = 0; i < 3; i++) {
						if (i == 0) {left_signs.Offset(i).enabled = false;}
						if (i == 2) {
							Do.SetPosition(left_signs.Offset(i),sign_x, sign_y+action_distance*2);
							left_signs.Offset(i).enabled = NextSide(game.combo_idx,move_idx) == LEFT;
							Do.SetSpriteIndex(left_signs.Offset(i), UnityEngine.Random.Range(0,3)*2, true);
						}
						left_signs.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3(sign_x, sign_y+(i-1)*action_distance);

						if (i == 0) {right_signs.Offset(i).enabled = false;}
						if (i == 2) {
							Do.SetPosition(right_signs.Offset(i),-sign_x, sign_y+action_distance*2);
							right_signs.Offset(i).enabled = NextSide(game.combo_idx,move_idx) == RIGHT;
							Do.SetSpriteIndex(right_signs.Offset(i), UnityEngine.Random.Range(0,3)*2, true);
						}
						right_signs.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3(-sign_x, sign_y+(i-1)*action_distance);
					}

					// A move to the other side mirrors each hero's x, flips its x scale and breaks
					// the sign on the new side; UP jumps in place and breaks the sign on the
					// current side. The rate 0.75+1+0.85 = 2.6 gives a spark delay of
					// (int)(60/2.6) = 23.
					if (hero_side == LEFT) {
						if (game.move.type == Combo.RIGHT) {
							foreach (SpriteChar c in game.heroes) {
								c.jump_to.Reset(new Vector3(CharX(c),CharY(c)),new Vector3(-CharX(c),CharY(c)),transition_time_total,1000f);
								c.transform.localScale = Vector3.Scale(c.transform.localScale,new Vector3(-1,1,1));
							}
							hero_side = RIGHT;
							BreakSign(right_signs.Offset(1), 0.75f+1f+0.85f);
						} else if (game.move.type == Combo.UP) {
							foreach (SpriteChar c in game.heroes) {
								c.jump_to.Reset(new Vector3(CharX(c),CharY(c)),new Vector3(CharX(c),CharY(c)),transition_time_total,1000f);
							}
							BreakSign(left_signs.Offset(1), 0.75f+1f+0.85f);
						}
					} else {
						if (game.move.type == Combo.LEFT) {
							foreach (SpriteChar c in game.heroes) {
								c.jump_to.Reset(new Vector3(-CharX(c),CharY(c)),new Vector3(CharX(c),CharY(c)),transition_time_total,1000f);
								c.transform.localScale = Vector3.Scale(c.transform.localScale,new Vector3(-1,1,1));
							}
							hero_side = LEFT;
							BreakSign(left_signs.Offset(1), 0.75f+1f+0.85f);
						} else if (game.move.type == Combo.UP) {
							foreach (SpriteChar c in game.heroes) {
								c.jump_to.Reset(new Vector3(-CharX(c),CharY(c)),new Vector3(-CharX(c),CharY(c)),transition_time_total,1000f);
							}
							BreakSign(right_signs.Offset(1), 0.75f+1f+0.85f);
						}
					}

					foreach (SpriteChar c in game.heroes) {
						if (c.character.id == "KO") {
							c.gameObject.SetSpriteAnimation(new List<int>{4,5,6}, 8f, false, false);
							c.gameObject.SetSpriteAnimation(new List<int>{0,1}, 3f, true, true);
						}
					}

					// Buildings advance by 1.5/4.5 each step, except on the last move of a Story
					// combo from round 2 onward.
					if (Data.game_type == Game.Type.Challenge || game.round_idx < 2 || action_move_idx < action_combo.moves.Count-1) {
						buildings.Next(1.5f/4.5f);
					}

					// Lowers the background one bg_step per step until its target drops below
					// -159; for example -150 becomes about -161.5 and then stays.
					if (bg_back.GetComponent<MotionPosTarget>().target.y > -159f) {
						bg_back.GetComponent<MotionPosTarget>().target.y -= bg_step;
					}

					Do.SetPosition(fog,0f,-125f,true);

					if (game.move_change) {action_move_idx++;}
				}
			}

			// On SHA the opponent fires when the move has changed and the following move carries
			// the Bomb mod; the crosshairs hide once the bomb move itself is current.
			if (game.level_idx == SHA) {
				if (game.move_idx+1 < game.combo.moves.Count && game.move_change && game.combo.moves[game.move_idx+1].mods.Contains(Move.Mod.Bomb)) {
					AnimationData.Pose(game.opponents[0],"darrell-missile");
					missile.Shoot(game.round.combo_time);
					sounds.PlaySFX("Target Acquired");
					sounds.PlaySFX("Rocket Launch");
				}
				if (game.combo.moves[game.move_idx].mods.Contains(Move.Mod.Bomb)) {missile.HideCrossHairs();}
			}
		}
	}

	/// <summary>
	/// Shifts the sign up by fall_speed and pins its target to the new spot, so MotionPosTarget
	/// holds it there. Once y reaches 1596 it drops by 2592, so 1600 becomes -992 and the signs
	/// cycle.
	/// </summary>
	void StartSignFall (SpriteRenderer sign) {
		Do.SetPosition(sign, new Vector3(0,fall_speed), true);
		sign.GetComponent<MotionPosTarget>().target = Do.GetPosition(sign);
		if (Do.GetPosition(sign).y >= 1596f) {
			Do.SetPosition(sign, new Vector3(0,-2592f), true);
		}
	}

	/// <summary>
	/// Each dialogue frame after a failed action move with health left, all six signs shift. The
	/// camera also shakes from 0.4 to 0.7 seconds after level_setup_time.
	/// </summary>
	public void UpdateDialogue(GameWorld game) {
		if (!game.move_success && Action(Data.game_type,game.level_idx) && game.hero_health_idx > 0) {
			foreach (SpriteRenderer sign in left_signs.list) {
				StartSignFall(sign);
			}
			foreach (SpriteRenderer sign in right_signs.list) {
				StartSignFall(sign);
			}
		}
		float dialogue_break_time = 0.4f;
		if (game.level_idx >= 0 && Time.time >= level_setup_time + dialogue_break_time && Time.time < level_setup_time + dialogue_break_time + 0.3f) {
			camera.SetShake(7f);
		}
	}

	/// <summary>
	/// Called for game.state.next; the result says whether entry is finished. LevelSetup and
	/// ToTVInit return false until their last frame.
	/// </summary>
	public override bool StateInit(GameWorld game) {
		if (game.state.next == Game.S.LevelSetUp) {
			return LevelSetup(game);
		} else if (game.state.next == Game.S.Moves) {
			if (game.level_idx == SHA && game.round.tutorial) {
				AnimationData.Pose(game.heroes[C_DAR], "down");
			}
			// Entering moves in an action level: buildings leave fall mode, the move index and
			// side reset, and hero jumps stop. Signs then snap to 864 spacing with only left slot
			// 1 and right slot 2 shown.
			if (Action(Data.game_type,game.level_idx)) {
				buildings.FallMode(false);
				action_move_idx = 0;
				hero_side = true;
				foreach (SpriteChar c in game.heroes) {
					c.jump_to.End();
				}
				for (int i = 0; i < 3; i++) {
					Do.SetPosition(left_signs.Offset(i),sign_x, sign_y+(i-1)*action_distance, false, true);
					left_signs.Offset(i).enabled = (i == 1);

					Do.SetPosition(right_signs.Offset(i),-sign_x, sign_y+(i-1)*action_distance, false, true);
					right_signs.Offset(i).enabled = (i == 2);
				}
			}
			missile.HideCrossHairs();
		} else if (game.state.next == Game.S.Dialogue) {
			// On CAL round 5, a sprite is created at (0, -1296) and given a constant motion at
			// angle π/2.
			if (game.level_idx == CAL && game.round_idx == 5) {
				SpriteRenderer halfwaySign = Do.CreateSpriteRenderer(Do.GetSprite("Characters/CB"));
				Do.SetPosition(halfwaySign, new Vector3(0f,-1296f));
				MotionPosDir.AddTo(halfwaySign.gameObject, Mathf.PI/2f, 45f, 1f, 150);
			}
			if (!game.move_success && Action(Data.game_type,game.level_idx) && game.hero_health_idx > 0) {
				buildings.FallMode(true);
			}
			return true;
		} else if (game.state.next == Game.S.ToLoading) {
			return ToTVInit(game);
		}
		return true;
	}

	/// <summary>
	/// On FOG, the fog is kept at or above y -750 every frame.
	/// </summary>
	public override void StateUpdate(GameWorld game) {
		if (game.state.value == Game.S.Moves) {
			UpdateMoves(game);
		} else if (game.state.value == Game.S.Dialogue) {
			UpdateDialogue(game);
		}

		if (game.level_idx == FOG) {
			if (fog != null && Do.GetPosition(fog).y < -750f) {
				Do.SetPosition(fog, 0f, -750f);
			}
		}
	}

	/// <summary>
	/// Stores the combo that NextSide and NextMove read; in action levels it must run before the
	/// combo's moves.
	/// </summary>
	public override void SetupCombo(GameWorld game) {
		if (Data.game_type == Game.Type.Challenge || Action(Data.game_type,game.level_idx)) {
			action_combo = game.combo;
			action_move_idx = 0;
		}
		if (game.level_idx == SHA) {
			if (game.move.mods.Contains(Move.Mod.Bomb)) {
				AnimationData.Pose(game.opponents[0],"darrell-missile");
				missile.Shoot(game.round.combo_time);
				sounds.PlaySFX("Target Acquired");
				sounds.PlaySFX("Rocket Launch");
			} else {
				missile.HideCrossHairs();
			}
		}
	}

	/// <summary>
	/// Walks backward from move_idx to the nearest LEFT or RIGHT move; for example, with moves
	/// [LEFT, UP, UP], LastSide at index 2 checks 2, then 1, then 0 and returns LEFT.
	/// </summary>
	bool LastSide(int combo_idx, int move_idx, bool ignore_up = false) {
		if (action_combo.moves[move_idx].type == Combo.RIGHT)  {
			return RIGHT;
		} else if (action_combo.moves[move_idx].type == Combo.LEFT)  {
			return LEFT;
		} else {
			return LastSide(combo_idx,move_idx-1);
		}
	}
	/// <summary>
	/// Side of the next sign: RIGHT past the end, the move's own side for LEFT or RIGHT, and the
	/// previous side for UP, since heroes stay put. Other move types are skipped forward. For
	/// example, [RIGHT, UP] at index 1 gives RIGHT.
	/// </summary>
	bool NextSide(int combo_idx, int move_idx) {
		if (move_idx >= action_combo.moves.Count) {
			return RIGHT;
		} else if (action_combo.moves[move_idx].type == Combo.RIGHT)  {
			return RIGHT;
		} else if (action_combo.moves[move_idx].type == Combo.LEFT)  {
			return LEFT;
		} else if (action_combo.moves[move_idx].type == Combo.UP) {
			return LastSide(combo_idx,move_idx);
		} else {
			return NextSide(combo_idx,move_idx+1);
		}
	}
	float TransitionTime(float time) {
		return Do.Bounds(time/transition_time_total,0f,1f);
	}

	float ScreenMoveOut(float time) {
		return -TransitionTime(time)*2592f;
	}
	float ScreenMoveIn(float time) {
		return 2592f + ScreenMoveOut(time);
	}

	/// <summary>
	/// With fps 0 the sprite steps straight to index+1; otherwise it animates from index to index+1
	/// at fps. Any existing sparks are destroyed, and a new emitter is parented to the sign with
	/// delay 0 or (int)(60/fps). Its dir is -1 for signs right of x 0 and 1 otherwise.
	/// </summary>
	void BreakSign(SpriteRenderer sign, float fps = 0f) {
		if (fps == 0f) {
			Do.SetSpriteIndex(sign, sign.GetComponent<SpriteData>().index+1);
			sounds.PlaySFX("Neon Sign Crunch");
		} else {
			sign.gameObject.SetSpriteAnimation(new List<int>{sign.GetComponent<SpriteData>().index, sign.GetComponent<SpriteData>().index+1}, fps, false, false);
			sounds.PlaySFX("Neon Sign Crunch", 1f, 1f/fps-0.1f);
		}
		if (sparks != null) {
			GameObject.Destroy(sparks.gameObject);
		}
		sparks = new GameObject().AddComponent<Sparks>();
		sparks.transform.SetParent(sign.transform,false);
		sparks.colors = new List<Color>{Color.white,Do.GetColor("3cffba"),Do.GetColor("6fff7b")};
		sparks.enabled = true;
		sparks.x_range = 100f;
		if (fps == 0f) {
			sparks.delay = 0;
		} else {
			sparks.delay = (int)(60f/fps);
		}
		sparks.count = 0;
		if (Do.GetPosition(sign.transform).x > 0f) {
			sparks.dir = -1;
		} else {
			sparks.dir = 1;
		}
	}

	/// <summary>
	/// Exit sequence keyed on state.time: frame 1 poses and scales the C_SHA opponent and moves it
	/// by (-200, -200), frame 30 covers the canvas with a TV image and static, and frame 60 returns
	/// true.
	/// </summary>
	public bool ToTVInit(GameWorld game) {
		if (game.state.time == 1) {
			AnimationData.Pose(game.opponents[C_SHA],"shannon-attack");
			game.opponents[C_SHA].GetComponent<SpriteRenderer>().sortingOrder = fg_order + 20;
			foreach (MotionScaleCycle msc in game.opponents[C_SHA].GetComponents<MotionScaleCycle>()) {
				GameObject.Destroy(msc);
			}
			MotionScaleTarget.AddTo(game.opponents[C_SHA].gameObject, new Vector3(4,4), 0.08f, 1f, true);
			game.opponents[C_SHA].pos_target.target = Do.GetPosition(game.opponents[C_SHA].transform) + new Vector3(-200f, -200f);
		} else if (game.state.time == 30) {
			Image tv = Do.CreateImage(game.canvas,Do.GetSprite("UI/TV Scenes",7),2592f,2592f);
			TVStatic static_effect = TVStatic.New(game.canvas, 2592f, 2592f, 20, 0.13f);
			sounds.PlaySFX("ENID Kick");
			sounds.PlaySFX("Neon Sign Crunch");
		} else if (game.state.time == 60) {
			return true;
		}
		return false;
	}


	/// <summary>
	/// Slot positions: x = mult * {300, 450, 500}[field_index] and y = Game.char_y + {0, -100,
	/// 100}[field_index]. Opponents add (1 - height)*500, so height 0.8 adds 100. field_index must
	/// be 0 to 2.
	/// </summary>
	public override float CharX(SpriteChar c) {
		return CharX(c.mult(), c.field_index);
	}
	public override float CharY(SpriteChar c) {
		if (c.type == SpriteChar.Type.Opponent) {
			return CharY(c.field_index)+(1f - Data.GetHeight(c.character.id))*500f;
		} else {
			return CharY(c.field_index);
		}
	}
	public override float CharX(float mult, int field_index) {
		return mult * new float[]{300f, 450f, 500f}[field_index];
	}
	public override float CharY(int field_index) {
		return Game.char_y + new float[]{0f, -100f, 100f}[field_index];
	}
}
