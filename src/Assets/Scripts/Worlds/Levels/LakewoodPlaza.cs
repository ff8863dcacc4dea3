/*
 * Runs one play area: it builds the scene a piece at a time, places characters and props for each
 * level and game type, and scripts the level-change and in-dialogue events. Load is called
 * repeatedly, doing one step per call, and calls Init near the end. StateInit hands the LevelSetUp
 * state to LevelSetupInit, which counts frames through game.state.time. StateUpdate fires one-shot
 * dialogue events, and NextMove moves the ball around Bomb moves in Challenge mode. The fan, fog
 * and ball made in Load are shared by all of these, and the one-shot flags are cleared in Init.
 */
using System.Collections.Generic;
using UnityEngine;

public class LakewoodPlaza : World
{
    /// <summary>
    /// Level indices, compared against game.level_idx; only DAR and GAR are used by name, in
    /// StateUpdate.
    /// </summary>
    const int KO    = 0;
    const int ENID  = 1;
    const int GAR   = 2;
    const int CRAD  = 3;
    const int DAR   = 4;

    const float bomb_y = 800f;
    
    /// <summary>
    /// One-shot guards: StateUpdate runs every dialogue frame, so without these the jumps, kick and
    /// sounds would restart on each frame.
    /// </summary>
    bool dar_left;
    bool gar_left;
    bool ball_kicked;
    bool ball_bounced;

    SpriteRenderer bg;
    Fan fan;
    Fog fog;
    SpriteRenderer ball;
    /// <summary>
    /// Step counter for Load. The shown code never resets it.
    /// </summary>
    int load_count = 0;

    public override int total_levels { get { return 5; } }

    public override bool Action(Game.Type game_type, int level)
    {
        return false;
    }

    public override bool ShowMoveLabels(Game.Type game_type, int level_idx, int round_idx, int combo_idx)
    {
        // In Story mode, labels show only on level 0.
        if (game_type == Game.Type.Story) return level_idx < 1;
        return false;
    }

    public override string ComboReaction(SpriteChar c, GameWorld game)
    {
        // Challenge mode and the "ENID" character always get "win"; everything else falls back to
        // the base reaction.
        if (Data.game_type == Game.Type.Challenge)  return "win";
        if (c.character.id == "ENID")               return "win";
        return base.ComboReaction(c, game);
    }

    public override string FailReaction(SpriteChar c, GameWorld game)
    {
        return "fail";
    }

    public override float CameraYMax
    {
        get
        {
            // Story mode raises the camera ceiling to 4000; other modes keep the base limit.
            if (Data.game_type == Game.Type.Story) return 4000;
            return base.CameraYMax;
        }
    }

    public override void Init(GameWorld game)
    {
        // Cleared on every Init, so the dialogue events in StateUpdate can fire again on a
        // replayed level.
        dar_left = false;
        gar_left = false;
        ball_kicked = false;
        ball_bounced = false;

         // Levels 0 and 1 start with the ball resting at (175, -363) and the fan slow. The motion
         // components that the level 1 kick adds in StateUpdate are destroyed here, so a replay
         // does not stack a second set.
         if (game.level_idx <= 1)
         {
             fan.Slow();
             ball.transform.localScale = new Vector3(1.5f, 1.5f);
             ball.sortingOrder = fg_order;
             if (ball.GetComponent<MotionPosTarget>())
             {
                 Object.Destroy(ball.GetComponent<MotionPosTarget>());
                 Object.Destroy(ball.GetComponent<MotionScaleTarget>());
             }
             if (fan.GetComponent<MotionPosShake>())
             {
                 Object.Destroy(fan.GetComponent<MotionPosShake>());
             }
             Do.SetPosition(ball, 175, -363);
             
             // A follow-up parks the ball off-screen to the left.
             if (Data.follow_up) Do.SetPosition(ball, -1472, 0);

             if (Data.game_type == Game.Type.Challenge)
             {
                 // The ball only gets this component in Challenge mode on levels 0 and 1, and
                 // NextMove relies on it being there.
                 MotionPosJumpTo.AddTo(ball.gameObject);
             }
         }
         else
         {
             // From level 2 on, the scene starts in its after-kick state: the fan is fast and the
             // ball is parked off-screen to the right at x 1472.
             fan.Fast();
             ball.transform.localPosition = new Vector3(1472, 0);
         }
        if (game.fresh)
        {
            foreach (SpriteChar c in game.chars.entering) Do.SetPosition(c, CharX(c), CharY(c));
        }
        else
        {
            // Non-fresh Story opponents (when not a follow-up) start at mult times 1472, raised by
            // (1 - height) * 500, so a height of 0.8 gives +100; on level 4 they start at home
            // instead. Other non-fresh characters, except field 0 on levels 4 and up, start 1472
            // to the left, and field 0 on those levels starts at home.
            foreach (SpriteChar c in game.chars.entering)
            {
                if (c.type == SpriteChar.Type.Opponent && Data.game_type == Game.Type.Story && !Data.follow_up)
                {
                    if (game.level_idx == 4)    Do.SetPosition(c, CharX(c), CharY(c));
                    else                        Do.SetPosition(c, c.mult() * 1472, CharY(c) + (1f - Data.GetHeight(c.character.id)) * 500);
                }
                else if ((c.field_index != 0 && game.level_idx < 4) || Data.follow_up)
                    Do.SetPosition(c, CharX(c) - 1472, CharY(c));
                else
                    Do.SetPosition(c, CharX(c), CharY(c));
            }
        }
    }

