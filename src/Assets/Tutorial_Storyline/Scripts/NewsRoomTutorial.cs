/*
 * Defines a two-level tutorial world in a news room. Load builds a background with a green screen
 * and mountains layered as children, a field of drifting snow, the sound set and a locked camera.
 * StateInit scripts level setup: music for level 0, and for level 1 the characters jump in, the
 * camera is freed and shakes. StateUpdate animates the snow, fades out the mountains in level 1,
 * and in one dialogue line of level 0 jumps the heroes in and shakes the camera 20 frames later.
 */
using System.Collections.Generic;
using UnityEngine;

public class NewsRoomTutorial: World
{
    SpriteRenderer bg;
    SpriteRenderer gs;
    SpriteRenderer mountains;

    const int NUM_SNOW = 20;
    List<SpriteRenderer> snows;
    List<float> snow_speeds;
    int snow_idx;

    static float bg_y = 400;

    bool dw_jump_in;
    float dw_jump_time;
    bool dw_jump_shake;

    public override int total_levels{
        get{
            return 2;
        }
    }

    public override bool Action(Game.Type game_type, int level)
    {
        return false;
    }

    public override bool ShowMoveLabels(Game.Type game_type, int level_idx, int round_idx, int combo_idx)
    {
        return true;
    }

    public override int ComboPoseTime(Game.Type game_type, int level_idx, int round_idx)
    {
        // Integer math trims the pose time to five sixths, rounding down. For example, 60 becomes
        // 50.
        return base.ComboPoseTime(game_type, level_idx, round_idx) * 5 / 6;
    }

    public override float CameraMovesY(GameWorld game)
    {
        return game.level_idx == 0? 350f : base.CameraMovesY(game);
    }

