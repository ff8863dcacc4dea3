/*
 * Runs the eight-level sewer world: it places characters, scrolls two looping backgrounds, moves
 * characters between three lanes on action levels, recycles rows of floating junk, launches a fish
 * on bomb moves and plays scripted splashes and dives during dialogue. Load builds every sprite
 * once and calls Init first, before any sprite exists. StateInit then reacts to the state about to
 * start (level setup, moves or dialogue), and StateUpdate advances the background scroll and fires
 * one-shot dialogue events each update. NextMove reacts to each move. Shared counters and flags
 * (bg_move_time, lane_idx, the dive and jump flags) carry state between these calls.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Sewers : World {
    /// <summary>
    /// Level indices compared against game.level_idx; the eight values 0 to 7 match total_levels.
    /// </summary>
    public const int RAD = 0;
    public const int ACTION1 = 1;
    public const int DB = 2;
    public const int FISH = 3;
    public const int ACTION2 = 4;
    public const int DEN = 5;
    public const int ACTION3 = 6;
    public const int BOSS = 7;

    /// <summary>
    /// Vertical lift added to character targets while an action level is running.
    /// </summary>
    static float action_y = 200f;
    /// <summary>
    /// Vertical step applied to character targets for each successful UP or DOWN move; junk rows
    /// are spaced by the same amount.
    /// </summary>
    static float lane_size = 300f;
    /// <summary>
    /// Never assigned here, so backgrounds sit at the float default of zero on y.
    /// </summary>
    static float bg_y;
    /// <summary>
    /// Lane counter: reset to 0 when moves begin, raised on every UP and lowered on every DOWN
    /// whether or not the move succeeded. It chooses which junk rows get re-seeded.
    /// </summary>
    int lane_idx;
    RollingList<SpriteRenderer> bgs;
    List<SpriteRenderer> bg_overlays;
    List<SpriteRenderer> waves;
    /// <summary>
    /// Updates since the last background shift. StateUpdate turns it into a scroll fraction; with a
    /// total of 20 and a count of 10, background 0 sits at 1472*(0-0.5) = -736 and background 1 at
    /// 736.
    /// </summary>
    int bg_move_time;
    SpriteRenderer fish; 
    RollingArray<SpriteRenderer[]> junks;
    Dictionary<string, SpriteRenderer> boards;
    SpriteRenderer splash;
    Fog fog;
    bool db_dive;
    bool fd_jump;
    bool fd_dive;
    bool dw_dive;
    /// <summary>
    /// Its sign flips on every dialogue update after a bomb failure, so the fish rocks back and
    /// forth by 10 degrees.
    /// </summary>
    float fish_wobble = 10f;
    int num_bgs = 2;
    /// <summary>
    /// Updates per full 1472-unit scroll; a smaller value scrolls faster. StateInit sets it per
    /// level, and challenge rounds derive it from a random camera tilt.
    /// </summary>
    int bg_move_time_total = 20;
    /// <summary>
    /// Set once the level is BOSS; the next background wrap then swaps in the boss art and sets
    /// bg_boss, which stops the scroll.
    /// </summary>
    bool bg_boss_ready;
    bool bg_boss;

    public Sewers() {}

    public override int total_levels { get { return 8; } }

    /// <summary>
    /// Story mode treats only the three ACTION levels as action levels, challenge mode treats every
    /// level as one, and any other game type treats none.
    /// </summary>
    public override bool Action(Game.Type game_type, int level) {
        switch (game_type) {
        case Game.Type.Story:
            return new List<int>{ACTION1, ACTION2, ACTION3}.Contains(level);
        case Game.Type.Challenge:
            return true;
        default:
            return false;
        }
    }

    /// <summary>
    /// In story mode labels show only in round 0 of the first level; otherwise only for the first
    /// combo of the first round.
    /// </summary>
    public override bool ShowMoveLabels(Game.Type game_type, int level_idx, int round_idx, int combo_idx) {
        if (game_type == Game.Type.Story) {
            return level_idx == 0 && round_idx < 1;
        }
        return round_idx == 0 && combo_idx == 0;
    }

    public override int ComboPoseTime(Game.Type game_type, int level_idx, int round_idx) {
        if (game_type == Game.Type.Story) {
            return 18;
        }
        return 15;
    }

    public override bool ActionFinalPose { get { return false; } }
    public override float CameraYMax { get { return base.CameraYMax; } }

    /// <summary>
    /// Init runs before any sprite is made, so fish is still null and Init skips its fish reset on
    /// this first call.
    /// </summary>
    public override bool Load(GameWorld game) {
        Init(game);

        // backgrounds
        bgs = new RollingList<SpriteRenderer>();
        // Two backgrounds 1472 apart. Each carries two frames: frame 0 is the normal sewer and
        // frame 1 is used for the boss.
        for (int i = 0; i < num_bgs; i++) {
            var bg = Do.CreateSpriteRenderer();
            SpriteData.AddTo(bg.gameObject, new []{Do.GetSprite("Backgrounds/BG 2", 0), Do.GetSprite("Backgrounds/BG 2", 1)});
            Do.SetBGScale(bg);
            bg.name = "bg";
            bg.sortingOrder = bg_order - 5;
            Do.SetPosition(bg, 1472f*i, bg_y);
            Do.SetSpriteIndex(bg, 0);
            bgs.list.Add(bg);
        }

        bg_overlays = new List<SpriteRenderer>();
        waves = new List<SpriteRenderer>();
        for (int i = 0; i < num_bgs; i++) {
            // Overlay and wave are parented to their background, so they scroll with it.
            var overlay = Do.CreateSpriteRenderer(bgs.Offset(i).transform, Do.GetSprite("Backgrounds/sewer extras", i));
            overlay.transform.localPosition = new Vector3(0f, 608f);
            bg_overlays.Add(overlay);
            var wave = Do.CreateSpriteRenderer(bgs.Offset(i).transform);
            wave.sortingOrder = bg_order + 10;
            SpriteData.AddTo(wave.gameObject, LoadSprites.Load(LoadSprites.WORLD, "wave_", 5));
            wave.transform.localScale = new Vector3(3f, 3f);
            wave.color = new Color(1f, 1f, 1f, 0.5f);
            // The two waves use seven-frame loops shifted by two frames, so they never show the
            // same frame at once.
            if (i == 0) {
                var anim = wave.gameObject.AddComponent<SpriteAnimation>();
                anim.SetAnimation(new List<int>{0,1,2,3,4,-1,-1}, 12f, true);
            }
            else {
                var anim = wave.gameObject.AddComponent<SpriteAnimation>();
                anim.SetAnimation(new List<int>{-1,-1,0,1,2,3,4}, 12f, true);
            }
            waves.Add(wave);
        }

        // The boss level starts with scrolling already stopped. StateUpdate then climbs the
        // counter to total+1 and holds it there, so with a total of 20 background offset 1 settles
        // at 1472*(1-21/20) = -73.6.
        if (game.level_idx == BOSS) {
            bg_boss = true;
            bg_move_time = bg_move_time_total;
            Do.SetSpriteIndex(bgs.Offset(1), 1);
            bg_overlays[bgs.OffsetIndex(1)].gameObject.SetActive(false);
            waves[bgs.OffsetIndex(1)].gameObject.SetActive(false);
        }

        // other
        fish = Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.WORLD, "fish"));
        fish.name = "fish";
        fish.transform.localScale = new Vector3(2f, 2f, 1f);
        fish.sortingOrder = CharOrder(0) + 5;
        // The fish waits far off to the left until a MotionPosJumpTo reset throws it across.
        Do.SetPosition(fish, -2592f, CharY(0));
        MotionPosJumpTo.AddTo(fish.gameObject);

        // junk
        junks = new RollingArray<SpriteRenderer[]>(2);
        for (int i = 0; i < junks.Count; i++) {
            var junk = new SpriteRenderer[3];
            for (int j = 0; j < junk.Length; j++) {
                var r = Do.CreateSpriteRenderer();
                r.name = "Junk " + j;
                r.transform.localScale = new Vector3(2f, 2f);
                SpriteData.AddTo(r.gameObject, LoadSprites.Load(LoadSprites.WORLD, "junk", 3));
                // Each junk sprite gets a MotionPosTarget aimed at (-1472, 0) with the given speed
                // and flags.
                MotionPosTarget.AddTo(r.gameObject, new Vector3(-1472f, 0f), 120f, false, true);
                Do.SetPosition(r.gameObject, -1472f, CharY(0) + (2-j)*lane_size - 30f);
                junk[j] = r;
            }
            junks.list[i] = junk;
        }

        // surf boards
        boards = new Dictionary<string, SpriteRenderer>{
            {"DW", Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.WORLD, "surfboard 2"))},
            {"RAD", Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.WORLD, "surfboard 0"))},
            {"DEN", Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.WORLD, "surfboard 1"))}
        };
        foreach (var kvp in boards) {
            kvp.Value.transform.localScale = new Vector3(1.35f, 1.35f, 1f);
            kvp.Value.name = "surfboard";
            kvp.Value.sortingOrder = CharOrder(0) - 1;
        }
        // DW's board draws one step below the other boards, which are already one step behind the
        // characters.
        boards["DW"].sortingOrder--;
        boards["DEN"].enabled = false;

        if (Data.game_type == Game.Type.Challenge) {
            boards["DW"].enabled = false;
        }

        // In story mode no boards show on the boss level, and DEN's board shows only from level
        // DEN on. Follow-up runs hide RAD's board; StateInit repeats the level rule at each level
        // setup.
        if (Data.game_type == Game.Type.Story) {
            if (game.level_idx == BOSS) {
                foreach (var kvp in boards) {
                    kvp.Value.enabled = false;
                }
            }
            else if (game.level_idx < DEN) {
                boards["DEN"].enabled = false;
            }
            else {
                boards["DEN"].enabled = true;
            }
            if (Data.follow_up) {
                boards["RAD"].enabled = false;
            }
        }

        // The sub is created here and no reference to it is kept.
        if (Data.follow_up) {
            Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.WORLD, "sub"));
        }

        // splash
        splash = Do.CreateSpriteRenderer();
        SpriteData.AddTo(splash.gameObject, LoadSprites.Load(LoadSprites.WORLD, "splash_", 4));
        splash.gameObject.AddComponent<SpriteAnimation>();
        splash.enabled = false;
        splash.transform.localScale = new Vector3(2f, 2f);

        // fog
        fog = GameObject.Instantiate((Resources.Load("Prefabs/Fog") as GameObject)).GetComponent<Fog>();
        Do.SetPosition(fog, 0f, -500f, false, true);

        // All four songs are registered up front; StateInit chooses among them by level.
        sounds.music.AddSong(new Song("03 SWR A", false, false));
        sounds.music.AddSong(new Song("03 SWR B", false, false));
        sounds.music.AddSong(new Song("03 SWR Z", false, false));
        sounds.music.AddSong(new Song("04 BRF A", false, false));
        camera.SetTargetMod(new Vector3(0f, -200f));
        return true;
    }
    /// <summary>
    /// Heroes and opponents start at their home spots on level 0. On later levels heroes start 736
    /// (half a background width) further left and opponents 1030.4 further right. Opponents are
    /// flipped horizontally except on the DEN, FISH, DB and BOSS levels; the flip multiplies the
    /// current scale, so each call toggles it. The fish-level and DB flags are cleared, but dw_dive
    /// is not.
    /// </summary>
    public override void Init(GameWorld game)
    {
        foreach (var c in game.heroes)
        {
            if (game.level_idx == 0) {
                Do.SetPosition(c, CharX(c), CharY(c));
            }
            else {
                Do.SetPosition(c, CharX(c) - 736, CharY(c));
            }
        }
        foreach (var c in game.opponents)
        {
            if (game.level_idx == 0) {
                Do.SetPosition(c, CharX(c), CharY(c));
            }
            else {
                Do.SetPosition(c, CharX(c) + 1030.4f, CharY(c));
            }
            if (game.level_idx != DEN && game.level_idx != FISH && game.level_idx != DB && game.level_idx != BOSS) {
                c.transform.localScale = Vector3.Scale(c.transform.localScale, new Vector3(-1, 1, 1));
            }
        }

        if (fish != null) {
            Do.SetPosition(fish, -2592f, CharY(0));
            fish.GetComponent<MotionPosJumpTo>().End();
        }

        db_dive = false;
        fd_jump = false;
        fd_dive = false;
    }

    /// <summary>
    /// Restarts a four-frame, non-looping splash at pos; the trailing -1 frame ends the animation.
    /// </summary>
    void Splash(Vector3 pos) {
        splash.enabled = true;
        var anim = splash.GetComponent<SpriteAnimation>();
        anim.SetAnimation(new List<int>{0,1,2,3,-1}, 6f, false);
        Do.SetPosition(splash, pos);
        return;
    }

    /// <summary>
    /// Branches on the state about to start: level setup places characters, sets boards, camera
    /// tilt, scroll speed and music; moves sets speeds and the fish; dialogue handles bomb
    /// failures.
    /// </summary>
    public override bool StateInit(GameWorld game) {
        if (game.state.next == Game.S.LevelSetUp) {
            foreach (var c in game.chars.entering)
            {
                // After level 0, entering characters start 2592 offscreen on their side, given by
                // mult(), and glide to their spot.
                if (game.level_idx > 0) {
                    Do.SetPosition(c.gameObject, 2592f*c.mult(), CharY(c));
                }
                c.pos_target.target = CharV(c);
                // On DEN and in follow-up runs opponents are flipped again, on top of any flip
                // Init applied.
                if (game.level_idx == DEN || Data.follow_up) {
                    if (c.type == SpriteChar.Type.Opponent) {
                        c.transform.localScale = Vector3.Scale(c.transform.localScale, new Vector3(-1, 1, 1));
                    }
                }
            }
            foreach (var c in game.chars.moving)
            {
                // Slow glide while the level changes; RAD is moved to the second character sort
                // layer.
                if (game.level_idx < BOSS) { // for level boss, nothing is moving
                    c.pos_target.speed = 0.03f;
                    if (c.character.id == "RAD") {
                        c.GetComponent<SpriteRenderer>().sortingOrder = CharOrder(1);
                    }
                }
                c.pos_target.target = CharV(c);
            }

            // Boss level stuff
            if (game.level_idx == BOSS) {
                // Boss heroes hop into place instead of gliding. Two rotating fog puffs are
                // parented to the first opponent so they follow it.
                foreach (var c in game.heroes) {
                    c.jump_to.Reset(Do.GetPosition(c), CharV(c), 30, 800f);
                }

                var fog1 = Do.CreateSpriteRenderer(game.opponents[0].transform, LoadSprites.Load(LoadSprites.ALLWORLDS, "fog puff 1"));
                fog1.transform.localScale = new Vector3(3f, 3f);
                fog1.transform.localPosition = new Vector3(7f, 350f);
                MotionRotateOverTime.AddTo(fog1.gameObject, -2f, 1f, -1);
                fog1.sortingOrder = CharOrder(0) - 2;

                var fog2 = Do.CreateSpriteRenderer(game.opponents[0].transform, LoadSprites.Load(LoadSprites.ALLWORLDS, "fog puff 2"));
                fog2.transform.localScale = new Vector3(2f, 2f);
                fog2.transform.localPosition = new Vector3(-98f, 425f);
                MotionRotateOverTime.AddTo(fog2.gameObject, 2.5f, 1f, -1);
                fog2.sortingOrder = CharOrder(0) - 1;
            }

            // Fish level stuff
            if (game.level_idx == FISH) {
                var anim = game.opponents[0].GetComponent<SpriteAnimation>();
                anim.SetAnimation(new List<int>{-1}, 6f, true);
            }

            // Entering an action level lifts targets by action_y. Leaving one drops the remaining
            // characters by the same amount; for example story level DB follows ACTION1, so they
            // drop 200. In challenge mode every level is an action level, so the drop never runs.
            if (Action(Data.game_type, game.level_idx)) {
                foreach (var c in game.chars.remaining) {
                    c.pos_target.target.y = CharY(c) + action_y;
                }
                foreach (var c in game.chars.entering) {
                    c.pos_target.target.y = CharY(c) + action_y;
                }
            }
            else if (game.level_idx > 0 && Action(Data.game_type, game.level_idx-1)) {
                foreach (var c in game.chars.remaining) {
                    c.pos_target.target.y = c.pos_target.target.y - action_y;
                }
            }

            if (Data.game_type == Game.Type.Story) {
                if (game.level_idx == BOSS) {
                    foreach (var kvp in boards) {
                        kvp.Value.enabled = false;
                    }
                }
                else if (game.level_idx < DEN) {
                    boards["DEN"].enabled = false;
                }
                else {
                    boards["DEN"].enabled = true;
                }
            }

            // Each action level tilts the camera and speeds up the scroll: ACTION3 covers 1472
            // units in 12 updates against the default 20.
            if (game.level_idx == ACTION1) {
                camera.SetRotation(1.5f, 0.1f);
                bg_move_time_total = 18;
            }
            else if (game.level_idx == ACTION2) {
                camera.SetRotation(2f, 0.1f);
                bg_move_time_total = 15;
            }
            else if (game.level_idx == ACTION3) {
                camera.SetRotation(2f, 0.1f);
                bg_move_time_total = 12;
            }
            else {
                camera.SetRotation(0f, 0.1f);
                bg_move_time_total = 20;
            }

            // Levels 0 to 3 play SWR A, ACTION2 and ACTION3 play SWR B, DEN plays BRF A and BOSS
            // plays SWR Z.
            if (game.level_idx < ACTION2) {
                sounds.music.StartSong("03 SWR A");
            }
            if (game.level_idx == ACTION2) {
                sounds.music.StartSong("03 SWR B");
            }
            if (game.level_idx == DEN) {
                sounds.music.StartSong("04 BRF A");
            }
            if (game.level_idx == ACTION3) {
                sounds.music.StartSong("03 SWR B");
            }
            if (game.level_idx == BOSS) {
                sounds.music.StartSong("03 SWR Z");
            }
        }

        else if (game.state.next == Game.S.Moves) {
            // After a successful challenge round, a random tilt in [-2, 3] sets the scroll speed
            // as 20-2*rot: rot 3 gives 14 and rot -2 gives 24, so tilting more scrolls faster.
            if (Data.game_type == Game.Type.Challenge && game.round_idx > 0 && game.move_success) {
                float rot = UnityEngine.Random.Range(-2f, 3f);
                camera.SetRotation(rot, 0.1f);
                bg_move_time_total = (int)(20 + (-rot)*2f);
            }

            lane_idx = 0;

            // Characters chase targets much faster during moves than during level setup (0.2
            // against 0.03).
            foreach (var c in game.heroes) {
                c.pos_target.speed = 0.2f;
            }
            foreach (var c in game.opponents) {
                c.pos_target.speed = 0.2f;
            }

            // fish level stuff
            if (game.level_idx == FISH) {
                // do animation for falling splash
                game.opponents[0].jump_to.Reset(Do.GetPosition(game.opponents[0]), CharV(game.opponents[0]), 15, 500f);
                var anim = game.opponents[0].GetComponent<SpriteAnimation>();
                anim.SetAnimation(new List<int>{4,5,4}, 12f);
                anim.SetAnimation(new List<int>{0,1}, 6f, true, true);
                sounds.PlaySFX("SWR Splash");
            }

            // Sends the fish to x -1472 only if its jump motion is not already running, so an
            // active bomb throw is not restarted.
            if (!fish.GetComponent<MotionPosJumpTo>().enabled) {
                fish.GetComponent<MotionPosJumpTo>().enabled = true;
                fish.GetComponent<MotionPosJumpTo>()
                    .Reset(Do.GetPosition(fish), new Vector2(-1472f, CharY(0)), 30, 600f);
            }
        }

        else if (game.state.next == Game.S.Dialogue) {
            // A bomb failure stops the fish's motion and drops it 700 above the first hero.
            if (!game.move_success && game.fail_type == Game.FailType.bomb) {
                fish.GetComponent<MotionPosJumpTo>().enabled = false;
                Do.SetPosition(fish, CharV(game.heroes[0]) + new Vector3(0f, 700f));
                sounds.PlaySFX("SWR Slap");
            }
            if (!game.move_success && game.fail_type == Game.FailType.bomb) {
                sounds.PlaySFX("SWR Slap");
            }

            // A successful move clears fd_jump so the fish-level round 0 leap in StateUpdate can
            // fire again.
            if (game.move_success) {
                fd_jump = false; //special case for fish level
            }
        }
        return true;
    }
    /// <summary>
    /// Runs every update: scrolls the backgrounds, keeps boards under their riders, and fires
    /// scripted dialogue events.
    /// </summary>
    public override void StateUpdate(GameWorld game) {
        // Boss level or time to move bgs
        if (bgs != null) {
            // Once bg_boss is set the counter climbs to total+1 and holds, freezing the
            // backgrounds.
            if (bg_boss) {
                if (bg_move_time < bg_move_time_total + 1) {
                    bg_move_time++;
                }
                else {
                    bg_move_time = bg_move_time_total + 1;
                }
            } else {
                // On wrap, bgs.Next rotates which background leads and the counter restarts at 0.
                // If the boss flag is ready, the incoming background takes the boss frame without
                // overlay or waves, and the scroll stops.
                bg_move_time++;
                if (bg_move_time >= bg_move_time_total) {
                    bgs.Next();
                    bg_move_time = 0;
                    if (bg_boss_ready) {
                        Do.SetSpriteIndex(bgs.Offset(1), 1);
                        bg_overlays[bgs.OffsetIndex(1)].gameObject.SetActive(false);
                        waves[bgs.OffsetIndex(1)].gameObject.SetActive(false);
                        bg_boss = true;
                    }
                }
                // Boards follow their characters only while the background scrolls; on the boss
                // level all boards are hidden.
                foreach (var c in game.heroes) {
                    if (boards.ContainsKey(c.character.id)) {
                        Do.SetPosition(boards[c.character.id], Do.GetPosition(c));
                    }
                }
                foreach (var c in game.opponents) {
                    if (boards.ContainsKey(c.character.id)) {
                        Do.SetPosition(boards[c.character.id], Do.GetPosition(c));
                    }
                }
            }
            if (game.level_idx == BOSS) {
                bg_boss_ready = true;
            }
            // Background offset i sits at 1472*(i - fraction scrolled), so the pair slides left
            // one width per cycle.
            for (int i = 0; i < bgs.Count; i++) {
                Do.SetPosition(bgs.Offset(i), 1472f * (i - (float)bg_move_time/bg_move_time_total), bg_y);
            }
        }

        
        // during dialogue, time to pose
        if (game.state.value == Game.S.Dialogue) {
            if (game.level_idx == DB && game.round_idx == 4 && game.dia_idx == 2 && !db_dive) {
                game.opponents[0].GetComponent<SpriteRenderer>().enabled = false;
                Splash(Do.GetPosition(game.opponents[0]));
                sounds.PlaySFX("SWR Splash");
                db_dive = true;
            }

            // On the fish level the opponent leaps 200 above the second hero and is drawn in front
            // of the characters, with a splash at CharX(1) on the water line.
            if (game.level_idx == FISH && game.round_idx == 0 && game.dia_idx == 3 && !fd_jump) {
                game.opponents[0].jump_to.Reset(Do.GetPosition(game.opponents[0]), Do.GetPosition(game.heroes[1]) + new Vector3(0f, 200f), 15, 500f);
                var anim = game.opponents[0].GetComponent<SpriteAnimation>();
                anim.SetAnimation(new List<int>{4,5}, 12f, true);
                game.opponents[0].GetComponent<SpriteRenderer>().sortingOrder = CharOrder(0) + 5;
                Splash(new Vector3(CharX(1f), CharY(0)));
                sounds.PlaySFX("SWR Splash");
                fd_jump = true;
            }
            if (game.level_idx == FISH && game.round_idx == 4 && game.dia_idx == 4 && !fd_dive) {
                var anim = game.opponents[0].GetComponent<SpriteAnimation>();
                anim.SetAnimation(new List<int>{-1}, 6f, true);
                game.opponents[0].GetComponent<SpriteRenderer>().enabled = false;
                Splash(Do.GetPosition(game.opponents[0]));
                sounds.PlaySFX("SWR Splash");
                fd_dive = true;
            }


            // Keeps rocking the fish while a bomb failure's dialogue is showing.
            if (!game.move_success && game.fail_type == Game.FailType.bomb) {
                fish_wobble = fish_wobble * -1;
                fish.transform.Rotate(Vector3.forward, fish_wobble);
            }

            // Follow-up sequence: in round 2 the first opponent dives out of view, in round 3 the
            // first hero does, and in round 6 both hop back to their spots and DW's board
            // reappears.
            if (Data.follow_up) {
                if (game.round_idx == 2 && game.dia_idx == 3 && !db_dive) {
                    Splash(Do.GetPosition(game.opponents[0]));
                    Do.SetPosition(game.opponents[0], 0f, -2592f, false, true);
                    sounds.PlaySFX("SWR Splash");
                    db_dive = true;
                }
                if (game.round_idx == 3 && game.dia_idx == 3 && !dw_dive) {
                    Splash(Do.GetPosition(game.heroes[0]));
                    Do.SetPosition(game.heroes[0], 0f, -2592f, false, true);
                    sounds.PlaySFX("SWR Splash");
                    dw_dive = true;
                }
                if (game.round_idx == 6 && game.dia_idx == 5) {
                    game.opponents[0].pos_target.target = CharV(game.opponents[0]);
                    game.heroes[0].pos_target.target = CharV(game.heroes[0]);
                    game.opponents[0].jump_to.Reset(CharV(game.opponents[0]), CharV(game.opponents[0]), 15, 200f);
                    game.heroes[0].jump_to.Reset(CharV(game.heroes[0]), CharV(game.heroes[0]), 15, 200f);
                    boards["DW"].GetComponent<SpriteRenderer>().enabled = true;
                    sounds.PlaySFX("SWR Splash");
                    dw_dive = true;
                }
            }
        }
    }
    /// <summary>
    /// With a bomb move the fish is thrown from CharX(-1)+400 to CharX(-1)-700. CharX(-1) is -300,
    /// so it flies from 100 to -1000, raised by action_y on action levels.
    /// </summary>
    public override void SetupCombo(GameWorld game) {
        // the combo efficacy bomb thing here, anywhere else doesn't work with bomb_target
        if (game.move.mods.Contains(Move.Mod.Bomb)) {
            float pos_y = CharY(0);
            if (Action(Data.game_type, game.level_idx)) {
                pos_y += action_y;
            }
            fish.GetComponent<MotionPosJumpTo>().enabled = true;
            fish.GetComponent<MotionPosJumpTo>()
                .Reset(new Vector2(CharX(-1f) + 400f, pos_y), new Vector2(CharX(-1f) - 700f, pos_y), 30, 800f);
        }
    }
    /// <summary>
    /// On action levels each move rotates to the other junk row and shifts every character by a
    /// lane.
    /// </summary>
    public override void NextMove(GameWorld game) {
        if (Action(Data.game_type, game.level_idx)) {
            junks.Next();
            // A failed move returns every target to the base lane plus action_y, which is the
            // middle lane.
            if (!game.move_success) {
                foreach (var c in game.heroes) {
                    c.pos_target.target.y = CharY(c) + action_y;
                }
                foreach (var c in game.opponents) {
                    c.pos_target.target.y = CharY(c) + action_y;
                }
                sounds.PlaySFX("ENID Kick", 0.6f, 0.3f);
            }

            // UP raises targets by a lane. The junk rows re-seeded are those the characters now
            // pass over: from lane 0 rows 1 and 2, from lane -1 only row 2. They are sorted in
            // front of the characters (5 and 6).
            if (game.move.type == Move.UP) {
                if (game.move_success) {
                    foreach (var c in game.heroes) {
                        c.pos_target.target.y = c.pos_target.target.y + lane_size;
                        AnimationData.Pose(c, "idle");
                    }
                    foreach (var c in game.opponents) {
                        c.pos_target.target.y = c.pos_target.target.y + lane_size;
                        AnimationData.Pose(c, "idle");
                    }
                }
                if (lane_idx == 0) {
                    InitJunk(junks.Current[1], 5);
                    InitJunk(junks.Current[2], 6);
                }
                else if (lane_idx == -1) {
                    InitJunk(junks.Current[2], 5);
                }
                lane_idx++;
            }
            else if (game.move.type == Move.DOWN) {
                if (game.move_success) {
                    foreach (var c in game.heroes) {
                        c.pos_target.target.y = c.pos_target.target.y - lane_size;
                        AnimationData.Pose(c, "idle");
                    }
                    foreach (var c in game.opponents) {
                        c.pos_target.target.y = c.pos_target.target.y - lane_size;
                        AnimationData.Pose(c, "idle");
                    }
                }
                if (lane_idx == 0) {
                    InitJunk(junks.Current[0], -2);
                    InitJunk(junks.Current[1], -1);
                }
                else if (lane_idx == 1) {
                    InitJunk(junks.Current[0], -1);
                }
                lane_idx--;
            }
            else if (game.move.type == Move.RIGHT && game.move_change) {
                if (game.move_success) {
                    foreach (var c in game.heroes) {
                        c.jump_to.Reset(c.GetComponent<MotionPosTarget>().target, c.GetComponent<MotionPosTarget>().target, 15, 500f);
                        if (c.character.id == "RAD") {
                            AnimationData.Pose(c, "fail");
                        }
                    }
                    foreach (var c in game.opponents) {
                        c.jump_to.Reset(c.GetComponent<MotionPosTarget>().target, c.GetComponent<MotionPosTarget>().target, 15, 500f);
                        if (c.character.id == "RAD") {
                            AnimationData.Pose(c, "fail");
                        }
                    }
                    sounds.PlaySFX("SWR Jump");
                }
                InitJunk(junks.Current[0], -3);
                InitJunk(junks.Current[1], -2);
                InitJunk(junks.Current[2], -1);
            }
            // A successful final move of the combo gives the heroes their win pose.
            if (game.move_success && game.move_idx >= game.combo.moves.Count - 1) {
                foreach (var c in game.heroes) {
                    AnimationData.Pose(c, "win");
                }
            }

            // Scripted knock-off: the first move of round 1 on ACTION1 sends the first opponent
            // off to x -1472.
            if (game.level_idx == ACTION1 && game.round_idx == 1 && game.move_idx == 0) {
                AnimationData.Pose(game.opponents[0], "fail");
                game.opponents[0].pos_target.target.x = -1472f;
                sounds.PlaySFX("ENID Kick", 0.8f, 0.1f);
            }
        }
        // If the next move is a bomb, the fish is launched now at the base lane height, without
        // action_y, unlike SetupCombo.
        if (game.move_idx + 1 < game.combo.moves.Count && game.combo.moves[game.move_idx + 1].mods.Contains(Move.Mod.Bomb) && game.move_change) {
            fish.GetComponent<MotionPosJumpTo>().enabled = true;
            fish.GetComponent<MotionPosJumpTo>()
                .Reset(new Vector2(CharX(-1f) + 400f, CharY(0)), new Vector2(CharX(-1f) - 700f, CharY(0)), 30, 800f);

            sounds.PlaySFX("SWR Splash");
        }
    }

    /// <summary>
    /// Resets a junk sprite to a random frame 0 to 2 and moves it to x 936 plus or minus 20,
    /// keeping its height. order is relative to CharOrder(0): positive values draw in front of the
    /// characters and negative ones behind.
    /// </summary>
    public void InitJunk(SpriteRenderer j, int order) {
        Do.SetSpriteIndex(j, UnityEngine.Random.Range(0,3));
        Do.SetPosition(j, 936f + UnityEngine.Random.Range(-20, 20), Do.GetPosition(j).y);
        j.sortingOrder = CharOrder(0) + order;
    }

    public override float CharY(SpriteChar c)
    {
        // The BOSS character stands 150 lower than its field slot.
        if (c.character.id == "BOSS") {
            return base.CharY(c.field_index) - 150f;
        }
        return base.CharY(c.field_index);
    }

    /// <summary>
    /// A negative mult scales a per-slot distance (300, 600, 500), so mult -1 at slot 1 gives -600.
    /// A non-negative mult ignores mult and returns the slot spacing plus 100.
    /// </summary>
    public override float CharX(float mult, int field_index = 0)
    {
        if (mult < 0) {
            return mult * (new float[]{300f,600f,500f})[field_index];
        }
        return Game.char_spacing_x[field_index] + 100f;
    }

    /// <summary>
    /// Action levels and level 0 use fixed poses. FailReaction and RoundReaction fall back to the
    /// base ComboReaction, not to their own base versions.
    /// </summary>
    public override string ComboReaction(SpriteChar c, GameWorld game) {
        if (Action(Data.game_type, game.level_idx) || game.level_idx == 0) {
            return "idle";
        }
        return base.ComboReaction(c, game);
    }
    public override string FailReaction(SpriteChar c, GameWorld game) {
        if (Action(Data.game_type, game.level_idx)) {
            return "fail";
        }
        return base.ComboReaction(c, game);
    }
    public override string RoundReaction(SpriteChar c, GameWorld game) {
        if (Action(Data.game_type, game.level_idx) || game.level_idx == 0) {
            return "win";
        }
        return base.ComboReaction(c, game);
    }
}