    public override bool Load(GameWorld game)
    {
        // Each call does one step and returns false, and counts 2, 3, 5 and 6 do nothing, which
        // spreads the work over frames. At count 8 it returns true without incrementing, so any
        // later call also returns true.
        if (load_count == 0)
        {
            sounds.music.AddSong(new Song("01 LWP A", false, false, 0));
            sounds.music.AddSong(new Song("01 LWP Z", false, false, 0));
            sounds.music.StartSong("01 LWP A", 0.5f);
        }
        else if (load_count == 1)
        {
            // BACKGROUND

            bg = Do.CreateSpriteRenderer(Do.GetSprite("Backgrounds/BG 0", 6));
            // The background sits 5 below bg_order, and the cream rectangle at -10 draws behind
            // it.
            bg.sortingOrder = bg_order - 5;
            Do.SetBGScale(bg);
            Do.SetPosition(bg, new Vector3(0, 830));

            // The fan is parented to the background, so it follows the background's position and
            // scale. Its own sprite is hidden.
            fan = Do.CreatePrefab<Fan>(bg.transform);
            fan.transform.localPosition = new Vector3(0, 536);
            fan.GetComponent<SpriteRenderer>().enabled = false;

            SpriteRenderer cream = Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.UIALL, "rounded rect"));
            cream.transform.localPosition = new Vector3(0, 2500);
            cream.transform.localScale = new Vector3(10, 2);
            cream.color = Do.GetColor("FDF5D0FF");
            cream.sortingOrder = bg_order - 10;
        }
        else if (load_count == 4)
        {
            // The fog starts at y -450. In Challenge mode or a follow-up it starts lowered to
            // -2592, the same spot Story mode slides it to later.
            fog = (Object.Instantiate(Resources.Load("Prefabs/Fog") as GameObject)).GetComponent<Fog>();
            Do.SetPosition(fog, 0, -450, false, true);
            if (Data.game_type == Game.Type.Challenge || Data.follow_up)
                Do.SetPosition(fog, 0, -2592, false, true);

            // The ball must exist before Init runs at count 7, because Init moves and scales it.
            ball = Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.WORLD, "ball"));
        }
        else if (load_count == 7)
        {
            // init
            Init(game);
        }
        else if (load_count == 8)
        {
            return true;
        }

        load_count++;
        return false;
    }

    public bool LevelSetupInit(GameWorld game)
    {
        if (Data.game_type == Game.Type.Story)
        {
            // Frame 1 of the state: the jumps are started once.
            if (game.state.time == 1)
            {
                // On a non-fresh level other than 4, entering characters (except "DW") leap in
                // from mult times 1472. The duration is 15 + field_index * 4, so fields 0, 1 and 2
                // land at frames 15, 19 and 23.
                if (game.level_idx != 4 && !game.fresh)
                {
                    foreach (SpriteChar c in game.chars.entering)
                    {
                        if (c.character.id != "DW")
                        {
                            c.jump_to.Reset(new Vector2(c.mult() * 1472, CharY(c)),
                                new Vector2(CharX(c), CharY(c)), 15 + c.field_index * 4, 1000);
                        }
                    }
                    foreach (SpriteChar c in game.chars.moving)
                    {
                        c.jump_to.Reset(Do.GetPosition(c),
                            new Vector3(CharX(c), CharY(c)), 15 + c.field_index * 4, 1000);
                        // Characters already on the field are mirrored horizontally as they move
                        // to their new spots.
                        c.transform.localScale = Do.Scale(c.transform.localScale, new Vector3(-1, 1, 1));
                    }
                    sounds.PlaySFX("Hit Ground", 1, 0.5f);
                }
                else if (game.level_idx == 4)
                {
                    // On level 4, a leaving "ENID" is drawn above the field-0 character, kicked
                    // off to the right and 300 lower, and shown on frame 9. A leaving "CRAD" jumps
                    // off to the right.
                    foreach (SpriteChar c in game.chars.leaving)
                    {
                        if (c.character.id == "ENID")
                        {
                            c.GetComponent<SpriteRenderer>().sortingOrder = CharOrder(0) + 20;
                            c.jump_to.Reset(new Vector2(CharX(c), CharY(c)),
                                new Vector2(1472, CharY(c) - 300), 15, 100);
                            Do.SetSpriteAnimation(c.gameObject, new List<int> {9}, 3, false);
                        }
                        else if (c.character.id == "CRAD")
                        {
                            c.jump_to.Reset(new Vector2(CharX(c), CharY(c)),
                                new Vector2(1472, CharY(c)), 8, 100, 8);
                        }
                    }

                    // The kick sounds play only when someone actually leaves.
                    if (game.chars.leaving.Count > 0)
                    {
                        sounds.PlaySFX("Swipe 2");
                        sounds.PlaySFX("ENID Kick", 0.4f, 0.25f);
                        sounds.PlayVO("RAD", "Lose");
                    }
                }
                if (game.level_idx < 4) sounds.music.StartSong("01 LWP A", 0.5f);
                if (game.level_idx == 4) sounds.music.StartSong("01 LWP Z", 0.5f);

                // From level 2 on in Story mode, the fog slides down to -2592. A follow-up skips
                // this because Load already placed the fog there.
                if (game.level_idx > 1 && Data.game_type == Game.Type.Story && !Data.follow_up)
                    fog.GetComponent<MotionPosTarget>().target = new Vector3(0, -2592);
            }

            // The shake at frame 15 lines up with the field-0 landing time set above.
            if (game.state.time == 15 && !game.fresh) camera.SetShake(14);

            // Returns false through frame 20, so setup keeps running until frame 21.
            if (game.state.time > 20) return true;
        }
        else if (Data.game_type == Game.Type.Challenge)
        {
            // Challenge mode has no setup animation.
            return true;
        }

        return false;
    }

    public override bool StateInit(GameWorld game)
    {
        if (game.state.next == Game.S.LevelSetUp)
        {
            return LevelSetupInit(game);
        }
        // Other states need no world-side setup.
        return true;
    }

    public override void StateUpdate(GameWorld game)
    {
        if (game.state.value == Game.S.Dialogue)
        {
            // After a successful move at round 3, dialogue 4 on level DAR, the opponents jump 736
            // to the right and up to y 1472, and are mirrored.
            if (!dar_left && game.level_idx == DAR && game.round_idx == 3 && game.dia_idx == 4 && game.move_success)
            {
                foreach (SpriteChar c in game.opponents)
                {
                    c.jump_to.Reset(new Vector2(CharX(c), CharY(c)),
                        new Vector2(CharX(c) + 736, 1472), 20, 300);
                    c.transform.localScale = Vector3.Scale(c.transform.localScale, new Vector3(-1, 1, 1));
                }
                sounds.PlaySFX("Swipe 4");
                dar_left = true;
            }

            // Same as the DAR exit, but on level GAR the opponents keep their own height.
            if (!gar_left && game.level_idx == GAR && game.round_idx == 3 && game.dia_idx == 4 && game.move_success)
            {
                foreach (SpriteChar c in game.opponents)
                {
                    c.jump_to.Reset(new Vector2(CharX(c), CharY(c)),
                        new Vector2(CharX(c) + 736, CharY(c)), 20, 300);
                    c.transform.localScale = Vector3.Scale(c.transform.localScale, new Vector3(-1, 1, 1));
                }
                sounds.PlaySFX("Swipe 4");
                gar_left = true;
            }

            // Level 1, round 1: dialogue 2 releases the camera, and from dialogue 3 on the ball
            // kick plays out.
            if (game.level_idx == 1 && game.round_idx == 1 && game.move_success)
            {
                if (game.dia_idx == 2)
                {
                    camera.Untarget();
                }

                else if (game.dia_idx >= 3)
                {
                    if (!ball_kicked)
                    {
                        // The ball flies to (0, 2100) while shrinking to 0.3 scale.
                        MotionPosTarget.AddTo(ball.gameObject, new Vector3(0, 2100), 0.1f);
                        MotionScaleTarget.AddTo(ball.gameObject, new Vector3(0.3f, 0.3f), 0.1f, 1, true);
                        sounds.PlaySFX("Kick Ball");
                        ball_kicked = true;
                    }

                    // The camera is pinned at (0, 90) on every frame of this sequence.
                    camera.SetPosition(new Vector3(0, 90), false, true);

                    // Once the ball is within 100 units of (0, 2100), it is redirected to (1036,
                    // 2300). The fan then shakes and speeds up, and the fog drops, which gives the
                    // state that Init sets up directly for levels 2 and later.
                    if (!ball_bounced && Vector3.Distance(Do.GetPosition(ball), ball.GetComponent<MotionPosTarget>().target) < 100)
                    {
                        ball.GetComponent<MotionPosTarget>().target = new Vector3(1036, 2300);
                        MotionPosShake.AddTo(fan.gameObject, 10f, 10f);
                        fan.Fast();
                        fog.GetComponent<MotionPosTarget>().target = new Vector3(0, -2592);
                        sounds.PlaySFX("ENID Kick");
                        sounds.PlaySFX("Combo 3");
                        ball_bounced = true;
                    }
                }
            }
        }
    }

    public override void NextMove(GameWorld game)
    {
        if (Data.game_type == Game.Type.Challenge)
        {
            if (game.move_success && game.move_change)
            {
                // If the move two ahead is a Bomb, the ball returns to its rest spot. When the
                // ball is off to the left (x < 0), it starts from the right edge instead of from
                // where it is. The bounds check keeps move_idx + 2 inside the list.
                if (game.move_idx < game.combo.moves.Count - 2 && game.combo.moves[game.move_idx + 2].mods.Contains(Move.Mod.Bomb))
                {
                    if (Do.GetPosition(ball).x < 0)
                        ball.GetComponent<MotionPosJumpTo>().Reset(new Vector2(1472, -363), new Vector2(175, -363), 40);
                    else
                        ball.GetComponent<MotionPosJumpTo>().Reset(Do.GetPosition(ball), new Vector2(175, -363), 40);
                }
                // If the very next move is a Bomb, the ball leaves its rest spot toward the left
                // edge.
                if (game.move_idx < game.combo.moves.Count - 1 && game.combo.moves[game.move_idx + 1].mods.Contains(Move.Mod.Bomb))
                {
                    ball.GetComponent<MotionPosJumpTo>().Reset(new Vector2(175, -363), new Vector2(-1472, -365), 40, 1200);
                }
            }
            // On a failed Bomb move, the ball drops from (CharX(-1, 0) = -250, 400) back to its
            // rest spot.
            if (!game.move_success && game.move.mods.Contains(Move.Mod.Bomb))
            {
                ball.GetComponent<MotionPosJumpTo>().Reset(new Vector2(CharX(-1, 0), 400), new Vector2(175, -363), 10, 500);
            }
        }
    }

    public override float CharX(float mult, int field_index)
    {
        // Horizontal distance per field index, multiplied by mult; for example, field 1 with mult
        // -1 gives -500. An index outside 0 to 2 throws IndexOutOfRangeException.
        return new float[] {250, 500, 510}[field_index] * mult;
    }

    public override float CharY(int field_index)
    {
        // Offsets from Game.char_y: field 1 sits 150 lower and field 2 sits 100 higher.
        return Game.char_y + new float[] { 0, -150, 100 }[field_index];
    }
}
