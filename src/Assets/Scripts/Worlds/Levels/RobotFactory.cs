/*
 * Drives a nine-level World. Load builds the layered scenery (background, a foreground strip, the
 * room, rolling walls and covers, three small background JETH sprites, a bomb bot, a vial bot, an
 * explosion and three tube devices) and then calls Init, which places characters and scenery for
 * the current level_idx and clears the one-shot event flags. StateInit scripts each state change
 * per level; several branches are frame timelines keyed on game.state.time that return false until
 * the animation is done. StateUpdate animates the background fight, fires dialogue events keyed on
 * round_idx and dia_idx, and steers the bomb bot, while NextMove scrolls the scenery or moves the
 * heroes after each move. Screen-wide shifts use 1472 units, with 736 and 2208 as a half and one
 * and a half of it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

class RobotFactory : World
{
    /// <summary>
    /// Indices 0 to 8, one per level, matching total_levels of 9; the four ACTION slots hold 1, 3,
    /// 5 and 7, which are among the levels Action reports true for.
    /// </summary>
    const int JETH = 0;
    const int ACTION1 = 1;
    const int SWITCHES = 2;
    const int ACTION2 = 3;
    const int PR = 4;
    const int ACTION3 = 5;
    const int SHA = 6;
    const int ACTION4 = 7;
    const int BOX = 8;

    /// <summary>
    /// Layout coordinates in world units. bg_y also serves as the jump height for opponent 0 in
    /// level 6 and as the vertical offset added to hero 0's position when the bomb bot homes in.
    /// </summary>
    const float bg_y = 500;
    const float fg_x = 960;
    const float fg_y = -300;
    const float room_y = 250;
    const float wall_x = -800;
    const float wall_y = 372;
    const float cover_y = 190;
    const float bomb_y = 800;

    /// <summary>
    /// Offsets added to each hero's home position during Challenge moves, indexed directly by
    /// game.move.type, so any move type reaching that lookup must lie in 0 to 4 or the access
    /// throws.
    /// </summary>
    public static Vector3[] ENID_positions = new Vector3[]
    {
        new Vector3(500, 150),
        new Vector3(200, 0),
        new Vector3(-100, 0),
        new Vector3(0, 0),
        new Vector3(0, 300)
    };

    SpriteRenderer bg;
    SpriteRenderer room;
    /// <summary>
    /// Three room decorations parented to the room so they scroll with it; at most one is shown at
    /// a time, chosen by level in Init and StateInit and switched to piece 1 by the first TAP of a
    /// run in NextMove.
    /// </summary>
    SpriteRenderer[] room_stuff;
    GameObject fg;
    /// <summary>
    /// Three covers rotated by Next in NextMove and ScrollBG; Offset(0), Offset(1) and Offset(2)
    /// are addressed relative to the current slot as the left, centre and incoming right cover.
    /// </summary>
    RollingArray<SpriteRenderer> covers;
    /// <summary>
    /// Two walls alternate: Next makes the other wall current, it enters from x 672 toward wall_x,
    /// and Offset(-1) is sent off to the left.
    /// </summary>
    RollingArray<SpriteRenderer> walls;
    RobotFactoryTubeDevice[] tube_devices;
    SpriteRenderer bomb_bot;
    SpriteRenderer vial_bot;
    Explosion explosion;
    SpriteRenderer[] bg_jethros;
    /// <summary>
    /// Frame period of the background kick loop in StateUpdate: frames divisible by 16 show a kick
    /// pose, and frames divisible by 8 but not by 16 show the idle frames 0 and 1.
    /// </summary>
    int bg_enid_kick_freq = 16;
    /// <summary>
    /// Cycles 0 to 4, so kick frames 6 to 10 are shown in turn.
    /// </summary>
    int enid_kick_pose;
    /// <summary>
    /// Set when a move fails with FailType.bomb; while set, StateUpdate chases hero 0 with the bomb
    /// bot until it is within 100 units, then explodes and clears it.
    /// </summary>
    bool bomb_lock;
    /// <summary>
    /// True while hero 1 fights in the background (levels 4 to 6, and from round 0 of Moves in
    /// levels 1 and 3); StateUpdate switches the background JETH sprites between cycling and
    /// attacking on this.
    /// </summary>
    bool bg_jeth_attack;
    /// <summary>
    /// One-shot guards: StateUpdate runs every frame while a dialogue index holds, so each event
    /// checks and sets its flag to fire exactly once. Init clears all of these; thrown_vial is also
    /// cleared on entering Dialogue.
    /// </summary>
    bool thrown_vial;
    bool vial_bot_enter;
    bool guard_jump;
    bool enid_attack_guard;
    bool enid_jump_sha_1;
    bool enid_jump_sha_2;
    bool enid_attack_sha;
    bool enid_eat_dirt;
    bool dar_interrupt;
    bool dar_jump_center;
    bool dar_turn_around_again;
    bool enid_attack_dar;

    public RobotFactory() {}

    /// <summary>
    /// True only in Story mode and only for levels 1, 2, 3, 5 and 7.
    /// </summary>
    public override bool Action(Game.Type game_type, int level)
    {
        return game_type == Game.Type.Story
               && (level == 1 || level == 3 || level == 5 || level == 7 || level == 2);
    }

    public override int total_levels { get { return 9; } }


    /// <summary>
    /// True only for Tutorial level 0, round 0; the inner repeat of the Tutorial test does not
    /// change the result.
    /// </summary>
    public override bool ShowMoveLabels(Game.Type game_type, int level_idx, int round_idx, int combo_idx)
    {
        return (game_type == Game.Type.Tutorial &&
                (game_type == Game.Type.Tutorial && level_idx == 0 && round_idx == 0));
    }

    /// <summary>
    /// 18 in Tutorial, 15 in every other game type.
    /// </summary>
    public override int ComboPoseTime(Game.Type game_type, int level_idx, int round_idx)
    {
        if (game_type == Game.Type.Tutorial) return 18;
        else return 15;
    }

    /// <summary>
    /// Creates every scene object before calling Init, because Init positions walls, covers, tube
    /// devices and the vial bot and would fail on null fields otherwise. Always returns true.
    /// </summary>
    public override bool Load(GameWorld game)
    {
        bg = NewBG(Do.GetSprite("Backgrounds/BG 3", 1),
                   bg_order - 15, true);
        // NewBG attaches a MotionPosTarget aimed at the origin; removing it from bg leaves bg
        // where SetPosition puts it at y 500.
        UnityEngine.Object.Destroy(bg.GetComponent<MotionPosTarget>());
        Do.SetPosition(bg, 0, bg_y);

        fg = new GameObject();
        Do.SetBGScale(fg);
        fg.transform.localPosition = new Vector3(0, fg_y);
        // The recorded target is fg's starting position, so when NextMove or StateInit jumps fg to
        // x 1472 it can move back toward this point.
        MotionPosTarget.AddTo(fg.gameObject, Do.GetPosition(fg), 0.3f, true);
        fg.name = "FG";
        const int FG_PIECES = 2;
        const float FG_WIDTH = 960;
        // Two 960-wide pieces laid leftward, at local x 0 and -960.
        for (int i = 0; i < FG_PIECES; i++)
        {
            SpriteRenderer s = Do.CreateSpriteRenderer(fg.transform, LoadSprites.Load(LoadSprites.WORLD, "fg"));
            s.transform.localPosition = new Vector3(i * -FG_WIDTH, 0);
            s.sortingOrder = bg_order - 8;
        }

        room = NewBG(Do.GetSprite("Backgrounds/BG 3", 0), bg_order - 6, true);
        Do.SetPosition(room, 0, room_y, false, true);
        room.transform.localScale *= 1.1f;

        // Both walls start at x -1472, one screen to the left; Init and the scroll steps bring the
        // current one in.
        walls = new RollingArray<SpriteRenderer>(2);
        for (int i = 0; i < walls.Count; i++)
        {
            SpriteRenderer s = NewBG(LoadSprites.Load(LoadSprites.WORLD, "wall"), bg_order - 5, true);
            Do.SetPosition(s, -1472, wall_y, false, true);
            walls.list[i] = s;
        }

        room_stuff = new SpriteRenderer[] {
            Do.CreateSpriteRenderer(room.transform, LoadSprites.Load(LoadSprites.WORLD, "BRF room0")),
            Do.CreateSpriteRenderer(room.transform, LoadSprites.Load(LoadSprites.WORLD, "BRF room1")),
            Do.CreateSpriteRenderer(room.transform, LoadSprites.Load(LoadSprites.WORLD, "BRF room2")),
        };
        // All decorations start hidden; Init shows the one for the level.
        room_stuff[0].transform.localPosition = new Vector3(-165, 0);
        room_stuff[0].gameObject.SetActive(false);
        room_stuff[1].gameObject.SetActive(false);
        room_stuff[2].gameObject.SetActive(false);
        room_stuff[2].transform.localPosition = new Vector3(150, 115);

        // Covers also start at x -1472. NextMove later sets the centre cover's sprite index to the
        // move type, which picks a frame from the sprite set added below.
        covers = new RollingArray<SpriteRenderer>(3);
        for (int i = 0; i < covers.Count; i++)
        {
            SpriteRenderer s = NewBG(LoadSprites.Load(LoadSprites.WORLD, "cover1"),
                                     bg_order - 7, false);
            // Animation for when the destruction begins
            SpriteData.AddTo(s.gameObject, LoadSprites.Load(LoadSprites.WORLD, "cover", 5, 0));
            s.transform.localScale = new Vector3(1.5f, 1.5f);
            Do.SetPosition(s, -1472, cover_y, false, true);
            covers.list[i] = s;
        }

        // Three half-scale JETH sprites with two motion modes: MotionPosCycle for idle drifting
        // and a MotionPosTarget plus MotionPosJumpTo for the attack in StateUpdate. The target
        // starts disabled so the cycle drives them first.
        bg_jethros = new SpriteRenderer[3];
        for (int i = 0; i < 3; i++)
        {
            bg_jethros[i] = new GameObject().AddComponent<SpriteRenderer>();
            SpriteData.AddTo(bg_jethros[i].gameObject, Do.GetSprites("Characters/JETH"));
            SpriteAnimation sa = bg_jethros[i].gameObject.AddComponent<SpriteAnimation>();
            sa.SetAnimation(new List<int>(new int[] { 0, 1 }), 12, true);
            bg_jethros[i].transform.localScale = new Vector3(0.5f, 0.5f);
            bg_jethros[i].sortingOrder = bg_order - 9;
            // Integer Random.Range excludes its upper bound, so x falls in 217 to 602 and y in 80
            // to 399; StateUpdate uses the same box when they jump.
            bg_jethros[i].transform.localPosition = new Vector3(UnityEngine.Random.Range(217, 603), UnityEngine.Random.Range(80, 400));
            // The random last argument staggers the cycle of each sprite so the three do not move
            // in step.
            MotionPosCycle.AddTo(bg_jethros[i].gameObject, 100, 0, 30, UnityEngine.Random.Range(0f, 10f));
            MotionPosTarget.AddTo(bg_jethros[i].gameObject, Vector3.zero).enabled = false;
            bg_jethros[i].GetComponent<MotionPosTarget>().proportional = false;
            MotionPosJumpTo.AddTo(bg_jethros[i].gameObject );
        }

        // Sorts by y ascending and gives index i the order bg_order - 9 - i, so the lowest sprite
        // draws in front; for example y 120 and y 350 get bg_order - 9 and bg_order - 10. The int
        // cast makes y values less than 1 apart compare as equal.
        System.Array.Sort(bg_jethros, (a, b) => (int)(a.transform.localPosition.y - b.transform.localPosition.y));
        for (int i = 0; i < 3; i++)
        {
            bg_jethros[i].sortingOrder = bg_order - 9 - i;
        }


        // Starts parked at (-1036, 800), above the play area, drawn over the foreground; NextMove
        // sends it across the screen and StateUpdate steers it while bomb_lock is set.
        bomb_bot = Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.WORLD, "explode bot"));
        Do.SetPosition(bomb_bot, -1036, bomb_y);
        MotionPosTarget.AddTo(bomb_bot.gameObject, Do.GetPosition(bomb_bot), 70, false);
        // The explosion sits two orders higher at fg_order + 202 so it draws over the bomb bot.
        bomb_bot.sortingOrder = fg_order + 100;

        vial_bot = VialBot.New();

        explosion = Explosion.New();
        explosion.GetComponent<SpriteRenderer>().sortingOrder = fg_order + 202;

        // Three devices parented to the room, indexed by round_idx in level 2's NextMove, so that
        // level must have at most three rounds. They stay hidden until level 2.
        tube_devices = new RobotFactoryTubeDevice[3];
        for (int i = 0; i < tube_devices.Length; i++)
        {
            tube_devices[i] = new GameObject().AddComponent<RobotFactoryTubeDevice>().Init(room.transform, i);
            tube_devices[i].gameObject.SetActive(false);
        }

        // Places everything for the starting level before the songs are registered.
        Init(game);

        // Registers every track StateInit picks by level on LevelSetUp.
        sounds.music.AddSong(new Song("04 BRF A"));
        sounds.music.AddSong(new Song("04 BRF B"));
        sounds.music.AddSong(new Song("04 BRF Z"));
        sounds.music.AddSong(new Song("02 NRC B"));
        sounds.music.AddSong(new Song("02 NRC Z"));

        return true;
    }

    /// <summary>
    /// Shared builder for scenery layers: creates the renderer, names it after the sprite, scales
    /// it to the background, and attaches a MotionPosTarget with target (0, 0) and speed 0.3, which
    /// the scroll code later retargets.
    /// </summary>
    SpriteRenderer NewBG(Sprite sprite, int sorting_order, bool proportional)
    {
        SpriteRenderer sr = Do.CreateSpriteRenderer(sprite);
        sr.sortingOrder = sorting_order;
        sr.name = sprite.name;
        Do.SetBGScale(sr, proportional: proportional);
        MotionPosTarget.AddTo(sr.gameObject, new Vector3(0, 0), 0.3f, true);

        return sr;
    }

    // This is called in 2 ways
    // 1. Continue, which is a full start. It should reset the entire game state.
    // 2. Stage transition, which is a continuation.
    //    In that case the only thing being overwritten is chars + bg.
    public override void Init(GameWorld game)
    {
        // Every hero's target becomes its home position from CharV before positions are snapped
        // below.
        foreach (SpriteChar c in game.heroes)
        {
            c.pos_target.target = CharV(c);
            c.pos_target.speed = .2f;
        }
        if (Data.game_type == Game.Type.Tutorial && !Data.follow_up)
        {
            // Only in a fresh Tutorial does hero 1 scale on both axes instead of y only.
            game.heroes[1].GetComponent<MotionScaleTarget>().y_only = false;
        }

        foreach (SpriteChar c in game.heroes)
        {
            // Heroes snap to home with their MotionPosTarget disabled; the StateInit timelines
            // reposition them and set pos_target targets when the animation needs them to move.
            Do.SetPosition(c, CharX(c), CharY(c));
            c.GetComponent<MotionPosTarget>().speed = 0.3f;
            c.GetComponent<MotionPosTarget>().enabled = false;
            if (Data.game_type == Game.Type.Tutorial)
                c.GetComponent<MotionPosJumpTo>().enabled = false;
        }
        foreach (SpriteChar c in game.opponents)
        {
            // On a fresh level 0 start the opponents wait off-screen at x 1972; StateInit moves
            // them to 1236 and walks them in.
            if (game.level_idx == 0 && !Data.follow_up)
            {
                Do.SetPosition(c, 1972, CharY(c));
            }
            else
                Do.SetPosition(c, CharX(c), CharY(c));
        }

        // Reset room_stuff
        foreach (SpriteRenderer sr in room_stuff) sr.gameObject.SetActive(false);
        // Same rule as LevelSetUp in StateInit: levels 0 and 1 show piece 0, level 8 piece 2,
        // every other level none.
        if (game.level_idx <= 1) room_stuff[0].gameObject.SetActive(true);
        else if (game.level_idx == 8) room_stuff[2].gameObject.SetActive(true);


        // Levels 4 to 6 open with hero 1 fighting in the background; this matches the half-scale
        // placement at (0, 300) set further down.
        if (game.level_idx == 4 || game.level_idx == 5 || game.level_idx == 6)
        {
            bg_jeth_attack = true;
        }
        else
        {
            bg_jeth_attack = false;
        }

        // Set up stuff for transitioning to Dialogue. This is mostly for game continuation.
        if (game.level_idx == 1 || game.level_idx == 3)
        {
            Do.SetPosition(room, 0, room_y, false, true);
            covers.Offset(1).GetComponent<MotionPosTarget>().target.x = -1472;
        }
        // Levels 2 and 8 start with hero 1 off-screen left and the two walls spaced one screen
        // apart from wall_x: Offset(0) at -800 and Offset(1) at -2272.
        if (game.level_idx == 2 || game.level_idx == 8)
        {
            Do.SetPosition(game.heroes[1], -1472, CharY(game.heroes[1]));
            Do.SetPosition(room, 0, room_y, false, true);
            Do.SetPosition(fg, 0, fg_y);
            for (int i = 0; i < walls.Count; i++)
            {
                Do.SetPosition(walls.Offset(i), wall_x - 1472 * i, wall_y, false, true);
            }

        }
        if (game.level_idx == 2)
        {
            foreach (var r in tube_devices) r.gameObject.SetActive(true);
            // CharY(0) here is the int overload, giving Game.char_y for field index 0.
            Do.SetPosition(game.opponents[0], 1136, CharY(0));
        }
        // Every tube starts unset; only successful final moves in level 2 set one.
        foreach (var t in tube_devices) t.Set(false);

        if (game.level_idx == 4 || game.level_idx == 5 || game.level_idx == 6)
        {
            game.heroes[1].GetComponent<MotionScaleTarget>().target = new Vector3(0.5f, 0.5f);
            game.heroes[1].transform.localScale = new Vector3(0.5f, 0.5f);
            Do.SetPosition(game.heroes[1], 0, 300);
            game.heroes[1].GetComponent<SpriteRenderer>().sortingOrder = bg_order - 9;
            // The room is parked 1772 units left, 300 past a full screen width.
            Do.SetPosition(room, -1772, room_y, false, true);
        }
        if (game.level_idx == 7 || game.level_idx == 8)
        {
            Do.SetPosition(game.heroes[1], -1472, CharY(game.heroes[1]));
        }
        if (game.level_idx == 6)
        {
            // Level 6 opponents begin half a screen right of home.
            Do.SetPosition(game.opponents[0], CharX(game.opponents[0]) + 736, CharY(game.opponents[0]));
            Do.SetPosition(game.opponents[1], CharX(game.opponents[1]) + 736, CharY(game.opponents[1]));
        }


        // Set up vial bot
        if (vial_bot != null)
        {
            // The vial bot waits off-screen left with its target at x -936, so it rests there
            // until level 8 dialogue calls it in.
            vial_bot.transform.localPosition = new Vector3(-1472, 0);
            vial_bot.GetComponent<MotionPosTarget>().target.x = -936;
        }

        // Reset any lock vars
        thrown_vial = false;
        vial_bot_enter = false;
        guard_jump = false;
        enid_attack_guard = false;
        enid_jump_sha_1 = false;
        enid_jump_sha_2 = false;
        enid_attack_sha = false;
        enid_eat_dirt = false;
        dar_interrupt = false;
        dar_jump_center = false;
        dar_turn_around_again = false;
        enid_attack_dar = false;
    }

    public override bool StateInit(GameWorld game)
    {
        // On LevelSetUp picks the track by level (0 to 1 BRF A, 2 to 5 BRF B, 6 NRC Z, 7 NRC B, 8
        // BRF Z), then runs the level's intro. The return value says whether the intro is
        // finished; timeline branches return false until their last frame.
        if (game.state.next == Game.S.LevelSetUp)
        {
            if (game.level_idx < 2) sounds.music.StartSong("04 BRF A", 0.5f);
            else if (game.level_idx >= 2 && game.level_idx < 6) sounds.music.StartSong("04 BRF B", 0.5f);
            else if (game.level_idx == 6) sounds.music.StartSong("02 NRC Z", 0.5f);
            else if (game.level_idx == 7) sounds.music.StartSong("02 NRC B", 0.5f);
            else if (game.level_idx == 8) sounds.music.StartSong("04 BRF Z", 0.5f);

            foreach (SpriteRenderer sr in room_stuff) sr.gameObject.SetActive(false);
            if (game.level_idx <= 1) room_stuff[0].gameObject.SetActive(true);
            else if (game.level_idx == 8) room_stuff[2].gameObject.SetActive(true);

            // Levels 7 and 8 hide all tube devices.
            if(game.level_idx > 6)
            {
                for (int i = 0; i < tube_devices.Length; i++)
                {
                    tube_devices[i].gameObject.SetActive(false);
                }
            }

            // A fresh level 0 places each opponent at x 1236 and walks it on x only at a constant
            // speed toward home, with SetVial giving it a vial offset (0, 320). In Challenge mode
            // they stop 200 units further right, walk at 20 instead of 7, and get a shake
            // component.
            if (game.level_idx == 0 && !Data.follow_up)
            {
                if (!Data.follow_up)
                {
                    foreach (SpriteChar c in game.opponents)
                    {
                        float x = CharX(c);
                        float speed = 7;
                        if (Data.game_type == Game.Type.Challenge)
                        {
                            x += 200;
                            speed = 20;
                            MotionPosShake.AddTo(c.gameObject, 0, 0, 0.5f);
                        }
                        Do.SetPosition(c, 1236, CharY(c));
                        c.pos_target.target = new Vector3(x, CharY(c));
                        c.pos_target.speed = speed;
                        c.pos_target.eased = false;
                        c.pos_target.x_only = true;
                        // Motion is disabled here; StateUpdate re-enables the first opponent's
                        // pos_target at dialogue index 3 of level 0.
                        c.DisableMotionPos();

                        SetVial(c.transform, new Vector3(0, 320));
                    }
                }

                Do.SetPosition(room, 0, room_y);
                return true;
            }
            else if (game.level_idx == 1 || game.level_idx == 3)
            {
                // Frame timeline for levels 1 and 3: frame 1 the heroes leap to x 1472 with jump
                // height bomb_y, frame 5 shakes the camera with an explosion, and frame 10 swaps
                // the scenery so the heroes arrive from one screen to the right.
                if (game.state.time == 1)
                {
                    foreach (SpriteChar c in game.heroes)
                    {
                        c.jump_to.Reset(Do.GetPosition(c), new Vector3(1472, CharY(c)), 10, bomb_y);
                    }
                }
                // Set on every call, so the background fight is off throughout this intro.
                bg_jeth_attack = false;
                if (game.state.time == 5)
                {
                    camera.SetShake(20);
                    sounds.PlaySFX("Explosion");
                }
                else if (game.state.time == 10)
                {
                    foreach (SpriteChar c in game.heroes)
                    {
                        // Placing each hero one screen right of home while its target stays home
                        // makes it slide back in, which reads as the scene scrolling by.
                        Do.SetPosition(c, 1472 + CharX(c), CharY(c));
                        c.pos_target.target = new Vector3(CharX(c), CharY(c));
                    }
                    foreach (SpriteChar c in game.chars.leaving)
                    {
                        c.pos_target.target = new Vector3(-1472 + CharX(c), CharY(c));
                    }
                    room.GetComponent<MotionPosTarget>().target.x = -1672;
                    Do.SetPosition(fg, 1472, fg_y);
                    walls.Next();
                    Do.SetPosition(walls.Current, 672, wall_y);
                    walls.Current.GetComponent<MotionPosTarget>().target = new Vector3(wall_x, wall_y);
                    // The outgoing wall moves to -1572, 100 past one screen left.
                    walls.Offset(-1).GetComponent<MotionPosTarget>().target.x = -1572;
                    // The incoming cover starts at 2208 + CharX(-1) and settles at 1472 +
                    // CharX(-1), one screen right of the covers' base x.
                    Do.SetPosition(covers.Offset(2), 2208 + CharX(-1), cover_y);
                    covers.Offset(2).GetComponent<MotionPosTarget>().target.x = 1472 + CharX(-1);
                }
                // Returns false on frames 1 to 11 and true from frame 12 on.
                if (game.state.time < 12) return false;
                else return true; // Finish the animation
            }
            else if (game.level_idx == 2 || game.level_idx == 8)
            {

                if (game.state.time == 1)
                {
                    // On a continued level 8 the first opponent starts one screen right of home.
                    if (game.level_idx == 8 && !game.fresh && !game.mid_world_start)
                    {
                        Do.SetPosition(game.opponents[0],
                                       CharX(game.opponents[0]) + 1472,
                                       CharY(game.opponents[0]), false, true);
                    }
                    if (game.level_idx == 2)
                    {
                        foreach (var r in tube_devices) r.gameObject.SetActive(true);
                        Do.SetPosition(game.opponents[0], 1136, CharY(0));
                    }
                    // A fresh or mid-world start skips the rest of the timeline and finishes at
                    // frame 1; otherwise hero 0 leaps off to the right as in levels 1 and 3.
                    if (game.fresh || game.mid_world_start) return true;
                    else
                        game.heroes[0].jump_to.Reset(Do.GetPosition(game.heroes[0]),
                                                     new Vector3(1472, CharY(game.heroes[0])),
                                                     10, bomb_y);

                }
                else if (game.state.time == 5)
                {
                    camera.SetShake(20);
                    sounds.PlaySFX("Explosion");
                }
                else if (game.state.time == 10)
                {
                    // Only hero 0 and the first opponent enter from one screen right; the room
                    // slides in from 1472 to 0 while all covers leave to the left.
                    foreach (SpriteChar c in new SpriteChar[] { game.heroes[0], game.opponents[0] })
                    {
                        Do.SetPosition(c, 1472 + CharX(c), CharY(c));
                        c.pos_target.target = new Vector3(CharX(c), CharY(c));
                    }
                    // In level 2 the first opponent's motion is disabled after being placed at
                    // 1472 + CharX, so it stays off to the right of home.
                    if (game.level_idx == 2) game.opponents[0].DisableMotionPos();
                    Do.SetPosition(room, 1472, room_y);
                    room.GetComponent<MotionPosTarget>().target.x = 0;
                    foreach (SpriteRenderer sr in covers.list)
                        sr.GetComponent<MotionPosTarget>().target.x = -1472;
                    Do.SetPosition(fg, fg_x, fg_y);
                    Do.SetPosition(walls.Current, 672, wall_y);
                    walls.Current.GetComponent<MotionPosTarget>().target.x = wall_x;
                }
                if (game.state.time < 12) return false;
                else return true; // Finish the animation
            }
            else if (game.level_idx == 4)
            {
                // Level 4 only readies the incoming cover and, when continuing, slides the
                // opponents back from half a screen right; it finishes at once.
                Do.SetPosition(covers.Offset(2), 2208 + CharX(-1), cover_y);
                covers.Offset(2).GetComponent<MotionPosTarget>().target.x = 1472 + CharX(-1);
                if (!game.fresh && !game.mid_world_start)
                {
                    foreach (SpriteChar c in game.opponents)
                    {
                        Do.SetPosition(c, CharX(c) + 736, CharY(c));
                        c.pos_target.target = CharV(c);
                    }
                }
                return true;
            }
            else if (game.level_idx == 5)
            {
                if (game.state.time == 1)
                {
                    // Hero 0 jumps in place from and to its home position with height 1000 over 15
                    // steps while departing characters go to x -1472 and the scenery scrolls.
                    game.heroes[0].jump_to.Reset(CharV(game.heroes[0]), CharV(game.heroes[0]), 15, 1000);

                    foreach (SpriteChar c in game.chars.leaving)
                    {
                        c.pos_target.target.x = -1472;
                    }
                    ScrollBG();
                }
                // Returns true only on the call where game.state.time equals 5; every other value
                // returns false.
                if (game.state.time != 5) return false;
                else return true; // Finish the animation
            }
            else if (game.level_idx == 6)
            {
                // Opponent 0 jumps down from half a screen right into its home spot with height
                // bg_y over 4 steps; the camera shake and Hit Ground sound land with it.
                Do.SetPosition(game.opponents[0], CharX(game.opponents[0]) + 736, CharY(game.opponents[0]));
                game.opponents[0].jump_to.Reset(Do.GetPosition(game.opponents[0]), CharV(game.opponents[0]), 4, bg_y);
                camera.SetShake(15);
                Do.SetPosition(game.opponents[1], CharX(game.opponents[1]) + 736, CharY(game.opponents[1]));

                sounds.PlaySFX("Hit Ground", 1.3f);
                return true;
            }
            return true;
        }
        else if (game.state.next == Game.S.Moves)
        {
            // Pose animations for before the combos in moves.
            if (game.level_idx == 1 || game.level_idx == 3)
            {
                // At the first round of levels 1 and 3, hero 1 shrinks to half scale and jumps
                // back to (0, 300) to start the background fight; the room is parked 2944 units
                // left, two screen widths.
                if (game.round_idx == 0)
                {
                    game.heroes[1].GetComponent<MotionScaleTarget>().target = new Vector3(0.5f, 0.5f);
                    game.heroes[1].jump_to.Reset(Do.GetPosition(game.heroes[1]), new Vector2(0, 300), 15, 1000);
                    bg_jeth_attack = true;
                    Do.SetPosition(room, -2944, room_y, false, true);
                }
            }

            // Increase the speed of the opponent, or other special startup stuff
            // at the beginning of each round.
            if (Data.game_type == Game.Type.Challenge && game.round_idx > 0)
            {
                foreach (SpriteChar c in game.opponents)
                {
                    c.pos_target.target = new Vector3(CharX(c) + 200, CharY(c));
                    c.pos_target.speed = 30;
                    float scale = Mathf.Min(1.5f + game.round_idx * .3f, 3);
                    c.transform.localScale = new Vector3(scale, scale);
                    c.GetComponent<MotionScaleTarget>().target = c.transform.localScale;
                }
            }

            // stop vial fog emission if active
            if (Vial.gameObject.activeInHierarchy)
            {
                Vial.GetComponent<FogEmission>().Stop();
            }

            // and toss a vial if it's a flipped round
            if (Data.game_type == Game.Type.Challenge || Data.follow_up)
            {
                // Flipped rounds in Challenge or follow-up games toss a fresh vial from (300,
                // 1296) with no parent transform.
                if (game.round.flipped)
                {
                    SetVial(null, new Vector3(300, 1296));
                    ThrowVial();
                }
            }
            return true;
        }
        else if (game.state.next == Game.S.Dialogue)
        {
            // Outside a fresh Story or Tutorial level 0 the vial is hidden whenever dialogue
            // starts.
            if (game.level_idx > 0 || Data.game_type == Game.Type.Challenge || Data.follow_up) Vial.gameObject.SetActive(false);

            if (Data.game_type == Game.Type.Challenge)
            {
                foreach (SpriteChar c in game.heroes)
                {
                    AnimationData.Pose(c, "idle");
                    c.jump_to.Reset(Do.GetPosition(c), CharV(c), 6, 100);
                }
                foreach (SpriteChar c in game.opponents)
                {
                    c.pos_target.enabled = true;
                };
            }
            // Re-arms the dialogue vial throw in StateUpdate, which fires at most once per
            // dialogue state.
            thrown_vial = false;
            return true;
        }
        return true;
    }

    public override void StateUpdate(GameWorld game)
    {
        // bg_jethros is null until Load runs, so this guards updates before loading.
        if (bg_jethros != null)
        {
            if (bg_jeth_attack)
            {
                // Example with period 16: frame 48 shows the next kick pose, frame 56 (divisible
                // by 8 but not by 16) returns to idle, and frame 64 kicks again.
                if (Time.frameCount % bg_enid_kick_freq == 0)
                {
                    SpriteAnimation sa = game.heroes[1].GetComponent<SpriteAnimation>();
                    sa.SetAnimation(new List<int>(new int[] { 6 + enid_kick_pose }), 8, false);
                    enid_kick_pose = (enid_kick_pose + 1) % 5;
                }
                else if (Time.frameCount % (bg_enid_kick_freq / 2) == 0)
                {
                    SpriteAnimation sa = game.heroes[1].GetComponent<SpriteAnimation>();
                    sa.SetAnimation(new List<int>(new int[] { 0, 1 }), 8, false);
                }

                bool re_sort = false;
                foreach (SpriteRenderer s in bg_jethros)
                {
                    // On the first attack frame each sprite leaves its idle cycle and heads for
                    // (142, 304).
                    if (s.GetComponent<MotionPosCycle>().enabled)
                    {
                        s.GetComponent<MotionPosTarget>().enabled = true;
                        s.GetComponent<MotionPosCycle>().enabled = false;
                        s.GetComponent<MotionPosTarget>().target = new Vector3(142, 304); ;
                    }

                    // Every 16 frames, a sprite within 40 units of its target and with its delay
                    // run down jumps to a random point in the same box used in Load; the delay of
                    // 40 keeps it from jumping again until that delay has run down.
                    if (Time.frameCount % bg_enid_kick_freq == 0)
                    {
                        if (Vector3.Distance(s.transform.localPosition, s.GetComponent<MotionPosTarget>().target) < 40 && s.GetComponent<MotionPosTarget>().delay <= 0)
                        {
                            s.GetComponent<MotionPosJumpTo>().Reset(Do.GetPosition(s), new Vector2(UnityEngine.Random.Range(217, 603), UnityEngine.Random.Range(80, 400)), 20, 200);
                            s.GetComponent<MotionPosTarget>().delay = 40;
                            re_sort = true;
                        }
                    }
                }

                if (re_sort)
                {
                    // Re-sorts by each sprite's jump destination y, not its current position, so
                    // depth order matches where they will land.
                    System.Array.Sort(bg_jethros, (a, b) => (int)(a.GetComponent<MotionPosJumpTo>().target.y - b.GetComponent<MotionPosJumpTo>().target.y));
                    for (int i = 0; i < 3; i++)
                    {
                        bg_jethros[i].sortingOrder = bg_order - 9 - i;
                    }
                }
            }
            else
            {
                // Outside the attack, each sprite drops its target and goes back to cycling.
                foreach (SpriteRenderer s in bg_jethros)
                {
                    if (!s.GetComponent<MotionPosCycle>().enabled)
                    {
                        s.GetComponent<MotionPosTarget>().enabled = false;
                        s.GetComponent<MotionPosCycle>().enabled = true;
                    }
                }
            }
        }
        if (game.state.value == Game.S.Dialogue)
        {
            // In fresh level 0 the first opponent starts moving at dialogue index 3.
            if (game.level_idx == 0 && game.dia_idx == 3 && !Data.follow_up) game.opponents[0].pos_target.enabled = true;

            // All throws below share thrown_vial, so once any one fires, none of the others can
            // fire until StateInit clears the flag on the next Dialogue.
            if (!thrown_vial)
            {
                if (game.level_idx == 0 && game.round_idx == 3 && game.dia_idx == 3 && !Data.follow_up)
                {
                    ThrowVial();
                    thrown_vial = true;
                }
                if (game.level_idx == 4)
                {
                    if (game.round_idx == 1 && game.dia_idx == 3 ||
                        game.round_idx == 3 && game.dia_idx == 2)
                    {
                        SetVial(game.opponents[0].transform, new Vector3(-100, 400));
                        ThrowVial();
                        thrown_vial = true;
                    }

                }
                if (game.level_idx == 6)
                {
                    if (game.round_idx == 1 && game.dia_idx == 2 ||
                        game.round_idx == 3 && game.dia_idx == 2 ||
                        game.round_idx == 5 && game.dia_idx == 2)
                    {
                        SetVial(game.opponents[0].transform, new Vector3(-100, 400));
                        ThrowVial();
                        thrown_vial = true;
                    }
                }
                // Level 8 throws come from the vial bot one dialogue index after it enters below;
                // for example round 0 brings it in at index 6 and throws at index 7, after which
                // it is sent back to x -936 and may enter again.
                if (game.level_idx == 8)
                {
                    if (game.round_idx == 0 && game.dia_idx == 7 ||
                        game.round_idx == 2 && game.dia_idx == 2 ||
                        game.round_idx == 3 && game.dia_idx == 4)
                    {
                        SetVial(vial_bot.transform, new Vector3(-100, 0));
                        ThrowVial();
                        vial_bot.GetComponent<MotionPosTarget>().target.x = -936;
                        thrown_vial = true;
                        vial_bot_enter = false;
                    }
                }

            }

            if (!vial_bot_enter && game.level_idx == 8)
            {
                if (game.round_idx == 0 && game.dia_idx == 6 ||
                    game.round_idx == 2 && game.dia_idx == 1 ||
                    game.round_idx == 3 && game.dia_idx == 3)
                {
                    // The bot drops in at (936, bomb_y) and moves toward x 300.
                    vial_bot.GetComponent<MotionPosTarget>().target.x = 300;
                    Do.SetPosition(vial_bot, 936, bomb_y);
                    vial_bot_enter = true;
                }
            }

            if (game.level_idx == 2)
            {
                // Round 3 of level 2 runs three beats: both fighters hop in place at index 6, hero
                // 1 charges across at index 8, and hero 1 speeds up at index 9.
                if (game.round_idx == 3 && game.dia_idx == 6 && !guard_jump)
                {
                    game.heroes[0].jump_to.Reset(Do.GetPosition(game.heroes[0]), CharV(game.heroes[0]), 15, 350);
                    game.opponents[0].jump_to.Reset(Do.GetPosition(game.opponents[0]), CharV(game.opponents[0]), 15, 350);
                    sounds.PlaySFX("Hit Ground", 1.2f, 0.3f);
                    guard_jump = true;
                }
                if (game.round_idx == 3 && game.dia_idx == 8 && !enid_attack_guard)
                {
                    // Hero 1 returns to normal scale and character draw order, starts at (-736,
                    // 200 above the floor) and glides to x 1472; the first opponent follows to
                    // 1472 after a delay of 7.
                    game.heroes[1].GetComponent<SpriteRenderer>().sortingOrder = World.CharOrder(1);
                    game.heroes[1].ResetScale();
                    game.heroes[1].GetComponent<MotionScaleTarget>().target = game.heroes[1].transform.localScale;
                    Do.SetPosition(game.heroes[1], -736, CharY(0) + 200);
                    game.heroes[1].pos_target.target = new Vector3(1472, CharY(0) + 200);
                    game.heroes[1].pos_target.speed = .1f;
                    game.opponents[0].pos_target.target = new Vector3(1472, CharY(0));
                    game.opponents[0].pos_target.delay = 7;
                    sounds.PlaySFX("ENID Kick", 0.8f, .1f);
                    enid_attack_guard = true;
                }
                if (game.round_idx == 3 && game.dia_idx == 9)
                {
                    // Has no guard flag because setting the same speed on every frame of index 9
                    // gives the same result.
                    game.heroes[1].pos_target.speed = .3f;
                }
            }
            else if (game.level_idx == 6)
            {
                // Round 0 of level 6: hero 1 leaves the background fight by jumping out of view at
                // index 3, then drops into its home spot at index 4 at full scale and front draw
                // order with a shake.
                if (game.round_idx == 0 && game.dia_idx == 3 && !enid_jump_sha_1)
                {
                    game.heroes[1].jump_to.Reset(Do.GetPosition(game.heroes[1]),
                                                 new Vector2(CharX(game.heroes[1]), 1696),
                                                 10, 100);
                    bg_jeth_attack = false;
                    enid_jump_sha_1 = true;
                }
                if (game.round_idx == 0 && game.dia_idx == 4 && !enid_jump_sha_2)
                {
                    game.heroes[1].jump_to.Reset(Do.GetPosition(game.heroes[1]), CharV(game.heroes[1]), 5, 0);
                    game.heroes[1].ResetScale();
                    game.heroes[1].GetComponent<MotionScaleTarget>().target = game.heroes[1].transform.localScale;
                    game.heroes[1].GetComponent<SpriteRenderer>().sortingOrder = World.CharOrder(1);
                    camera.SetShake(20);
                    sounds.PlaySFX("Hit Ground", 1.3f, .05f);
                    enid_jump_sha_2 = true;
                }
                // Round 4: hero 1 leaps one screen plus 100 to the right and 400 up at index 4;
                // the impact shake and explosion follow at index 5.
                if (game.round_idx == 4 && game.dia_idx == 4 && !enid_attack_sha)
                {
                    game.heroes[1].jump_to.Reset(
                        CharV(game.heroes[1]),
                        new Vector2(CharX(game.heroes[1]) + 1472 + 100, CharY(game.heroes[1]) + 400),
                        20,
                        1000);
                    sounds.PlaySFX("Swipe 0", 1.3f, .05f);
                    enid_attack_sha = true;
                }
                if (game.round_idx == 4 && game.dia_idx == 5 && !enid_eat_dirt)
                {
                    camera.SetShake(15);
                    sounds.PlaySFX("Explosion", 1.0f);
                    enid_eat_dirt = true;
                }
                if (game.round_idx == 6 && game.dia_idx == 2 && !dar_interrupt)
                {
                    // Adds a fresh jump component that brings the second opponent in from 480
                    // units right of home.
                    MotionPosJumpTo.AddTo(game.opponents[1].gameObject,
                                          new Vector2(CharX(game.opponents[1]) + 480, CharY(game.opponents[1])),
                                          CharV(game.opponents[1]), 15, 1000);
                    sounds.PlaySFX("Hit Ground", 1.3f, 0.3f);
                    dar_interrupt = true;
                }
                if (game.round_idx == 6 && game.dia_idx == 4 && !dar_jump_center)
                {
                    // Multiplying x scale by -1 mirrors the second opponent before it jumps to the
                    // centre; index 8 mirrors it back.
                    game.opponents[1].transform.localScale = 
                           Do.Scale(game.opponents[1].transform.localScale, new Vector3(-1, 1, 1));
                    MotionPosJumpTo.AddTo(game.opponents[1].gameObject,
                                          CharV(game.opponents[1]),
                                          new Vector2(0, CharY(0)),
                                          15, bg_y);
                    dar_jump_center = true;
                }
                if (game.round_idx == 6 && game.dia_idx == 8 && !dar_turn_around_again)
                {
                    game.opponents[1].transform.localScale =
                           Do.Scale(game.opponents[1].transform.localScale, new Vector3(-1, 1, 1));
                    dar_turn_around_again = true;
                }
                if (game.round_idx == 7 && game.dia_idx == 3 && !enid_attack_dar)
                {
                    // Round 7, index 3: hero 1 is mirrored at scale 1.5, starts at x 736 and
                    // glides to (-1136, 400 above field 1), and both opponents head for the same
                    // point.
                    Do.SetPosition(game.heroes[1], 736, CharY(1));
                    game.heroes[1].pos_target.target = new Vector3(-1136, CharY(1) + 400);
                    game.heroes[1].pos_target.speed = .1f;
                    game.heroes[1].transform.localScale = new Vector3(-1.5f, 1.5f);
                    game.heroes[1].GetComponent<MotionScaleTarget>().target = new Vector3(-1.5f, 1.5f);
                    game.opponents[0].pos_target.target = new Vector3(-1136, CharY(1) + 400);
                    game.opponents[1].jump_to.Reset(CharV(game.opponents[1]), new Vector2(-1136, CharY(1) + 400), 15, 1000);
                    sounds.PlaySFX("ENID Kick", 0.8f, .1f);
                    enid_attack_dar = true;
                }
            }
        }

        if (bomb_lock)
        {
            // The bomb bot homes on a point 500 units (bg_y) above hero 0; once within 100 it is
            // parked off-screen left and the explosion goes off at that point.
            if(Vector3.Distance(Do.GetPosition(bomb_bot), Do.GetPosition(game.heroes[0]) + new Vector3(0, bg_y)) < 100)
            {
                Do.SetPosition(bomb_bot, -1472, bomb_y, false, true);
                Do.SetPosition(explosion, Do.GetPosition(game.heroes[0]) + new Vector3(0, bg_y));
                explosion.Explode();
                sounds.PlaySFX("Explosion", 1.2f);
                bomb_lock = false;
            }
            else
            {
                bomb_bot.GetComponent<MotionPosTarget>().target = Do.GetPosition(game.heroes[0]) + new Vector3(0, bg_y);             
            }
        }
    }

    public override void NextMove(GameWorld game)
    {
        // Story scrolling applies only to custom combos after a successful move without the Bomb
        // mod.
        if (game.combo.type == Combo.CUSTOM && Data.game_type == Game.Type.Story)
        {
            // Figure out what level we are on and move the room/other actors accordingly
            if (game.move_success && !game.move.mods.Contains(Move.Mod.Bomb))
            {
                if (game.level_idx == 2)
                {
                    // In level 2 only the last move of a combo acts: it sets the tube for this
                    // round and launches hero 0 forward by 400 per round with height 200 plus 150
                    // per round; round 0 gives +0 and 200, round 2 gives +800 and 500.
                    if (game.move_idx == game.combo.moves.Count - 1)
                    {
                        tube_devices[game.round_idx].Set(true);
                        game.heroes[0].jump_to.Reset(Do.GetPosition(game.heroes[0]),
                                                     new Vector2(CharX(game.heroes[0]) + game.round_idx * 400, CharY(0)),
                                                     10, 200 + game.round_idx * 150);
                        sounds.PlaySFX("Hit Opponent", 1.5f);

                    }
                }
                else
                {
                    game.heroes[0].jump_to.Reset(CharV(game.heroes[0]), CharV(game.heroes[0]), 10, 300);
                    // This is a very hacky way to ensure that this stays behind the other jeth,
                    // especially significant because that one changes its sorting order on toss
                    game.heroes[1].GetComponent<SpriteRenderer>().sortingOrder = bg_order - 9;
                    // A TAP that is not the combo's last move crashes through a wall: the first
                    // TAP of a run brings the room in from 1472 with decoration 1, while a TAP
                    // after a TAP rotates to the next wall and sends the old one left.
                    if (game.move.type == Move.TAP && game.move_idx < game.combo.moves.Count - 1)
                    {
                        if (game.move_idx <= 0 || game.combo.moves[game.move_idx - 1].type != Move.TAP)
                        {
                            Do.SetPosition(room, 1472, room_y);
                            room.GetComponent<MotionPosTarget>().target.x = 0;
                            room_stuff[0].gameObject.SetActive(false);
                            room_stuff[1].gameObject.SetActive(true);
                            room_stuff[2].gameObject.SetActive(false);
                            Do.SetPosition(walls.Current, 672, wall_y);
                            walls.Current.GetComponent<MotionPosTarget>().target.x = wall_x;
                        }
                        else
                        {
                            walls.Next();
                            room.GetComponent<MotionPosTarget>().target.x = -1772;
                            Do.SetPosition(walls.Current, 672, wall_y);
                            walls.Current.GetComponent<MotionPosTarget>().target.x = wall_x;
                            walls.Offset(-1).GetComponent<MotionPosTarget>().target.x = -1472;
                        }
                        Do.SetPosition(fg, 1472, fg_y);
                        camera.SetShake(30);
                        sounds.PlaySFX("Explosion", 1.2f);
                    }
                    else
                    {
                        // Any other successful move sends the room 1772 left and both walls to
                        // -1536.
                        room.GetComponent<MotionPosTarget>().target.x = -1772;
                        foreach (SpriteRenderer sr in walls.list)
                        {
                            sr.GetComponent<MotionPosTarget>().target.x = -1536;
                        }
                    }

                    // After Next, Offset(2) is placed one screen right of CharX(-1) and targets go
                    // -1472, 0, +1472 for offsets 0, 1, 2, so the left cover leaves, the centre
                    // cover slides in and the new right cover waits in place.
                    covers.Next();
                    Do.SetPosition(covers.Offset(2), CharX(-1) + 1472, cover_y);
                    for (int i = 0; i < covers.Count; i++)
                    {
                        covers.Offset(i).GetComponent<MotionPosTarget>().target.x = CharX(-1) + (i - 1) * 1472;
                    }
                    // The centre cover's frame is chosen by the move type.
                    Do.SetSpriteIndex(covers.Offset(1), game.move.type, true);
                    // After the very last move of round 2 the waiting cover is aimed at x 1472
                    // instead of 1472 + CharX(-1).
                    if (game.round_idx == 2 && game.combo_idx >= game.round.combos.Count - 1 && game.move_idx >= game.combo.moves.Count - 1)
                    {
                        covers.Offset(2).GetComponent<MotionPosTarget>().target.x = 1472;
                    }
                    Do.SetPosition(fg, 1472, fg_y);
                }
            }
        }
        else if (Data.game_type == Game.Type.Challenge)
        {
            if (!game.move.mods.Contains(Move.Mod.Bomb))
            {
                // In Challenge, direction and TAP moves make each hero jump to home plus
                // ENID_positions[move type] at speed 6, or 4 for TAP, where the opponents also
                // shake with range 30 after a delay of 4.
                if (game.move.type == Move.LEFT || game.move.type == Move.RIGHT ||
                    game.move.type == Move.UP || game.move.type == Move.TAP)
                {
                    int speed = 6;
                    if (game.move.type == Move.TAP)
                    {
                        speed = 4;
                        foreach (SpriteChar c in game.opponents)
                        {
                            c.GetComponent<MotionPosShake>().SetRange(30);
                            c.GetComponent<MotionPosShake>().delay = 4;
                        }
                    }
                    foreach (SpriteChar c in game.heroes) 
                    {
                        c.jump_to.Reset(
                            Do.GetPosition(c),
                            CharV(c) + ENID_positions[game.move.type],
                            speed, 100);
                    }
                }
            }

            // After the last move of the round's last combo the opponents run off to x 1472 at
            // speed 60 after a delay of 5.
            if (game.move_idx >= game.combo.moves.Count - 1 && game.combo_idx >= game.round.combos.Count - 1)
            {
                foreach (SpriteChar c in game.opponents)
                {
                    c.pos_target.target = new Vector3(1472, CharY(c));
                    c.pos_target.speed = 60;
                    c.pos_target.delay = 5;
                }
            }
        }

        if (!game.move_success && game.fail_type == Game.FailType.bomb)
        {
            bomb_lock = true;
        }

        // When the next move carries the Bomb mod and move_change is set, the bomb bot flies
        // across from x 836 toward x -1472 at height bomb_y.
        if (game.move_idx + 1 < game.combo.moves.Count &&
            game.combo.moves[game.move_idx + 1].mods.Contains(Move.Mod.Bomb) &&
            game.move_change)
        {
            Do.SetPosition(bomb_bot, 836, bomb_y);
            bomb_bot.GetComponent<MotionPosTarget>().target = new Vector3(-1472, bomb_y);
        }

    }

    public override void SetupCombo(GameWorld game)
    {
        // In Challenge every combo after the first starts with the heroes hopping back to home.
        if (Data.game_type == Game.Type.Challenge && game.combo_idx > 0)
        {
            foreach (SpriteChar c in game.heroes)
            {
                c.jump_to.Reset(Do.GetPosition(c), CharV(c), 6, 100);
            }
        }
    }

    /// <summary>
    /// Same cover rotation as in NextMove, plus the foreground jump and both walls sent to -1536;
    /// used by level 5's intro.
    /// </summary>
    void ScrollBG()
    {
        covers.Next();
        Do.SetPosition(covers.Offset(2), CharX(-1) + 1472, cover_y);
        for (int i = 0; i < covers.Count; i++)
        {
            covers.Offset(i).GetComponent<MotionPosTarget>().target.x = CharX(-1) + (i - 1) * 1472;
        }
        Do.SetPosition(fg, 1472, fg_y);
        foreach (SpriteRenderer sr in walls.list)
        {
            sr.GetComponent<MotionPosTarget>().target.x = -1536;
        }
    }

    /// <summary>
    /// Adds a per-field offset to Game.char_y: index 0 adds 0, 1 adds -100, 2 adds +100; any other
    /// index throws.
    /// </summary>
    public override float CharY(int field_index)
    {
        return Game.char_y + (new int[] { 0, -100, 100 })[field_index];
    }
}
