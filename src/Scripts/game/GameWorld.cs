/*
 * Holds the shared state of a running game: the state machine, the characters on screen, and
 * indexes into the current round's combos and moves.
 */
using UnityEngine;

public class GameWorld
{
  public State<Game.S> state;

  public Transform canvas;
  public TransitionChars chars;
  public SpriteChar[] heroes;
  public SpriteChar[] opponents;

  public int level_idx;
  public int round_idx;
  public int combo_idx;
  public int move_idx;
  public bool move_success;
  public Game.FailType fail_type;
  public bool move_change;

  public int dia_idx;
  public int hero_health_idx;
  public int opponent_hearts_idx;

  public bool fresh;
  public bool mid_world_start;

  public Round round;

  /// <summary>
  /// Returns null when combo_idx falls outside round.combos, for example -1 or Count.
  /// </summary>
  public Combo combo
  {
    get {
      if (combo_idx >= 0 && combo_idx < round.combos.Count)
        return round.combos[combo_idx];
      else
        return null;
    }
  }

  public Move move { get { return round.combos[combo_idx].moves[move_idx]; } }
}
