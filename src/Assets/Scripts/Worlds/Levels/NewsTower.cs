/*
 * Runs a seven-level stage in a vertically stacked building, with two background panels that take
 * turns being on screen and each carrying its own set of furniture children. Load builds the
 * panels, furniture, overlay sprites and songs, then calls Init, which places entering characters
 * and shows the furniture for the current level. Between levels, StateInit plays a frame-timed
 * transition that slides the new panel in from 2592 units above while the old one drops away, then
 * rearranges furniture on the new panel. StateUpdate drives scripted dialogue events, including a
 * sprite sequence on the green screen in the last level. bgs.CurrentIndex selects which furniture
 * row belongs to the panel on screen.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

class NewsTower : World
{
    const int WEA  = 0;
    const int CAL  = 1;
    const int KO   = 2;
    const int FISH = 3;
    const int WEA2 = 4;
    const int RDW  = 5;
    const int BOX  = 6;

    /// <summary>
    /// Resting y of the on-screen background panel; transitions move panels to and from this height
    /// plus or minus 2592.
    /// </summary>
    static float bg_y = 400f;
    /// <summary>
    /// Holds exactly two panels; Next, Current and Offset switch between the one on screen and the
    /// other one.
    /// </summary>
    RollingList<SpriteRenderer> bgs;
    
    /// <summary>
    /// Indices into each furniture row; they must match the order of the array initializer in Load.
    /// </summary>
    const int F_GREEN_SCREEN = 0;
    const int F_CAMERA       = 1;
    const int F_DESK         = 2;
    const int F_TV1          = 3;
    const int F_TV2          = 4;
    const int F_POOL         = 5;
    const int F_CRASH        = 6;
    /// <summary>
    /// First index is the background panel (0 or 1), second an F_ index; each piece is parented to
    /// its panel so it scrolls with it.
    /// </summary>
    SpriteRenderer[][] furniture;
    
    /// <summary>
    /// Overlay sprites shown on the green screen during level 6, round 2; locations sit behind the
    /// characters.
    /// </summary>
    SpriteRenderer gs_locations;
    SpriteRenderer gs_characters;
    SpriteRenderer pol;
    /// <summary>
    /// Starts at -1 so the first dialogue index checked (3) counts as new in StateUpdate.
    /// </summary>
    int gs_index = -1;
    /// <summary>
    /// Flags stop a jump from being restarted on every frame while the same dialogue line is
    /// showing.
    /// </summary>
    bool nigel_jump = false;
    bool pol_jump = false;
    bool ko_jump = false;
    
    public NewsTower()
    {
    }
    
    public override bool Action(Game.Type game_type, int level)
    {
        return false;
    }
    
    /// <summary>
    /// Level indices 0 to 6 are used by the branches below.
    /// </summary>
    public override int total_levels
    {
        get
        {
            return 7;
        }
    }

    public override bool ShowMoveLabels(Game.Type game_type, int level_idx, int round_idx, int combo_idx)
    {
        // Move labels appear only in the first round of the first story level.
        if (game_type == Game.Type.Story)
        {
            return level_idx == 0 && round_idx == 0;
        }
        
        return false;
    }
    
    public override int ComboPoseTime(Game.Type game_type, int level_idx, int round_idx)
    {
        if (game_type == Game.Type.Story)
        {
            return 18;
        }
        
        return 15;
    }

    public override string ComboReaction(SpriteChar c, GameWorld game)
    {
        // Levels 0 and 4 force the "win" reaction on a first visit; with Data.follow_up set, the
        // base reaction is used.
        if (game.level_idx == 0 || game.level_idx == 4)
        {
            if (!Data.follow_up)
            {
                return "win";
            }
        }
        return base.ComboReaction(c, game);
    }

    public override string RoundReaction(SpriteChar c, GameWorld game)
    {
        if (game.level_idx == 0 || game.level_idx == 4)
        {
            if (!Data.follow_up)
            {
                return "win";
            }
        }
        return base.RoundReaction(c, game);
    }

    public override string RoundStart(SpriteChar c, GameWorld game)
    {
        // Level 5 and every Challenge game start rounds with no reaction pose.
        if (game.level_idx == 5 || Data.game_type == Game.Type.Challenge)
        {
            return "none";
        }
        return "idle";
    }
    
    public override bool Load(GameWorld game)
    {
        bgs = new RollingList<SpriteRenderer>();
        bgs.list = new List<SpriteRenderer>();
        
        // Element 0 is the panel image; elements 1 to 5 become the green-screen location frames
        // below.
        Sprite[] spr = Do.GetSprites("Backgrounds/BG 0");
        
        for (int i = 0; i < 2; ++i)
        {
            SpriteRenderer bg = Do.CreateSpriteRenderer(spr[0]);
            bg.sortingOrder = bg_order - 5;
            Do.SetBGScale(bg);
            
            // Panel 0 sits at y 400 and panel 1 at 400 + 1792 = 2192; each gets a position target
            // equal to its start, so it stays put until StateInit retargets it.
            Do.SetPosition(bg, 0, bg_y + i * 1792);
            MotionPosTarget.AddTo(bg.gameObject, new Vector3(0, bg_y + i * 1792), 0.2f, true);
            
            bgs.list.Add(bg);
        }

        furniture = new SpriteRenderer[2][];
        
        // Every piece of furniture exists on both panels, so either panel can show any level's
        // layout.
        for (int j = 0; j < 2; ++j)
        {
            furniture[j] = new SpriteRenderer[]
            {
                Do.CreateSpriteRenderer(bgs.Offset(j).transform, LoadSprites.Load(LoadSprites.WORLD, "green screen")),
                Do.CreateSpriteRenderer(bgs.Offset(j).transform, LoadSprites.Load(LoadSprites.WORLD, "camera")),
                Do.CreateSpriteRenderer(bgs.Offset(j).transform, LoadSprites.Load(LoadSprites.WORLD, "office desk")),
                Do.CreateSpriteRenderer(bgs.Offset(j).transform, LoadSprites.Load(LoadSprites.WORLD, "tv")),
                Do.CreateSpriteRenderer(bgs.Offset(j).transform, LoadSprites.Load(LoadSprites.WORLD, "tv")),
                Do.CreateSpriteRenderer(bgs.Offset(j).transform, LoadSprites.Load(LoadSprites.WORLD, "pool")),
                Do.CreateSpriteRenderer(bgs.Offset(j).transform, LoadSprites.Load(LoadSprites.WORLD, "ant crash"))
            };
            
            furniture[j][F_CAMERA].transform.localScale = new Vector3(2, 2);
            furniture[j][F_DESK].transform.localScale = new Vector3(2, 2);
            furniture[j][F_POOL].transform.localScale = new Vector3(2, 2);
            furniture[j][F_CRASH].transform.localScale = new Vector3(2, 2);
            // Negative x scale mirrors the second TV, so it is the same sprite facing the other
            // way.
            furniture[j][F_TV2].transform.localScale = new Vector3(-1, 1, 1);
            
            foreach (SpriteRenderer spr_rend in furniture[j])
            {
                // Drawn above the panels, which use bg_order - 5.
                spr_rend.sortingOrder = bg_order + 1;
            }
        }
        
        gs_locations = Do.CreateSpriteRenderer();
        // Frame indices 0 to 4 here correspond to spr[1] to spr[5].
        SpriteData.AddTo(gs_locations.gameObject, new Sprite[] { spr[1], spr[2], spr[3], spr[4], spr[5]});
        
        gs_characters = Do.CreateSpriteRenderer();
        gs_characters.sortingOrder = 10;
        SpriteData.AddTo(gs_characters.gameObject, Resources.LoadAll<Sprite>("Images/UI/GS Chars")); 
        
        pol = Do.CreateSpriteRenderer();
        pol.sortingOrder = CharOrder(1);
        SpriteData.AddTo(pol.gameObject, Do.GetSprites("Characters/POL"));
        
        SpriteAnimation pol_anim = pol.gameObject.AddComponent<SpriteAnimation>();
        // Loops frames 0 and 1, with 6 passed as the frame time.
        pol_anim.SetAnimation(new List<int>(){0, 1}, 6, true);
        
        // Flipped and enlarged; it waits at x -1472 until the level 6 dialogue jumps it to x 50.
        pol.transform.localScale = new Vector3(-1.5f, 1.5f);
        Do.SetPosition(pol, -1472, CharY(1));
        
        // Follow-up visits add a rounded rect drawn just behind character 0.
        if (Data.follow_up)
        {
            SpriteRenderer rw = Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.UIALL, "rounded rect"));
            rw.sortingOrder = CharOrder(0) - 1;
            Do.SetPosition(rw, 300f, 253f);
        }
        
        // Called last because Init arranges furniture and needs bgs and furniture to exist.
        Init(game);
        
        // StateInit starts these songs by name, so they must be registered here.
        sounds.music.AddSong(new Song("05 NWS A", false, false));
        sounds.music.AddSong(new Song("05 NWS B", false, false));
        sounds.music.AddSong(new Song("05 NWS Z", false, false));
        sounds.music.AddSong(new Song("01 LWP A", false, false));
        
        return true;
    }

    public override void Init(GameWorld game)
    {
        // Each entering character first goes to its default spot; the level-specific cases below
        // then override it.
        foreach (SpriteChar c in game.chars.entering)
        {
            Do.SetPosition(c, CharV(c));
            
            if (game.level_idx == 0 && c.type == SpriteChar.Type.Opponent && !Data.follow_up && Data.game_type != Game.Type.Challenge)
            {
                Do.SetPosition(c, 1472, CharY(0));
            }
            
            // Level 3 opponents stand lower, at y -151, the same height StateInit targets for that
            // level.
            if (game.level_idx == 3)
            {
                if (game.mid_world_start || game.fresh)
                {
                    if (c.type == SpriteChar.Type.Opponent)
                    {
                        Do.SetPosition(c, CharX(c), -151);
                    }
                }
            }
            
            if (game.level_idx == 6 && c.character.id == "KO")
            {
                Do.SetPosition(c, new Vector3(-1472, 0));
            }
        }

        // Cleared so a replay of level 0 can trigger the jump again.
        nigel_jump = false;
        
        ArrangeFurniture(Data.game_type, game.level_idx, bgs.CurrentIndex);
    }

    /// <summary>
    /// Acts only while moving into LevelSetUp and is keyed on state time: music and setup at 1,
    /// shake at 10, panel swap at 15, done at 20 or later. Returning false keeps the transition
    /// running; returning true lets the game continue.
    /// </summary>
    public override bool StateInit(GameWorld game)
    {
        if (game.state.next == Game.S.LevelSetUp)
        {
            if (game.state.time == 1)
            {
                // Levels 0 and 4 play A, levels 1 to 3 play B, and levels 5 and 6 play Z.
                if (game.level_idx == 0 || game.level_idx == 4)
                {
                    sounds.music.StartSong("05 NWS A", 0.5f);
                }

                else if (game.level_idx > 0 && game.level_idx < 4)
                {
                    sounds.music.StartSong("05 NWS B", 0.5f);   
                }

                else if (game.level_idx >= 5)
                {
                    sounds.music.StartSong("05 NWS Z", 0.5f);
                }
                
                // A fresh start or mid-world start skips the scroll, since Init has already placed
                // everything.
                if (game.fresh || game.mid_world_start)
                {
                    return true;
                }
                
                // Levels 1 to 5: entering characters start 2592 above their spots, and heroes head
                // up by the same amount until frame 15 sends them back down.
                if (game.level_idx < 6 && game.level_idx > 0)
                {
                    foreach (SpriteChar c in game.chars.entering)
                    {
                        Do.SetPosition(c, CharX(c), CharY(c) + 2592);
                    }
                    
                    foreach (SpriteChar c in game.heroes)
                    {
                        c.pos_target.target = new Vector3(CharX(c), CharY(c) + 2592);
                        c.pos_target.speed = 0.2f;
                    }
                }
                
                else if (game.level_idx == 6)
                {
                    // Level 6 has no scroll and finishes on the first frame.
                    foreach (SpriteChar c in game.chars.entering)
                    {
                        Do.SetPosition(c, CharX(c), CharY(c));
                        
                        // The second opponent starts 736 to the right and jumps back to its spot
                        // while the camera shakes.
                        if (c.type == SpriteChar.Type.Opponent && c.field_index == 1)
                        {
                            Do.SetPosition(c, CharV(c) + new Vector3(736, 0));
                            c.jump_to.Reset(new Vector2(CharX(c) + 736, CharY(c)), CharV(c), 2, 200);
                            camera.SetShake(20);
                        }
                        
                        else if (c.character.id == "KO")
                        {
                            Do.SetPosition(c, new Vector3(-1472, 0));
                        }
                    }
                    return true;
                }
                
                else
                {
                    // Only level 0 reaches here, and it needs no transition.
                    return true;
                }
            }
            
            if (game.state.time == 10)
            {
                camera.SetShake(20);
            }
            
            if (game.state.time == 15)
            {
                // After Next, Current is the incoming panel and Offset(-1) the outgoing one. With
                // bg_y 400, the new panel goes from 2992 to 400 and the old one from 400 to -2192.
                bgs.Next();
                Do.SetPosition(bgs.Current, 0, bg_y + 2592);
                bgs.Current.GetComponent<MotionPosTarget>().target = new Vector3(0, bg_y);
                bgs.Offset(-1).GetComponent<MotionPosTarget>().target = new Vector3(0, bg_y - 2592);
                
                foreach (SpriteChar c in game.chars.entering)
                {
                    c.pos_target.target = CharV(c);
                    c.pos_target.speed = 0.2f;
                    
                    // In level 3, every entering character lands at y -151 rather than its default
                    // height.
                    if (game.level_idx == 3)
                    {
                        c.pos_target.target = new Vector3(CharX(c), -151);
                    }
                }
                
                foreach (SpriteChar c in game.heroes)
                {
                    c.pos_target.target = CharV(c);
                }
                
                // Leaving characters drop with the old panel, by the same 2592.
                foreach (SpriteChar c in game.chars.leaving)
                {
                    c.pos_target.target = new Vector3(CharX(c), CharY(c) - 2592);
                    c.pos_target.speed = 0.2f;
                }
                
                // Only the incoming panel is rearranged; the outgoing one keeps its layout while
                // it slides away.
                ArrangeFurniture(Data.game_type, game.level_idx, bgs.CurrentIndex);
            }
            
            if (game.state.time >= 20)
            {
                return true;
            }
            
            return false;
        }
        
        return true;
    }
    
    void ArrangeFurniture(Game.Type game_type, int level, int bg)
    {
        // Every piece is first parked at local x 2592, beside the panel, so only the pieces placed
        // below are visible.
        foreach (SpriteRenderer furni in furniture[bg])
        {
            furni.transform.localPosition = new Vector3(2592, 0);
        }
        
        if (game_type == Game.Type.Challenge)
        {
            // Challenge games show only the green screen, whatever the level.
            furniture[bg][F_GREEN_SCREEN].transform.localPosition = new Vector3(0, -95);
        }
        
        else
        {
            if (level == 0)
            {
                furniture[bg][F_CAMERA].transform.localPosition = new Vector3(-350, -215);
                furniture[bg][F_TV1].transform.localPosition = new Vector3(200, 444);
                
                // The crash piece appears only on the first visit to level 0.
                if (!Data.follow_up)
                {
                    furniture[bg][F_CRASH].transform.localPosition = new Vector3(0, -81);
                }
            }
            
            else if (level == 1)
            {
                furniture[bg][F_TV2].transform.localPosition = new Vector3(-200, 344);
            }
            
            else if (level == 2)
            {
                furniture[bg][F_TV1].transform.localPosition = new Vector3(200, 344);
                furniture[bg][F_DESK].transform.localPosition = new Vector3(476, -220);
            }
            
            else if (level == 3)
            {
                furniture[bg][F_CAMERA].transform.localPosition = new Vector3(-400, -215);
                furniture[bg][F_POOL].transform.localPosition = new Vector3(243, -416);
            }
            
            else if (level == 4)
            {
                furniture[bg][F_DESK].transform.localPosition = new Vector3(-400, -220);
                furniture[bg][F_TV2].transform.localPosition = new Vector3(-255, 575);
            }
            
            else if (level >= 5)
            {
                // Levels 5 and 6 both use the green screen, which the level 6 overlays attach to.
                furniture[bg][F_GREEN_SCREEN].transform.localPosition = new Vector3(0, -95);
            }
        }
    }
    
    public override void StateUpdate(GameWorld game)
    {
        // All scripted events run only while dialogue is showing; they are keyed on level, round
        // and dialogue line.
        if (game.state.value == Game.S.Dialogue)
        {
            if (game.level_idx == 0 && game.round_idx == 0 && game.dia_idx == 8 && !nigel_jump)
            {
                // Moves the waiting opponent from x 1472 to its default spot.
                game.opponents[0].jump_to.Reset(new Vector2(1472, CharY(0)), CharV(game.opponents[0]), 20, 400);
                nigel_jump = true;
            }
            
            if (game.level_idx == 6 && game.round_idx == 2 && game.dia_idx >= 3)
            {
                // Each dialogue line's change is applied only once, on the first frame that line
                // is seen.
                if (gs_index < game.dia_idx)
                {
                    if (game.dia_idx == 4)
                    {
                        Do.SetSpriteIndex(gs_locations, 0);
                        gs_locations.color = new Color(1, 1, 1 ,0);
                        MotionColorTarget.AddTo(gs_locations.gameObject, Color.white, 0.2f, 1);
                        // Passing false keeps the local transform, so the scale set next is
                        // relative to the green screen.
                        gs_locations.transform.SetParent(furniture[bgs.CurrentIndex][F_GREEN_SCREEN].transform, false);
                        gs_locations.transform.localScale = new Vector3(2.0482f, 2.261f);
                        
                        Do.SetSpriteIndex(gs_characters, 0);
                        // Keeps the world position here; the localPosition of 0 then centres the
                        // characters on the location image.
                        gs_characters.transform.SetParent(gs_locations.transform);
                        gs_characters.transform.localScale = new Vector3(1.5f, 1.5f);
                        gs_characters.transform.localPosition = new Vector3(0, 0);
                        
                        gs_characters.color = new Color(1, 1, 1, 0);
                        MotionColorTarget.AddTo(gs_characters.gameObject, Color.white, 0.2f, 1);
                    }
                    
                    else if (game.dia_idx == 5)
                    {
                        Do.SetSpriteIndex(gs_locations, 1);
                        Do.SetSpriteIndex(gs_characters, 1);
                    }
                    
                    else if (game.dia_idx == 6)
                    {
                        Do.SetSpriteIndex(gs_characters, 0);
                    }
                    
                    else if (game.dia_idx == 7)
                    {
                        Do.SetSpriteIndex(gs_locations, 2);
                        Do.SetSpriteIndex(gs_characters, 2);
                    }
                    
                    else if (game.dia_idx == 8)
                    {
                        Do.SetSpriteIndex(gs_characters, 3);
                    }
                    
                    else if (game.dia_idx == 11)
                    {
                        Do.SetSpriteIndex(gs_locations, 3);
                        // Doubling the location's x scale would stretch the children too; halving
                        // the characters' x scale offsets that, because 2 × 0.5 = 1.
                        gs_locations.transform.localScale = Do.Scale(gs_locations.transform.localScale, new Vector3(2, 1, 1));
                        
                        gs_characters.transform.localScale = Do.Scale(gs_characters.transform.localScale, new Vector3(0.5f, 1, 1));
                        Do.SetSpriteIndex(gs_characters, 4);
                    }
                    
                    else if (game.dia_idx == 12)
                    {
                        Do.SetSpriteIndex(gs_characters, 5);
                    }
                    
                    else if (game.dia_idx == 13)
                    {
                        Do.SetSpriteIndex(gs_locations, 4);
                        Do.SetSpriteIndex(gs_characters, 6);
                    }
                    
                    else if (game.dia_idx == 14)
                    {
                        Do.SetSpriteIndex(gs_locations, 3);
                        Do.SetSpriteIndex(gs_characters, 7);
                        // Tints the location red; the -1 is passed through to SetTarget as given.
                        gs_locations.GetComponent<MotionColorTarget>().SetTarget(Do.GetColor("FF3C3CFF"), -1);
                    }
                    
                    else if (game.dia_idx == 15)
                    {
                        Do.SetSpriteIndex(gs_characters, 8);
                    }
                    
                    else if (game.dia_idx == 16)
                    {
                        // Fades both overlays to transparent black.
                        gs_locations.GetComponent<MotionColorTarget>().SetTarget(new Color(0, 0, 0, 0), -1);
                        gs_characters.GetComponent<MotionColorTarget>().SetTarget(new Color(0, 0, 0, 0), -1);
                    }
                    
                    else if (game.dia_idx == 28 && !pol_jump)
                    {
                        // Adds a jump that moves the flipped character from its waiting spot to x
                        // 50 at character 1's height.
                        MotionPosJumpTo.AddTo(pol.gameObject, Do.GetPosition(pol), new Vector2(50, CharY(1)), 10, 500);
                        pol_jump = true;
                    }
                    
                    else if (game.dia_idx == 30 && !ko_jump)
                    {
                        // The second hero jumps to 200 right of its default spot.
                        game.heroes[1].jump_to.Reset(Do.GetPosition(game.heroes[1]), CharV(game.heroes[1]) + new Vector3(200, 0), 10, 500);
                        ko_jump = true;
                    }
                    
                    // Recorded even on lines with no case, such as 3 or 9, so no branch runs twice
                    // for the same line.
                    gs_index = game.dia_idx;
                }
            }
        }
    }
}