    public override bool Load(GameWorld game)
    {
        this.Init(game);

        // Load bg
        this.bg = Do.CreateSpriteRenderer(Do.GetSprite("Backgrounds/BG 0"));
        Do.SetPosition(this.bg, 0, bg_y);
        this.bg.sortingOrder = -7;
        Do.SetBGScale(this.bg, false, false, true);

        // Load green screen
        this.gs = Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.WORLD, "green screen"));
        // The green screen and mountains are parented in a chain under bg, so they follow the
        // background's position and scale.
        this.gs.transform.SetParent(this.bg.transform, false);
        this.gs.transform.localPosition = new Vector3(0, -95);
        this.gs.sortingOrder = -6;

        // Load mountains
        this.mountains = Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.WORLD, "mountains"));
        this.mountains.transform.SetParent(this.gs.transform, false);
        this.mountains.sortingOrder = -5;

        // Load snows
        this.snows = new List<SpriteRenderer>();
        this.snow_speeds = new List<float>();
        for(int i = 0; i < NUM_SNOW; ++i)
        {
            // The speed is a leftward drift between -30 and -0.5, one per flake, matched by index
            // with snows.
            this.snow_speeds.Add(Random.Range(-0.5f, -30));

            var snow = Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.WORLD, "snow"));
            snow.transform.localPosition = new Vector3(Random.Range(-368 * 2, 368 * 2), Random.Range(-648 * 2, 648 * 2));
            // Higher indices draw later, are scaled larger (1 at i = 0, about 2.27 at i = 19) and
            // fall faster (-10 - i per step), which gives the snow a sense of depth.
            snow.sortingOrder = i - 5;
            snow.transform.localScale = new Vector3(1 + i/15f, 1 + i/15f);
            // Tilts each flake along its starting direction of travel, the drift speed over the
            // fall speed, with the y/100 term from StateUpdate left out.
            snow.transform.Rotate(Vector3.forward, Mathf.Atan(this.snow_speeds[i] / (-10 - i)) * 180 / Mathf.PI - 90);
            this.snows.Add(snow);
        }

        // entering chars
        foreach(SpriteChar c in game.chars.entering){
            // Entering characters start far off to the left. Level 1 moves them again in
            // StateInit.
            Do.SetPosition(c, -736 * 2, CharY(c));
        }

        // Sound
        this.sounds.AddChars(new List<string>{"DW", "WEA"});
        this.sounds.music.AddSong(new Song("05 NWS B", false));

        // camera
        this.camera.SetZoom(300f * 2, true);
        this.camera.SetPosition(new Vector3(-100 * 2, 150), true);
        this.camera.camera_lock = true;

        return true;
    }


    public override bool StateInit(GameWorld game)
    {
        if(game.state.next == Game.S.LevelSetUp)
        {
            if(game.level_idx == 0)
            {
                this.sounds.music.StartSong("05 NWS B", 0.5f);
                return true;
            }
            else if(game.level_idx == 1)
            {
                // Level 1 setup relies on the state's frame counter. At time 1 the characters are
                // put off screen on the side given by mult() and jump to their places over 10
                // frames. The method returns false until time 10, when the camera shakes as they
                // land.
                if(game.state.time == 1)
                {
                    foreach(SpriteChar c in game.chars.entering)
                    {
                        Do.SetPosition(c, 736 * 2 * c.mult(), CharY(c));
                        c.jump_to.Reset(Do.GetPosition(c), new Vector2(CharX(c), CharY(c)), 10);
                    }

                    this.camera.camera_lock = false;
                    this.camera.SetPosition(Vector3.zero, false);
                    this.camera.SetZoom("wide", false);
                }

                if(game.state.time == 10)
                {
                    this.camera.SetShake(10);
                    return true;
                }
            }
            else
            {
                return true;
            }

            return false;
        }
        else if(game.state.next == Game.S.ToLoading)
        {
            // dw goes up
            AnimationData.Pose(game.heroes[0], "up");
            game.heroes[0].DisableMotionPos();
            // Once the hero's own motion is disabled, a new upward MotionPosDir carries the hero
            // off screen while loading.
            MotionPosDir.AddTo(game.heroes[0].gameObject, Mathf.PI / 2, 150, 1, 50);
            return true;
        }

        return true;
    }


    public override void StateUpdate(GameWorld game)
    {
        // snow
        if(this.snows != null)
        {
            // Every 7th frame of level 0, the scan starts at snow_idx and respawns at most one
            // flake that has left past the left edge or fallen below y = -777.6. It goes back to
            // the top (y = 1296) at a random x from 0 to 1177.6. In level 1 nothing is respawned,
            // so the snow runs out.
            if(Time.frameCount % 7 == 0 && game.level_idx == 0)
            {
                for(int i = 0; i < NUM_SNOW; ++i)
                {
                    if(Do.GetPosition(this.snows[(this.snow_idx+i)%NUM_SNOW]).x <= -368 * 2 || Do.GetPosition(this.snows[(this.snow_idx+i)%NUM_SNOW]).y <= -648 * 1.2f)
                    {
                        Do.SetPosition(this.snows[(this.snow_idx+i)%NUM_SNOW], Random.Range(0, 368*2 * 1.6f), 648 * 2);
                        this.snow_idx = (this.snow_idx + 1) % NUM_SNOW;
                        break;
                    }
                }
            }

            for(int i = 0; i < NUM_SNOW; ++i)
            {
                // Flakes move only while inside a wider box (x >= -883.2, y >= -1036.8), so those
                // that leave it freeze off screen until respawned. The horizontal step grows more
                // leftward as y falls, by y/100.
                if(Do.GetPosition(this.snows[i]).x >= -368 * 2 * 1.2f && Do.GetPosition(this.snows[i]).y >= -648 * 1.6f)
                {
                    Do.SetPosition(this.snows[i], this.snow_speeds[i] + Do.GetPosition(this.snows[i]).y / 100, -10 - i, true);
                }
            }
        }

        // Mountains fade out
        if(game.level_idx == 1)
        {
            // Alpha drops 0.01 per frame, so a fully opaque mountain layer is gone after about 100
            // frames.
            if(this.mountains.color.a > 0)
            {
                this.mountains.color = new Color(1, 1, 1, this.mountains.color.a - 0.01f);
            }
        }

        if(game.state.value == Game.S.Dialogue)
        {
            // dw_jump_in makes this fire only once per world, on the fifth dialogue line of the
            // first round of level 0. The heroes start off screen and jump in over 20 frames.
            if(game.level_idx == 0 && game.round_idx == 0 && game.dia_idx == 4 && !dw_jump_in)
            {
                foreach(SpriteChar c in game.heroes){
                    Do.SetPosition(c, 736 * 2 * c.mult(), CharY(c));
                    MotionPosJumpTo.AddTo(c.gameObject, Do.GetPosition(c), new Vector2(CharX(c), CharY(c)), 20);
                }
                dw_jump_time = Time.frameCount;
                dw_jump_in = true;
            }

            // The frame count is stored at the jump, so the shake lands 20 frames later, as the
            // 20-frame jump ends, and dw_jump_shake keeps it to one shake.
            if(!dw_jump_shake && dw_jump_in && Time.frameCount >= dw_jump_time + 20)
            {
                this.camera.SetShake(10);
                dw_jump_shake = true;
            }
        }
    }


    public override string ComboReaction(SpriteChar c, GameWorld game)
    {
        return "win";
    }

    public override string RoundReaction(SpriteChar c, GameWorld game)
    {
        return "win";
    }
}
